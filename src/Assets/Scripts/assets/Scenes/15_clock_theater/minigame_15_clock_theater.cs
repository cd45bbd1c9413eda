/*
 * Runs a chained puzzle: the player shakes a shield and drags an arrow into a slot so the dragon
 * breathes fire, starts the forge, drags the metal to the blacksmith, drags the sword to the
 * knight, then opens a door to reach the needle. Start wires all click, drag and animation-end
 * handlers once. Progress lives in the private bool flags, which the handlers check, so clicks
 * made too early do nothing or replay a short animation. OnSkip rebinds the animations' onFinish
 * callbacks so each one starts the next, then enters that chain at the stage the flags show.
 */
using System;
using UnityEngine;

public class minigame_15_clock_theater : MinigameScene
{
    [SerializeField]
    CompositionSequence m_anim_dragonKickAss;
    [SerializeField]
    CompositionSequence m_anim_dragonMakeFire;
    [SerializeField]
    CompositionSequence m_anim_fireIdle;
    [SerializeField]
    CompositionSequence m_anim_getArrow;
    [SerializeField]
    CompositionSequence m_anim_makeMetal;
    [SerializeField]
    CompositionSequence m_anim_makeSword;
    [SerializeField]
    CompositionSequence m_anim_openDoor;
    [SerializeField]
    CompositionSequence m_anim_shakeArrow;
    [SerializeField]
    CompositionSequence m_anim_takeSword;

    [SerializeField]
    ActiveZone m_zone_shakeArrow;
    [SerializeField]
    ActiveZone m_zone_insertArrow;
    [SerializeField]
    ActiveZone m_zone_makeMetal;
    [SerializeField]
    ActiveZone m_zone_insertMetal;
    [SerializeField]
    ActiveZone m_zone_takeMetal;
    [SerializeField]
    ActiveZone m_zone_openDoor;
    [SerializeField]
    ActiveZone m_zone_takeNeedle;

    [SerializeField]
    Sprite m_needle;

    [SerializeField]
    Sprite m_takedArrow;
    [SerializeField]
    Sprite m_showArrow;
    [SerializeField]
    Sprite[] m_fireNeedHide;

    [SerializeField]
    Sprite[] m_makeMetalFire;

    [SerializeField]
    Sprite m_takeMetal;
    [SerializeField]
    Sprite m_metalNeedToHide;
    [SerializeField]
    Sprite m_takeSword;

    /// <summary>
    /// Knight containers hidden when the dragon kick plays, both in play and in the skip chain.
    /// </summary>
    [SerializeField]
    GameContainer[] m_knightsNeedToHide;

    /// <summary>
    /// Object groups that Start switches off; the step that reaches each stage switches its group
    /// back on through ActiveObjects.
    /// </summary>
    [SerializeField]
    GameObject[] m_disactivateDragon;
    [SerializeField]
    GameObject[] m_disactivateBlacksmith;
    [SerializeField]
    GameObject[] m_disactivateMakeMetal;
    [SerializeField]
    GameObject[] m_disactivateKickAss;
    [SerializeField]
    GameObject[] m_disactivateStartKnight;

    /// <summary>
    /// Stage flags, each set once and never cleared here; the handlers and SkipAnim read them to
    /// know which step the puzzle has reached.
    /// </summary>
    bool m_canTakeArrow = false;
    bool m_arrowInserted = false;

    bool m_canMakeMetal = false;
    bool m_metalComplete = false;
    bool m_canMakeSword = false;
    bool m_canKickAss = false;
    
    bool m_metal_taked = false ;
    bool m_SwordTaked = false;

    /// <summary>
    /// Sets every element of the array active or inactive; the array must be non-null because
    /// foreach over null throws.
    /// </summary>
    public void ActiveObjects(GameObject[] tObjects, bool tActiving)
    {
        foreach (GameObject oneObj in tObjects)
        {
            oneObj.SetActive(tActiving);
        }
    }

    public override void Awake()
    {
        base.Awake();

        m_returnLocationID = "15_room_prophet";
    }

