/*
 * Runs a crane-magnet minigame. The player steers a magnet shadow with hold-to-move buttons, and
 * the topmost part under it lights up. Pressing the magnet button lifts that part away if nothing
 * lies above it, or shakes it if something does. Start keeps every control locked until the robot
 * head is found and "26_magnete_up" is set. Movement, TakeUp and the two animation callbacks share
 * m_selectedPart and m_playingAnim, and no new lift or shake starts while m_playingAnim is true.
 * The scene completes once every part is picked, or through OnSkip.
 */
using UnityEngine;
using System.Collections.Generic;
using MG_Tools;

public class minigame_num_26_abatis : MinigameScene
{
    #region Members variables
    #region  Inspector variables
    [SerializeField] private num_mg26_button[] m_buttons;
    [SerializeField] private Sprite m_magnetShadow;
    [SerializeField] private List<num_mg26_part> m_parts;
    [SerializeField] private Button m_buttonMagnet;
    [SerializeField] private ActiveZone m_zoneBlocNTips;
    [SerializeField] private Sprite m_layerHead;
    [SerializeField] private ActiveZone m_zoneTakeHead;
    #endregion
    #region Private variables
    /// <summary>
    /// Topmost part under the shadow: refreshed by MoveMagnet, and set to null when a lift
    /// animation finishes.
    /// </summary>
    num_mg26_part m_selectedPart;
    Actions.SingleAction m_pickUpAnim;
    Actions.SingleAction m_tryPickAnim;
    /// <summary>
    /// True from the start of a lift or shake until its closing CallFunc runs; TakeUp ignores
    /// presses meanwhile.
    /// </summary>
    bool m_playingAnim;
    bool m_isSkiped;
    #endregion
    #endregion

    #region Methods
    public bool IsWin()
    {
        // True when no part is left unpicked, which also holds for an empty list.
        return m_parts.Find(pp => !pp.picked) == null;
    }

    public void WinCheck()
    {
        if (this.IsWin())
        {
            this.OnComplete();
        }
    }

    public override void Awake()
    {
        base.Awake();
        m_returnLocationID = "26_wreckage";

    }

    public override void Start()
    {
        base.Start();
        // Input stays off until the head task below turns it on.
        readyToPlay = false;

        ShowTipOnClick(m_zoneBlocNTips, "26_mg_abatis_not_ready");
        
        InventoryPanel.Show();
        
        MinigamePanel.Hide();

        foreach (num_mg26_button button in m_buttons)
        {
            button.ignoreMouse = true;
           
        }

        AddFindToolTask("26_robot_head", m_layerHead.gameObject, m_zoneTakeHead, delegate(Task task)
        {
        
            // Finding the head alone is not enough: without the magnet-up flag the buttons keep
            // ignoring the mouse and readyToPlay stays false.
            if (GameState.Has("26_magnete_up"))
            {
                readyToPlay = true;
                // The start tip is shown only when SetIfNot returns true.
                if (GameState.SetIfNot("26_mg_crane_start", true))
                    ShowTip("26_mg_crane_start");
                InventoryPanel.Hide();
                MinigamePanel.Show();
                m_zoneBlocNTips.Hide();
                foreach (num_mg26_button button in m_buttons)
                {
                    button.ignoreMouse = false;

                }
                Debug.Log("CanPlay");
            }
        });


        for (int i = 0; i < m_buttons.Length; i++)
        {
            // The button fires this on every frame it is held, so the shadow moves by vecMove once
            // per frame.
            m_buttons[i].onMouseButtonPress = (num_mg26_button butt) =>
            {
                MoveMagnet(butt.vecMove);
            };
            m_buttons[i].onMouseDown = (a) =>
            {
                PlaySound("26/26_mg_abatis/click_on_red_buttons", false);
            };

        }

        m_buttonMagnet.onMouseDown = (a) =>
        {
            TakeUp(m_selectedPart);
        };

        // Lift: 1000 units upward over 1 second with ease-out, then the selection is cleared,
        // input unlocked and the win checked.
        m_pickUpAnim = Actions.Sequence.Create(Actions.EaseOut.Create(Actions.MoveBy.Create(1, new Vector3(0, 1000, 0)), 0.3f),
            Actions.CallFunc.Create(() =>
            {
                
                m_selectedPart = null;
                m_playingAnim = false;
                WinCheck();
            }
                ));

        // Shake: +5, three rounds of -10 then +10, then -5 degrees, 0.2 s each, so the net
        // rotation is zero and it lasts 0.2 + 3×0.4 + 0.2 = 1.6 s.
        m_tryPickAnim = Actions.Sequence.Create(
            Actions.Sequence.Create(Actions.RotateBy.Create(0.2f, 5), Actions.Repeat.Create(
                Actions.Sequence.Create(Actions.RotateBy.Create(0.2f, -10), Actions.RotateBy.Create(0.2f, 10)), 3),
            Actions.RotateBy.Create(0.2f, -5)
            ),
            Actions.CallFunc.Create(() =>
            {
                m_playingAnim = false;
            }
            ));


    }

