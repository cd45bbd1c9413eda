/*
 * Runs the coloured-cap key puzzle scene. It wires every cap's walker to the shared walker list
 * and to IsWin, snaps the caps onto their tracks on two timers at start, and unlocks play once the
 * needed tools are applied. The return location, tool flow and completion flag all depend on the
 * scene object's name. The 05 scene needs both the captain key and the lamps, and applying the
 * lamps adds two colour rules to the win check. AligneCaps, AligneCapsSubWay and
 * ExtremeByMovDirInSubWay move the other caps of a chain to the moved cap's fraction along its
 * segment, entered through AlignengCapsBy.
 */
using System.Collections.Generic;
using UnityEngine;

public class minigame_09_capitan_key : MinigameScene {
    /// <summary>
    /// Every cap walker; walker 0 also answers which walker sits on a node, and the list is handed
    /// to each walker as m_otherPW.
    /// </summary>
    [SerializeField] private List<PathWalker> m_walkers = null;

    /// <summary>
    /// Target nodes read by IsWin; the green3_1 and blue3_2 ones count only after the lamps are
    /// applied.
    /// </summary>
    [SerializeField] private MG_Tools.Node m_orange1_1_1 = null;
    [SerializeField] private MG_Tools.Node m_orange1_2 = null;
    [SerializeField] private MG_Tools.Node m_orange2_1 = null;
    [SerializeField] private MG_Tools.Node m_green2_2_2 = null;
    [SerializeField] private MG_Tools.Node m_green3_1 = null;
    [SerializeField] private MG_Tools.Node m_blue3_2 = null;

    [SerializeField] private ActiveZone m_zooneApplyCK = null;
    [SerializeField] private ActiveZone m_zoneApplyKey = null;
    [SerializeField] private ActiveZone m_zoneApplyLamps = null;

    /// <summary>
    /// Shown only in the 05 scene.
    /// </summary>
    [SerializeField] private Sprite[] m_SecondLights = null;
    [SerializeField] private Sprite[] m_arts = null;

    /// <summary>
    /// Caps whose colour is taken out of play in the 05 scene until the lamps are applied.
    /// </summary>
    [SerializeField] private mg09_colored_caps[] m_capsNeedHide = null;
    /// <summary>
    /// Walker used to snap the subway chain 0.7 s after start.
    /// </summary>
    [SerializeField] private PathWalker m_AligningWalker = null;

    /// <summary>
    /// Covers the puzzle from start until the second snap timer, and again during a skip.
    /// </summary>
    [SerializeField] private ActiveZone m_blocker = null;

    /// <summary>
    /// Set when the lamps are applied; makes IsWin also demand the green3_1 and blue3_2 caps.
    /// </summary>
    private bool m_secondaryEnter = false;
    
    /// <summary>
    /// True while the move sound plays, so overlapping moves don't start it again.
    /// </summary>
    private bool m_isMovingSounds = false;

    /// <summary>
    /// Set by OnSkip; IsWin checks it so a skip can't also complete the puzzle.
    /// </summary>
    private bool m_isSkip = false;
    /// <summary>
    /// Call counter for the alignment recursions; reset on every AlignengCapsBy.
    /// </summary>
    private int tAligneCounter = 0;

    public override void Awake() {
        base.Awake();
        // Caps can't be played until the tool tasks set this.
        readyToPlay = false;

        if (name == "05_mg_capitan_key") {
            m_returnLocationID = "05_corridor";
        }
        else if (name == "09_mg_capitan_key")
            m_returnLocationID = "09_deckhouse";

        m_zoneApplyLamps.Hide();
    }