    /// <summary>
    /// Every sequence is stopped first so nothing plays on load; the ones that belong to later
    /// stages are also hidden.
    /// </summary>
    public override void Start()
    {
        base.Start();

        m_anim_dragonKickAss.Stop();
        m_anim_dragonMakeFire.Stop();
        m_anim_fireIdle.Stop();
        m_anim_fireIdle.Hide();
        m_anim_getArrow.Stop();
        m_anim_getArrow.Hide();
        m_anim_makeMetal.Stop();
        m_anim_makeSword.Stop();
        m_anim_openDoor.Stop();
        m_anim_shakeArrow.Stop();
        m_anim_takeSword.Stop();
        m_anim_takeSword.Hide();
        m_metalNeedToHide.Hide();
        m_zone_takeNeedle.Hide();

        m_zone_openDoor.Hide();
        m_zone_openDoor.cursor = Cursor.Type.HandAnimated;
        // The needle becomes a find-tool task bound to m_zone_takeNeedle, which stays hidden until
        // the door opens; the callback swaps the minigame panel for the inventory panel.
        AddFindToolTask("15_needle", m_needle.gameObject, m_zone_takeNeedle, ( task ) =>
        {
            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();
        });

        foreach (Sprite oneSPrite in m_makeMetalFire)
        {
            oneSPrite.Hide();
        }

        ActiveObjects(m_disactivateDragon, false);
        ActiveObjects(m_disactivateMakeMetal, false);
        ActiveObjects(m_disactivateBlacksmith, false);
        ActiveObjects(m_disactivateStartKnight, false);

        m_showArrow.GetComponent<GameContainer>().Hide();

            // The forge animation also plays from SkipAnim, so its end unlocks the sword step only
            // once the dragon fire has set m_canMakeMetal.
            m_anim_makeMetal.onFinish += ( a ) =>
            {

                    if (m_canMakeMetal)
                    {
                        ActiveObjects(m_disactivateStartKnight, true);
                        m_canMakeSword = true;
                    }

            };
            
            m_anim_takeSword.onFinish += (a) =>
            {

                    m_canKickAss = true;
                    ActiveObjects(m_disactivateKickAss, true);

            };

            // This animation also plays as a short tease when the shield is clicked too early, so
            // its end shows the door only after m_canKickAss is set.
            m_anim_dragonKickAss.onFinish += (a) =>
            {

                    if (m_canKickAss == true)
                    {
                        m_zone_openDoor.Show();
                    }

            };

        // A click here only replays the fire animation; the arrow gets in through the drag started
        // from the shield zone.
        m_zone_insertArrow.onMouseDown += ( a ) =>
        {
            m_anim_dragonMakeFire.Play();
            if (m_arrowInserted == false)
            {
                m_showArrow.Hide();
            }
        };

        m_zone_openDoor.onMouseDown += (a) =>
        {
            PlaySound("15/15_mg_clock_theater/open_door");
            m_anim_openDoor.Play();
            m_zone_takeNeedle.Show();
        };

        // The shield click has three cases: the first click plays the shake and sets
        // m_canTakeArrow; later clicks before insertion start the arrow drag; after insertion it
        // triggers the dragon kick if m_canKickAss is set, otherwise it replays the kick as a
        // tease.
        m_zone_shakeArrow.onMouseDown += (a) =>
        {
            PlaySound("15/15_mg_clock_theater/click_on_shild");
            if (m_arrowInserted == false)
            {
                if (m_canTakeArrow == false)
                {
                    m_anim_shakeArrow.Play();
                    m_canTakeArrow = true;
                }
                else
                {
                        // Saved so that a miss can put the arrow back where it started.
                        Vector3 startPos = m_takedArrow.transform.position;
                        App.DragItem(m_takedArrow, (vec1) =>
                        {

                            // The drop counts only when the point lies strictly inside the insert
                            // zone's collider bounds on x and y. With bounds x 100..200 and y
                            // 50..80, a drop at (150, 60) hits, while (200, 60) misses because the
                            // edges are excluded.
                            if (vec1.x > m_zone_insertArrow.collider.bounds.min.x)
                            {
                                if (vec1.x < m_zone_insertArrow.collider.bounds.max.x)
                                {
                                    if (vec1.y > m_zone_insertArrow.collider.bounds.min.y)
                                    {
                                        if (vec1.y < m_zone_insertArrow.collider.bounds.max.y)
                                        {
                                            // The slot is hidden so the arrow can't be inserted
                                            // twice, and the arrow sprite is swapped for the
                                            // inserted arrow.
                                            m_zone_insertArrow.Hide();
                                            ActiveObjects(m_disactivateDragon, true);
                                            m_anim_dragonKickAss.Hide();
                                            m_takedArrow.GetComponent<GameContainer>().Hide();

                                            m_showArrow.GetComponent<GameContainer>().Show();
                                            m_arrowInserted = true;
                                            PlaySound("15/15_mg_clock_theater/apply_arrow");
                                            m_anim_dragonMakeFire.Play();
                                            // The handler is attached only once the arrow is in,
                                            // so the fire idle and the forge unlock follow this
                                            // fire rather than earlier replays.
                                            m_anim_dragonMakeFire.onFinish += ( n ) =>
                                            {

                                                if (m_arrowInserted == true)
                                                {
                                                    m_anim_fireIdle.ShowAndPlay();

                                                    foreach (Sprite oneSpr in m_fireNeedHide)
                                                    {
                                                        oneSpr.Hide();
                                                    }
                                                    // Unlocks the forge click and its objects.
                                                    m_canMakeMetal = true;
                                                    ActiveObjects(m_disactivateMakeMetal, true);
                                                }
                                            };
                                            return true;
                                        }
                                    }
                                }
                            }

                            // A miss moves the arrow back and returns false.
                            m_takedArrow.transform.position = startPos;
                            return false;

                        }, (vec2) =>
                        {
                        }, false);
                    
                }
            }
            else
            {
                // Once the arrow is in, the shield zone acts as the trigger for the dragon kick.
                if (m_canKickAss == true)
                {
                    ActiveObjects(m_disactivateStartKnight, true);
                    m_anim_shakeArrow.StopAndHide();
                    m_anim_dragonKickAss.ShowAndPlay();
                    PlaySound("15/15_mg_clock_theater/dragon_kick_ass");
                    m_zone_shakeArrow.Hide();
                    foreach (GameContainer oneCont in m_knightsNeedToHide)
                    {
                        oneCont.Hide();
                    }

                }
                else
                {
                    m_anim_dragonKickAss.Play();
                    Debug.Log("Try cick Dragon Ass!!!");
                }


            }
        };

        // The forge works once, only after the dragon fire (m_canMakeMetal) and before
        // m_metalComplete is set. Clearing ignoreMouse on m_takeMetal makes the metal grabbable
        // for the next step.
        m_zone_makeMetal.onMouseClick += (a) =>
        {
            if (m_canMakeMetal == true)
            {
                if (m_metalComplete == false)
                {
                    m_anim_fireIdle.StopAndHide();
                    m_anim_makeMetal.Play();
                    m_zone_makeMetal.Hide();
                    foreach (Sprite oneSPrite in m_makeMetalFire)
                    {
                        oneSPrite.Show();
                    }
                    m_metalComplete = true;
                    m_takeMetal.ignoreMouse = false;



                }

            }

        };


        // The drag starts only after the forge has run; the drop target is m_zone_insertMetal's
        // collider bounds, using the same strict inside test as the arrow.
        m_zone_takeMetal.onMouseDown += (a) =>
        {

            if (m_metalComplete == true)
            {

                Vector3 m_startPos = m_takeMetal.transform.position;
                App.DragItem(m_takeMetal, (vec1) =>
                {

                    if (vec1.x > m_zone_insertMetal.collider.bounds.min.x)
                    {
                        if (vec1.x < m_zone_insertMetal.collider.bounds.max.x)
                        {
                            if (vec1.y > m_zone_insertMetal.collider.bounds.min.y)
                            {
                                if (vec1.y < m_zone_insertMetal.collider.bounds.max.y)
                                {

                                    // m_metal_taked tells SkipAnim that the metal step is already
                                    // done.
                                    m_metal_taked = true;
                                    m_takeMetal.GetComponent<GameContainer>().Hide();
                                    m_anim_makeSword.Play();
                                    PlaySound("15/15_mg_clock_theater/blacksmith_work");
                                    m_metalNeedToHide.Show();


                                    ActiveObjects(m_disactivateBlacksmith, true);
                                    // The take zone is hidden so the metal can't be dragged again.
                                    m_zone_takeMetal.Hide();
                                    return true;
                                }
                            }
                        }
                    }

                    m_takeMetal.transform.position = m_startPos;
                    return false;
                }, (vec2) =>
                {
                    return;

                }, false);
            }
        };

        // This zone is the sword's pickup point once the forge animation has finished and set
        // m_canMakeSword; the drop target is the shield zone's bounds. Before that, a click only
        // replays the blacksmith animation.
        m_zone_insertMetal.onMouseDown += (a) =>
        {
            if (m_canMakeSword == true)
            {
                Vector3 m_startPos = m_takeSword.transform.position;
                App.DragItem(m_takeSword, (vec1) =>
                {

                    if (vec1.x > m_zone_shakeArrow.collider.bounds.min.x)
                    {
                        if (vec1.x < m_zone_shakeArrow.collider.bounds.max.x)
                        {
                            if (vec1.y > m_zone_shakeArrow.collider.bounds.min.y)
                            {
                                if (vec1.y < m_zone_shakeArrow.collider.bounds.max.y)
                                {


                                    PlaySound("15/15_mg_clock_theater/apply_sword");
                                    m_takeSword.GetComponent<GameContainer>().Hide();
                                    m_anim_makeSword.StopAndHide();
                                    m_anim_takeSword.ShowAndPlay();
                                    // Recorded so that SkipAnim jumps straight to the dragon kick.
                                    m_SwordTaked = true;
                                    m_zone_insertMetal.Hide();
                                    return true;
                                }
                            }
                        }
                    }
                    m_takeSword.transform.position = m_startPos;
                    return false;

                }, (vec2) =>
                {
                },false);

            }
            else
            {
                m_anim_makeSword.Play();
            }
        };
    }

