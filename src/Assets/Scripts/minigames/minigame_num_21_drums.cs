/*
 * Runs a drum-memory minigame. A shaman plays part of the drum sequence in m_combination by
 * tinting the fog, kettle and water one colour per step, and the player must repeat it on three
 * clickable drums. m_spliterPoint splits the sequence into segments. Finishing a segment raises
 * the next idol and starts a longer demonstration, while a wrong drum rewinds to the segment start
 * and repeats the current demonstration. Drums ignore the mouse while the shaman plays, and timers
 * chained through AddTimer pace the demonstration. After the third idol, or a skip, the idols zone
 * opens, and picking the idols up completes the minigame.
 */
using UnityEngine;

/// <summary>
/// Steps in m_combination are drum indices, 1 left, 2 centre and 3 right, and the same value cast
/// to FogColor picks the colour. So left is blue, centre is yellow and right is pink.
/// </summary>
public class minigame_num_21_drums : MinigameScene
{
    /// <summary>
    /// The idle sprite loops between demonstrations, and the action sprite plays once per
    /// demonstrated step.
    /// </summary>
    [SerializeField]
    Sprite m_animationShamanIdle;
    [SerializeField]
    Sprite m_animationShaman;

    /// <summary>
    /// Each idol has a get-up clip, played once when its segment is cleared, and an idle clip that
    /// loops afterwards.
    /// </summary>
    [SerializeField]
    CompositionSequence m_idol1_idle;
    [SerializeField]
    CompositionSequence m_idol2_idle;
    [SerializeField]
    CompositionSequence m_idol3_idle;
    [SerializeField]
    CompositionSequence m_idol1_getUp;
    [SerializeField]
    CompositionSequence m_idol2_getUp;
    [SerializeField]
    CompositionSequence m_idol3_getUp;

    [SerializeField]
    ActiveRegion m_regionDrumLeft;
    [SerializeField]
    ActiveRegion m_regionDrumRight;
    [SerializeField]
    ActiveRegion m_regionDrumCentral;
    [SerializeField]
    CompositionSequence m_animation_drumLeft;
    [SerializeField]
    CompositionSequence m_animation_drumRight;
    [SerializeField]
    CompositionSequence m_animation_drumCentral;

    /// <summary>
    /// Each array is a set of kettle overlays; SetColor shows one set and hides the other two.
    /// </summary>
    [SerializeField]
    Sprite[] m_kettleBlueMask;
    [SerializeField]
    Sprite[] m_kettleYellowMask;
    [SerializeField]
    Sprite[] m_kettlePinkMask;

    [SerializeField]
    CompositionSequence m_animationFogBlue;
    [SerializeField]
    CompositionSequence m_animationFogYellow;
    [SerializeField]
    CompositionSequence m_animationFogPink;
    /// <summary>
    /// Crystals stay inactive until their idol's get-up clip finishes, and are indexed 0 to 2 like
    /// the idols.
    /// </summary>
    [SerializeField]
    Sprite[] m_cristals;

    [SerializeField]
    Sprite m_waterNaitral;
    [SerializeField]
    Sprite m_waterBlue;
    [SerializeField]
    Sprite m_waterRed;
    [SerializeField]
    Sprite m_waterYellow;

    /// <summary>
    /// Every element must be 1, 2 or 3: it is compared against drum indices and cast to FogColor.
    /// </summary>
    [SerializeField]
    int[] m_combination;
    /// <summary>
    /// Holds positions in m_combination where segments start. The element at the current segment is
    /// the rewind point after a wrong tap, and the next element is the position that completes the
    /// segment.
    /// </summary>
    [SerializeField]
    int[] m_spliterPoint;

    [SerializeField]
    ActiveZone m_zone_takeIdols;

    /// <summary>
    /// Hovering over a drum region raises "_Shininess" on its layer's shared material, and leaving
    /// sets it back to zero.
    /// </summary>
    [SerializeField]
    Sprite m_lyaerDrumCenter;
    [SerializeField]
    Sprite m_lyaerDrumRight;
    [SerializeField]
    Sprite m_lyaerDrumLeft;

