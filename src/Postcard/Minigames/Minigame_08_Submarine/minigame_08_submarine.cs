/*
 * Runs a three-stage submarine puzzle: the player sets switches, and each click on the submarine
 * has mg08_submarine build a path from the eight switches of the current stage. The onFinish
 * callback, installed anew on each click, decides what happens where the submarine stops. With no
 * pin flag set, stage 0 ends by scrolling the world onward, stage 1 needs the key picked up and
 * the gate opened before it scrolls on, and stage 2 ends the minigame. Start reads the reached
 * stage back from GameState, then shifts the world and places the submarine to match. AquaField
 * keeps the stage grids in static arrays, so GetPin's change to stage 3 is undone in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class minigame_08_submarine : MinigameScene
{
    /// <summary>
    /// Switches per stage: stage s uses m_swiches[s*8] through m_swiches[s*8+7], so stage 2 takes
    /// indices 16 to 23, and the array needs 24 entries to cover stages 0 to 2.
    /// </summary>
    const int m_SwichCountInScenePart = 8;
    /// <summary>
    /// Duration in seconds of each MoveBy step, and of the pause between starting the gate
    /// animation and sending the submarine on.
    /// </summary>
    const float m_timeToAction = 0.6f;
    /// <summary>
    /// Horizontal world shift per stage. The finish action moves the world by this amount, and
    /// Start shifts it left by the absolute value times the saved stage, e.g. 3060 for stage 2.
    /// </summary>
    const float m_worldMoveBy = -1530f;

    [SerializeField]
    mg08_swich[] m_swiches;
    [SerializeField]
    mg08_submarine m_submarine;

    [SerializeField]
    GameElement m_worldConteiner;

    [SerializeField]
    Collider m_keyZone;
    [SerializeField]
    Sprite m_key;
    [SerializeField]
    CompositionSequence m_gate_anim;

    public static class AquaField
    {
        /// <summary>
        /// init fills this list in stage order on every Start; the list holds references to the
        /// static grids, not copies.
        /// </summary>
        public static List<int[,]> stages;
        //0 - free space
        //1 - target
        //8 - start
        //9 - wall

        public static int[,] stage1 = new int[,]
        {
            {0,9,9,0,0,0,9,9},
            {0,9,9,0,0,0,9,9},
            {0,0,0,9,9,0,0,1},
            {0,9,0,0,0,0,9,0},
            {0,9,9,9,0,0,9,9},
            {9,9,9,9,0,0,9,9},
        };

        public static int[,] stage2 = new int[,]
        {
            {0,0,0,0,9,9,9,8},
            {0,9,9,0,0,0,9,2},
            {0,9,9,9,9,0,0,0},
            {0,9,9,0,9,9,9,9},
            {0,9,9,0,0,0,0,9},
            {0,0,0,0,9,9,0,1},
        };
        
        /// <summary>
        /// Cell [1,6] (row 1, column 6) starts as 2. GetPin sets it to 0, and OnDestroy writes 2
        /// back because this static array outlives the scene.
        /// </summary>
        public static int[,] stage3 = new int[,]
        {
            {9,0,0,0,9,9,0,0},
            {0,0,9,0,0,0,2,9},
            {0,9,9,9,9,9,0,0},
            {0,9,0,0,0,0,9,0},
            {0,9,0,9,3,9,9,0},
            {0,0,0,9,9,9,9,1},
        };


        public static void init()
        {
            stages = new List<int[,]>();
            stages.Add(stage1);
            stages.Add(stage2);
            stages.Add(stage3);
        }
    }

    override public void Awake()
    {
        base.Awake();
        m_returnLocationID = "08_cabin";
    }

    [SerializeField]
    Sprite m_pinNeedSet;
    [SerializeField]
    Sprite m_pinNeedTake;
    [SerializeField]
    ActiveZone m_applyPin;
    [SerializeField]
    mg08_swich m_lastSwich;

    [SerializeField]
    Sprite m_slotPin;
    [SerializeField]
    Sprite m_slotKey;

    [SerializeField]
    ActiveZone m_zoneTipsEmptyValve;
    [SerializeField]
    ActiveZone m_zoneTipsGates;
    [SerializeField]
    ActiveZone m_zoneTipsHose;
    [SerializeField]
    ActiveZone m_zoneTipsKey;
    [SerializeField]
    ActiveZone m_zoneTipsPin;

    /// <summary>
    /// Reached from onSetPin and from onFinish when setPin is true. It turns m_lastSwich back to 0
    /// after the Start timer set it to 3, removes the slot pin and the hose and empty-valve tips,
    /// and records 08_pin_used.
    /// </summary>
    public void SetPin()
    {
        m_pinNeedSet.Show();
        m_applyPin.Hide();

        //прокручиваем смену булевых значения колектора
        m_lastSwich.SetCurrentPos(0);

        m_pinNeedSet.Show();
        
        m_slotPin.Hide();
        m_slotPin.FadeOut();

        m_zoneTipsHose.Hide();
        m_zoneTipsEmptyValve.Hide();

        GameState.Set("08_pin_used", true);
    }

    /// <summary>
    /// Reached from onTakePin and from onFinish when getPin is true; clearing stage3[1,6] changes
    /// the shared stage 3 grid until OnDestroy restores it.
    /// </summary>
    public void GetPin()
    {
        minigame_08_submarine.AquaField.stage3[1, 6] = 0;
        m_pinNeedTake.Hide();
        m_slotPin.Show();
        m_slotPin.FadeIn();
        m_zoneTipsPin.Hide();
    }

    public override void Start()
    {
        base.Start();
        
        // Narrow screens get horizontal scrolling of 240 units to each side.
        if (!App.widescreen)
        {
            scrolled = true;
            m_scrollLeftDistance = 240;
            m_scrollRightDistance = 240;
        }

        this.ShowTipOnClick(m_zoneTipsEmptyValve, "08_mg_sub_valve");
        this.ShowTipOnClick(m_zoneTipsGates, "08_mg_sub_door");
        this.ShowTipOnClick(m_zoneTipsHose, "08_mg_sub_hose");
        this.ShowTipOnClick(m_zoneTipsKey, "08_mg_sub_key");
        this.ShowTipOnClick(m_zoneTipsPin, "08_mg_sub_pin");

        // AquaField.stages stays null until this runs.
        AquaField.init();

        // The gate stays stopped until the key branch of onFinish plays it; when it finishes, the
        // gate tip is removed and the opening sound plays.
        m_gate_anim.Stop();
        m_gate_anim.onFinish = (CompositionSequence a) => 
        {
            m_zoneTipsGates.Hide();
            PlaySound("08/08_mg_submarin/open_gate");
        };

        List<mg08_swich> swiches = new List<mg08_swich>();

        // Half a second after start the last switch is turned to position 3; SetPin later turns it
        // back to 0.
        AddTimer(0.5f, (Timer timer) =>
        {
            m_lastSwich.SetCurrentPos(3);
        });

        m_pinNeedSet.Hide();
        m_pinNeedTake.Show();

        foreach (mg08_swich swich in m_swiches)
        {
            swich.onSwichClick = () =>
            {
                PlaySound("08/08_mg_submarin/click_on_swich");
            };
        }

        if (GameState.Has("08_mg_submarine_stage"))
        {
            // The stored stage is unboxed as float and then truncated, because unboxing an object
            // straight to int fails unless the object holds an int.
            m_submarine.currentStage = (int)(float)GameState.Get("08_mg_submarine_stage");

            // Stage 0 needs no change. Stages 1 and 2 shift the world container left by 1530 per
            // stage and put the submarine at that stage's start position and grid point.
            if (m_submarine.currentStage > 0)
            {
                Debug.Log(m_submarine.currentStage + " " + mg08_submarine.isSubmarineMoving);
                
                Vector3 updatePos = m_worldConteiner.transform.position;
                updatePos.x -= Mathf.Abs(m_worldMoveBy) * m_submarine.currentStage;
                m_worldConteiner.transform.position = updatePos;
                switch (m_submarine.currentStage)
                {
                    case 1:
                        m_submarine.transform.position = new Vector3(288.4105f, 723f, -480.8f);
                        m_submarine.m_currentPosOnField = new Point(0, 4);
                        m_submarine.ResetStartStagePos();
                        break;
                    case 2:
                        // A saved stage 2 means the key was taken and the gate opened, so the key,
                        // its tips and the gate tip are removed and the gate animation is rewound.
                        m_key.Hide();
                        m_zoneTipsKey.Hide();
                        m_zoneTipsGates.Hide();
                        m_gate_anim.Rewind(true);
                        m_submarine.transform.position = new Vector3(199.0542f, 317f, -480.8419f);
                        m_submarine.m_currentPosOnField = new Point(0, 1);
                        m_submarine.ResetStartStagePos();
                        break;
                }
            }
        }
        
        PlaySound("08/08_mg_submarin/bubbles_loop").cyclic = true;

        m_submarine.onTakeKey = () =>
        {
            PlaySound("08/08_mg_submarin/take_key");
        };

        m_submarine.onCrash = () =>
        {
            PlaySound("08/08_mg_submarin/explosion");
        };

        m_submarine.onNextStage = () =>
        {
            PlaySound("08/08_mg_submarin/moving_submarine_loop");
        };

        // Built once and shared by the stage 0 finish and the after-gate finish. It moves the
        // submarine 160 right, then starts the world scroll by m_worldMoveBy, each over
        // m_timeToAction.
        Actions.SingleAction submarineFinishAction = 
            Actions.Sequence.Create(
                Actions.CallFunc.Create(() => 
                {
                    Debug.Log("finish_action76");
                }),
                Actions.MoveBy.Create(m_timeToAction, new Vector3(160, 0, 0)),
                Actions.CallFunc.Create(() =>
                {
                    m_worldConteiner.RunAction(Actions.MoveBy.Create(m_timeToAction, new Vector3(m_worldMoveBy, 0, 0)));
                    Debug.Log("Finish Action!!!");
                })
            );

        m_submarine.onSetPin = () =>
        {
            if (m_submarine.setPin)
                this.SetPin();
        };

        m_submarine.onTakePin = () =>
        {
            if (m_submarine.getPin)
                this.GetPin();
        };

        // Each click stores the submarine's start position and refills the shared list with the
        // current stage's eight switches. It sets onFinish before MakePath(swiches, true) runs, so
        // the callback reads that list.
        m_submarine.onMouseClick = (MouseResponder a) =>
        {
            m_submarine.m_oldPos = m_submarine.transform.localPosition;

            swiches.Clear();

            for (int i = m_submarine.currentStage * m_SwichCountInScenePart; i < (m_submarine.currentStage * m_SwichCountInScenePart + m_SwichCountInScenePart); i++)
            {
                swiches.Add(m_swiches[i]);
            }

            m_submarine.onFinish = () =>
            {
                // Cleared before any branch, so the static moving flag is false whatever outcome
                // follows.
                mg08_submarine.isSubmarineMoving = false;

                // Pin handling takes priority: when getPin or setPin is set, the pin is handled
                // and MakePath(swiches, false) is called instead of any stage outcome.
                if (!m_submarine.getPin && !m_submarine.setPin)
                {
                    if (m_submarine.currentStage == 0)
                    {
                        m_submarine.RunAction(submarineFinishAction);
                    }
                    else if (m_submarine.currentStage == 2)
                    {
                        // Stage 2 win: the submarine drops 60 and moves 200 right. Then the
                        // visited and completion flags are set, and Unity's Invoke calls the
                        // method named OnComplete after 1.5 s, so that name must stay as written.
                        m_submarine.RunAction(
                            Actions.Sequence.Create(
                                Actions.MoveBy.Create(m_timeToAction, new Vector3(0, -60, 0)),
                                Actions.MoveBy.Create(m_timeToAction, new Vector3(200, 0, 0)),
                                Actions.CallFunc.Create(() =>
                                {
                                    GameState.Set("08_aqu_box_visited", true);
                                    Debug.Log("WIN!!!");
                                    GameState.SetIfNot(this.name + "_complete", true);
                                    Invoke("OnComplete", 1.5f);
                                })
                            )
                        );
                    }
                    else
                    {
                        // The key pickup tests only the submarine's world y against the vertical
                        // bounds of the key zone collider; x is ignored. After taking the key,
                        // MakePath(swiches, false) is called again.
                        if (m_submarine.transform.position.y > m_keyZone.bounds.min.y && m_submarine.transform.position.y < m_keyZone.bounds.max.y && m_submarine.isHasAKey == false)
                        {
                            m_zoneTipsKey.Hide();
                            m_submarine.isHasAKey = true;
                            m_key.Hide();

                            Debug.Log("return back");

                            m_submarine.MakePath(swiches, false);
                        }
                        else if (m_submarine.currentStage == 1 && (!(m_submarine.transform.position.y > m_keyZone.bounds.min.y && m_submarine.transform.position.y < m_keyZone.bounds.max.y && m_submarine.isHasAKey == false)) && m_submarine.CheckPath() != 1)
                        {
                            m_submarine.Crash();
                            m_submarine.currentStage--;
                            m_submarine.ignoreMouse = false;
                        }
                        else if (m_submarine.isHasAKey)
                        {
                            // With the key, the scanner sound loops and the gate animation plays
                            // while the key slot fades. After m_timeToAction the shared finish
                            // action carries the submarine on.
                            PlaySound("08/08_mg_submarin/red_scaner").cyclic = true;
                            Debug.Log(" Finish Action with key!!!");
                            m_zoneTipsGates.Hide();
                            RunAction(
                                Actions.Sequence.Create(
                                    Actions.CallFunc.Create(() =>
                                    {
                                        m_gate_anim.Play();
                                        m_slotKey.Hide();
                                        m_slotKey.FadeOut();
                                    }),
                                    Actions.Nop.Create(m_timeToAction),
                                    Actions.CallFunc.Create(() =>
                                    {   
                                        m_submarine.RunAction(submarineFinishAction);
                                    })
                                )
                            );
                        }
                        else
                        {
                            // No key and no crash above: crash, step the stage back and re-enable
                            // the mouse, as in the stage 1 crash.
                            Debug.Log("need key");
                            m_submarine.Crash();
                            m_submarine.currentStage--;
                            m_submarine.ignoreMouse = false;
                        }
                    }
                }
                else
                {
                    Debug.Log(m_submarine.getPin + " " + m_submarine.setPin);
                    if (m_submarine.getPin)
                    {
                        this.GetPin();
                        m_submarine.MakePath(swiches, false);
                    }
                    else if (m_submarine.setPin)
                    {
                        this.SetPin();
                        m_submarine.MakePath(swiches, false);
                    }
                }
            };

            m_submarine.MakePath(swiches, true);
        };
    }

    /// <summary>
    /// Skipping sets the same visited flag the stage 2 win sets.
    /// </summary>
    public override void OnSkip()
    {
        GameState.Set("08_aqu_box_visited", true);
        base.OnSkip();
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
    }

    public override void OnDestroy()
    {
        // Returns the grid to its literal value so the next load starts with the cell GetPin
        // cleared.
        AquaField.stage3[1, 6] = 2;
        base.OnDestroy();
    }
}