    public void MoveMagnet(Vector2 tVecMove)
    {
        Vector3 tempPos = new Vector3(m_magnetShadow.transform.position.x + tVecMove.x, 
                                      m_magnetShadow.transform.position.y + tVecMove.y, 
                                      m_magnetShadow.transform.position.z);
            
        // Bounds are exclusive, and a step that leaves them is dropped on both axes: x 1795 plus
        // 10 gives 1805, so the shadow stays put.
        if (tempPos.x < 1800f && tempPos.x > -80f && tempPos.y < 1000f && tempPos.y > 70f)
        {
            m_magnetShadow.transform.position = tempPos;
            m_selectedPart = SelectingPart(m_magnetShadow.transform.position);
        }
    }


    /// <summary>
    /// Collects each part that has at least one collider hit by a mesh cast along +z from tPos; the
    /// break adds a part once even when several of its colliders are hit.
    /// </summary>
    private List<num_mg26_part> AppropreateParts(Vector3 tPos)
    {
        List<num_mg26_part> tempList = new List<num_mg26_part>();
        foreach (num_mg26_part part in m_parts)
        {
            foreach (var coll in part.colliders)
            {
                if (MG_Tools.MG_Tool_Functions.MeshCast(coll, new Vector3(tPos.x, tPos.y, tPos.z), new Vector3(0,0,1)))
                {
                    tempList.Add(part);
                    break;
                }
            }
        }
        return tempList;
    }

    /// <summary>
    /// Picks the part with the smallest layer value below 9, and ties keep the earliest: layers
    /// [3,1,2] give index 1. If no layer is below 9 the first entry is returned, and an empty list
    /// gives null.
    /// </summary>
    public num_mg26_part FindeTop(List<num_mg26_part> tParts)
    {
        if (tParts.Count > 0)
        {
            int indexTop = 0;
            int depth = 9;
            for (int i = 0; i < tParts.Count; i++)
            {
                if (tParts[i].layer < depth)
                {
                    indexTop = i;
                    depth = tParts[i].layer;
                }
            }

            return tParts[indexTop];
        }

        return null;
        
    }

    public num_mg26_part SelectingPart(Vector3 tPos)
    {
        // Queries at the shadow's current position, then lights the top part and switches the
        // highlight off on every other part.
        num_mg26_part top = FindeTop(AppropreateParts(m_magnetShadow.transform.position));
        foreach (num_mg26_part part in m_parts)
        {
            if (part == top)
            {
                part.swich = true;
            }
            else
            {
                part.swich = false;
            }
        }
        return top;
    }

    public bool TakeUp(num_mg26_part tSelectedPart)
    {        
        if (!m_playingAnim && m_selectedPart != null)
        {
            m_playingAnim = true;
            // A part can be lifted only when no unpicked part has a smaller layer value: selecting
            // layer 2 while a layer 1 part remains makes it shake instead.
            if (m_parts.FindIndex(pp => pp.layer < tSelectedPart.layer && !pp.picked) < 0)
            {
                PlaySound("26/26_mg_abatis/takeoff_part", false);
                // Marked picked before the lift starts, so IsWin in the lift callback already
                // counts it.
                tSelectedPart.picked = true;
                tSelectedPart.RunAction(m_pickUpAnim);
            }
            else
            {
                PlaySound("26/26_mg_abatis/parts_shaking", false);
                tSelectedPart.RunAction(m_tryPickAnim);
                
            }

        }

        return false;
    }

    void SkipAnim()
    {
        foreach (num_mg26_part part in m_parts)
        {
            // Every part, picked or not, gets its own new lift sequence.
            part.RunAction(Actions.Sequence.Create(Actions.EaseOut.Create(Actions.MoveBy.Create(1, new Vector3(0, 1000, 0)), 0.3f),
            Actions.CallFunc.Create(() =>
            {

                m_selectedPart = null;
                m_playingAnim = false;
                WinCheck();
            }
            )));
        }
        
    }
    public override void OnSkip()
    {
        if (!m_isSkiped)
        {
            // m_isSkiped keeps repeated skips from stacking lifts and timers.
            GameState.SetIfNot(name + "_complete", true);
            SkipAnim();
            m_isSkiped = true;
            // OnComplete is called from this timer after a delay of 1.
            AddTimer(1, (timer) =>
            {
                OnComplete();

            });
        }
        

    }
    #endregion
}