    /// <summary>
    /// Holds the position in m_combination of the next drum the player must hit.
    /// </summary>
    int m_counter = 0;
    /// <summary>
    /// Holds the index into m_spliterPoint of the segment being played.
    /// </summary>
    int m_borderCounter = 0;
    /// <summary>
    /// m_currColor is the colour currently shown; m_currColorTmp keeps the previous colour for the
    /// delayed fog fade-out in SetColor.
    /// </summary>
    FogColor m_currColor;
    FogColor m_currColorTmp;
    /// <summary>
    /// Counts the demonstrated steps still to show, counting down; it reaches -1 after the last
    /// colour and -2 when the demonstration ends.
    /// </summary>
    int m_shamanHitCounter = 0;
    int m_idolCounter = 0;
    /// <summary>
    /// Holds the number of steps in the next demonstration: 4 first, then one more per completed
    /// segment.
    /// </summary>
    int m_idolAnimCounter = 4;
    public enum FogColor
    {
        blue = 1,
        yellow = 2,
        pink = 3
    }

    /// <summary>
    /// Holds the hit counter's starting value, so m_counter + m_startCount - m_shamanHitCounter
    /// walks forward from m_counter as the counter drops.
    /// </summary>
    int m_startCount;

    /// <summary>
    /// Invoked once when a demonstration ends, just before the drums accept clicks again.
    /// </summary>
    public System.Action onShamanAnimFinish;

    /// <summary>
    /// Stays false until the first mouse release; until then drum taps are ignored.
    /// </summary>
    bool m_gameActivated = false;
    bool m_isSkiped = false;

