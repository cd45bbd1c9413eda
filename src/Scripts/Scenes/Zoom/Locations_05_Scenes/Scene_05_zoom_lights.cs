/*
 * Runs the three-star lights puzzle. The puzzle is locked until the 06_pimion_with_lights tool is
 * applied, which shows the second star and switches from the inventory panel to the minigame
 * panel. Clicking a star turns it one step. Each light button checks whether two neighbouring
 * stars match, and DoUpdate converts the match count into indicator segments and arrow angles.
 * When every button matches, the stars' states are stored, the win animation reveals the wrench,
 * and collecting it completes the minigame.
 */
using UnityEngine;
using GarveNor;
using GarveNor.Actions;

//zoom_lights
public class minigame_05_lights : MinigameScene
{
    [SerializeField] Sprite m_wrench;
    [SerializeField] Sprite[] m_arrows;
    [SerializeField] mg05_light_star[] m_lightStars;
    [SerializeField] mg05_indicator[] m_indicators;
    [SerializeField] mg05_light_button[] m_lightButtons;

    [SerializeField] ActiveZone m_zoneFindeWrench;
    [SerializeField] ActiveZone m_zoneApplyLightStar;

    [SerializeField] CompositionSequence m_winAnim;
    [SerializeField] CompositionSequence m_winScale;
    [SerializeField] Sprite[] m_hidetLight;

    [SerializeField] ActiveZone m_zoneWrenchTip;

    bool m_win;
    float angg;

    bool m_isSkiped;
    Vector3 m_newPortalbackPosition = new Vector3();

    public override void Awake()
    {
        base.Awake();

        m_returnLocationID = "05_corridor";

        ShowTipOnClick( m_zoneWrenchTip, "05_mg_lights_wrench" );
    }

