/*
 * Wide zoom of a clock puzzle with two seahorse figures, each turned through five frames by
 * clicks. The left figure is present from the start; the right one appears only after the figurine
 * tool is applied. When both reach their last frame, the clock and shell animations start, the
 * shell reveals the key slot, and applying the clock key plays the opening and closes the zoom.
 * GameState flags record each step, and ValidateLayers rebuilds the same picture from them at
 * Start.
 */
using UnityEngine;

public class Scene_08_zoom_clock : ZoomSceneWide 
{

	/// <summary>
	/// The number of frames per seahorse. RotateHorse steps through indices 0 to 4, and index 4 is
	/// the in-position frame that ValidateLayers shows.
	/// </summary>
	private const int SEAHORSE_POS_COUNT 		= 5;
	
	private const string GS_HORSE_INSERT		= "08_horse_insert";
	private const string GS_NICHE_OPENING		= "08_niche_opening";
	private const string GS_LEFT_HORSE_IN_POS	= "08_left_horse_in_pos";
	private const string GS_RIGHT_HORSE_IN_POS	= "08_right_horse_in_pos";

	private const string TIP_KEY				= "08_clock_key";
	private const string TIP_SEAHORSE			= "08_seahorse";

	private const string T_KEY_CLOCK			= "07_key_clock";
	private const string T_FIGURINE_CLOCK		= "08_figurine_clock";
	
	private const string S_INSERT_KEY			= "08/insert_key";
	private const string S_APPLY_KEY			= "08/apply_key";
	private const string S_CLOCK_IDLE			= "08/clock_idle";
	private const string S_OPEN_SHELL			= "08/open_sell";
	private const string S_APPLY_SEAHORSE		= "08/apply_seahorse";
	////////////////////////////////////////////////
	
	[SerializeField] private ActiveZone m_zoneApplySeaHorse;
	[SerializeField] private ActiveZone m_zoneApplyKey;
	[SerializeField] private ActiveZone m_zoneRotateLeft;
	[SerializeField] private ActiveZone m_zoneRotateRight;

	[SerializeField] private Sprite[] m_layersLeftHorse;
	[SerializeField] private Sprite[] m_layersRightHorse;

	[SerializeField] private CompositionSequence m_animationClock;
	[SerializeField] private CompositionSequence m_animationInsertRightSeahorse;
	[SerializeField] private CompositionSequence m_animationKeyOpen;
	[SerializeField] private CompositionSequence m_animationOpenShell;
	[SerializeField] private CompositionSequence m_animationGearRight;
	[SerializeField] private CompositionSequence m_animationGearLeft;

	////////////////////////////////////////////////
	
	public override void Awake()
	{
		base.Awake();

		m_animationClock.Stop();
		m_animationGearRight.Stop();
		m_animationGearLeft.Stop();
		m_animationInsertRightSeahorse.StopAndHide();
		m_animationKeyOpen.StopAndHide();
		m_animationOpenShell.Stop();

		m_zoneApplyKey.Hide();

		// The right rotate zone starts hidden and ignores the mouse until the seahorse figurine is
		// inserted.
		m_zoneRotateRight.Hide();
		m_zoneRotateRight.ignoreMouse = true;
		
		HideSeahorses();
	}
	
	////////////////////////////////////////////////
	
	public override void Start() 
	{
		base.Start();
		
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneRotateLeft.name, "08_left_hose_ready_to_hint", false);
		GlobalHint.RegisterMiniQuestInfo(name, m_zoneRotateRight.name, "08_right_hose_ready_to_hint", true);
		
		m_zoneApplyKey.onMouseClick += delegate(MouseResponder responder) 
		{
			if(GenericPanel<InventoryPanel>.instance.activeTool == null)
				ShowTip(TIP_KEY);
		};
		
		// The key zone appears only after the shell opening animation finishes.
		m_animationOpenShell.onFinish = delegate(CompositionSequence finish) 
		{
			m_zoneApplyKey.Show();
		};
		
		m_zoneRotateLeft.onMouseClick += delegate(MouseResponder click) 
		{
			// Each click advances one frame. RotateHorse returns true once the last frame is
			// reached, which hides the zone and starts the left gear.
			if(RotateHorse(m_layersLeftHorse, SEAHORSE_POS_COUNT))
			{
				m_zoneRotateLeft.Hide();
				GameState.Set("08_left_hose_ready_to_hint", true);
				GameState.Set(GS_LEFT_HORSE_IN_POS, true);
				m_animationGearLeft.Play();
				
				// The clock and shell open only when both horses are in place, so whichever side
				// finishes second triggers them.
				if(GameState.Has(GS_RIGHT_HORSE_IN_POS))
				{
					PlaySound(S_CLOCK_IDLE, true);
					PlaySound(S_OPEN_SHELL, false);
					m_animationClock.ShowAndPlay();
					m_animationOpenShell.ShowAndPlay();
				}
			}
		};
		
