/*
 * Globe minigame. Dragging spins the globe about its vertical axis, and after release it keeps
 * coasting with decaying speed. Parts must be picked in the order given by m_win_combination: each
 * correct pick lights one more lamp, and a wrong pick turns all parts dark and resets progress.
 * IsWin then checks the lit pattern, and on a match GlobeAnimOpen turns the globe to a fixed pose,
 * plays its opening animation and shows the book to take. Picks only count once the spyglass flag
 * is set, and finishing any tool find completes the minigame.
 */
using UnityEngine;
using System.Collections.Generic;

public class minigame_08_globe : MinigameScene
{
    [SerializeField]
    mg08_globe_part[] m_parts;
    [SerializeField]
    GameElement m_globe_container;
    [SerializeField]
    mg08_globe m_globe;
    [SerializeField]
    GameObject m_anim_container;
    [SerializeField]
    int[] m_win_combination;

    [SerializeField]
    ActiveZone m_zone_take_book;

    [SerializeField]
    private List<Sprite> m_lights;

    /// <summary>
    /// Whether a drag is in progress. m_inertion is the coasting speed left after release.
    /// </summary>
    bool m_is_drug;
    float m_inertion;
    
    Vector3 m_start_pos = Vector3.zero;
    Vector3 delta = Vector3.zero;

    bool m_solved;

    /// <summary>
    /// Direction of the last drag, reused while coasting.
    /// </summary>
    bool m_right_up_move = true;

    int m_counter_right_parts;

    /// <summary>
    /// Each axis angle is exposed as a property so FloatAction can tween it by name in
    /// GlobeAnimOpen.
    /// </summary>
    public float globe_euler_x
    {
        get { return m_globe_container.transform.eulerAngles.x; }
        set { m_globe_container.transform.eulerAngles = 
                new Vector3(value, m_globe_container.transform.eulerAngles.y,
                            m_globe_container.transform.eulerAngles.z); }
    }

    public float globe_euler_y
    {
        get { return m_globe_container.transform.eulerAngles.y; }
        set { m_globe_container.transform.eulerAngles =
                new Vector3(m_globe_container.transform.eulerAngles.x,
                            value,
                            m_globe_container.transform.eulerAngles.z); }
    }

    public float globe_euler_z
    {
        get { return m_globe_container.transform.eulerAngles.z; }
        set { m_globe_container.transform.eulerAngles =
                new Vector3(m_globe_container.transform.eulerAngles.x,
                            m_globe_container.transform.eulerAngles.y,
                            value); }
    }
    /// <summary>
    /// Counts parts in their expected state: the five listed indices lit and every other part dark.
    /// Only a full count wins, so one extra lit part leaves the count one short.
    /// </summary>
    public bool IsWin()
    {
        int counter = 0;

        for (int i = 0; i < m_parts.Length; i++)
        {
            if (i == 4 || i == 9 || i == 6 || i == 16 ||i ==27 ){
                if (m_parts[i].isSwichOn) 
                {
                    counter++;
                }
            }
            else 
            {
                if (!m_parts[i].isSwichOn)
                {
                    counter++;
                }
            }
        }

        if (counter == m_parts.Length)
        {
            m_solved = true;
            m_is_drug = false;
            Debug.Log("WIN");
            GlobeAnimOpen();
           return true;

        }
        return false;
    }

