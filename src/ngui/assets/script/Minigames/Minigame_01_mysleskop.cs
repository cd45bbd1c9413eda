/*
 * Runs a scope-assembly minigame in two phases: the player first takes the bracket and applies a
 * crystal in a zone, which shows the crystal layers and swaps the inventory panel for the minigame
 * panel; then parts are dragged into place. Each part gets sound callbacks, and after the crystal
 * is applied it also gets a drop check gated by solving step and a win check. On a win, or once on
 * skip, game state is set, the way back is disabled, the scope flies to the panel and OnComplete
 * is invoked. GameState flags decide the starting panel and whether the input blocker shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class minigame_01_mysleskop : MinigameScene
{
	/// <summary>
	/// Tool ID for the find-tool task that takes the bracket.
	/// </summary>
	private const string T_BRACKER_PART_4 = "01_bracket#4";

	[SerializeField] private mg01_mysleskop[] m_parts;

	[SerializeField] private ActiveZone m_zoneTakeBracket;
	[SerializeField] private ActiveZone m_zoneApplyCrystal;
	[SerializeField] private Sprite m_layerBracket;
	[SerializeField] private mg01_mysleskop m_layerCrystal1;
	[SerializeField] private mg01_mysleskop m_layerCrystal2;

	[SerializeField] private ActiveZone m_zoneAddCristalsLeft;
	[SerializeField] private ActiveZone m_zoneAddCristalsRight;

	[SerializeField] private GameElement m_scope;
	
	private Tutorial2 tutorial;
	private Tutorial2Step step12; 
	
	/// <summary>
	/// Guards OnSkip so its effects run at most once.
	/// </summary>
	bool m_isSkiped;

    //if part  in correct position
    public bool IsWin()
    {
        // True only when every part reports in_right_pos; an empty array counts as a win.
        foreach (mg01_mysleskop part in m_parts)
        {
            if (!part.in_right_pos)
                return false;
        }
        return true;
    }

	public override void Awake()
	{
		base.Awake();

		m_returnLocationID = "01_room";

		m_zoneApplyCrystal.Hide();
		// Stays false until the crystal-apply callback sets it.
		readyToPlay = false;

		m_layerCrystal1.Hide();
		m_layerCrystal2.Hide();
	}

	//a part may be dropped only when all parts of the previous step are in place
	public bool CanDropPart(int t_solving_step)
	{
		// Step 0 parts are never gated. For step n, the drop is refused while any part with
		// solv_in_pos n-1 is out of place; e.g. a step-2 part drops only after all step-1 parts
		// are placed.
		if(t_solving_step == 0)
			return true;

		foreach (mg01_mysleskop part in m_parts)
		{
			if(part.solv_in_pos == t_solving_step -1 && !part.in_right_pos)
				return false;
		}

		return true;
	}

	public override void Start()
	{
		base.Start();

		foreach (var part in m_parts)
		{
			part.onPickPart = ()=>
			{
				PlaySound("01/mg_dreamscope/picked");
			};

			part.onAtachPart = (bool tIsCristal)=>
			{
				if(tIsCristal)
				{
					PlaySound("01/mg_dreamscope/insert_crystal");
				}
				else
				{
					PlaySound("01/mg_dreamscope/attach_object");
				}
			};
		}

		// m_parts needs at least five entries for this index.
		m_parts[4].ignoreMouse = true;

		// Until the crystal is applied, the inventory stays visible so the crystal can be used;
		// the minigame panel appears only in the apply callback.
		if (!GameState.Has("01_crystal_applayed"))
		{
			GenericPanel<MinigamePanel>.Hide();
			GenericPanel<InventoryPanel>.Show();
		}

		// Take bracket
		AddFindToolTask(T_BRACKER_PART_4, m_layerBracket.gameObject, m_zoneTakeBracket, (task) =>
		{
			// Show zone for apply crystal
			m_zoneTakeBracket.Hide();
			m_zoneApplyCrystal.Show();
			if (GameObject.Find("zone_input_blocker"))
				GameObject.Find ("zone_input_blocker").GetComponent<ActiveZone> ().Hide ();
			// While this flag is missing, Start shows the input blocker.
			if(!task.complete)GameState.Set("01_scope_picked", true);
		});

		if (!GameState.Has("01_scope_picked"))
		   if (GameObject.Find("zone_input_blocker"))
				GameObject.Find ("zone_input_blocker").GetComponent<ActiveZone> ().Show ();

		m_zoneApplyCrystal.onMouseClick += ( MouseResponder responder ) => 
		{
			// Clicking the zone with no active tool shows a tip instead.
			if (GenericPanel<InventoryPanel>.instance.activeTool == null)
			{
				ShowTip("01_dreamscope");
			}
		};

		// Button for apply crystal
		AddApplyToolTask("01_crystal", m_zoneApplyCrystal, (task) =>
		{
			m_zoneApplyCrystal.Hide();
			readyToPlay = true;
			m_layerCrystal1.Show();
			m_layerCrystal2.Show();

			// Minigame show
			GenericPanel<InventoryPanel>.Hide();
			GenericPanel<MinigamePanel>.Show();
			

			// Sound and flag happen only when task.complete is false.
			if(!task.complete)
			{
				PlaySound("01/mg_dreamscope/apply_crystals");
				GameState.Set("01_crystal_applayed", true);
			}

			// Prepare for drop check
			foreach (var part in m_parts)
			{
				// Drop and win checks are attached only after the crystal is applied.
				part.OnDrop = (mg01_mysleskop t_part)=>
				{
					return CanDropPart(t_part.solv_in_pos);
				};

				// Win callback
				part.isWinCheck = () =>
				{
					if(IsWin())
					{
						GameState.Set("01_mg_mysleskop_solved", true);

                        //hint squirl if all complite
                        if (GameState.Has("01_cellar_cabinet_down_opened"))//if steps 71 is complite already
                            GameState.Set("10_squerriel_ready_to_hint", true);

						// The back portal and return button are disabled before the fly animation
						// starts.
						GameObject.Find("portal_back").SetActive(false);
						IngamePanel.instance.HideReturnButton ();
						IngamePanel.instance.returnButton.enabled = false;

						Profiles.current.journal.GoalsAdd("wiki/viki_04");
						PlaySound("01/mg_dreamscope/fly");
						ToolFoundScreen.FlyToPanel(m_scope, 1.0f, new Vector3(1850, 60, -500),  (finish) =>
						{
							if(step12 != null && !Tutorial2.isComplete)
								step12.OnElementAction(m_inputBlocker);
							
							IngamePanel.instance.ActivateThoughtscope();

							// OnComplete runs one second after the fly animation finishes.
							this.Invoke("OnComplete", 1.0f);
						},true);
					}
				};
			}
		}, false);

		//prepare zones for parts
		foreach(var part in m_parts)
		{
			// All parts share the same two crystal zones.
			part.zoneInputCristalsLeft = m_zoneAddCristalsLeft;
			part.zoneInputCristalsRight= m_zoneAddCristalsRight;
		}

		AddTutorial();
	}

	public override void OnBecameTop()
	{
		base.OnBecameTop();

        if (!Tutorial2.isComplete)
        {
            Tutorial2.instance.HideTutorial();
        }
		// Once solved, the return button stays hidden each time the scene comes back on top.
		if(GameState.Has("01_mg_mysleskop_solved"))
		{
			IngamePanel.instance.HideReturnButton ();
			IngamePanel.instance.returnButton.enabled = false;
		}
	}

	public void SkipAnim()
	{
		foreach (var part in m_parts)
		{
			// part_handle is left out of animation skipping.
			if (part.name != "part_handle")
				part.SkipAnim ();
		}
	}

	public override void OnSkip()
	{
		if (!m_isSkiped)
		{
			GameState.SetIfNot (name+"_complete", true);

			IngamePanel.instance.ActivateThoughtscope();
			if(step12 != null && !Tutorial2.isComplete)
				step12.OnElementAction(m_inputBlocker);
			SkipAnim();

			if (GameState.Has("01_cellar_cabinet_down_opened"))//if steps 71 is complite already
				GameState.Set("10_squerriel_ready_to_hint", true);

			GameState.Set("01_mg_mysleskop_solved", true);
			IngamePanel.instance.HideReturnButton ();
			IngamePanel.instance.returnButton.enabled = false;
			GameObject.Find("portal_back").SetActive(false);
			// The fly waits one second, but m_isSkiped is set immediately, so a second skip during
			// that wait does nothing.
			AddTimer (1.0f, (x) => {
				ToolFoundScreen.FlyToPanel (m_scope, 1.0f, new Vector3 (1850, 60, -500), (finish) => {
					if (step12 != null && !Tutorial2.isComplete)
						step12.OnElementAction (m_inputBlocker);
					IngamePanel.instance.ActivateThoughtscope ();
					IngamePanel.instance.HideReturnButton ();
					this.Invoke ("OnComplete", 1.0f);
				}, true);
			});
			m_isSkiped = true;
		}
	}

	private void AddTutorial()
	{
		// When the tutorial is complete nothing is registered and step12 stays null; each use of
		// step12 checks for null.
		if (Tutorial2.isComplete)
			return; 
		
		tutorial = Tutorial2.instance;
		step12 = new Tutorial2Step() { text = "none", actionText = "none", position = new Vector2(420, 543), scene = this,
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>()
			{ 
				new Tutorial2Step.TutorialActionObject() { alredyUsed = false, element = m_inputBlocker, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None }
			}
		};

		// Step 12 is registered, started and hidden at once; it advances only through
		// OnElementAction on m_inputBlocker after the scope flies.
		tutorial.RegisterTutorialStep(12, step12);
		tutorial.Start(this, false);
		
		tutorial.HideTutorial();
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		// Finding the bracket hides the tutorial while it is incomplete.
		if (tool.name == "01_bracket" && !Tutorial2.isComplete)
		{
			Tutorial2.instance.HideTutorial();
		}
	}
} // class