		m_zoneRotateRight.onMouseClick += delegate(MouseResponder click) 
		{
			if(RotateHorse(m_layersRightHorse, SEAHORSE_POS_COUNT))
			{
				// GS_RIGHT_HORSE_IN_POS keeps the completion effects from running a second time.
				if(!GameState.Has(GS_RIGHT_HORSE_IN_POS))
				{
					m_zoneRotateRight.Hide();
					GameState.Set(GS_RIGHT_HORSE_IN_POS, true);
					GameState.Set("08_right_hose_ready_to_hint", false);
					m_animationGearRight.Play();
					
					if(GameState.Has(GS_LEFT_HORSE_IN_POS))
					{
						PlaySound(S_CLOCK_IDLE, true);
						PlaySound(S_OPEN_SHELL, false);
						m_animationClock.ShowAndPlay();
						m_animationOpenShell.ShowAndPlay();
					}
				}
			}
		};
		
		m_zoneApplySeaHorse.onMouseClick += delegate(MouseResponder responder) 
		{
			if(GenericPanel<InventoryPanel>.instance.activeTool == null)
				ShowTip(TIP_SEAHORSE);
		};
						
		AddApplyToolTask(T_FIGURINE_CLOCK, m_zoneApplySeaHorse, delegate(Task task) 
		{
			m_zoneApplySeaHorse.Hide();

			if(!task.complete)
			{
				GameState.Set("08_right_hose_ready_to_hint", true);
						
				PlaySound(S_APPLY_SEAHORSE, false);
				m_animationInsertRightSeahorse.ShowAndPlay();
				// When the insert animation ends, static frame 0 of the right horse replaces it
				// and the right rotate zone becomes clickable.
				m_animationInsertRightSeahorse.onFinish = delegate(CompositionSequence finish) 
				{
					m_animationInsertRightSeahorse.Hide();
					m_zoneRotateRight.Show();
					m_zoneRotateRight.ignoreMouse = false;
					m_layersRightHorse[0].Show();
				};
				GameState.Set(GS_HORSE_INSERT, true);
			}
			else
			{
				m_animationInsertRightSeahorse.Hide();
				m_zoneRotateRight.Show();
			}
		});
		
		AddApplyToolTask(T_KEY_CLOCK, m_zoneApplyKey, delegate(Task task) 
		{
			m_zoneApplyKey.Hide();
			
			if(!task.complete)
			{
				GameState.Set(GS_NICHE_OPENING, true);
				// The apply-key sound starts when the insert-key sound finishes. The zoom closes
				// 2.5 s later, or at once for a restored task.
				PlaySound(S_INSERT_KEY, false).onFinish = delegate(AudioItem item) 
				{
					PlaySound(S_APPLY_KEY, false);
				};
				m_animationKeyOpen.ShowAndPlay();
				DisableAt(2.5f);
			}
			else
			{
				Disable();
			}
		});
		
		ValidateLayers();
	}
	
	private void ValidateLayers()
	{
		if(GameState.Has(GS_LEFT_HORSE_IN_POS))
		{
			m_zoneRotateLeft.Hide();
			m_layersLeftHorse[4].Show();
		}
		else
		{
			m_layersLeftHorse[0].Show();
		}
		
		if(GameState.Has(GS_RIGHT_HORSE_IN_POS))
		{
			m_zoneRotateRight.Hide();
			m_layersRightHorse[4].Show();
		}
		else if(GameState.Has(GS_HORSE_INSERT))
		{
			m_layersRightHorse[0].Show();
		}
		
		// On reopening with both horses placed, the shell is stopped and rewound rather than
		// played, and the key zone is shown directly.
		if(GameState.Has(GS_LEFT_HORSE_IN_POS) && GameState.Has(GS_RIGHT_HORSE_IN_POS))
		{
			m_animationClock.ShowAndPlay();
			m_animationOpenShell.Stop();
			m_animationOpenShell.Rewind(false);
			m_animationOpenShell.Rewind(true);
			
			m_zoneApplyKey.Show();
		}
		
		if(GameState.Has(GS_LEFT_HORSE_IN_POS)) m_animationGearLeft.Play();
		if(GameState.Has(GS_RIGHT_HORSE_IN_POS)) m_animationGearRight.Play();
	}
	
	private void HideSeahorses()
	{
		foreach(Sprite sprite in m_layersLeftHorse)
			sprite.Hide();
		
		foreach(Sprite sprite in m_layersRightHorse)
			sprite.Hide();
	}
	
	/// <summary>
	/// Finds the first visible frame, hides it and shows the next. Example with count 5: if frame 0
	/// is visible, it shows 1 and returns false; if frame 3 is visible, it shows 4 and returns true
	/// because 3 + 2 == 5. If the last frame or no frame is visible, nothing changes and it returns
	/// true.
	/// </summary>
	private bool RotateHorse(Sprite[] layers, int count)
	{   
		for(int i = 0; i < count; ++i)
		{
			if(layers[i].visible && i + 1 < count)
			{
				PlaySound("08/turn_figure", false);
				
				layers[i].Hide();
				layers[i+1].Show();
				
				if(i + 2 == count)
					return true;
				return false;
			}
		}
		return true;
	}

}
