/*
 * Runs the cellar cabinet zoom as a chain of stages: attach the umbrella, pull it to lower the
 * cabinet, open the door to reveal the squirrel, and, once the tail is freed, play the squirrel's
 * jump and expose the oiler to pick up. Each stage is a task whose callback either plays its
 * animation and sets a GameState flag, or, when the task is already complete, goes straight to the
 * stage's end state. Dreamscope events and ValidateLayers read the comics and tail flags to decide
 * between the squirrel zone, the tail zoom link and the oiler. ValidateLayers runs at Start and
 * again when a child zoom closes. While the tutorial is unfinished, AddTutorial registers steps
 * 10, 11 and 15 and moves the tutorial to match the inventory state.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scene_01_zoom_cabinet_oiler : ZoomSceneTall {

	// ----------------------------
	// Constants
	// ----------------------------

	private const string GS_APPLY_UMBRELLA = "01_apply_umbrella";
	private const string GS_CABINET_DOWN = "01_cellar_cabinet_down";
	private const string GS_CABINET_OPEN = "01_cellar_cabinet_down_opened";
	private const string GS_CABINET_CLOSED = "01_cellar_cabinet_down_closed";
	private const string GS_SQUIRREL_JUMP = "01_squirrel_jump"; 
	private const string GS_OILER_PICKED = "01_oiler_picked";

	private const string GS_TAIL_FREE = "01_tail_free";
	private const string GS_COMICS_SHOWED = "01_comics_with_squrriel_showed";
	private const string TIP_CABINET = "01_zoom_cabinet";
	private const string TIP_SQUIRREL_JUMP = "01_squirrel_jump"; 

	private const string T_UMBRELLA = "01_umbrella";
	private const string T_OILER = "01_oiler";

	private const string S_APPLY_UMBRELLA = "01/apply_umbrella";
	private const string S_BOX_DOWN = "01/down_box";
	private const string S_SQUIRREL = "01/zoom_cabinet_oiler_squirrel";
	private const string S_OPEN_BOX = "01/open_box";
	private const string S_PUSH_SQUIRREL = "01/zoom_cabinet_oiler_push_squirrel";

	private const string LVL_Z_TAIL = "01_zoom_tail";
	
	//------------------
	// Scene components
	//-------------------
	[SerializeField] private ActiveZone m_zoneApplyUmbrella;
	[SerializeField] private ActiveZone m_zonePullUmbrella;
	[SerializeField] private ActiveZone m_zoneOpenDoor;
	[SerializeField] private ActiveZone m_zoneTakeOiler;
	[SerializeField] private ActiveZone m_zoneSquirrel;
	[SerializeField] private ActiveZone m_zoneZoomTail;
	[SerializeField] private DreamscopeRegion m_dreamscopeRegion;

	[SerializeField] private Sprite m_animationSquirrel;
	[SerializeField] private Sprite m_layerOiler;

	[SerializeField] private CompositionSequence m_animAttachUmbrella;
	[SerializeField] private CompositionSequence m_animCabinetDowning;
	[SerializeField] private CompositionSequence m_animCabinetDown;
	[SerializeField] private CompositionSequence m_animDoorOpening;
	[SerializeField] private CompositionSequence m_animationJump;
	[SerializeField] private CompositionSequence m_animationDoorJolting;
	[SerializeField] private Sprite m_animationSquirrelAngry;

	//-------------------
	// Internal Variables
	//-------------------
	#region tutorial stuf

	private Tutorial2Step step11;
	private static Tutorial2Step.TutorialStepEventHandler tc;
	private static InventoryPanel.DropTool td;

	#endregion
	
	/// <summary>
	/// Hides every sequence and zone except the apply-umbrella zone, so Start's task callbacks and
	/// ValidateLayers can show only what the saved stage needs.
	/// </summary>
	public override void Awake () {
		base.Awake();
		m_animCabinetDowning.StopAndHide();
		m_animAttachUmbrella.Stop();
		m_animDoorOpening.StopAndHide();
		m_animCabinetDown.StopAndHide();
		m_animationJump.Hide();
		m_animationSquirrel.Hide();

		CreateZoomLink(m_zoneZoomTail, LVL_Z_TAIL);

        // Once the umbrella is applied the door no longer jolts; before that the jolting sequence
        // stays visible and is looped by the onFinish handler set in Start.
        if ( (bool)GameState.Get(GS_APPLY_UMBRELLA, false) )
            m_animationDoorJolting.StopAndHide();

		m_zonePullUmbrella.Hide();
		m_zoneOpenDoor.Hide();
		m_zoneTakeOiler.Hide();
		m_zoneSquirrel.Hide();
		m_zoneZoomTail.Hide();
		
		m_dreamscopeRegion.Hide();
		m_animationSquirrelAngry.Hide();
	}
	
	public override void Start () {
		base.Start();

		// The hint key read here is set true when the cabinet opens while the thoughtscope is
		// owned, and false once the comics is shown.
		GlobalHint.RegisterMiniQuestInfo(name, m_dreamscopeRegion.name, "10_squerriel_ready_to_hint");

	    // Plain assignment replaces any earlier click handler, so the tutorial handler must be
	    // added with += after this line or it would be lost. With no tool active the click only
	    // shows the cabinet tip.
	    m_zoneApplyUmbrella.onMouseClick = (click) => {
            if ( GenericPanel<InventoryPanel>.instance.activeTool == null) ShowTip(TIP_CABINET);
            else return;
        };

        // Showing the comics records it as seen and clears the hint flag. If the tail is not yet
        // free, it swaps the squirrel zone for the tail zoom link, which ignores the mouse until
        // the dreamscope closes.
        Dreamscope.onShowAnimation += () => {
            GameState.SetIfNot(GS_COMICS_SHOWED, true);
            GameState.Set("10_squerriel_ready_to_hint", false);
            m_zoneSquirrel.Hide();
            if (!GameState.Has(GS_TAIL_FREE))
            {
                m_zoneZoomTail.Show();
                m_zoneZoomTail.ignoreMouse = true;
            }
        };

        Dreamscope.onDeactivate += () =>
        {
            // Re-enables clicks on the tail link hidden behind the dreamscope, but only after the
            // comics has been seen and while the tail is still stuck.
            if (!GameState.Has(GS_TAIL_FREE) && GameState.Has(GS_COMICS_SHOWED))
            {
                m_zoneZoomTail.ignoreMouse = false; 
            }
        };

        //-- 01_apply_umbrella
        m_zoneApplyUmbrella.onMouseClick += ( resp ) =>
        {
            // Reports to tutorial step 11 only when the umbrella is the tool in hand; other tools
            // and empty-handed clicks do not advance it.
            if (!Tutorial2.isComplete && step11 != null && GenericPanel<InventoryPanel>.instance.activeTool != null && GenericPanel<InventoryPanel>.instance.activeTool.name == T_UMBRELLA)
                step11.OnElementAction(m_zoneApplyUmbrella);
        };
		AddApplyToolTask ( T_UMBRELLA, m_zoneApplyUmbrella, ( Task task ) => {
		    m_zoneApplyUmbrella.Hide();
		    // First application sets the flag and plays the attach sequence; the pull zone appears
		    // only when it finishes. The restored path shows the same end state at once.
		    if (!task.complete)
		    {
		        GameState.Set(GS_APPLY_UMBRELLA, true);
                
                PlaySound ( S_APPLY_UMBRELLA );
                m_animationDoorJolting.StopAndHide();
                m_animAttachUmbrella.ShowAndPlay();
                m_animAttachUmbrella.onFinish += (a) =>
                {
                    m_zonePullUmbrella.Show();
                    m_animAttachUmbrella.Hide();
                    m_animCabinetDowning.Show();
                };
            }
		    else
            {
                m_animAttachUmbrella.Hide();
                m_animCabinetDowning.Show();
                m_zonePullUmbrella.Show();
            }
		} );
		
        //-- 01_cellar_cabinet_down
		AddTriggerTask ( m_zonePullUmbrella, ( Task task ) => {
            // SetIfNot writes the flag only the first time, so a restored pass leaves it
            // unchanged.
            GameState.SetIfNot(GS_CABINET_DOWN, true);
			m_zonePullUmbrella.Hide();
		    if (!task.complete)
		    {
		        PlaySound ( S_BOX_DOWN );
		        m_animCabinetDowning.Play();
		        m_animCabinetDowning.onFinish += (a =>
		        {
		            m_zoneOpenDoor.Show();
		        } );
		    }
		    else
		    {
		        m_zoneOpenDoor.Show();
		        // Restored path: the sequence is rewound rather than played, so no sound plays and
		        // nothing waits on onFinish.
		        m_animCabinetDowning.Rewind(false);
		        m_animCabinetDowning.Rewind(true);
		    }
		} );

        // 01_cellar_cabinet_down_open
		AddTriggerTask ( m_zoneOpenDoor, ( Task task ) => {
			// The squirrel sound started here is stopped in ValidateLayers once the tail is free.
			PlaySound (S_SQUIRREL, true);
			m_zoneOpenDoor.Hide();
			
			m_animCabinetDowning.Hide();
			m_animCabinetDown.Show();

	        m_animDoorOpening.Show();
            m_animationSquirrel.Show();

            m_animDoorOpening.Rewind(true);

		    // Set on both paths; AddTutorial reads it to decide whether step 15 stays hidden.
		    GameState.Set ( GS_CABINET_OPEN, true );
		    if (!task.complete)
		    {
		        // The hint flag is raised only if the thoughtscope is already in the panel.
		        if (GameState.Has("thoughtscope_in_panel"))
		        {
		            GameState.Set("10_squerriel_ready_to_hint", true); 
		        }
		        GameState.Set(GS_CABINET_CLOSED, true);
                PlaySound(S_OPEN_BOX);

		        m_animDoorOpening.Play();
		        m_animDoorOpening.onFinish += (seq) =>
		        {
		            m_zoneSquirrel.Show();
		            m_dreamscopeRegion.Show();
                    // Only once the door animation ends and the squirrel can be targeted does an
                    // unfinished tutorial at step 13 or later get moved to step 15.
                    if (Tutorial2.currentStep >= 13 && !Tutorial2.isComplete)
                        Tutorial2.instance.RevertStep(15);
                };

            }
            else
            {
                m_zoneSquirrel.Show();
                m_dreamscopeRegion.Show();
            }
		});

        //01_squirrel_jump
		m_zoneSquirrel.cursor = Cursor.Type.HandAnimated;
		// Hides the squirrel and its zone while the angry animation plays, so repeated clicks
		// cannot stack; afterwards the idle squirrel and zone return and a tip is shown.
		AddTrigger ( m_zoneSquirrel,(responder) => {
		    m_zoneSquirrel.Hide();
		    m_animationSquirrel.Hide();
            PlaySound("01/squirrel_angry");
		    m_animationSquirrelAngry.Show();
		    m_animationSquirrelAngry.PlayAnimation(ChangeType.StartToEnd).onFinish += 
		        (() =>
		        {
		            m_animationSquirrelAngry.Hide();
		            m_zoneSquirrel.Show();
		            m_animationSquirrel.Show();
		            ShowTip("01_aira_angry");
                });

		});

		AddFindToolTask(T_OILER, m_layerOiler.gameObject, m_zoneTakeOiler, (task) => {
            // The first pickup sets the flag, and OnToolFoundFinish closes the zoom. If the task
            // was already complete, the zoom disables itself after 1.5 seconds.
            if (!task.complete) GameState.Set(GS_OILER_PICKED, true);
            else DisableAt(1.5f); 
        });


        // Keeps the door jolting: each finish stops the sequence and restarts it through PlayAt
        // with a random value from Randomizer.Int(2, 6), so the jolt does not repeat on a fixed
        // beat.
        m_animationDoorJolting.onFinish += ( a ) => {
		    m_animationDoorJolting.Stop();
		    m_animationDoorJolting.PlayAt ( Randomizer.Int ( 2, 6 ) );
		};

		// ValidateLayers runs after the task setup, so the tail-dependent state decides which of
		// those zones stay visible.
		AddTutorial();
		ValidateLayers();
	}
	
	/// <summary>
	/// The closing child zoom may be the tail zoom, which can set GS_TAIL_FREE, so the layers are
	/// checked again.
	/// </summary>
	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		ValidateLayers();
	}

	/// <summary>
	/// Three cases. With the tail free, squirrel elements are hidden and the oiler zone is shown;
	/// on the first such pass the jump also plays with input blocked. After the comics, the tail
	/// link is shown instead of the squirrel. Otherwise nothing changes.
	/// </summary>
	private void ValidateLayers() {
 
	    if (GameState.Has(GS_TAIL_FREE))
        {
            m_dreamscopeRegion.Hide();
		    m_zoneZoomTail.Hide();
		    StopSound(S_SQUIRREL);
		    m_zoneSquirrel.Hide();
		    m_animationSquirrel.Hide();
		    // Enters this branch when SetIfNot reports that it set the flag, so the journal goal,
		    // jump animation and tip happen once.
		    if (GameState.SetIfNot(GS_SQUIRREL_JUMP, true))
		    {
		        Profiles.current.journal.GoalsAdd("wiki/viki_02");
		        PlaySound(S_PUSH_SQUIRREL);
		        m_animationJump.ShowAndPlay();
		        m_zoneTakeOiler.Show();
                m_inputBlocker.Show();
		        // Assigned rather than added, so repeated passes do not stack handlers on the jump
		        // sequence.
		        m_animationJump.onFinish = (finish) =>
		        {
		            m_animationJump.StopAndHide();
		            m_inputBlocker.Hide();
		            ShowTip(TIP_SQUIRREL_JUMP);
		        };
            }
		    else
            {
                m_animationJump.Hide();
                m_zoneTakeOiler.Show();
            }
        }
        else if ( GameState.Has(GS_COMICS_SHOWED) )
        {
            m_zoneSquirrel.Hide();
            m_zoneZoomTail.Show();
        }
        
    }
	
	protected override void OnToolFoundFinish (Tool tool)
	{
		base.OnToolFoundFinish (tool);
		// Closes the zoom 1.5 seconds after the oiler is found; other tools leave it open.
		if ( tool.name == T_OILER ) DisableAt(1.5f);
	}

    public override void OnBecameTop()
    {
        base.OnBecameTop();
        // At step 11 with the umbrella back in the inventory and not yet applied, the tutorial
        // returns to step 10 so the player is guided to pick it up again.
        if (!Tutorial2.isComplete && Tutorial2.currentStep == 11 && Tools.Get(T_UMBRELLA).state == Tool.State.Found)
            Tutorial2.instance.RevertStep(10);
    }

    private void AddTutorial()
    {
        // Skips all setup when the tutorial is done or no inventory panel exists; step11 then
        // stays null.
        if(Tutorial2.isComplete || GenericPanel<InventoryPanel>.instance == null)
            return;

        // Drops the active tool and removes both inventory lock buttons from the tutorial's
        // responders before building the steps.
        GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);

        Tutorial2 tutorial = Tutorial2.instance;
        tutorial.availablesResponders.Remove( GenericPanel<InventoryPanel>.instance.btnInventoryLocked );
        tutorial.availablesResponders.Remove( GenericPanel<InventoryPanel>.instance.btnInventoryUnlocked );
        
        Tutorial2Step step10 = new Tutorial2Step();
        step10.actionText = "10_umbrela_action";
        step10.text = "10_umbrela";
        step10.position = new Vector2(627, 675);
        step10.scene = this;
        MouseResponder element = null;
        // Finds the slot holding the umbrella, keeping the last match. If none exists, step 10
        // gets a null element and no arrow.
        foreach ( InventorySlot slot in GenericPanel<InventoryPanel>.instance.slots )
        {
            if(slot.tool != null && slot.tool.name == T_UMBRELLA)
            {
                element = slot;
            }
        }
        step10.availableObjects.Add( new Tutorial2Step.TutorialActionObject(){ alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None, element = element } );

        if(element != null)
        {
            step10.arrows.Add(new Vector2(App.widescreen ? 291 : 640, 40 + 46));
            element.onMouseClick += step10.OnElementAction;
        }

        step10.onStart += (step) =>
        {
            GenericPanel<InventoryPanel>.instance.LockInventory(null);
            InventoryPanel.DoOpen();
        };

        step11 = new Tutorial2Step
        {
            text = "11_apply_umbrela",
            actionText = "11_apply_umbrela_action",
            position = App.widescreen ? new Vector2(420, 543) : new Vector2(551, 905),
            arrows = new List<Vector2> {new Vector2(1023, 573)},
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>
            {
                new Tutorial2Step.TutorialActionObject
                {
                    alredyUsed = false, displayAction = Tutorial2Step.DisplayAction.None,
                    stepAction = Tutorial2Step.StepAction.None,
                    element = m_zoneApplyUmbrella
                }
            },
            scene = this
        };

        // Step 15 has three objects: the thoughtscope button, and two named events raised by the
        // Dreamscope handlers below when the comics shows and when the dreamscope closes
        // afterwards.
        Tutorial2Step step15 = new Tutorial2Step
        {
            text = "13_dreamscope_uncle",
            actionText = "13_dreamscope_uncle_action",
            position = App.widescreen ? new Vector2(320, 718) : new Vector2(551, 905),
            arrows = new List<Vector2> { new Vector2(App.widescreen ? 2800 : 2000, -140), new Vector2(955, 432) },
            availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>
            {
                new Tutorial2Step.TutorialActionObject
                {
                    alredyUsed = false,
                    displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None,
                    element = IngamePanel.instance.layerThoughtscope
                },
                new Tutorial2Step.TutorialActionObject
                {
                    alredyUsed = false,
                    displayAction = Tutorial2Step.DisplayAction.HideAllArrows, stepAction = Tutorial2Step.StepAction.None,
                    elementName = "01_tutorial_show_comics"
                },
                new Tutorial2Step.TutorialActionObject
                {
                    alredyUsed = false,
                    displayAction = Tutorial2Step.DisplayAction.None, stepAction = Tutorial2Step.StepAction.None,
                    elementName = "01_tutorial_final"
                }
            },
            scene = this
        };

        IngamePanel.instance.layerThoughtscope.onMouseClick += step15.OnElementAction;
        Dreamscope.onShowAnimation += () =>
        {
            step15.OnElementAction("01_tutorial_show_comics");
        };

        Dreamscope.onDeactivate += () =>
        {
            // The final object fires only after the comics object was used, so closing the
            // dreamscope early does not finish the step.
            if (step15.GetTutorialObject("01_tutorial_show_comics").alredyUsed)
                step15.OnElementAction("01_tutorial_final");
        };
                
        tutorial.RegisterTutorialStep(10, step10);
        tutorial.RegisterTutorialStep(11, step11);
        tutorial.RegisterTutorialStep(15, step15);

        // Dropping the umbrella back into the inventory at step 11 sends the tutorial back to step
        // 10.
        GenericPanel<InventoryPanel>.instance.onDropTool += (back =>
        {
            if (back && Tutorial2.currentStep == 11 && Tools.Get(T_UMBRELLA).state == Tool.State.Found)
            {
                Tutorial2.instance.RevertStep(10);
            }
        });

        // Aligns a resumed tutorial: step 11 with the umbrella unapplied, or step 10, restarts at
        // step 10 using this scene's objects.
        if (Tutorial2.currentStep == 11 && Tools.Get(T_UMBRELLA).state == Tool.State.Found)
        {
            Tutorial2.instance.RevertStep(10);
        }

        if (Tutorial2.currentStep == 10)
        {
            Tutorial2.instance.RevertStep(10);
        }

        tutorial.Start(this, true);
        // Step 15 targets the squirrel, which exists only after the cabinet opens, so the tutorial
        // stays hidden until then.
        if ( Tutorial2.currentStep == 15 && !GameState.Has(GS_CABINET_OPEN))
            Tutorial2.instance.HideTutorial();
    }

    public override void OnLeave()
    {
        base.OnLeave();

        // Assigning null removes every subscriber, so the handlers added in Start and AddTutorial
        // stop running once this zoom is left.
        Dreamscope.onDeactivate = null;
        Dreamscope.onShowAnimation = null;
    }
}
