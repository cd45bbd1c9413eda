/*
 * Runs a bird-assembly puzzle in which head, wing and tail parts are dragged between bird zones
 * until every part sits on the bird it belongs to. Bodies 1, 3 and 4 and their parts stay hidden
 * until the apply task for "03_bird" succeeds; that task saves "01_bird_solved" and reveals them.
 * Dropping a part on zone j moves it there and sends the same-type part already at j to the
 * dropped part's old slot. A win plays the door animation, shows the lighter zone and saves
 * "01_bird_solved_right_pos". Finding the lighter completes the minigame, and portal_back is
 * repositioned every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class minigame_01_birds : MinigameScene
{

	// Methods
    public override void Awake()
    {
        // readyToPlay starts false and is set true only by the apply task. A tap on the apply zone
        // shows the "01_mg_bird" tip.
        base.Awake();
        readyToPlay = false;
        ShowTipOnClick(m_Apply_Berids, new string[] { "01_mg_bird" });
        m_returnLocationID = "01_zoom_master";
    }

    /// <summary>
    /// Collects five distinct values from Randomizer.Int(0, 4) by rejection. A value already in the
    /// list is discarded and drawing repeats, so the loop ends only once five different values have
    /// come up.
    /// </summary>
    public List<int> MixingIndexes()
    {
        List<int> list = new List<int>();
        list.Add(Randomizer.Int(0, 4));
        while (list.Count < 5)
        {
            int item = Randomizer.Int(0, 4);
            bool flag = true;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == item)
                {
                    flag = false;
                    break;
                }
            }
            if (flag)
            {
                list.Add(item);
            }
        }
        return list;
    }

    /// <summary>
    /// Moves every head, tail and wing to the slot named by its own CurrentBird with a near-instant
    /// 0.01 s move. The layout therefore comes from the serialized CurrentBird values; no random
    /// draw is made here.
    /// </summary>
    public void RandomMixing()
    {
            int num1 = 0;
            int num2 = 0;
            int num3 = 0;
            foreach(mg01_movible_part part in m_birds_parts)
            {
                switch(part.partType)
                {
                    case mg01_movible_part.PartType.Head:
                        part.SetPos(part.CurrentBird,  0.01f);
                        num2++;
                        break;
                    case mg01_movible_part.PartType.Tail:
                        part.SetPos(part.CurrentBird, 0.01f);
                        num1++;
                        break;
                    case mg01_movible_part.PartType.Wing:
                        part.SetPos(part.CurrentBird, 0.01f);
                        num3++;
                        break;
                    default:
                    break;

                }
            }
      }

    public override void Start()
    {
        base.Start();
        // The win animation is stopped and set to play once. The lighter zone stays hidden until
        // IsWin succeeds.
        m_animation.Stop();
        m_animation.cyclic = false;
        m_lighterZone.Hide();
        // Unsolved: the inventory is shown for applying the tool, and bodies 1, 3 and 4 and their
        // parts are hidden. Both branches hand every part the shared input blocker, which SetPos
        // needs before any move.
        if (!GameState.Has(("01_bird_solved")))
        {
            InventoryPanel.Show();
            GenericPanel<MinigamePanel>.Hide();
            m_Apply_Berids.Show();
            m_birdsBody[1].Hide();
            m_birdsBody[3].Hide();
            m_birdsBody[4].Hide();
            foreach(mg01_movible_part part in m_birds_parts)
            {
                if ((part.CurrentBird == 1) || (part.CurrentBird == 3) || (part.CurrentBird == 4))
                {
                    part.HideMe();
                }
                part.m_zoneInputBlocker = m_zoneInputBlocker;
            }
        }
        else
        {
            foreach(mg01_movible_part part2 in m_birds_parts)
            {
                part2.m_zoneInputBlocker = m_zoneInputBlocker;
            }
            m_Apply_Berids.Hide();
            InventoryPanel.Hide();
            GenericPanel<MinigamePanel>.Show();
        }
        // Unless the puzzle was already completed, parts are placed at their current slots. A
        // completed puzzle is snapped to the solution at the end of Start instead.
        if (!GameState.Has("01_bird_solved_right_pos"))
        {
            RandomMixing();
        }
        // On success this saves "01_bird_solved", enables play, reveals the hidden bodies and
        // parts, and swaps the inventory for the minigame panel.
        AddApplyToolTask("03_bird", m_Apply_Berids, delegate (Task task) {

            readyToPlay = true;
            GameState.Set( "01_bird_solved" , true );
            m_birdsBody[1].Show();
            m_birdsBody[3].Show();
            m_birdsBody[4].Show();
            foreach (mg01_movible_part part2 in m_birds_parts)
            {
                if ((part2.CurrentBird == 1) || (part2.CurrentBird == 3) || (part2.CurrentBird == 4))
                {
                    part2.ShowMe();
                }
            }
            m_Apply_Berids.Hide();
            InventoryPanel.Hide();
            GenericPanel<MinigamePanel>.Show();
            // Sets the portal target 100 lower in y and in z than the portal's current position.
            // DoUpdate had raised it 100 while unsolved, so y returns to where it started.
            // Example: a portal at y 300 is shown at 400, and this gives 300 again.
            m_newPortalbackPosition = new Vector3(GameObject.Find("portal_back").transform.position.x, GameObject.Find("portal_back").transform.position.y - 100f, GameObject.Find("portal_back").transform.position.z - 100f);
        }, false);
        // Finding the lighter brings back the inventory and hides portal_back's zone.
        // OnToolFoundFinish then completes the minigame.
        AddFindToolTask("01_lighter", m_lighter.gameObject, m_lighterZone, delegate (Task task) {
            GenericPanel<MinigamePanel>.Hide();
            InventoryPanel.Show();
            if (GameObject.Find("portal_back") )
            {
                    ActiveZone component = GameObject.Find("portal_back").GetComponent<ActiveZone>();
                    if (component != null)
                    {
                        component.Hide();
                    }
            }
        });
        foreach(mg01_movible_part part3 in m_birds_parts)
        {
            // ind1 is the part's birdType and ind2 the slot it just reached, so the sound plays
            // only when a part lands on its own bird.
            part3.onFlyComplete = delegate (int ind1, int ind2) {
                if (ind1 == ind2)
                {
                    PlaySound("01/mg_birds/right_pos", false);
                }
            };
            // Adds to the existing press handler rather than replacing it, then starts a drag of
            // the pressed part.
            part3.onMouseDown += delegate (MouseResponder m) {
                PlaySound("01/mg_birds/take_figure", false);
                mg01_movible_part this_part = m.GetComponent<mg01_movible_part>();
                App.DragItem(this_part, delegate (Vector2 v1) {
                    // The first zone whose collider bounds strictly contain the drop point on x
                    // and y receives the part. j is used directly as the slot index, so
                    // m_birdsZones must be ordered like each part's positions.
                    for (int j = 0; j < m_birdsZones.Length; j++)
                    {
                        if (v1.x > m_birdsZones[j].collider.bounds.min.x)
                        {
                            if (v1.x < m_birdsZones[j].collider.bounds.max.x)
                            {
                                if (v1.y > m_birdsZones[j].collider.bounds.min.y)
                                {
                                    if (v1.y < m_birdsZones[j].collider.bounds.max.y)
                                    {
                                        // The old slot must be read before SetPos, which
                                        // overwrites CurrentBird at once. The loop then moves
                                        // every other part of the same type at j to that old slot;
                                        // the birdType test skips the dragged part, whose
                                        // CurrentBird is already j. Example: a head at slot 2
                                        // dropped on zone 0 goes to 0, and the head at 0 goes to
                                        // 2.
                                        int bird_index = this_part.CurrentBird;
                                        this_part.SetPos(j, 0.3f);
                                        foreach (mg01_movible_part part in m_birds_parts)
                                        {
                                            if (((part.CurrentBird == j) && (part.partType == this_part.partType)) && (part.birdType != this_part.birdType))
                                            {
                                                part.SetPos(bird_index, 0.3f);
                                            }
                                        }
                                        PlaySound("01/mg_birds/fly_figure", false);
                                        // A win locks every part against further drags.
                                        if (IsWin())
                                        {
                                            Debug.Log("Win!!!");
                                            foreach (mg01_movible_part part2 in m_birds_parts)
                                            {
                                                part2.ignoreMouse = true;
                                            }
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                        // A drop outside every zone still checks for a win, then returns false.
                        if (IsWin())
                        {
                            Debug.Log("Win!!!");
                            foreach (mg01_movible_part part in m_birds_parts)
                            {
                                part.ignoreMouse = true;
                            }
                        }
                    return false;
                }, delegate (Vector2 v2) {
                }, this.transform, true);
            };
        }
            // Already completed: parts snap to their own birds without animation and stay locked.
            if ( GameState.Has ("01_bird_solved_right_pos") )
                {
                    MoveRightPos(false);
                }

    }

    /// <summary>
    /// Sends every part to the slot matching its birdType, which is exactly the IsWin condition,
    /// and blocks its input. withAnim chooses a 0.3 s move or instant placement.
    /// </summary>
    public void MoveRightPos(bool withAnim = true)
    {
        if ( withAnim )
        {
            foreach (mg01_movible_part part in m_birds_parts)
            {
                part.ignoreMouse = true;
                part.SetPos(part.birdType,0.3f);
            }
        }
        else
        {
            foreach (mg01_movible_part part_1 in m_birds_parts)
            {
                part_1.ignoreMouse = true;
                part_1.SetPosWithOutAnim(part_1.birdType);
            }
        }
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        // The first frame on which IsWin succeeds locks all parts. After that, m_haseWin stops
        // further checks here.
        if (!m_haseWin && IsWin())
        {
            m_haseWin = true;
            foreach (mg01_movible_part part in m_birds_parts)
            {
                part.ignoreMouse = true;
            }
        }

        // Zero means the portal target is not computed yet. It is then taken from the portal's
        // current position: 100 up while unsolved or 100 down once solved, and 100 lower in z.
        // Example: a portal at (500, 300, 0) while unsolved gives (500, 400, -100).
        if ( m_newPortalbackPosition == Vector3.zero )
        {

            if ( !GameState.Has("01_bird_solved") )
            {

                m_newPortalbackPosition = new Vector3(GameObject.Find("portal_back").transform.position.x, GameObject.Find("portal_back").transform.position.y + 100f, GameObject.Find("portal_back").transform.position.z - 100f);
            }
            else
            {
                m_newPortalbackPosition = new Vector3(GameObject.Find("portal_back").transform.position.x, GameObject.Find("portal_back").transform.position.y - 100f, GameObject.Find("portal_back").transform.position.z - 100f);
            }

		}
		// The target position and a 1200 by 200 box collider size, with z 0, are reapplied every
		// frame.
		GameObject.Find("portal_back").transform.position = m_newPortalbackPosition;        
        (GameObject.Find("portal_back").collider as BoxCollider).size = new Vector3(1200f, 200f);
    }


    /// <summary>
    /// Skipping animates the solution. SetPos updates CurrentBird at once, so IsWin can succeed
    /// from the next frame.
    /// </summary>
    public override void OnSkip ()
    {
        MoveRightPos();
        MinigamePanel.Hide();
        InventoryPanel.Show();
    }

    /// <summary>
    /// Fails on the first part whose CurrentBird differs from its birdType. On success, m_haseWin
    /// limits the sounds and animation to the first time, while every successful call shows the
    /// lighter zone and ensures the solved key is saved.
    /// </summary>
    public bool IsWin()
    {
        foreach (mg01_movible_part part in m_birds_parts)
        {
            if (part.CurrentBird != part.birdType)
            {
                return false;
            }
        }
        if (!m_haseWin)
        {
            PlaySound("01/mg_birds/open_door", false);
            this.m_animation.Play();
            PlaySound( "01/mg_birds/win_sound" );
            m_haseWin = true;
        }
        m_lighterZone.Show();
        if ( !GameState.Has("01_bird_solved_right_pos") )
        {

            GameState.Set("01_bird_solved_right_pos",true);
        }
        return true;
    }

    /// <summary>
    /// Finding a tool here completes the whole minigame.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        this.OnComplete();
    }

    // Fields
    [SerializeField]
    private ActiveZone[] m_birdsZones;
    [SerializeField]
    private mg01_movible_part[] m_birds_parts;
    [SerializeField]
    private Sprite m_lighter;
    /// <summary>
    /// Indexed by bird; entries 1, 3 and 4 stay hidden until the apply task succeeds.
    /// </summary>
    [SerializeField]
    private Sprite[] m_birdsBody;
    [SerializeField]
    private ActiveZone m_lighterZone;
    [SerializeField]
    private ActiveZone m_Apply_Berids;
    [SerializeField]
    private CompositionSequence m_animation;
    /// <summary>
    /// Shared by all parts; it is shown while a part moves.
    /// </summary>
    [SerializeField]
    private ActiveZone m_zoneInputBlocker;
    /// <summary>
    /// Set on the first win; it guards the one-time win effects and the check in DoUpdate.
    /// </summary>
    private bool m_haseWin;

    /// <summary>
    /// Zero until DoUpdate or the apply task computes the portal target.
    /// </summary>
    Vector3 m_newPortalbackPosition = new Vector3();
}