    /// <summary>
    /// Runs after every mouse release through each cap's OnAligne. It finds the walker on each
    /// target node through walker 0 and checks that walker's cap colour: yellow on orange1_1_1,
    /// green on green2_2_2, and orange on orange1_2 and orange2_1. After the lamps, green on
    /// green3_1 and blue on blue3_2 are required too. A cap hidden by HideLight has colour none, so
    /// it never satisfies a rule.
    /// </summary>
    public void IsWin()
    {
        if (m_walkers[0].FindeWolkerByNode(m_orange1_1_1) != null &&
                m_walkers[0].FindeWolkerByNode(m_orange1_1_1).color_cap.cap_color == mg09_colored_caps.Colors.yellow &&

                m_walkers[0].FindeWolkerByNode(m_green2_2_2) != null &&
                m_walkers[0].FindeWolkerByNode(m_green2_2_2).color_cap.cap_color == mg09_colored_caps.Colors.green &&

                m_walkers[0].FindeWolkerByNode(m_orange1_2) != null &&
                m_walkers[0].FindeWolkerByNode(m_orange1_2).color_cap.cap_color == mg09_colored_caps.Colors.orange &&

                m_walkers[0].FindeWolkerByNode(m_orange2_1) != null &&
                m_walkers[0].FindeWolkerByNode(m_orange2_1).color_cap.cap_color == mg09_colored_caps.Colors.orange && !m_isSkip)
        {
            if (m_secondaryEnter == false || 
                (m_walkers[0].FindeWolkerByNode(m_green3_1) != null &&
                    m_walkers[0].FindeWolkerByNode(m_green3_1).color_cap.cap_color == mg09_colored_caps.Colors.green &&

                    m_walkers[0].FindeWolkerByNode(m_blue3_2) != null &&
                    m_walkers[0].FindeWolkerByNode(m_blue3_2).color_cap.cap_color == mg09_colored_caps.Colors.blue))
                OnComplete();
        }
    }

    int tCounter = 0;
    /// <summary>
    /// Sums segment lengths along next[0] from tCurr, stopping at a sub node or at a node whose
    /// next list contains tStart, which adds 0. Example: if A.next[0] is B, 3 units away, and B's
    /// next contains tStart, the result is 3. Once tCounter passes 100, that step returns 0.
    /// </summary>
    private float LengthNodeR(MG_Tools.Node tCurr, MG_Tools.Node tStart)
    {
        tCounter++;
        if (tCounter > 100)
        {
            Debug.Log("Errore!!!");
            return 0f;
        }

        if (tCurr.nodal != MG_Tools.Node.Type.sub && tCurr.NextConteinsNode(tStart) == -1)
        {
            return ((tCurr.transform.position - tCurr.next[0].transform.position).magnitude + LengthNodeR(tCurr.next[0], tStart));
        }
        else return 0;
    }

