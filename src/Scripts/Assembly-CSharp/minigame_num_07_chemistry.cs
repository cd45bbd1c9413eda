/*
 * Runs a chemistry puzzle in which three ingredient tools go into three machines, each machine's
 * animation reveals a tube, and each tube pours one colour into a bulb. Once all three colours are
 * poured and the empty bottle is inserted, a handle appears that plays the final brew, after which
 * the filled bottle can be taken as a tool, ending the scene. Progress lives in GameState keys, so
 * Start both registers the handlers and, for keys already set, rebuilds the matching picture
 * without replaying animations. m_fluidCounter and the three apply-fluid flags together decide
 * which mixed-liquid sprite ShowFluidInBotle fades in. The handle zone needs the red, yellow and
 * magenta "used" flags plus the bulb-inserted flag, and every spot that sets one of these checks
 * the other three.
 */
using UnityEngine;

public class minigame_num_07_chemistry : MinigameScene
{
		#region INSPECTOR FIELDS
		/// <summary>
		/// Drop targets for the ingredient tools: device1 takes red berries, device2 moss and
		/// device3 blue flowers, each hidden after use so it cannot be applied twice.
		/// </summary>
		[SerializeField]
		private ActiveZone m_zoneDevice1;
		
		[SerializeField]
		private ActiveZone m_zoneDevice2;
		
		[SerializeField]
		private ActiveZone m_zoneDevice3;
		
		/// <summary>
		/// Pour zones, hidden at start and revealed by their machine: tube1 pours red, tube2
		/// yellow, tube3 magenta.
		/// </summary>
		[SerializeField]
		private ActiveZone m_zoneTube1;
		
		[SerializeField]
		private ActiveZone m_zoneTube2;
		
		[SerializeField]
		private ActiveZone m_zoneTube3;
		
		/// <summary>
		/// Shown once the brew is made, either right after the handle is pulled or on restore.
		/// </summary>
		[SerializeField]
		private ActiveZone m_zoneTakeBulbe;
		
		[SerializeField]
		private ActiveZone m_zoneApplyBulbe;
		
		[SerializeField]
		private ActiveZone m_zoneHandle;
		
		/// <summary>
		/// Bulb liquid layers, one for each non-empty mix of the three colours; ShowFluidInBotle
		/// keeps at most one faded in by fading out m_currentFluid first.
		/// </summary>
		[SerializeField]
		private Sprite m_liquidMagenta;
		
		[SerializeField]
		private Sprite m_liquidRed;
		
		[SerializeField]
		private Sprite m_liquidRedMagenta;
		
		[SerializeField]
		private Sprite m_liquidYellow;
		
		[SerializeField]
		private Sprite m_liquidYellowMagenta;
		
		[SerializeField]
		private Sprite m_liquidYellowRed;
		
		[SerializeField]
		private Sprite m_liquidYellowRedMagenta;
		
		/// <summary>
		/// Static bottle, bottle liquid and handle images that stand in for the final animation's
		/// end state after it finishes or on restore.
		/// </summary>
		[SerializeField]
		private Sprite m_botle;
		
		[SerializeField]
		private Sprite m_botleLiquid;
		
		[SerializeField]
		private Sprite m_handle;
		
		/// <summary>
		/// Brew animation started by the handle zone; its onFinish swaps in the static bottle
		/// images and lifts the input blocker.
		/// </summary>
		[SerializeField]
		private CompositionSequence m_animFinalAnim;
		
		/// <summary>
		/// Machine animations whose onFinish hides the covering elements and reveals the matching
		/// pour animation and tube zone.
		/// </summary>
		[SerializeField]
		private CompositionSequence m_animMachineFlower;
		
		[SerializeField]
		private CompositionSequence m_animMachineGrape;
		
		[SerializeField]
		private CompositionSequence m_animMachineMoss;
		
		/// <summary>
		/// Pour animations; each onFinish sets its colour's "used" flag, which gates the handle.
		/// </summary>
		[SerializeField]
		private CompositionSequence m_animPuringMagenta;
		
		[SerializeField]
		private CompositionSequence m_animPuringRed;
		