    /// <summary>
    /// Example with five lamps and count 2: lamps 0 and 1 are shown and lamps 2 to 4 are hidden.
    /// </summary>
    public void SwichLight(int count)
    {
        for (int i = 0; i < m_lights.Count; i++)
        {
            if (i < count)
            {
                m_lights[i].Show();
            }
            else
            {
                m_lights[i].Hide();
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
        
        m_returnLocationID = "08_cabin";
        // Play stays locked until the spyglass flag is set.
        readyToPlay = false;
        if (GameState.Has("08_spyglass_picked"))
        {
            readyToPlay = true;
        }
    }

    public void GlobeAnimOpen()
    {
        PlaySound( "08/08_mg_globe/opening_globe" );

        SwichLight(5);
        m_solved = true;
        // The current angles are captured so the tween starts from wherever the player left the
        // globe.
        float anim_euler_x = globe_euler_x;
        float anim_euler_y = globe_euler_y;
        float anim_euler_z = globe_euler_z;
        // The nested Spawn runs all three 0.8 s tweens together. The animation then plays from a
        // reset pose, and 1.3 s later the solved flag is saved and the book zone appears.
        m_globe_container.RunAction(Actions.Sequence.Create(
            Actions.Spawn.Create(Actions.FloatAction.Create("globe_euler_x", this, 0.8f, anim_euler_x, 404.1987f),
                                  Actions.Spawn.Create(Actions.FloatAction.Create("globe_euler_y", this, 0.8f, anim_euler_y, 245.8116f)),
                                  Actions.Spawn.Create(Actions.FloatAction.Create("globe_euler_z", this, 0.8f, anim_euler_z, -21.87284f))),
            Actions.CallFunc.Create(() => {
                    m_globe.animation.Play(PlayMode.StopAll);
                    m_anim_container.transform.localRotation = Quaternion.Euler(new Vector3(-270, 0, 0));
                    m_globe.transform.eulerAngles = new Vector3(0, 0, 0);
                }),
           Actions.Nop.Create(1.3f),
            Actions.CallFunc.Create(() => {
            if (!GameState.Has("08_mg_globe_solved"))
            {
                GameState.Set("08_mg_globe_solved", true);
            }
            m_zone_take_book.Show();
        })
           ));

        // The panel swap happens immediately, before the sequence finishes.
        GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();
    }


    public override void Start()
    {
        base.Start();
        foreach (Sprite light in m_lights)
        {
            light.Hide();
        }

        // This flag is reset on entry. The hint below is keyed to it, and the table view sets it
        // again when the flags are clicked.
        GameState.Set("08_mg_globe_ready_to_play", false);
        GlobalHint.RegisterMiniQuestInfo(name, m_parts[0].name, "08_mg_globe_ready_to_play", true);
        if (!GameState.Has("08_spyglass_picked"))
        {
            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();
        }
        else
        {
            GenericPanel<MinigamePanel>.Show();
            GenericPanel<InventoryPanel>.Hide();
        }
        m_globe.onRotationGlobe = () =>{
            PlaySound( "08/08_mg_globe/rotation" );
        };

        /// проверка что глобус собран - забрать книгу
        /// 
         if(GameState.Has("08_mg_globe_solved"))
         {
            m_zone_take_book.Show();
            // Replays the opening on reload so the globe is shown open. The zone shown here is
            // shown again at the end of the sequence.
            GlobeAnimOpen();
         }
        else
        {
            m_zone_take_book.Hide();
        }



        AddFindToolTask("07_book#3", m_zone_take_book, task=>{
            Debug.Log("Complete");
            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();
        });

        /// Каллбеки для частей глобуса

        for(int i = 0; i < m_parts.Length; i++)
        {
            m_parts[i].onClick = () => 
            {
                PlaySound( "08/08_mg_globe/click_on_country" );
            };
                m_parts[i].m_index = i;
                // Picks are checked against m_win_combination in order. Example: with the counter
                // at 0, a part whose index equals the first entry moves the counter to 1 and
                // lights one lamp. Any other part lights briefly, then after 0.3 s every part goes
                // dark and the counter and lamps reset. Without the spyglass every pick takes the
                // reset path and a tip is shown.
                m_parts[i].OnMeshCast += (part) => {
                    if (!GameState.Has("08_spyglass_picked"))
                    {
                        ShowTip("08_mg_globe");
                    }
               

                    part.SwitchOn(true);
                    Debug.Log(m_win_combination[m_counter_right_parts] + " " + part.m_index + " " + m_counter_right_parts);
                    if (m_win_combination[m_counter_right_parts] == part.m_index && GameState.Has("08_spyglass_picked"))
                    {
                        m_counter_right_parts++;
                        SwichLight(m_counter_right_parts);
                        IsWin();
                    }
                    else
                    {
                        AddTimer(0.3f, t =>{
                            foreach (mg08_globe_part sub_part in m_parts)
                            {
                                sub_part.SwitchOn(false);
                            }
                            m_counter_right_parts = 0;
                            SwichLight(m_counter_right_parts);
                        });
                        
                    }
                };
        }

        // Stopping here does not cut off a replay started above, because GlobeAnimOpen plays the
        // animation only after its 0.8 s turn.
        m_globe.animation.Stop();
    }


    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        // New drags are refused once the globe is solved, and a press cancels any coasting.
        if (Input.GetMouseButtonDown(0) && !m_solved)
        {
            m_inertion = 0;
            m_is_drug = true;
            m_start_pos = App.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            m_is_drug = false;
            // This is the size of the last frame's movement, or zero if the cursor held still on
            // that frame.
            m_inertion = delta.magnitude;
        }

        if (m_is_drug)
        {
            if (m_start_pos != App.mousePosition)
            {
                delta = m_start_pos - App.mousePosition;
                m_start_pos = App.mousePosition;
                // delta is previous minus current, so a negative x or y means the cursor moved
                // toward larger values. The larger axis decides the direction: a move of 8 toward
                // larger x gives delta (-8, 0) and a turn of -2 degrees. When both axes are equal,
                // nothing turns.
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) && delta.x < 0 ||
                     Mathf.Abs(delta.y) > Mathf.Abs(delta.x) && delta.y < 0)
                {
                    m_globe.RotateBy(-(delta.magnitude / 4));
                    m_right_up_move = true;
                }

                else if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) && delta.x > 0 ||
                          Mathf.Abs(delta.y) > Mathf.Abs(delta.x) && delta.y > 0)
                {
                    m_globe.RotateBy((delta.magnitude / 4));
                    m_right_up_move = false;
                }


            }
            else
            {
                delta = Vector3.zero;
            }
        }

        // Coasting: each update divides the speed by 1.02, whatever timeDelta is, and turns by a
        // quarter of it in the last drag direction. This continues until the speed falls to 0.1 or
        // the solved flag is set. Starting from 8, the next frame turns by 1.96.
        if(m_inertion > 0.1 && !GameState.Has("08_mg_globe_solved"))
        {
            m_inertion /= 1.02f;
            if (m_right_up_move)
            {
                m_globe.RotateBy(-(m_inertion / 4));
            }
            else
            {
                m_globe.RotateBy((m_inertion / 4));
            }
        }

    }


    /// <summary>
    /// With the spyglass, skipping opens the globe and saves the flag. Without it, only the tip is
    /// shown.
    /// </summary>
    public override void OnSkip()
    {
        if (GameState.Has("08_spyglass_picked"))
        {
            if (!GameState.Has("08_mg_globe_solved"))
            {
                GlobeAnimOpen();
                GameState.Set("08_mg_globe_solved", true);
            }
        }
        else
        {
            ShowTip("08_mg_globe");
        }
    }

    /// <summary>
    /// Any found tool ends the minigame here. The only find task registered in this scene is the
    /// book inside the opened globe.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        OnComplete();
    }

}