    /// <summary>
    /// Main-route alignment. It walks tCurr's prev links from the moved cap tLast and puts every
    /// other cap at tLast's posOnLinePercentage along its own segment, after resetting that cap's
    /// moving nodes to tLast's direction. The walk ends when it comes back to tLast, reaches a
    /// missing prev, or passes 100 calls.
    /// </summary>
    public void AligneCaps(mg09_colored_caps tCurr, mg09_colored_caps tLast)
    {
        tAligneCounter++;
        if (tAligneCounter > 100)
        {
            Debug.Log("Errore: Looping!!!");
            return;
        }

        float tPosOnLinePercentage = tLast.path_walker.posOnLinePercentage;
        
        if (tCurr != tLast)
        {
            tCurr.path_walker.ResetMovingNodes(tLast.path_walker.isNext);
            // The distance passed is the segment length times the fraction, e.g. 4 × 0.25 = 1.
            Vector2 newPos = MG_Tools.MG_Tool_Functions.CalculateContainedPoint(tCurr.path_walker.movingFrom.transform.position, tCurr.path_walker.movingTo.transform.position, ((Vector2)tCurr.path_walker.movingFrom - (Vector2)tCurr.path_walker.movingTo).magnitude * tPosOnLinePercentage);
            tCurr.transform.position = new Vector3(newPos.x, newPos.y, tCurr.transform.position.z);
        }
        


        if (tCurr.path_walker.prev != tLast.path_walker && tCurr.path_walker.prev != null)
        {
            AligneCaps(tCurr.path_walker.prev.color_cap, tLast);
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// Subway alignment. Starting from the far end of the chain in the move direction, it walks
    /// back (prev links when tMoved moves forward, next links otherwise). It places every cap
    /// except tMoved at tMoved's fraction along its own segment, passing through tMoved to the caps
    /// behind it. A self-link or missing link ends the walk; calls beyond the fifth return at once.
    /// </summary>
    public void AligneCapsSubWay(mg09_colored_caps tCurr, mg09_colored_caps tMoved)
    {
        tAligneCounter++;
        if (tAligneCounter > 5)
        {
            Debug.Log("Errore: Looping!!!");
            return;
        }

        float tPosOnLinePercentage = tMoved.path_walker.posOnLinePercentage;

        if (tMoved.path_walker.isNext)
        {
            if (tCurr == tMoved && tCurr.path_walker.prev != null && tCurr.path_walker.prev != tCurr.path_walker)
            {
                AligneCapsSubWay(tCurr.path_walker.prev.color_cap, tMoved);
            }
            else if (tCurr != tMoved)
            {
                // A cap without both moving nodes can't be placed, so its name is logged and the
                // walk stops there.
                if (tCurr.path_walker.movingFrom == null || tCurr.path_walker.movingTo == null)
                {
                    Debug.Log(tCurr.name);
                    return;
                }
                Vector2 newPos = MG_Tools.MG_Tool_Functions.CalculateContainedPoint(tCurr.path_walker.movingFrom.transform.position, tCurr.path_walker.movingTo.transform.position, ((Vector2)tCurr.path_walker.movingFrom - (Vector2)tCurr.path_walker.movingTo).magnitude * tPosOnLinePercentage);
                tCurr.transform.position = new Vector3(newPos.x, newPos.y, tCurr.transform.position.z);
                if (tCurr.path_walker.prev != null && tCurr.path_walker.prev != tCurr.path_walker)
                {
                    AligneCapsSubWay(tCurr.path_walker.prev.color_cap, tMoved);
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
            
        }
        else
        {
            if (tCurr == tMoved && tCurr.path_walker.next != null && tCurr.path_walker.next != tCurr.path_walker)
            {
                AligneCapsSubWay(tCurr.path_walker.next.color_cap, tMoved);
            }
            else if (tCurr != tMoved)
            {
                if (tCurr.path_walker.movingFrom == null || tCurr.path_walker.movingTo == null)
                {
                    Debug.Log(tCurr.name);
                    return;
                }
                Vector2 newPos = MG_Tools.MG_Tool_Functions.CalculateContainedPoint(tCurr.path_walker.movingFrom.transform.position, tCurr.path_walker.movingTo.transform.position, ((Vector2)tCurr.path_walker.movingFrom - (Vector2)tCurr.path_walker.movingTo).magnitude * tPosOnLinePercentage);
                tCurr.transform.position = new Vector3(newPos.x, newPos.y, tCurr.transform.position.z);
                if (tCurr.path_walker.next != null && tCurr.path_walker.next != tCurr.path_walker)
                {
                    AligneCapsSubWay(tCurr.path_walker.next.color_cap, tMoved);
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }
    }

    /// <summary>
    /// Follows next links when the moved cap moves forward, prev links otherwise, and returns the
    /// last cap before a missing link or a self-link.
    /// </summary>
    public mg09_colored_caps ExtremeByMovDirInSubWay(mg09_colored_caps tMovedCap, mg09_colored_caps tCurr)
    {
        if (tMovedCap.path_walker.isNext)
        {
            if (tCurr.path_walker.next != null && tCurr.path_walker.next != tCurr.path_walker)
            {
                return ExtremeByMovDirInSubWay(tMovedCap, tCurr.path_walker.next.color_cap);
            }
            else
            {
                return tCurr;
            }
        }
        else
        {
            if (tCurr.path_walker.prev != null && tCurr.path_walker.prev != tCurr.path_walker)
            {
                return ExtremeByMovDirInSubWay(tMovedCap, tCurr.path_walker.prev.color_cap);
            }
            else
            {
                return tCurr;
            }
        }
    }

    /// <summary>
    /// Entry point for realigning after a move. It resets the shared counter; way level 0 then
    /// aligns the main loop starting from tCap, and any other level aligns the subway chain from
    /// its far end.
    /// </summary>
    public void AlignengCapsBy(mg09_colored_caps tCap, mg09_colored_caps tBy)
    {
        tAligneCounter = 0;
        if (tCap.way_level == 0)
            AligneCaps(tCap, tCap);
        else
        {
            mg09_colored_caps extremaCap = ExtremeByMovDirInSubWay(tCap, tCap);
            AligneCapsSubWay(extremaCap, tCap);
        }
    }

    public override void Start()
    {
        base.Start();
        m_blocker.Show();

        for (int i = 0; i < m_SecondLights.Length; i++)
        {
            m_SecondLights[i].Hide();
        }

        foreach (PathWalker pw in m_walkers)
        {
            pw.color_cap.Hide();
            pw.color_cap.main = this;
            // Each cap's onMove realigns the other caps around that cap.
            pw.color_cap.onMove = delegate(mg09_colored_caps cap)
            {
                AlignengCapsBy(cap, cap);
            };

            pw.onMove = delegate ()
            {
                if (!m_isMovingSounds)
                {
                    m_isMovingSounds = true;
                    // The flag is cleared only when the sound finishes.
                    PlaySound("09/09_mg_capitan_key/moving_cap", false).onFinish = delegate (AudioItem arg1)
                    {
                        m_isMovingSounds = false;
                    };
                }
            };
        }
        for (int i = 0; i < m_arts.Length; i++)
        {
            m_arts[i].Hide();
        }

        // Start-up snapping runs in order: main routes at 0.3 s from walker 0, then subway routes
        // at 0.7 s from m_AligningWalker, after which the blocker lifts. By then the loop at the
        // end of Start has filled every walker's m_otherPW.
        AddTimer(0.3f, delegate (Timer timer) {
            for (int i = 0; i < m_walkers.Count; i++)
            {
                m_walkers[i].CorectingConections(false);
            }

            m_walkers[0].FindeOtherBaseNRecalcMovingFromNMovingToNodes(false);
            AlignengCapsBy(m_walkers[0].color_cap, m_walkers[0].color_cap);

        });

        AddTimer(0.7f, delegate (Timer timer) {
            for (int i = 0; i < m_walkers.Count; i++)
            {
                m_walkers[i].CorectingConections(true);
            }

            m_AligningWalker.FindeOtherBaseNRecalcMovingFromNMovingToNodes(true);
            m_AligningWalker.ResetMovingNodesSubWays(m_AligningWalker);
            AlignengCapsBy(m_AligningWalker.color_cap, m_AligningWalker.color_cap);
            m_blocker.Hide();
        });

        MinigamePanel.Hide();
        InventoryPanel.Show();

        // Outside the 05 scene only the captain key is needed, and applying it unlocks play
        // directly.
        if (name != "05_mg_capitan_key") {
            m_zoneApplyKey.Hide();
            m_zoneApplyLamps.Hide();

            m_zooneApplyCK.onMouseClick += delegate (MouseResponder responder) {
                if (InventoryPanel.instance.activeTool == null)
                    ShowTip("09_capitan_key");
            };

            AddApplyToolTask("08_captain_key", m_zooneApplyCK, delegate (Task t) {
                readyToPlay = true;

                foreach (PathWalker pw in m_walkers)
                {
                    pw.color_cap.Show();
                }
                for (int i = 0; i < m_arts.Length; i++)
                {
                    m_arts[i].Show();
                }

                MinigamePanel.Show();
                InventoryPanel.Hide();

                // The sound and dropping the tool happen only when the task is not already
                // complete.
                if (!t.complete)
                {
                    PlaySound("09/09_mg_capitan_key/apply_tool", false);
                    InventoryPanel.instance.DropActiveTool(true, true);
                }
                m_zooneApplyCK.Hide();
            }, true);
        }
        else
        {
            // The 05 scene needs both the captain key and the lamps, in either order.
            m_zooneApplyCK.Hide();

            for (int i = 0; i < m_SecondLights.Length; i++)
            {
                m_SecondLights[i].Show();
            }

            // These caps lose their colour until the lamps restore it.
            foreach (mg09_colored_caps cap in m_capsNeedHide)
            {
                cap.HideLight();
            }

            m_zoneApplyKey.onMouseClick += delegate (MouseResponder responder)
            {
                if (InventoryPanel.instance.activeTool == null)
                    ShowTip("09_capitan_key");
            };

            m_zoneApplyLamps.onMouseClick += delegate (MouseResponder responder)
            {
                if (InventoryPanel.instance.activeTool == null)
                    ShowTip("05_need_lamps");
            };

            // Second handler on the same zone: holding the lamps over the key slot shows its own
            // tip.
            m_zoneApplyKey.onMouseClick += delegate (MouseResponder responder)
            {
                if (InventoryPanel.instance.activeTool != null &&
                    InventoryPanel.instance.activeTool.name == "05_lamps")
                    ShowTip("05_mg_capitan_key");
            };
            AddApplyToolTask("08_captain_key", m_zoneApplyKey, delegate(Task t)
            {
                if (!t.complete)
                {
                    PlaySound("09/09_mg_capitan_key/apply_tool", false);
                }

                // Caps and art are shown here but stay locked by ignoreMouse unless the lamps flag
                // is already set.
                m_zoneApplyKey.Hide();
                m_zoneApplyLamps.Show();
                for (int i = 0; i < m_walkers.Count; i++)
                {
                    if (i != 4 && i!=13)
                    {
                        PathWalker pw = m_walkers[i];
                        pw.color_cap.Show();
                    }
                }
                for (int i = 0; i < m_arts.Length; i++)
                {
                    m_arts[i].Show();
                }

                for (int i = 0; i < m_walkers.Count; i++)
                {
                    m_walkers[i].color_cap.Show();
                    m_walkers[i].color_cap.ignoreMouse = true;
                }

                for (int i = 0; i < m_arts.Length; i++)
                {
                    m_arts[i].Show();
                }

                // Each tool sets its own flag and checks the other's, so whichever is applied
                // second unlocks the caps.
                GameState.Set("08_CapKey_insert", true);
                if (GameState.Has("08_Lamps_insert"))
                {
                    readyToPlay = true;

                    MinigamePanel.Show();
                    InventoryPanel.Hide();
                    readyToPlay = true;

                    for (int i = 0; i < m_walkers.Count; i++)
                        m_walkers[i].color_cap.ignoreMouse = false;
                }

            }, false);

            

            AddApplyToolTask("05_lamps", m_zoneApplyLamps, delegate(Task task)
            {
                readyToPlay = true;

                m_zoneApplyLamps.Hide();

                // From here on IsWin also checks green3_1 and blue3_2.
                m_secondaryEnter = true;
                foreach (mg09_colored_caps cap in m_capsNeedHide)
                {
                    cap.ShowLight();
                }

                GameState.Set("08_Lamps_insert", true);
                if (GameState.Has("08_CapKey_insert"))
                {
                    readyToPlay = true;
                    MinigamePanel.Show();
                    InventoryPanel.Hide();

                    for (int i = 0; i < m_walkers.Count; i++)
                    {
                        m_walkers[i].color_cap.ignoreMouse = false;
                    }

                    readyToPlay = true;
                }

                if (!task.complete)
                {
                    PlaySound("05/apply_lamps", false);
                }


            }, "05_need_lamps", false);
        }

        // All walkers share the same list object, which each cap's drag and snap code iterates.
        foreach (PathWalker pw in m_walkers)
        {
            pw.m_otherPW = m_walkers;
            // Replaces any previous handler, so each release calls IsWin.
            pw.color_cap.OnAligne = IsWin;
        }
    }

    public override void OnComplete()
    {
        // The flag name depends on which scene object runs the puzzle.
        if (name != "05_mg_capitan_key")
        {
            GameState.Set("09_mg_capitan_key_complete", true);
        }
        else
        {
            GameState.Set("05_mg_capitan_key_completed", true);
        }
        
        base.OnComplete();
    }

    public override void OnSkip()
    {
        // Guarded so that repeated skips act only once.
        if (!m_isSkip)
        {
            m_isSkip = true;
            GameState.SetIfNot(name + "_complete", true);
            m_blocker.Show();

            foreach (PathWalker pw in m_walkers)
            {
                // Puts each walker at its cap's recorded winning local position and locks the cap.
                pw.transform.localPosition = pw.color_cap.winPoses;
                pw.color_cap.ignoreMouse = true;
            }

            // The base skip is delayed one second, with the blocker up meanwhile.
            AddTimer(1f, delegate (Timer timer) {
                base.OnSkip();
            });
        }
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
    }
}