    /// <summary>
    /// Finding the needle is the last step, so the minigame completes as soon as the tool-find
    /// finishes.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        OnComplete();
    }

    public override void OnSkip ()
    {
        GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();

        SkipAnim();
    }
    
    /// <summary>
    /// Most callbacks here are assigned with =, which drops the handlers wired in Start, so each
    /// animation's end starts the next: shake, dragon fire, forge, blacksmith, sword, dragon kick,
    /// door. The dragon-fire handler is added with += instead, so a handler attached during play
    /// still runs with it.
    /// </summary>
    public void SkipAnim()
    {

           
            m_anim_shakeArrow.onFinish = ( a ) =>
            {
                m_zone_insertArrow.Hide();
                ActiveObjects(m_disactivateDragon, true);
                m_anim_dragonKickAss.Hide();
                m_takedArrow.GetComponent<GameContainer>().Hide();

                m_showArrow.GetComponent<GameContainer>().Show();
                m_arrowInserted = true;
                PlaySound("15/15_mg_clock_theater/apply_arrow");
                m_anim_dragonMakeFire.ShowAndPlay();

            };

            m_anim_dragonMakeFire.onFinish += ( b ) =>
            {

                if (m_arrowInserted == true)
                {

                    foreach (Sprite oneSpr in m_fireNeedHide)
                    {
                        oneSpr.Hide();
                    }
                    m_canMakeMetal = true;
                    ActiveObjects(m_disactivateMakeMetal, true);
                }

                    // In the skip chain the forge starts right after the fire, with no forge
                    // click.
                    m_anim_makeMetal.ShowAndPlay();

            };

            // Covers the metal drag as well: it hides the metal, shows the forged piece and turns
            // on the blacksmith group before the sword animation.
            m_anim_makeMetal.onFinish = ( c ) =>
            {
                if (m_canMakeMetal == true)
                {
                    ActiveObjects(m_disactivateStartKnight, true);
                    m_canMakeSword = true;
                }
                m_takeMetal.GetComponent<GameContainer>().Hide();
                PlaySound("15/15_mg_clock_theater/blacksmith_work");
                m_metalNeedToHide.Show();


                ActiveObjects(m_disactivateBlacksmith, true);
                m_zone_takeMetal.Hide();
                ActiveObjects(m_disactivateStartKnight, true);
                m_takeMetal.Hide();
                m_takeMetal.gameObject.SetActive(false);
                m_metalNeedToHide.gameObject.SetActive(true);
                m_metalNeedToHide.Show();


                m_anim_makeSword.ShowAndPlay();
            };

            m_anim_makeSword.onFinish =(d) =>
            {

                PlaySound("15/15_mg_clock_theater/apply_sword");
                m_takeSword.GetComponent<GameContainer>().Hide();
                m_anim_makeSword.StopAndHide();
                m_anim_takeSword.ShowAndPlay();
            };
            m_anim_takeSword.onFinish = (e) =>
            {
                    ActiveObjects(m_disactivateStartKnight, true);
                    m_anim_shakeArrow.StopAndHide();
                    PlaySound("15/15_mg_clock_theater/dragon_kick_ass");
                    m_zone_shakeArrow.Hide();
                    foreach (GameContainer oneCont in m_knightsNeedToHide)
                    {
                        oneCont.Hide();
                    }

                    m_anim_dragonKickAss.ShowAndPlay();
            };

            // The end of the chain leaves only the door for the player to open; the door click
            // then shows the needle zone.
            m_anim_dragonKickAss.onFinish = ( f ) =>
            {
                    m_zone_openDoor.Show();

            };

        // Chooses where the chain starts from the flags. For example, with the arrow in, the metal
        // forged and the metal not yet moved, this does the metal swap and plays the blacksmith
        // animation; its onFinish then runs the sword, the kick and the door.
        if (m_arrowInserted == false)
        {
            PlaySound("15/15_mg_clock_theater/click_on_shild");

            m_anim_shakeArrow.ShowAndPlay();

        }

        else
        {

            if (m_metalComplete == false)
            {

                m_anim_makeMetal.ShowAndPlay();

            }
            else
            {
                if (m_metal_taked == false)
                {
                    m_takeMetal.Hide();
                    m_takeMetal.gameObject.SetActive(false);
                    m_metalNeedToHide.gameObject.SetActive(true);
                    m_metalNeedToHide.Show();


                    m_metal_taked = true;
                    m_takeMetal.GetComponent<GameContainer>().Hide();
                    m_anim_makeSword.Play();
                    PlaySound("15/15_mg_clock_theater/blacksmith_work");
                    m_metalNeedToHide.Show();


                    ActiveObjects(m_disactivateBlacksmith, true);

                    m_anim_makeSword.ShowAndPlay();
                }
                else
                {
                    // The sword has been made but not yet given to the knight.
                    if (m_SwordTaked == false)
                    {
                        PlaySound("15/15_mg_clock_theater/apply_sword");
                        m_takeSword.GetComponent<GameContainer>().Hide();
                        m_anim_makeSword.StopAndHide();
                        m_anim_takeSword.ShowAndPlay();

                    }
                    else
                    {
                        ActiveObjects(m_disactivateStartKnight, true);
                        m_anim_shakeArrow.StopAndHide();
                        PlaySound("15/15_mg_clock_theater/dragon_kick_ass");
                        m_zone_shakeArrow.Hide();
                        foreach (GameContainer oneCont in m_knightsNeedToHide)
                        {
                            oneCont.Hide();
                        }
                        m_anim_dragonKickAss.ShowAndPlay();
                    }
                }
            }

        }
    }
}
