/*
 * Runs the elevator room, where the player finds a shovel, drags six waterpipe pieces onto a
 * target zone and applies a saw. With all six pieces placed and the saw used, the correct water
 * animation starts and StartGear runs; StartGear opens the elevator zoom only once the gears from
 * the gear zoom are used. Progress lives in GameState flags and a float count of placed pieces.
 * Start rebuilds the scene from that state through AddDelegateToWaterpipeLayer and ValidateLayers,
 * and ValidateLayers runs again after every successful drop and every closed zoom.
 */
using UnityEngine;

public class Scene_108_elevator : QuestScene {
    const string LVL_103_CATACOMB = "103_catacomb";
    const string LVL_Z_GEAR = "108_zoom_gear";
    const string LVL_Z_ELEVATOR = "108_zoom_elevator";

    const string T_SHOVEL = "108_shovel";
    const string T_GEARS = "105_gears";
    const string T_SAW = "107_saw";
    const string T_HEART = "101_heart";
    
    const string TIP_SAW = "108_click_on_barling";
    const string TIP_ON_ROBOT_CRACKED = "108_on_robot_cracked";
    const string TIP_WATERPIPE_TARGET_PLACE = "108_click_on_chute_place";
    const string TIP_LIFT = "108_click_on_lift";

    const string GS_108_ROBOT_CRACKED = "108_robot_crached";
    const string GS_108_WATERPIPE_ELEMENTS_READY = "108_waterpipe_elements_ready";
    /// <summary>
    /// Joined with a sprite name, so a sprite named pipe gives 108_waterpipe_element_pipe_moved;
    /// there is one flag per piece, so pieces moved earlier stay hidden on reload.
    /// </summary>
    const string GS_108_MOVED_WATERPIPE_PREFIX = "108_waterpipe_element_";
    const string GS_108_MOVED_WATERPIPE_SUFIX = "_moved";
    /// <summary>
    /// Same key as in Scene_108_zoom_gear, which reads it to choose how its gear animation ends.
    /// </summary>
    const string GS_108_WATER_NORMAL_ALREADY_STARDED = "108_water_normal_already_started";
    const string GS_108_GEAR_ALREADY_STARTED = "108_gear_already_started";

    const float TIME_TO_MOVE_HOME = 0.3f;
    const float TIME_WAIT_BEFORE_MOVE_HOME = 0.0f;
    
    /// <summary>
    /// An optional child looked up under each pipe layer and sprite; it is shown and hidden
    /// together with its parent.
    /// </summary>
    const string WATERPIPE_SHADOW_OBJECT_NAME = "shadow";
    const float WATERPIPE_ELEMENT_SHADOW_FADING_RADIUS = 50;
    
    const float WATERPIPE_ELEMENT_SHINING_MAX = 0;
    const float WATERPIPE_ELEMENT_SHINING_MIN = 0;
    const float WATERPIPE_SHINING_PERIOD = 0.5f;

    const string S_MAIN_ELEVATOR = "108/108_main_elevator";
    const string S_MAIN_GEAR_START = "108/108_main_gear_start";
    const string S_MAIN_IDLE = "108/108_main_idle";
    const string S_MAIN_SAW_APPLYING = "108/108_main_saw_allying";
    const string S_MAIN_WATER_CORRECT_IDLE = "108/108_main_water_correct_idle";
    const string S_MAIN_WATER_CORRECT_START = "108/108_main_water_correct_start";
    const string S_MAIN_WATERFLOW_IDLE = "108/108_main_waterflow_idle";
    const string S_ROBOT = "108/108_main_bronelom";

    [SerializeField]
    ActiveZone m_portalBack;
    [SerializeField]
    ActiveZone m_zoneApplySaw;
    [SerializeField]
    ActiveZone m_zoneFindShovel;
    [SerializeField]
    ActiveZone m_zoneWaterpipeElementsResponder;
    [SerializeField]
    ActiveZone m_zoneZoomElevator;
    [SerializeField]
    ActiveZone m_zoneZoomGear;
    [SerializeField]
    ActiveZone m_zoneTipLift;