    /// <summary>
    /// Requires the star-input flag, and then every button's win; with no buttons and the flag set
    /// it returns true.
    /// </summary>
    public bool isWin()
    {
        if (GameState.Has("06_light_star_input"))
        {
            foreach (var l in m_lightButtons)
            {
                if (l.win == false)
                    return false;
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void Start()
    {
        base.Start();

        m_zoneFindeWrench.Hide();
        m_winAnim.Stop();
        m_winAnim.cyclic = false;
        m_winScale.Stop();
        m_winScale.Hide();
        foreach (var h in m_hidetLight)
            h.Hide();

        PlayInternoise("05/05_mg_lights/internois");

        m_zoneApplyLightStar.onMouseClick += delegate(MouseResponder responder)
        {
            if (InventoryPanel.instance.activeTool == null)
            {
                ShowTip("05_zoom_mg_lighting");
            }
        };

        // Until the star is applied, the second star is hidden and readyToPlay is false; once the
        // flag exists, the minigame opens ready and the lights from m_hidetLight are shown.
        if (!GameState.Has("06_light_star_input"))
        {
            m_lightStars[1].SwichVisible(false);
            MinigamePanel.Hide();
            InventoryPanel.Show();
            readyToPlay = false;
        }
        else
        {
            MinigamePanel.Show();
            InventoryPanel.Hide();
            readyToPlay = true;
            foreach (var h in m_hidetLight)
                h.Show();
        }

        AddApplyToolTask("06_pimion_with_lights", m_zoneApplyLightStar, task =>
        {
            PlaySound("05/05_mg_lights/apply_tool", false);
            m_zoneApplyLightStar.Hide();
            m_lightStars[1].SwichVisible(true);
            MinigamePanel.Show();
            InventoryPanel.Hide();
            readyToPlay = true;
            foreach (var h in m_hidetLight)
                h.Show();

            // The flag is written only on the live path; the visuals above run on both.
            if (!task.complete)
                GameState.Set("06_light_star_input", true);
        }, false);


        // Calculated once from portal_back's current position, 50 up and 100 back; DoUpdate moves
        // the portal there on every frame.
        m_newPortalbackPosition = new Vector3(GameObject.Find("portal_back").transform.position.x,
                                              GameObject.Find("portal_back").transform.position.y + 50,
                                              GameObject.Find("portal_back").transform.position.z + 100); 

        AddFindToolTask( "05_wrench", m_wrench.gameObject, m_zoneFindeWrench, delegate( Task task )
        {
            MinigamePanel.Hide();
            InventoryPanel.Show();
            GameState.Set("05_mg_lights_complite", true);
        } );

        foreach (var l in m_lightStars)
        {
            l.onRotationFinish = delegate()
            {
                PlaySound("05/05_mg_lights/chainge_mark", false);
            };

            // Assigned with =, replacing any existing click handler; the responder is cast back to
            // the star that was clicked.
            l.onMouseClick = delegate(MouseResponder mr)
            {
                PlaySound("05/05_mg_lights/roatations", false);
                var m = mr as mg05_light_star;
                m.Rotation();
            };
        }

        // An already solved puzzle jumps straight to the solved layout on entry.
        if (GameState.Has("05_stars_solved"))
        {
            SkipAnim();
        }

    }

    /// <summary>
    /// Counts winning buttons and lights count × Length / 3 segments of each indicator: with 6
    /// segments and 2 wins, (100/3)·2 / (100/6) = 4 segments are lit. Exactly two indicators are
    /// needed, one for each entry of c. The return value reduces to -80 × count degrees: 0, -80,
    /// -160 or -240.
    /// </summary>
    public float ArrowAngle()
    {
        int count = 0;

        foreach(var l in m_lightButtons)
        {
            if(l.win)
                count++;
        }

        float[] c = new float[2];
        c[0] = (100f / 3) * count / (100f / m_indicators[0].Length);
        c[1] = (100f / 3) * count / (100f / m_indicators[1].Length);

        for (int i = 0; i < m_indicators.Length; i++ )
        {
            for (int j = 0; j < m_indicators[i].Length; j++)
            {
                if ((int)c[i] > j)
                    m_indicators[i][j].Show();
                else
                    m_indicators[i][j].Hide();
            }
        }
        return (100f / 3) * count / (-(100f / 3) / 80);

    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        float currentAngle = ArrowAngle();

        // A new eased rotation starts only when the angle changes, so the arrows are not restarted
        // every frame; ArrowAngle is called again inside the loop and recomputes the same value.
        if (angg != currentAngle) 
        {
            angg = currentAngle;
            foreach (var a in m_arrows)
            {
                a.RunAction( GarveNor.Actions.EaseOut.Create( RotateTo.Create( 0.4f, ArrowAngle() ), 2.5f ) );
            }

        }
    
        
        // m_win makes this run once; the star states are stored only on the first solve, so later
        // replays keep the original values.
        if (m_win == false && isWin())
        {
            if (!GameState.Has("05_stars_solved"))
            {
                GameState.Set("05_stars_solved", true);
                GameState.Set("05_mg_star1_stat", m_lightStars[0].state);
                GameState.Set("05_mg_star2_stat", m_lightStars[1].state);
                GameState.Set("05_mg_star3_stat", m_lightStars[2].state);
            }

            m_win = true;
            m_zoneWrenchTip.Hide();
            m_winAnim.onFinish = delegate(CompositionSequence a) { m_zoneFindeWrench.Show(); };
            m_winAnim.Play();
            PlaySound("05/05_mg_lights/final", false);
            m_winScale.Show();
            m_winScale.Play();
            MinigamePanel.Hide();
            InventoryPanel.Show();
            foreach (var l in m_lightStars)
            {
                l.ignoreMouse = true;
            }
        }
        // Every frame puts portal_back at the precomputed position with a 1200 × 200 box collider.
        GameObject.Find("portal_back").transform.position = m_newPortalbackPosition;
        (GameObject.Find("portal_back").collider as BoxCollider).size = new Vector3(1200,200);
    }

    /// <summary>
    /// Does the same as the win branch in DoUpdate, and also turns every star to its win angle.
    /// </summary>
    public void SkipAnim()
    {
        foreach (var l in m_lightStars)
        {
            l.SkipAnim();   
        }

        if (!GameState.Has("05_stars_solved"))
        {
            GameState.Set("05_stars_solved", true);
            GameState.Set("05_mg_star1_stat", m_lightStars[0].state);
            GameState.Set("05_mg_star2_stat", m_lightStars[1].state);
            GameState.Set("05_mg_star3_stat", m_lightStars[2].state);
        }

        m_win = true;
        m_zoneWrenchTip.Hide();
        m_winAnim.onFinish = delegate(CompositionSequence a) { m_zoneFindeWrench.Show(); };
        m_winAnim.Play();
        PlaySound("05/05_mg_lights/final", false);
        m_winScale.Show();
        m_winScale.Play();
        MinigamePanel.Hide();
        InventoryPanel.Show();
        foreach (var l in m_lightStars)
        {
            l.ignoreMouse = true;
        }
    }

    public override void OnSkip()
    {
        // m_isSkiped makes the skip run only once.
        if (!m_isSkiped)
        {
            SkipAnim();
            GameObject.Find("portal_back").transform.position = m_newPortalbackPosition;
            (GameObject.Find("portal_back").collider as BoxCollider).size = new Vector3( 1500, 200 );

            m_isSkiped = true;
        }
    }

    protected override void OnToolFoundFinish( Tool tool )
    {
        // Any tool finishing its found sequence here, which in the shown code is only the wrench,
        // completes the minigame.
        base.OnToolFoundFinish( tool );
        OnComplete();
    }
}