		[SerializeField]
		private CompositionSequence m_animPuringYellow;
		
		/// <summary>
		/// Elements covering each tube, hidden when that tube's machine has run or is restored as
		/// done.
		/// </summary>
		[SerializeField]
		private CompositionElement[] m_elementsNeedHideTube1;
		
		[SerializeField]
		private CompositionElement[] m_elementsNeedHideTube2;
		
		[SerializeField]
		private CompositionElement[] m_elementsNeedHideTube3;
		
		/// <summary>
		/// Extra detail sprites, shown only when the grape or moss tool task is rebuilt as already
		/// complete.
		/// </summary>
		[SerializeField]
		private Sprite[] m_machineGrapeDetals;
		
		[SerializeField]
		private Sprite[] m_machineMossDetals;
		#region SPRITES
		/// <summary>
		/// The liquid layer currently shown, so the next mix can fade it out; null until the first
		/// mix appears.
		/// </summary>
		private Sprite m_currentFluid;
		/// <summary>
		/// Number of colours poured so far (0 to 3), saved in GameState as a float so it survives
		/// reloads.
		/// </summary>
		private int m_fluidCounter = 0;
		#endregion
		#endregion

		#region METHODS
		/// <summary>
		/// Used before the final brew and on restore so no mix layer stays over the finished
		/// bottle.
		/// </summary>
		public void HideAllFluidInBulb()
		{
				m_liquidMagenta.Hide();
				m_liquidRed.Hide();
				m_liquidRedMagenta.Hide();
				m_liquidYellow.Hide();
				m_liquidYellowMagenta.Hide();
				m_liquidYellowRed.Hide();
				m_liquidYellowRedMagenta.Hide();
		}
		
		/// <summary>
		/// Picks the mix sprite from m_fluidCounter and the apply flags, then after 0.3 s fades out
		/// the current layer and 0.15 s later fades in the new one. Counter values other than 1, 2
		/// or 3 schedule nothing.
		/// </summary>
		public void ShowFluidInBotle()
		{
				// With one colour, flags are tested in the order magenta, red, yellow and the
				// first set one wins.
				if (m_fluidCounter == 1)
				{
						if (GameState.Has("07_mg_chemistry_apply_magent_fluid"))
						{
								// The nested timer lets the old layer start fading before the new
								// one appears; the same two-step delay is used in every branch
								// below.
								AddTimer(0.3f, (t) =>
								{									
									if (m_currentFluid != null)
									{
											m_currentFluid.FadeOut();	                
									}								
                
									AddTimer(0.15f, (t1) =>
									{
											m_liquidMagenta.Show();
											m_liquidMagenta.FadeIn();
											m_currentFluid = m_liquidMagenta;
                  
											return;
									});
									
									return;
								});
								
								return;
						}
						
						if (GameState.Has("07_mg_chemistry_apply_red_fluid"))
						{
								AddTimer(0.3f, (t) =>
								{
									if (m_currentFluid != null)
									{
											m_currentFluid.FadeOut();	                
									}
                
									AddTimer(0.15f, (t1) =>
									{
											m_liquidRed.Show();
											m_liquidRed.FadeIn();
											m_currentFluid = m_liquidRed;
                  
											return;
									});				
									
									return;
								});				
								
								return;
						}				
						
						if (GameState.Has("07_mg_chemistry_apply_yellow_fluid"))
						{
								AddTimer(0.3f, (t) =>
								{
									if (m_currentFluid != null)
									{
											m_currentFluid.FadeOut();	                
									}
                
									AddTimer(0.15f, (t1) =>
									{
											m_liquidYellow.Show();
											m_liquidYellow.FadeIn();
											m_currentFluid = m_liquidYellow;
                  
											return;
									});				
									
									return;
								});				
								
								return;
						}
						
						return;
				}							
				
				// With two colours the pairs are tested in order; for example pouring red then
				// yellow gives count 2, the first two pairs fail for lack of magenta, and
				// yellow-red is shown.
				if (m_fluidCounter == 2)
				{
						if (GameState.Has("07_mg_chemistry_apply_magent_fluid") && GameState.Has("07_mg_chemistry_apply_red_fluid"))
						{
								AddTimer(0.3f, (t) =>
								{
									if (m_currentFluid != null)
									{
											m_currentFluid.FadeOut();	                
									}
                
									AddTimer(0.15f, (t1) =>
									{
											m_liquidRedMagenta.Show();
											m_liquidRedMagenta.FadeIn();
											m_currentFluid = m_liquidRedMagenta;
                  
											return;
									});												
									
									return;
								});																
								
								return;
						}
						
						if (GameState.Has("07_mg_chemistry_apply_magent_fluid") && GameState.Has("07_mg_chemistry_apply_yellow_fluid"))
						{
								AddTimer(0.3f, (t) =>
								{
									if (m_currentFluid != null)
									{
											m_currentFluid.FadeOut();	                
									}
                
									AddTimer(0.15f, (t1) =>
									{
											m_liquidYellowMagenta.Show();
											m_liquidYellowMagenta.FadeIn();
											m_currentFluid = m_liquidYellowMagenta;
                  
											return;
									});
									
									return;
								});								
												
								return;
						}
						
						if (GameState.Has("07_mg_chemistry_apply_yellow_fluid") && GameState.Has("07_mg_chemistry_apply_red_fluid"))
						{
								AddTimer(0.3f, (t) =>
								{
									if (m_currentFluid != null)
									{
											m_currentFluid.FadeOut();	                
									}
                
									AddTimer(0.15f, (t1) =>
									{
											m_liquidYellowRed.Show();
											m_liquidYellowRed.FadeIn();
											m_currentFluid = m_liquidYellowRed;
                  
											return;
									});
									
									return;
								});
								
								return;
						}

						return;
				}
				
				// With three colours every flag must be set, so no flag test is needed.
				if (m_fluidCounter == 3)
				{
						AddTimer(0.3f, (t) =>
						{
							if (m_currentFluid != null)
							{
									m_currentFluid.FadeOut();	                
							}     				
            
              AddTimer(0.15f, (t1) =>
              {
                  m_liquidYellowRedMagenta.Show();
                  m_liquidYellowRedMagenta.FadeIn();        
                  m_currentFluid = m_liquidYellowRedMagenta;
                
                  return;
              });
							
							return;
						});				
						
						return;
				}
				
				return;
		}
		