    [SerializeField]
    Sprite m_layerShovel;
    [SerializeField]
    Sprite m_layerWaterpipe1;
    [SerializeField]
    Sprite m_layerWaterpipe2;
    [SerializeField]
    Sprite m_layerWaterpipe3;
    [SerializeField]
    Sprite m_layerWaterpipe4;
    [SerializeField]
    Sprite m_layerWaterpipe5;
    [SerializeField]
    Sprite m_layerWaterpipe6;

    [SerializeField]
    CompositionElement m_layerRoundOnStart;
    /// <summary>
    /// ValidateLayers shows entries 0 to N-1 for N placed pieces below six, so with five placed
    /// this array needs at least five entries or the indexing throws.
    /// </summary>
    [SerializeField]
    CompositionElement[] m_layersOfWaterpipe;
    /// <summary>
    /// Destroyed from the saw callback and again from ValidateLayers, so every loop over this array
    /// null-checks its entries.
    /// </summary>
    [SerializeField] 
    CompositionElement[] m_layersWithWaterOnSawApplying;
    [SerializeField]
    CompositionSequence m_layerHeart;
    [SerializeField]
    CompositionSequence m_animElevator;
    [SerializeField]
    CompositionSequence m_animGearIdleCorrect;
    [SerializeField]
    CompositionSequence m_animGearIdleWrong;
    [SerializeField]
    CompositionSequence m_animGearStart;
    [SerializeField]
    CompositionSequence m_animRobotBroke;
    [SerializeField]
    CompositionSequence m_animSawAllying;
    [SerializeField]
    CompositionSequence m_animWaterCorrectIdle;
    [SerializeField]
    CompositionSequence m_animWaterCorrectStart;
    [SerializeField]
    CompositionSequence m_animWaterflowIdle;
    [SerializeField]
    CompositionSequence m_animGearMediator;

