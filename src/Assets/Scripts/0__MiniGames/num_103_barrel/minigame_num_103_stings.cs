/*
 * Runs a minigame in which a gear travels a path past stings that pop in and out, and reaching the
 * end without a hit wins. The key must be applied first, which opens the door, starts the stings'
 * random cycles and swaps the inventory panel for the minigame panel. The start button sends the
 * gear from its start, and the gear's callbacks drive the sounds. A win and OnSkip share one
 * ending: stings pushed in, WinAnim, a completion flag named after this object, and a return to
 * the catacomb after 0.8 s.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Actions;

public class minigame_num_103_stings : MinigameScene {

	/// <summary>
	/// These are the local x positions the two door halves slide to in WinAnim; y and z keep their
	/// current values.
	/// </summary>
	public const float m_door1Y = -261f;
	public const float m_door2Y = 816f;

	//Players on the scene
	[SerializeField]
	MG_Tools.PathVector3 m_path;
	[SerializeField]
	Button m_startButton;
	[SerializeField]
	num_mg103_gear m_gearWalker;
	[SerializeField]
	List<num_mg103_sting> m_stings;
	[SerializeField]
	CompositionSequence m_animationDoorOpen;
	[SerializeField]
	ActiveZone m_zoneBlocker;
    [SerializeField]
    ActiveZone m_zoneApplyKey;
    [SerializeField]
    private Sprite m_doorPart1;
    [SerializeField]
    private Sprite m_doorPart2;
    [SerializeField] private GameElement[] m_upMoveObjects;
    [SerializeField] private GameElement[] m_downMoveObjects;
    [SerializeField] private Sprite m_gear2;
    [SerializeField] private Sprite m_gear3;

    #region Sounds
    /// <summary>
    /// This is set while the gear-moving sound plays, so the per-step onGearMoving callback starts
    /// at most one copy; it is cleared when that sound finishes.
    /// </summary>
    private bool m_movingSoundPlying = false;
    #endregion

    #region MonoBehaviour

    public override void Awake () {
		base.Awake ();

        m_returnLocationID = "103_catacomb";
    }

    /// <summary>
    /// Every motion lasts 0.5 s: each up object moves 500 units up, each down object moves 500
    /// down, and the gears make a full turn, with gear2 turning opposite to the other two.
    /// </summary>
    public void WinAnim()
    {
        PlaySound("103/103_mg_stings/final_opening_door");
        m_doorPart1.RunAction(Actions.LocalMoveTo.Create(0.5f,new Vector3(m_door1Y,m_doorPart1.transform.localPosition.y,m_doorPart1.transform.localPosition.z)));
        m_doorPart2.RunAction(Actions.LocalMoveTo.Create(0.5f,new Vector3(m_door2Y,m_doorPart2.transform.localPosition.y,m_doorPart2.transform.localPosition.z)));
        foreach (var VARIABLE in m_upMoveObjects)
        {
            VARIABLE.RunAction(Actions.MoveBy.Create(0.5f, new Vector3(0,500,0)));
        }
        foreach (var VARIABLE in m_downMoveObjects)
        {
            VARIABLE.RunAction(Actions.MoveBy.Create(0.5f, new Vector3(0,-500,0)));
        }
        m_gearWalker.RunAction(Actions.RotateBy.Create(0.5f,360));
        m_gear2.RunAction(Actions.RotateBy.Create(0.5f,-360));
        m_gear3.RunAction(Actions.RotateBy.Create(0.5f,360));
    }

	public override void Start () {
		base.Start ();
		// It stays false until the key is applied in the task below.
		readyToPlay = false;

        m_gearWalker.OnMoveFinish = (num_mg103_gear tGear) =>{
			// OnMoveFinish fires only when the gear reaches its last path point, and a zero
			// counter means no sting was hit on this run.
			if(tGear.colusionCounter == 0){
				Debug.Log ("Win!!!");
				Debug.Log (m_stings.Count);
				foreach (num_mg103_sting item in m_stings) {
					item.PushIn ();
				}
                WinAnim();

                GameState.SetIfNot(name + "_complete", true);
                AddTimer(0.8f, (timer) => { App.LoadLevel("103_catacomb"); });
            }
        };
        m_gearWalker.onGearMoving = (() =>{
            if(!m_movingSoundPlying)
            {
                m_movingSoundPlying = true;
                PlaySound("103/103_mg_stings/gear_moving_loop").onFinish = ((item) =>{
                    m_movingSoundPlying = false;
                });
            }
	        //Gears moving sound
	    });
        m_gearWalker.onStopMoveBack = (() =>{
	        m_movingSoundPlying = false;
	        StopSound("103/103_mg_stings/gear_moving_loop");
	        m_movingSoundPlying = false;
	    });
		m_startButton.onMouseClick = (a) => {
			m_gearWalker.StartMoving();
			PlaySound("103/103_mg_stings/click_on_button");
		};
		// The move-back sound loops from the start of the return trip until it ends.
		m_gearWalker.onStartMoveBack = (() =>{
            PlaySound("103/103_mg_stings/gear_moving_back").cyclic = true;
        });
        m_gearWalker.onStopMoveBack = (() =>{
            StopSound("103/103_mg_stings/gear_moving_back");
        });

        m_animationDoorOpen.Stop();
        foreach (num_mg103_sting item in m_stings) {
	        item.HideOut();
	        item.onStingMouseDown = (a) =>
	        {
	            PlaySound("103/103_mg_stings/click_on_arrow");
	        };
        }
        #region ZamokKey
        // The inventory is shown until the key is applied, so the key can be chosen; the task then
        // swaps the panels back.
        GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();
        AddApplyToolTask("106_key", m_zoneApplyKey, (task) => {
            readyToPlay = true;
            // The sounds are chained through timers and onFinish: apply-key after 0.4 s, rotation
            // 0.2 s after it ends, then opening 0.4 s later. The door animation and panel swap
            // below run at once without waiting.
            AddTimer(0.4f, (timer) =>
            {
                PlaySound("103/103_mg_stings/apply_key").onFinish +=((item) =>
                {
                    AddTimer(0.2f, timer2 =>
                    {
                        PlaySound("103/103_mg_stings/rotation_key").onFinish +=((item2) =>
                        {
                            AddTimer(0.4f, timer3 =>
                            {
                                PlaySound("103/mg_29_opening");
                            });
                        });
                    });
                });
            });
            m_animationDoorOpen.Play();
            m_zoneBlocker.Hide();
            m_zoneApplyKey.Hide();
            // The stings were put at their hidden position in Start, and they begin their random
            // cycles 0.2 s after the key.
            AddTimer(0.2f, (timer) => { 
		        foreach (num_mg103_sting item in m_stings) {
		            item.StartRandomMoving ();
		        }
		    });
            GenericPanel<MinigamePanel>.Show();
            GenericPanel<InventoryPanel>.Hide();
        }, "103_mg_29_click_on_key_hole");
        #endregion
    }
    
    public override void OnSkip()
    {
        // The gear jumps to the last point of this scene's own path and keeps its z, so the path
        // must not be empty.
        m_gearWalker.transform.position = new Vector3(m_path[m_path.path.Count - 1].x, m_path[m_path.path.Count - 1].y, m_gearWalker.transform.position.z);

        foreach (num_mg103_sting item in m_stings)
        {
            item.PushIn();
        }
        WinAnim();

        GameState.SetIfNot(name + "_complete", true);
        AddTimer(0.8f, (timer) => { App.LoadLevel("103_catacomb"); });
    }

#endregion
}