		/// <summary>
		/// Sets the location the scene returns to and clears readyToPlay before Start runs.
		/// </summary>
		public override void Awake()
		{
				base.Awake();
		
				m_returnLocationID = "07_orangery";
				readyToPlay = false;
		}
    
    public override void Start()
    {
				base.Start();

				// Swaps the minigame panel for the inventory so ingredient tools can be dragged
				// onto zones.
				MinigamePanel.Hide();
				InventoryPanel.Show();
        #region DEMO_HELPER
        // Click tips for the bottle target and the three machines.
        ShowTipOnClick(m_zoneApplyBulbe, "07_mg_chem_colb");
        ShowTipOnClick(m_zoneDevice1, "07_mg_chem_press");
        ShowTipOnClick(m_zoneDevice2, "07_mg_chem_mixer");
        ShowTipOnClick(m_zoneDevice3, "07_mg_chem_steemer");
        #endregion
    
        #region HIDE_BEGIN
        // Everything from later stages starts hidden; the restore blocks below show what saved
        // progress calls for.
        m_botle.Hide();
        m_botleLiquid.Hide();
        m_zoneHandle.Hide();
        m_zoneTakeBulbe.Hide();
        HideAllFluidInBulb();
	    
        if (GameState.Has("07_mg_chemistry_fluids_count"))
        {
            // The count is stored as a float, so it is read back through float to int; a saved 2.0
            // gives 2.
            m_fluidCounter = (int)((float)GameState.Get("07_mg_chemistry_fluids_count"));
        }
    
        // After the brew the bulb layers stay hidden, because the restore block below shows the
        // finished bottle instead.
        if (!GameState.Has("07_mg_chemistry_green_fluid_created"))
        {
            ShowFluidInBotle();
        }
        #endregion
        
        #region HANDLE
        // Pulling the handle hides the bulb liquid, plays the brew and records it; the take-bottle
        // zone is shown at once while the blocker stops other input until the animation's
        // onFinish.
        AddTriggerTask(m_zoneHandle, (task) => 
        {
            if (!task.complete)
            {
                m_inputBlocker.Show();
                HideAllFluidInBulb();
                m_animFinalAnim.ShowAndPlay();
                m_zoneTakeBulbe.Show();
                PlaySound("07/07_mg_chemistry/cook_elexir");
                // With this flag set, a later Start goes through the restore block below rather
                // than showing the bulb mix.
                GameState.Set("07_mg_chemistry_green_fluid_created", true);
                m_botle.Hide();
                m_botleLiquid.Hide();
                m_handle.Hide();
                m_zoneHandle.Hide();
            }
        }, Cursor.Type.HandAnimated);
        
        // Restores the post-brew layout: the animation is stopped and rewound, then hidden, and
        // the static bottle, liquid and handle images are shown in its place.
        if (GameState.Has("07_mg_chemistry_green_fluid_created"))
        {
            HideAllFluidInBulb();
            m_animFinalAnim.Show();
            
            m_animFinalAnim.Stop();
            m_animFinalAnim.Rewind();
            
            m_zoneHandle.Hide();
            m_botle.Show();
            m_botleLiquid.Show();
            m_animFinalAnim.Hide();
            m_handle.Show();

            m_zoneTakeBulbe.Show();
        }
        #endregion     
    
        #region TAKE_BULB
        // Taking the finished bottle hides its images; the found-tool flow then ends the scene
        // through OnToolFoundFinish.
        AddFindToolTask("07_bottle_accelerator_growth", m_zoneTakeBulbe, (task) => 
        {
			MinigamePanel.Hide();
			InventoryPanel.Show();
            m_botle.Hide();
            m_botleLiquid.Hide();
    			
			if (!task.complete)
			{
				GameState.Set("07_take_bottle_full", true);
			}
        });
        #endregion 
	    
        #region PURING
        // Tubes stay hidden until a machine animation finishes or a restored tool task reveals
        // them.
        m_zoneTube3.Hide();
        m_zoneTube2.Hide();
        m_zoneTube1.Hide();
    
        // Each pour plays its animation, hides its tube so it cannot be poured again, sets its
        // colour flag, then bumps and saves the count before ShowFluidInBotle reads both.
        AddTriggerTask(m_zoneTube1, (task) => 
        {
            if (!task.complete)
            {
                m_animPuringRed.Play();
                PlaySound("07/07_mg_chemistry/pour_from_tube");
                m_zoneTube1.Hide();
                GameState.Set("07_mg_chemistry_apply_red_fluid", true); 
                m_fluidCounter += 1;   
			    GameState.Set("07_mg_chemistry_fluids_count", (float)m_fluidCounter);
                ShowFluidInBotle();       
            }        
        }, Cursor.Type.HandAnimated);
        
        AddTriggerTask(m_zoneTube2, (task) => 
        {
            if (!task.complete)
            {
                m_animPuringYellow.Play();
                PlaySound("07/07_mg_chemistry/pour_from_tube");
                m_zoneTube2.Hide();
                GameState.Set("07_mg_chemistry_apply_yellow_fluid", true); 
                m_fluidCounter += 1;         
			    GameState.Set("07_mg_chemistry_fluids_count", (float)m_fluidCounter);
                ShowFluidInBotle();   
            }        
        }, Cursor.Type.HandAnimated);
        
        AddTriggerTask(m_zoneTube3, (task) =>
        {        
            if (!task.complete)
            {
                m_animPuringMagenta.Play();
                PlaySound("07/07_mg_chemistry/pour_from_tube");
                m_zoneTube3.Hide();
                GameState.Set("07_mg_chemistry_apply_magent_fluid", true);        
                m_fluidCounter += 1;
			    GameState.Set("07_mg_chemistry_fluids_count", (float)m_fluidCounter);
                ShowFluidInBotle();   
            }
        }, Cursor.Type.HandAnimated);
        #endregion
    
        #region ANIMATIONS    
        // The brew animation must stay hidden until the handle is pulled; its onFinish shows the
        // end-state images and removes the input blocker set by the handle.
        m_animFinalAnim.Stop();
        m_animFinalAnim.Hide();
        m_animFinalAnim.onFinish = (_) =>
        {
            m_botle.Show();
            m_botleLiquid.Show();
            m_animFinalAnim.Hide();
            m_handle.Show();
			
			      m_inputBlocker.Hide();
        };
    
        m_animMachineFlower.Stop();
        // Flowers lead to the magenta tube, grapes to red, moss to yellow.
        m_animMachineFlower.onFinish = (_) =>     
        {
            foreach (var e in m_elementsNeedHideTube3)
            {
                e.Hide();
            }

            m_animPuringMagenta.Show();      
            m_zoneTube3.Show();
        };
        
        m_animMachineGrape.Stop();
        m_animMachineGrape.onFinish = (_) =>
        {
            foreach (var e in m_elementsNeedHideTube1)
            {
                e.Hide();
            }

            m_animPuringRed.Show();      
            m_zoneTube1.Show();
        };
        
        m_animMachineMoss.Stop();
        m_animMachineMoss.onFinish = (_) =>
        {
            foreach (var e in m_elementsNeedHideTube2)
            {
                e.Hide();
            }

            m_animPuringYellow.Show();      
            m_zoneTube2.Show();
        };
    
        m_animPuringMagenta.Stop();
        m_animPuringMagenta.Hide();
        // The pour animations start hidden; a machine's onFinish or a restored tool task shows
        // them.
        m_animPuringMagenta.onFinish = (_) =>
        {
            GameState.Set("07_mg_magenta_used", true)   ;         
            
            // Whichever colour finishes last, with the bottle already inserted, reveals the
            // handle.
            if (GameState.Has("07_mg_red_used") && GameState.Has("07_mg_yellow_used") && GameState.Has("07_bulbe_inserted"))
            {
                m_zoneHandle.Show();
            }
        };

        m_animPuringRed.Stop();
        m_animPuringRed.Hide();
        m_animPuringRed.onFinish = (_) =>
        {
            GameState.Set("07_mg_red_used", true)   ;         
            
            if (GameState.Has("07_mg_magenta_used") && GameState.Has("07_mg_yellow_used") && GameState.Has("07_bulbe_inserted"))
            {
                m_zoneHandle.Show();
            }
        };
    
        m_animPuringYellow.Stop();
        m_animPuringYellow.Hide();
        m_animPuringYellow.onFinish = (_) =>
        {
            GameState.Set("07_mg_yellow_used", true)   ;         
            
            if (GameState.Has("07_mg_magenta_used") && GameState.Has("07_mg_red_used") && GameState.Has("07_bulbe_inserted"))
            {
                m_zoneHandle.Show();
            }
        };
    
        // On restore the pour animations do not play, so their onFinish never runs; these blocks
        // rewind them and set the "used" flags directly, then apply the same handle check.
        if (GameState.Has("07_mg_chemistry_apply_red_fluid"))
        {
            m_zoneTube1.Hide();
            m_animPuringRed.Rewind();
            GameState.Set("07_mg_red_used", true)   ;
            
            if (GameState.Has("07_mg_magenta_used") && GameState.Has("07_mg_yellow_used") && GameState.Has("07_bulbe_inserted"))
            {
                m_zoneHandle.Show();
            }
        }
        
        if (GameState.Has("07_mg_chemistry_apply_yellow_fluid"))
        {
            m_animPuringYellow.Rewind();
            GameState.Set("07_mg_yellow_used", true)   ;    
            
            if (GameState.Has("07_mg_magenta_used") && GameState.Has("07_mg_red_used") && GameState.Has("07_bulbe_inserted"))
            {
                m_zoneHandle.Show();
            }     
           
            m_zoneTube2.Hide();
        }
        
        if (GameState.Has("07_mg_chemistry_apply_magent_fluid"))
        {
            m_animPuringMagenta.Rewind();
            GameState.Set("07_mg_magenta_used", true)   ;           
            
            if (GameState.Has("07_mg_red_used") && GameState.Has("07_mg_yellow_used") && GameState.Has("07_bulbe_inserted"))
            {
                m_zoneHandle.Show();
            }
            
            m_zoneTube3.Hide();
        }
        
        // Panels are set again after the restore work.
        InventoryPanel.Show();
        MinigamePanel.Hide();
        #endregion
    
        #region TOOL_USING
        // When task.complete is false, the machine animation plays and its onFinish reveals the
        // tube; otherwise the end state is rebuilt at once, leaving the tube hidden if its colour
        // was already poured.
        AddApplyToolTask("07_moss_green", m_zoneDevice2, (task) =>
        {
            if (!task.complete)
            {
                m_animMachineMoss.Play();
                PlaySound("07/07_mg_chemistry/blender");
            }
            else
            {
                m_animMachineMoss.Rewind();
    
                foreach (var e in m_elementsNeedHideTube2)
                {
                    e.Hide();
                }
    
                m_animPuringYellow.Show();
    
                if (!GameState.Has("07_mg_chemistry_apply_yellow_fluid"))
                {
                    m_zoneTube2.Show();
                }
    
                foreach (var d in m_machineMossDetals)
                {
                    d.Show();
                }
            }
            
            // The inserted flag and hiding the device run in both branches, so a restored task
            // also cannot be applied again.
            GameState.Set("07_moss_inserted", true);
            m_zoneDevice2.Hide();
        }, false);
    
        // Same pattern for flowers and the magenta tube; there is no detail-sprite array for this
        // machine.
        AddApplyToolTask("07_blue_flowers", m_zoneDevice3, (task) =>
        {
            if (!task.complete)
            {
                m_animMachineFlower.Play();
                PlaySound("07/07_mg_chemistry/steem_mashine");
            }
            else
            {
                m_animMachineFlower.Rewind();
    
                foreach (var e in m_elementsNeedHideTube3)
                {
                    e.Hide();
                }
    
                m_animPuringMagenta.Show();
    
                if (!GameState.Has("07_mg_chemistry_apply_magent_fluid"))
                {
                    m_zoneTube3.Show();
                }
            }
            
            GameState.Set("07_flowers_inserted", true);
            m_zoneDevice3.Hide();
        }, false);
            
        // Same pattern for berries and the red tube, plus the grape detail sprites on restore.
        AddApplyToolTask("07_red_berries", m_zoneDevice1, (task) =>
        {
            if (!task.complete)
            {
                m_animMachineGrape.Play();
                PlaySound("07/07_mg_chemistry/press_juice");
            }
            else
            {
                m_animMachineGrape.Rewind();
    
                foreach (var e in m_elementsNeedHideTube1)
                {
                    e.Hide();
                }
    
                m_animPuringRed.Show();
    
                if (!GameState.Has("07_mg_chemistry_apply_red_fluid"))
                {
                    m_zoneTube1.Show();
                }
    
                foreach (var d in m_machineGrapeDetals)
                {
                    d.Show();
                }
            }
            
            GameState.Set("07_grape_inserted", true);
            m_zoneDevice1.Hide();
        }, false);
    
        // The bottle handler ignores task.complete, so on restore it also sets the flag, checks
        // the handle and shows the empty bottle.
        AddApplyToolTask("07_empty_bottle", m_zoneApplyBulbe, (task) =>
        {
			PlaySound("07/07_mg_chemistry/apply_tool_botle");    
            GameState.Set("07_bulbe_inserted", true);
            
            // If all three colours were poured before the bottle arrived, the bottle is what
            // reveals the handle.
            if (GameState.Has("07_mg_red_used") && GameState.Has("07_mg_yellow_used") && GameState.Has("07_mg_magenta_used"))
            {
                m_zoneHandle.Show();
            }
            
            m_botle.Show();
            m_zoneApplyBulbe.Hide();
        }, false);
        #endregion
    }
    
    /// <summary>
    /// Finishing the found-tool flow, which the take-bottle task starts, ends the minigame.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        OnComplete();
    }
    #endregion
}