    public override void Awake() {
        base.Awake();

        CreateZoomLink(m_zoneZoomGear, LVL_Z_GEAR);
        CreateZoomLink(m_zoneZoomElevator, LVL_Z_ELEVATOR);
        CreateLevelLink(m_portalBack, LVL_103_CATACOMB, Cursor.Type.MoveDown, true);
        // The elevator zoom stays hidden until StartGear or ValidateLayers finds the gears used.
        m_zoneZoomElevator.Hide();

        // Stop plus the Rewind(false)/Rewind(true) pair holds the animation still instead of
        // playing it; the same pair is used in the replay branches below to show a past action
        // without playing it.
        m_animElevator.Stop();
        m_animElevator.Rewind(false);
        m_animElevator.Rewind(true);
        
        m_animGearIdleCorrect.StopAndHide();
        m_animGearIdleWrong.Stop();
        m_animGearStart.Stop();
        m_animSawAllying.Stop();

        m_animWaterCorrectIdle.StopAndHide();
        m_animWaterCorrectStart.StopAndHide();
        m_animWaterflowIdle.StopAndHide();
        m_layerRoundOnStart.Show();
        m_animRobotBroke.Stop();
        // All pipe layers and their shadows start hidden; ValidateLayers then shows as many as
        // GameState counts as placed.
        foreach(CompositionElement waterpipeLayer in m_layersOfWaterpipe) {
			waterpipeLayer.Hide();
			if(waterpipeLayer.GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false) != null) {
				waterpipeLayer.GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false).GetComponent<CompositionElement>().Hide();
			}
        }
    } 
    
    public override void Start() {
        base.Start();
        AudioSystem.PlayInternoise(S_MAIN_IDLE);
        AudioSystem.PlayMusic("episode_4");

        #region register mini-quest infos
        // Each hint state here must match the one passed to AddDelegateToWaterpipeLayer below,
        // which sets it true when that piece is dropped on the target.
        GlobalHint.RegisterMiniQuestInfo(name, m_layerWaterpipe1.name, "108_waterpipe1_ready_to_hint", false);
        GlobalHint.RegisterMiniQuestInfo(name, m_layerWaterpipe2.name, "108_waterpipe2_ready_to_hint", false);
        GlobalHint.RegisterMiniQuestInfo(name, m_layerWaterpipe3.name, "108_waterpipe3_ready_to_hint", false);
        GlobalHint.RegisterMiniQuestInfo(name, m_layerWaterpipe4.name, "108_waterpipe4_ready_to_hint", false);
        GlobalHint.RegisterMiniQuestInfo(name, m_layerWaterpipe5.name, "108_waterpipe5_ready_to_hint", false);
        GlobalHint.RegisterMiniQuestInfo(name, m_layerWaterpipe6.name, "108_waterpipe6_ready_to_hint", false);
        #endregion
        
        m_zoneWaterpipeElementsResponder.cursor = Cursor.Type.Zoom;
        ShowTipOnClick(m_zoneWaterpipeElementsResponder, TIP_WATERPIPE_TARGET_PLACE);
        ShowTipOnClick(m_zoneTipLift, TIP_LIFT);
        AddDelegateToWaterpipeLayer(m_layerWaterpipe1, "108_waterpipe1_ready_to_hint");
        AddDelegateToWaterpipeLayer(m_layerWaterpipe2, "108_waterpipe2_ready_to_hint");
        AddDelegateToWaterpipeLayer(m_layerWaterpipe3, "108_waterpipe3_ready_to_hint");
        AddDelegateToWaterpipeLayer(m_layerWaterpipe4, "108_waterpipe4_ready_to_hint");
        AddDelegateToWaterpipeLayer(m_layerWaterpipe5, "108_waterpipe5_ready_to_hint");
        AddDelegateToWaterpipeLayer(m_layerWaterpipe6, "108_waterpipe6_ready_to_hint");

#region Шорох и шедевр
        #region shovel
        
        AddFindToolTask(T_SHOVEL, m_layerShovel.gameObject, m_zoneFindShovel);
        #endregion
        
        #region saw
        // With task.complete false the saw was just applied and the animations play; with it true
        // the saw was used earlier and the end state is set up at once. In both modes, six or more
        // placed pieces lead to correct water and StartGear, while fewer leave the waterflow idle
        // loop running.
        AddApplyToolTask(T_SAW, m_zoneApplySaw, task => { 
            m_zoneApplySaw.Hide();
            if (!task.complete)
            {
                if ((float)GameState.Get(GS_108_WATERPIPE_ELEMENTS_READY, 0.0f) >= 6) {
                    foreach (CompositionElement layer in m_layersWithWaterOnSawApplying) {
                        if (layer != null) {
                            layer.Destroy();
                        }
                    }
                    // Water setup waits for the saw animation to end. The SetIfNot branch plays
                    // the water start animation first and then the idle loop; the other branch
                    // goes straight to the idle loop and StartGear.
                    m_animSawAllying.onFinish += anim => {
                        if (GameState.SetIfNot(GS_108_WATER_NORMAL_ALREADY_STARDED, true)) {
                            m_animWaterCorrectStart.onFinish += animWaterCorrectStart => {
                                m_animWaterCorrectStart.Hide ();
                                PlaySound("108/work", true);
                                m_animWaterCorrectIdle.ShowAndPlay ();
								PlaySound(S_MAIN_WATER_CORRECT_IDLE, true);
                                StartGear ();
                            };
                            m_animWaterCorrectStart.ShowAndPlay ();
							PlaySound(S_MAIN_WATER_CORRECT_START, false);
                        }
                        else {
							m_animWaterCorrectStart.Hide ();
							PlaySound("108/work", true);
							m_animWaterCorrectIdle.ShowAndPlay ();
							PlaySound(S_MAIN_WATER_CORRECT_IDLE, true);
							StartGear ();
                        }
                    };
                    m_animSawAllying.Play();
					PlaySound(S_MAIN_SAW_APPLYING, false);
                } 
                else {
					// Fewer than six pieces: the saw still plays, but the scene settles into the
					// wrong waterflow loop. When the sixth piece is dropped later, ValidateLayers
					// sees the saw used and starts the correct water.
					PlaySoundAt("108/wood_fall", 1f);
                    m_animSawAllying.onFinish += anim => {
                        m_animWaterflowIdle.ShowAndPlay ();
						PlaySound(S_MAIN_WATERFLOW_IDLE, true);
                    };
                    m_animSawAllying.Play();
					PlaySound(S_MAIN_SAW_APPLYING, false);
                }
            }
            else
            {
            	// Replay: the saw animation is put in its rewound state and the water is set up
            	// right away, without waiting for onFinish.
            	m_animSawAllying.Rewind(false);
            	m_animSawAllying.Rewind(true);
				if ((float)GameState.Get(GS_108_WATERPIPE_ELEMENTS_READY, 0.0f) >= 6) {
					foreach (CompositionElement layer in m_layersWithWaterOnSawApplying) {
						if (layer != null) {
							layer.Destroy();
						}
					}
					if (GameState.SetIfNot(GS_108_WATER_NORMAL_ALREADY_STARDED, true)) {
						m_animWaterCorrectStart.onFinish += animWaterCorrectStart => {
							m_animWaterCorrectStart.Hide ();
							PlaySound("108/work", true);
							m_animWaterCorrectIdle.ShowAndPlay ();
							PlaySound(S_MAIN_WATER_CORRECT_IDLE, true);
							StartGear ();
						};
						m_animWaterCorrectStart.ShowAndPlay ();
						PlaySound(S_MAIN_WATER_CORRECT_START, false);
					}
					else {
						m_animWaterCorrectStart.Hide ();
						PlaySound("108/work", true);
						m_animWaterCorrectIdle.ShowAndPlay ();
						PlaySound(S_MAIN_WATER_CORRECT_IDLE, true);
						StartGear ();
					}
				} else {
					m_animWaterflowIdle.ShowAndPlay ();
					PlaySound(S_MAIN_WATERFLOW_IDLE, true);
				}
            }
        }, TIP_SAW);
        #endregion
#endregion
        ValidateLayers();
    }

	/// <summary>
	/// Called once the correct water runs. Without the gears used, only the wrong idle plays. With
	/// them, the elevator zoom opens, the lift tip zone goes away and the correct idle replaces the
	/// wrong one. The gear start animation and sound play on the SetIfNot branch; otherwise it is
	/// rewound.
	/// </summary>
	void StartGear() {
		if (!Tools.AlreadyBeenUsed(T_GEARS)) {
			m_animGearIdleWrong.ShowAndPlay();
		}
		else {
			m_zoneZoomElevator.Show();
			m_zoneTipLift.Hide();
			m_animGearIdleWrong.StopAndHide ();
			m_animGearIdleCorrect.ShowAndPlay();
			if (GameState.SetIfNot (GS_108_GEAR_ALREADY_STARTED, true)) {
				m_animGearStart.Play ();
				PlaySound (S_MAIN_GEAR_START, false);
			}
			else {
				m_animGearStart.Rewind (false);
				m_animGearStart.Rewind (true);
			}
		}
	}
    
    /// <summary>
    /// Заметка на будущее: Реагировать на закрытие зума надо покрывать виртуальной функцией OnZoomClose в текущей сцене 
    /// </summary>
    /// <param name="zoom">Закрытый зум</param>
    public override void OnZoomClose(ZoomScene zoom) {
        base.OnZoomClose(zoom);
        // Re-reading state here picks up changes made inside a zoom, such as gears applied in the
        // gear zoom or the heart flag set in the elevator zoom.
        ValidateLayers();
    }

    /// <summary>
    /// Runs from Start, after each closed zoom and after each placed piece, so it sets visibility
    /// from state each time. The water start animation is gated by the same flag as in the saw
    /// callback.
    /// </summary>
    public void ValidateLayers() {
        #region guilty grinding anim
        if (Tools.AlreadyBeenUsed(T_GEARS)) {
            m_animGearMediator.Show();
            m_animGearMediator.GetComponent<MeshRenderer>().enabled = true;
        }
        #endregion
        #region heart anim 
            // Same string as Scene_108_zoom_elevator.GS_HEART_ALREADY_USED, which is set when the
            // heart is inserted there.
            m_layerHeart.visible = GameState.Has("108_heart_already_used");
        #endregion
        #region waterpipe elements  

        if ((float) GameState.Get(GS_108_WATERPIPE_ELEMENTS_READY, 0.0f) >= 6) {
            m_zoneWaterpipeElementsResponder.Hide();
            foreach (CompositionElement layer in m_layersWithWaterOnSawApplying) {
                if (layer != null) {
                    layer.Destroy();
                }
            }
            // If the saw is also used, the start layer and the wrong waterflow give way to the
            // correct water and StartGear; without the saw, all pipe layers stay shown as placed.
            if (Tools.AlreadyBeenUsed(T_SAW)) {
                if (Tools.AlreadyBeenUsed(T_GEARS)) {
                    m_zoneZoomElevator.Show();
                    m_zoneTipLift.Hide();
                }
                m_layerRoundOnStart.Hide();
                m_animWaterflowIdle.Hide();
                if (GameState.SetIfNot(GS_108_WATER_NORMAL_ALREADY_STARDED, true)) {
                    m_animWaterCorrectStart.onFinish += animWaterCorrectStart => {
                        m_animWaterCorrectStart.Hide();
                        m_animWaterCorrectIdle.ShowAndPlay();
						PlaySound(S_MAIN_WATER_CORRECT_IDLE, true);
                        StartGear();
                    };
                    m_animWaterCorrectStart.ShowAndPlay();
					PlaySound(S_MAIN_WATER_CORRECT_START, false);
                }
                else {
                    m_animWaterCorrectStart.Hide();
                    m_animWaterCorrectIdle.ShowAndPlay();
					PlaySound(S_MAIN_WATER_CORRECT_IDLE, true);
                    StartGear();
                }
            }
            else {
                foreach(CompositionElement waterpipeLayer in m_layersOfWaterpipe) {
                    waterpipeLayer.Show();
                    if(waterpipeLayer.GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false) != null) {
                        waterpipeLayer.GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false).GetComponent<CompositionElement>().Show();
                    }
                }
            }
            
        }
        else {
            // Shows the first N pipe layers for N placed pieces; with a count of 3, entries 0, 1
            // and 2 and their shadows are shown. The int index is compared to the float count on
            // each pass.
            for (int i = 0; i < (float)GameState.Get(GS_108_WATERPIPE_ELEMENTS_READY, 0.0f); i++) {
                m_layersOfWaterpipe[i].Show();
                if(m_layersOfWaterpipe[i].GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false) != null) {
                    m_layersOfWaterpipe[i].GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false).GetComponent<CompositionElement>().Show();
                }
            }
        }
        #endregion
    }

    /// <summary>
    ///     Используя делегат(ы), заставляем найти какой-то материал вокруг нас и т.д.
    /// </summary>
    /// <param name="layer">Ссылка на спрайт, который соответствует определенному элементу квеста, найденному вокруг экрана.</param>
    void AddDelegateToWaterpipeLayer(Sprite layer, string hintState) {
        // A piece moved in an earlier session is hidden with its shadow and gets no drag handler.
        if (GameState.Has(GS_108_MOVED_WATERPIPE_PREFIX + layer.name + GS_108_MOVED_WATERPIPE_SUFIX)) {
            layer.Hide();
            if(layer.GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false) != null) {
                layer.GetChild(WATERPIPE_SHADOW_OBJECT_NAME, false).GetComponent<Sprite>().Hide();
            }
        }
        else {
			// Pressing the sprite starts a drag of it. On release the drop point takes the target
			// zone's own z, so only x and y decide whether it falls inside the zone collider's
			// bounds.
			layer.onMouseDown += responder => {
				App.DragItem (layer, onDragFinish => {
					var hitPoint = new Vector3 (onDragFinish.x, onDragFinish.y, m_zoneWaterpipeElementsResponder.z);
					if (m_zoneWaterpipeElementsResponder.collider.bounds.Contains (hitPoint)) {
						// A hit sets the hint state and the per-piece moved flag and adds 1 to the
						// count (five becomes six). It then hides the piece and reruns
						// ValidateLayers, which can start the water, and returns true; a miss
						// shows the placement tip and returns false.
						GameState.Set (hintState, true);
						GameState.Set (GS_108_MOVED_WATERPIPE_PREFIX + layer.name + GS_108_MOVED_WATERPIPE_SUFIX, true);
						GameState.Set (GS_108_WATERPIPE_ELEMENTS_READY, (float)GameState.Get (GS_108_WATERPIPE_ELEMENTS_READY, 0.0f) + 1.0f);
						PlaySound ("108/108_on_use_waterpipe_element", false);
						layer.Hide ();
						var layerShadow = layer.GetChild (WATERPIPE_SHADOW_OBJECT_NAME, false);
						if (layerShadow) {
							layerShadow.GetComponent<Sprite> ().Hide ();
						}
						ValidateLayers ();
						return true;
					} else {
						ShowTip (TIP_WATERPIPE_TARGET_PLACE);
						return false;
					}
				}
				             , onDragAbort => {
					// An aborted drag shows the same placement tip as a miss.
					ShowTip (TIP_WATERPIPE_TARGET_PLACE);
				}
				);
			};
        }
	}
}