    /// <summary>
    /// Sets the location the scene returns to when the minigame is left.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        m_returnLocationID = "21_shaman_hut";
    }
    /// <summary>
    /// Fades out the neutral water after 1.8 s. It is called each time a demonstration starts.
    /// </summary>
    public void HideWhiteWater()
    {
        AddTimer(1.8f, delegate { m_waterNaitral.FadeOut(); });
    }

    /// <summary>
    /// Starts the first demonstration of 4 steps only once. Later calls do nothing, and neither do
    /// calls after a restored win, which sets the flag in Start.
    /// </summary>
    public void ActivateGame()
    {
        if (!m_gameActivated)
        {
            m_gameActivated = true;
            ShowShamanAnim(m_idolAnimCounter++);
        }
    }

    /// <summary>
    /// Resets the shaman, drums, idols and crystals to their start state, wires hover, click and
    /// idol-finish handlers, and tints the scene with the first step's colour. If the win flag is
    /// already set, it restores the finished scene instead.
    /// </summary>
    public override void Start()
    {
        base.Start();

        m_animationShaman.StopAnimation();
        m_animationShaman.Hide();

        m_animation_drumCentral.StopAndHide();
        m_animation_drumLeft.StopAndHide();
        m_animation_drumRight.StopAndHide();

        m_zone_takeIdols.Hide();

        // The callback for the "21_idols" find task shows the tip and swaps the minigame panel for
        // the inventory.
        AddFindToolTask("21_idols", m_zone_takeIdols, delegate (Task t)
        {
            ShowTip("21_take_idols");

            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();
        });

        m_regionDrumCentral.onMouseEnter += delegate (MouseResponder responder)
        {
            m_lyaerDrumCenter.renderer.sharedMaterial.SetFloat("_Shininess", 0.3f);
        };

        m_regionDrumCentral.onMouseLeave += delegate (MouseResponder responder) {            
            m_lyaerDrumCenter.renderer.sharedMaterial.SetFloat("_Shininess", 0f);
        };

        m_regionDrumLeft.onMouseEnter += delegate (MouseResponder responder) {
            m_lyaerDrumLeft.renderer.sharedMaterial.SetFloat("_Shininess", 0.3f);
        };

        m_regionDrumLeft.onMouseLeave += delegate (MouseResponder responder) {
            m_lyaerDrumLeft.renderer.sharedMaterial.SetFloat("_Shininess", 0f);
        };

        m_regionDrumRight.onMouseEnter += delegate (MouseResponder responder) {
            m_lyaerDrumRight.renderer.sharedMaterial.SetFloat("_Shininess", 0.3f);
        };

        m_regionDrumRight.onMouseLeave += delegate (MouseResponder responder) {
            m_lyaerDrumRight.renderer.sharedMaterial.SetFloat("_Shininess", 0f);
        };

        // The shaman idles on a loop until a demonstration replaces it.
        m_animationShamanIdle.Show();
        m_animationShamanIdle.PlayAnimation(ChangeType.StartToEndCycled);

        // Deactivates every idol clip so none is visible before its segment is cleared.
        for (int i = 0; i < 3; ++i) {
            ShowIdols(i, false);
        }

        foreach (Sprite _cristal in m_cristals)
        {
            _cristal.gameObject.SetActive(false);
        }


        m_idol1_getUp.Stop();
        m_idol2_getUp.Stop();
        m_idol3_getUp.Stop();

        // When a get-up clip finishes, the same idol's idle loop takes over and its crystal
        // becomes active.
        m_idol1_getUp.onFinish = delegate (CompositionSequence a) {                        
            m_idol1_idle.gameObject.SetActive(true);
            m_idol1_idle.ShowAndPlay();
            m_idol1_getUp.StopAndHide();

            m_cristals[0].gameObject.SetActive(true);
            Debug.Log("MustHide Idol1_getUp Anim!!!");
        };

        m_idol2_getUp.onFinish = delegate (CompositionSequence a) {            
            m_idol2_idle.gameObject.SetActive(true);
            m_idol2_idle.ShowAndPlay();
            m_idol2_getUp.StopAndHide();
            m_cristals[1].gameObject.SetActive(true);
        };

        m_idol3_getUp.onFinish = delegate (CompositionSequence a) {            
            m_idol3_idle.gameObject.SetActive(true);
            m_idol3_idle.ShowAndPlay();
            m_idol3_getUp.StopAndHide();
            m_cristals[2].gameObject.SetActive(true);
        };

        m_idol1_idle.StopAndHide();
        m_idol2_idle.StopAndHide();
        m_idol3_idle.StopAndHide();

        // Starts with the colour of the first drum expected, so the scene already hints at step 0.
        SetColor((FogColor)m_combination[0]);

        // Each click plays the drum's clip and sound and passes the drum's index to
        // DrumTapProcessor. Clicks are ignored while ignoreMouse is set during demonstrations.
        m_regionDrumCentral.onMouseDown = delegate (MouseResponder a) 
        {
            m_animation_drumCentral.ShowAndPlay();
            DrumTapProcessor(2);
            PlaySound("21/mg_drums/drum2");
        };

        m_regionDrumLeft.onMouseDown = delegate (MouseResponder a)
        {           
            m_animation_drumLeft.ShowAndPlay();
            DrumTapProcessor(1);
            PlaySound("21/mg_drums/drum1");
        };

        m_regionDrumRight.onMouseDown = delegate (MouseResponder a)
        {
            m_animation_drumRight.ShowAndPlay();
            DrumTapProcessor(3);
            PlaySound("21/mg_drums/drum3");
        };


        PlayInternoise("21/mg_drums/internois");
        PlaySound("21/mg_drums/fire_idle", true);
        PlaySound("21/mg_drums/boil_idle", true);

        // On return after a win or skip, the idols appear already standing with their crystals.
        // Setting m_gameActivated keeps the first click from starting a demonstration.
        if (GameState.Has("21_mg_drums_idols_showed"))
        {
            m_gameActivated = true;
            m_zone_takeIdols.Show();

            m_idol1_idle.gameObject.SetActive(true);
            m_idol1_idle.ShowAndPlay();
            m_idol2_idle.gameObject.SetActive(true);
            m_idol2_idle.ShowAndPlay();
            m_idol3_idle.gameObject.SetActive(true);
            m_idol3_idle.ShowAndPlay();

            m_cristals[0].gameObject.SetActive(true);
            m_cristals[1].gameObject.SetActive(true);
            m_cristals[2].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sets up the same end state as a win: idols rise, the zone opens, the flag is saved and the
    /// drums are hidden. m_isSkiped makes repeat calls do nothing.
    /// </summary>
    public override void OnSkip()
    {
        if (!m_isSkiped)
        {
            ShowTip("21_take_idols");

            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();

            ShowIdols(0, true);
            ShowIdols(1, true);
            ShowIdols(2, true);
            m_zone_takeIdols.Show();
            GameState.Set("21_mg_drums_idols_showed", true);
            m_regionDrumLeft.Hide();
            m_regionDrumRight.Hide();
            m_regionDrumCentral.Hide();

            m_isSkiped = true;
        }
    }

    /// <summary>
    /// Advances through m_combination on a correct drum, or rewinds to the segment start on a wrong
    /// one. It checks for a full sequence, raises an idol when a segment boundary is reached, and
    /// then tints the scene with the next expected colour.
    /// </summary>
    public void DrumTapProcessor(int tDrumIndex)
    {
        // Taps before the first mouse release do not count.
        if (!m_gameActivated) return;

        if (m_counter < m_combination.Length)
        {
            if (m_combination[m_counter] == tDrumIndex)
            {
                m_counter++; 
            }
            else {
                // For example, with m_spliterPoint {0, 4, 9} and a wrong tap at m_counter 6 in
                // segment 1, m_counter goes back to 4 and the last demonstration length
                // (m_idolAnimCounter - 1) replays from there.
                m_counter = m_spliterPoint[m_borderCounter];
                ShowShamanAnim(m_idolAnimCounter - 1);
                Debug.Log("Bad Drum Sequance!!!");
            }

            // Reaching the end of m_combination opens the idols zone and saves the flag that Start
            // uses to restore the finished scene.
            if (m_counter >= m_combination.Length) 
            {
                Debug.Log("Win!!!");
                m_zone_takeIdols.Show();
                GameState.Set("21_mg_drums_idols_showed", true);
            }

            // There is no boundary check once m_borderCounter is on the last element of
            // m_spliterPoint.
            if (m_borderCounter < m_spliterPoint.Length - 1)
            {
                if (m_counter == m_spliterPoint[m_borderCounter + 1])
                {
                    m_borderCounter++;
                    ShowIdols(m_idolCounter, true);
                    m_idolCounter++;

                    // The first two segments each start a demonstration one step longer (5, then
                    // 6). The third locks the drums and opens the idols zone.
                    if (m_idolCounter < 3)
                    {                        
                        Debug.Log("ss");
                        ShowShamanAnim(m_idolAnimCounter++);
                    }
                    else {
                        m_regionDrumCentral.ignoreMouse = true;
                        m_regionDrumLeft.ignoreMouse = true;
                        m_regionDrumRight.ignoreMouse = true;
                        m_zone_takeIdols.Show();
                        GameState.Set("21_mg_drums_idols_showed", true);
                        GenericPanel<MinigamePanel>.Hide();
                        GenericPanel<InventoryPanel>.Show();
                    }

                }
            }

            // Past the end there is no next colour, so the tint stays as it is.
            if (m_counter < m_combination.Length)
            {
                SetColor((FogColor)m_combination[m_counter]);
            }
        }
    }

    /// <summary>
    /// Re-arms itself every 2 s for as long as m_shamanHitCounter is at least -1. Each round shows
    /// one more colour 1.3 s later and replays the action sprite. Once the counter passes -1, it
    /// restores the idle shaman 0.7 s later and unlocks the drums.
    /// </summary>
    public void ShamanAnim()
    { 
        AddTimer(2f, delegate { if (m_shamanHitCounter >= -1)
            {
                if (m_shamanHitCounter >= 0) {
                    // With m_startCount 3 the indices shown are m_counter+1, +2, +3 in turn,
                    // because the counter drops from 2 to 0. Every demonstrated index must stay
                    // below m_combination.Length.
                    AddTimer(1.3f, delegate { SetColor((FogColor)m_combination[m_counter + m_startCount - m_shamanHitCounter]); m_shamanHitCounter--; PlaySound("21/mg_drums/shaman_action"); });
                }
                else
                {
                    // Once the counter is at -1 the last colour has been shown. This round drops
                    // it to -2, so the next 2 s check stops the recursion.
                    AddTimer(1.3f, delegate { 
                        m_shamanHitCounter--;
                        AddTimer(0.7f, delegate {
                            m_animationShamanIdle.Show();
                            m_animationShamanIdle.PlayAnimation(ChangeType.StartToEndCycled);
                            m_animationShaman.StopAnimation();
                            m_animationShaman.Hide();
                            
                            if (onShamanAnimFinish != null)
                            {
                                onShamanAnimFinish();
                            }

                            m_regionDrumCentral.ignoreMouse = false;
                            m_regionDrumLeft.ignoreMouse = false;
                            m_regionDrumRight.ignoreMouse = false;
                        });
                        // Resets the tint to the colour the player must hit first.
                        SetColor((FogColor)m_combination[m_counter]); PlaySound("21/mg_drums/shaman_action");
                    });
                }

                m_animationShaman.PlayAnimation(ChangeType.StartToEnd);
                ShamanAnim();
            }
        });
    }

    /// <summary>
    /// Starts a demonstration of tHitCount colours from m_counter, locking the drums until it ends.
    /// </summary>
    public void ShowShamanAnim(int tHitCount = 5)
    {
        HideWhiteWater();
        m_regionDrumCentral.ignoreMouse = true;
        m_regionDrumLeft.ignoreMouse = true;
        m_regionDrumRight.ignoreMouse = true;
        // For tHitCount 4 this gives 3, so steps m_counter through m_counter+3 are shown.
        m_shamanHitCounter = tHitCount - 1;
        m_animationShamanIdle.StopAnimation();
        m_animationShamanIdle.Hide();
        Debug.Log("start " + m_shamanHitCounter);
        m_startCount = m_shamanHitCounter;
        ShamanAnim();
        m_animationShaman.Show();
        m_animationShaman.PlayAnimation(ChangeType.StartToEnd);
        // Shows the first colour, at m_counter, after 1.3 s. The 2 s timers armed by ShamanAnim
        // then add the rest.
        AddTimer(1.3f, delegate { SetColor((FogColor)m_combination[m_counter + m_startCount - m_shamanHitCounter]); m_shamanHitCounter--; PlaySound("21/mg_drums/shaman_action"); });
    }

    /// <summary>
    /// Shows the kettle masks, water and fog for one colour and fades out the other waters. After
    /// 0.15 s it hides the other two fogs and fades out the previous one. A value outside 1 to 3
    /// changes no visuals but is still stored.
    /// </summary>
    public void SetColor(FogColor tColor)
    {
        switch (tColor)
        {
            case FogColor.blue:
                foreach (Sprite _kettleMask in m_kettleBlueMask)
                {
                    _kettleMask.Show();
                }

                foreach (Sprite _kettleMask in m_kettleYellowMask)
                {
                    _kettleMask.Hide();
                }

                foreach (Sprite _kettleMask in m_kettlePinkMask)
                {
                    _kettleMask.Hide();
                }

                m_waterBlue.FadeIn();

                if (m_waterYellow.visible) m_waterYellow.FadeOut();
                if (m_waterRed.visible) m_waterRed.FadeOut();

                m_animationFogBlue.ShowAndPlay();
                m_animationFogBlue.FadeIn(0.5f);
                // Saves the colour being replaced before m_currColor is overwritten below, so the
                // delayed fade-out acts on the old fog.
                m_currColorTmp = m_currColor;

                AddTimer(0.15f, delegate { 
                    m_animationFogYellow.StopAndHide();
                    m_animationFogPink.StopAndHide();

                    if (m_currColorTmp == FogColor.yellow)
                    {
                        m_animationFogYellow.FadeOut();
                    }
                    else if (m_currColorTmp == FogColor.pink)
                    {
                        m_animationFogPink.FadeOut();
                    }
                });
                break;

            case FogColor.pink:

                foreach (Sprite _kettleMask in m_kettleBlueMask)
                {
                    _kettleMask.Hide();
                }

                foreach (Sprite _kettleMask in m_kettleYellowMask)
                {
                    _kettleMask.Hide();
                }

                foreach (Sprite _kettleMask in m_kettlePinkMask)
                {
                    _kettleMask.Show();
                }

                m_waterRed.FadeIn();

                if (m_waterYellow.visible) m_waterYellow.FadeOut();
                if (m_waterBlue.visible) m_waterBlue.FadeOut();

                m_animationFogPink.ShowAndPlay();
                m_animationFogPink.FadeIn(0.5f);
                m_currColorTmp = m_currColor;

                AddTimer(0.15f, delegate { 
                    m_animationFogBlue.StopAndHide();
                    m_animationFogYellow.StopAndHide();

                    if (m_currColorTmp == FogColor.blue)
                    {
                        m_animationFogBlue.FadeOut();
                    }
                    else if (m_currColorTmp == FogColor.yellow)
                    {
                        m_animationFogYellow.FadeOut();
                    }
                });
                break;

            case FogColor.yellow:
                foreach (Sprite _kettleMask in m_kettleBlueMask)
                {
                    _kettleMask.Hide();
                }

                foreach (Sprite _kettleMask in m_kettleYellowMask)
                {
                    _kettleMask.Show();
                }

                foreach (Sprite _kettleMask in m_kettlePinkMask)
                {
                    _kettleMask.Hide();
                }

                m_waterYellow.FadeIn();

                if (m_waterBlue.visible) m_waterBlue.FadeOut(); ;
                if (m_waterRed.visible) m_waterRed.FadeOut();

                m_animationFogYellow.ShowAndPlay();
                m_animationFogYellow.FadeIn(0.5f);
                m_currColorTmp = m_currColor;

                AddTimer(0.15f, delegate
                {
                    m_animationFogBlue.StopAndHide();
                    m_animationFogPink.StopAndHide();

                    if (m_currColorTmp == FogColor.blue)
                    {
                        m_animationFogBlue.FadeOut();
                    }
                    else if (m_currColorTmp == FogColor.pink)
                    {
                        m_animationFogPink.FadeOut();
                    }
                });
                break;
        }

        // This is done after the switch, so each case's m_currColorTmp gets the old value.
        m_currColor = tColor;

        // Show only makes the sprites visible; crystals whose GameObject is still inactive stay
        // unseen.
        foreach (Sprite _cristal in m_cristals)
        {
            _cristal.Show();
        }
    }

    /// <summary>
    /// Picking up the idols from the zone ends the minigame.
    /// </summary>
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        OnComplete();
    }

    /// <summary>
    /// Any left-button release anywhere starts the game, but only the first one has an effect.
    /// </summary>
    public override void DoUpdate(float timeDelta)
    {        
        base.DoUpdate(timeDelta);

        if (Input.GetMouseButtonUp(0))
        {
            ActivateGame();
        }
    }

    /// <summary>
    /// Hides idol tIdol (0 to 2) and deactivates both of its clips, or activates and plays its
    /// get-up clip. The onFinish handler set in Start then swaps in the idle loop.
    /// </summary>
    public void ShowIdols(int tIdol, bool tIsShow)
    {
        switch (tIdol)
        {
            case 0:

                if (!tIsShow)
                {
                    m_idol1_getUp.StopAndHide();
                    m_idol1_idle.StopAndHide();
                    m_idol1_idle.gameObject.SetActive(tIsShow);
                }

                // The get-up GameObject is activated before ShowAndPlay, so the clip can run.
                m_idol1_getUp.gameObject.SetActive(tIsShow);

                if (tIsShow)
                {
                    m_idol1_getUp.ShowAndPlay();
                    m_idol1_idle.StopAndHide();
                }
                break;
            case 1:
                if (!tIsShow)
                {
                    m_idol2_getUp.StopAndHide();
                    m_idol2_idle.StopAndHide();
                    m_idol2_idle.gameObject.SetActive(tIsShow);
                }

                m_idol2_getUp.gameObject.SetActive(tIsShow);

                if (tIsShow)
                {
                    m_idol2_getUp.ShowAndPlay();
                    m_idol2_idle.StopAndHide();
                }
                break;

            case 2:

                if (!tIsShow)
                {
                    m_idol3_getUp.StopAndHide();
                    m_idol3_idle.StopAndHide();
                    m_idol3_idle.gameObject.SetActive(tIsShow);
                }

                m_idol3_getUp.gameObject.SetActive(tIsShow);

                if (tIsShow)
                {
                    m_idol3_getUp.ShowAndPlay();
                    m_idol3_idle.StopAndHide();
                }
                break;
        }
    }
}
