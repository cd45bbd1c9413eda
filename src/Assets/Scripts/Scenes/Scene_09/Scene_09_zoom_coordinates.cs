/*
 * Runs a two-arrow aiming puzzle whose instance is chosen by m_name. The up arrow is dragged
 * sideways along one curve and the left arrow up and down along another. Each drag tilts the arrow
 * in proportion to its offset from the centre (960, 540), clamped to ±18°, and slides the sky
 * layer the opposite way. On mouse release, both arrows lying within 10 of the stored win
 * coordinates marks this instance solved and makes the button clickable. Clicking the button then
 * plays the fan, slides the paper in and animates this instance's drawing, with drawings from
 * other solved instances shown frozen beside it.
 */
using UnityEngine;
using System;

public class Scene_09_zoom_coordinates : ZoomSceneWide
{
    /// <summary>
    /// Horizontal limits for the up arrow's x, and DoUpdate snaps the arrow back onto these.
    /// </summary>
    private const float             UP_RIGHT            = 1276;
    private const float             UP_LEFT             = 687;

    /// <summary>
    /// Vertical limits for the left arrow's y, where LEFT_UP is the larger value.
    /// </summary>
    private const float             LEFT_UP             = 730;
    private const float             LEFT_DOWN           = 366;

    /// <summary>
    /// Maximum tilt in degrees either way, to which MoveScroll clamps the arrow rotation.
    /// </summary>
    private const float             UP_ANGLE_ROTATION   = 18;
    private const float             LEFT_ANGLE_ROTATION = 18;

    /// <summary>
    /// Half-width of the acceptance window around m_winXPosition and m_winYPosition used by IsWin.
    /// </summary>
    private const float             WIN_OFFSET          = 10;

    /// <summary>
    /// Reference point for all offsets: arrow tilt is 0 here, and sky positions mirror the arrow
    /// around it.
    /// </summary>
    private Vector2                 m_defaultPosition   = new Vector2(960, 540);

    [SerializeField] private Sprite m_layerPropeller;
    [SerializeField] private Sprite m_layerSky;
    [SerializeField] private Sprite m_layerArrowUp;
    [SerializeField] private Sprite m_layerArrowLeft;
    [SerializeField] private Sprite m_layerButton;
    [SerializeField] private PathFolower m_folower;
    [SerializeField] private PathFolower m_folowerLeft;

    [SerializeField] private CompositionSequence m_animationFan;
    [SerializeField] private Sprite m_animationFirst;
    [SerializeField] private Sprite m_animationSecond;
    [SerializeField] private Sprite m_animationThirds;
    [SerializeField] private Sprite m_layerPaper;
    [SerializeField] private CompositionSequence m_animationGlow;

    /// <summary>
    /// Suffixes every GameState key of this puzzle and picks the drawing sequence, with the switch
    /// handling "center", "right" and "left".
    /// </summary>
    [SerializeField] private string m_name;
    /// <summary>
    /// Target arrow coordinates, which SetInWinPosition also uses to restore a solved puzzle.
    /// </summary>
    [SerializeField] private float m_winXPosition;
    [SerializeField] private float m_winYPosition;

    /// <summary>
    /// Set by the arrows' onMouseDown and cleared on any left-button release, so a drag keeps going
    /// even after the cursor leaves the arrow.
    /// </summary>
    private bool m_upArrowMouseDown;
    private bool m_leftArrowMouseDown;

    private float m_upAngleStep;
    private float m_leftAngleStep;

    //  Awake is called when the script instance is being loaded.
    public override void Awake()
    {
        base.Awake();
        // Drawing sequences start hidden and stopped, and the button click later shows the
        // finished ones at their last frame.
        m_animationFirst.Hide();
        m_animationFirst.StopAnimation();

        m_animationSecond.Hide();
        m_animationSecond.StopAnimation();

        m_animationThirds.Hide();
        m_animationThirds.StopAnimation();

        // The button cannot be clicked until the arrows are solved.
        m_layerButton.ignoreMouse = true;
        m_animationGlow.StopAndHide();

        if (m_animationFan != null)
            m_animationFan.ShowAndPlay();

    }

    //  Use this for initialization
    public override void Start()
    {
        base.Start();

        GlobalHint.RegisterMiniQuestInfo(name, m_layerArrowUp.name, "09_coordinates_set_" + m_name);
        GlobalHint.RegisterMiniQuestInfo(name, m_layerButton.name, "09_sky_take_"  + m_name);

        if (!GameState.Has("09_coordinates_set_" + m_name))
        {
            m_animationFan.StopAndHide();
            m_layerPropeller.Show();

            // Only the center instance starts with the up arrow preset at x = 1200 on its curve.
            // It also gets the sky at the right-limit value (960·2 − 1276)·1.1 = 708.4.
            if (m_name == "center" )
            {
                m_layerArrowUp.globalPos = new Vector2(1200, m_folower.GetPointInCurve(new Vector2(1200, 600), true));
                SetSkyPosition(new Vector2((m_defaultPosition.x * 2 - UP_RIGHT) * 1.1f, m_layerSky.globalPos.y));
            }
        }
        else
        {
            // When already solved, the glow plays, the button is clickable and both arrows are
            // restored to the winning pose.
            m_animationGlow.ShowAndPlay();
            m_layerButton.ignoreMouse = false;
            m_animationFan.StopAndHide();
            m_layerPropeller.Show();
            SetInWinPosition();
        }

        // Degrees per pixel: 18 / (1276 − 960) ≈ 0.057 for the up arrow and 18 / (366 − 540) ≈
        // −0.103 for the left one. The negative step makes the left arrow tilt positive as its y
        // falls below 540.
        m_upAngleStep = UP_ANGLE_ROTATION / (UP_RIGHT - m_defaultPosition.x);
        m_leftAngleStep = LEFT_ANGLE_ROTATION / (LEFT_DOWN - m_defaultPosition.y);


        m_layerArrowUp.onMouseDown += (responder) =>
        {
            m_upArrowMouseDown = true;
        };
        m_layerArrowLeft.onMouseDown += (responder) => 
        {
            m_leftArrowMouseDown = true;
        };

        m_layerButton.onMouseClick += (responder) =>
        {
            m_layerButton.cursor = Cursor.Type.Default;
            // The click does nothing beyond resetting the cursor until this instance's coordinates
            // are set.
            if ( GameState.Has("09_coordinates_set_" + m_name) )
            {
                Profiles.current.journal.AddPage("Chapter_02/Story_02_17");
                PlaySound("09/press_button");
                PlaySound("09/vane_work", true);
                m_animationFan.ShowAndPlay();
                m_layerPropeller.Hide();
                m_inputBlocker.Show();
                Sprite curSeq = null;
                // Each instance animates its own drawing sequence on the paper.
                switch (m_name)
                {
                    case "center": { curSeq = m_animationThirds; break; }
                    case "right":  { curSeq = m_animationFirst;  break; }
                    case "left":   { curSeq = m_animationSecond; break; }
                }
                // Drawings of other instances whose coordinates are already set are shown stopped
                // on their last frame, so the paper keeps earlier results while the current one
                // animates.
                if (GameState.Has("09_coordinates_set_right") && m_name != "right")
                {
                    m_animationFirst.Show();
                    m_animationFirst.StopAnimation();
                    m_animationFirst.frame = m_animationFirst.framesCount - 1;
                }
                if (GameState.Has("09_coordinates_set_left") && m_name != "left")
                {
                    m_animationSecond.Show();
                    m_animationSecond.StopAnimation();
                    m_animationSecond.frame = m_animationSecond.framesCount - 1;
                }
                if (GameState.Has("09_coordinates_set_center") && m_name != "center")
                {
                    m_animationThirds.Show();
                    m_animationThirds.StopAnimation();
                    m_animationThirds.frame = m_animationThirds.framesCount - 1;
                }

                // The sky is marked as taken at click time, before the drawing finishes.
                GameState.Set("09_sky_take_" + m_name,true);
                IngamePanel.instance.HideReturnButton();
                // The paper slides to x = 1151 over one second, and then the current drawing
                // plays. When it ends, the tip shows if all three sky flags exist, and input and
                // the return button are restored at once. 1.5 s later the paper and all drawings
                // fade out.
                m_layerPaper.RunAction(Actions.Sequence.Create(
                    Actions.MoveTo.Create(1, new Vector3(1151, m_layerPaper.y, m_layerPaper.z)),
                    Actions.CallFunc.Create(() =>
                    {
                        curSeq.Show();
                        PlaySound("09/draw");
                        curSeq.PlayAnimation(ChangeType.StartToEnd).onFinish = () =>
                        {
                            if (GameState.Has("09_sky_take_left") && GameState.Has("09_sky_take_center") && GameState.Has("09_sky_take_right") )
                            {
                                ShowTip("09_all_propellers_seen");
                            }
                            AddTimer(1.5f, (timer) =>
                            {
                                m_layerPaper.FadeOutAndHide();
                                m_animationFirst.FadeOutAndHide();
                                m_animationFirst.StopAnimation();

                                m_animationSecond.FadeOutAndHide();
                                m_animationSecond.StopAnimation();

                                m_animationThirds.FadeOutAndHide();
                                m_animationThirds.StopAnimation();

                                // Reparents the paper under this scene object, as OnLeave also
                                // does.
                                m_layerPaper.transform.parent = transform;
                            });
                            
                            m_inputBlocker.Hide();
                            IngamePanel.instance.ShowReturnButtonIfNeeded(this);
                        };

                    })));

                // Called right after the action chain starts, not from inside its callbacks.
                DisableAt(3.3f);


            }
        };
    }

    /// <summary>
    /// Places the arrows from the winning coordinates instead of the mouse, by passing oneTime =
    /// true to MoveScroll.
    /// </summary>
    private void SetInWinPosition()
    {
        MoveScroll(m_layerArrowUp, m_folower, UP_ANGLE_ROTATION, m_upAngleStep, true, true);
        MoveScroll(m_layerArrowLeft, m_folowerLeft, LEFT_ANGLE_ROTATION, m_leftAngleStep, false, true);
        MoveScroll(m_layerArrowLeft, m_folowerLeft, LEFT_ANGLE_ROTATION, m_leftAngleStep, false, true);
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        // Dragging, clamping and the win check run only while this instance's coordinates flag is
        // unset.
        if ( !GameState.Has("09_coordinates_set_" + m_name) )
        {
            //   UP 

            if (m_upArrowMouseDown)
            {
                if (m_layerArrowUp.globalPos.x >= UP_LEFT || m_layerArrowUp.globalPos.x <= UP_RIGHT)
                {
                    // Runs every frame while the up arrow is held.
                    MoveScroll(m_layerArrowUp, m_folower, UP_ANGLE_ROTATION, m_upAngleStep, true);
                }
            }

            // Past either limit the arrow is put back on its curve at the limit, and the sky is
            // set to the value MoveScroll gives there. For example, x = 687 gives (1920 − 687)·1.1
            // = 1356.3.
            if (m_layerArrowUp.globalPos.x > UP_RIGHT)
            {
                m_layerArrowUp.globalPos = new Vector2(UP_RIGHT, m_folower.GetPointInCurve(m_layerArrowUp.globalPos, true));
                SetSkyPosition(new Vector2((m_defaultPosition.x * 2 - UP_RIGHT) * 1.1f, m_layerSky.globalPos.y));
            }

            if (m_layerArrowUp.globalPos.x < UP_LEFT)
            {
                m_layerArrowUp.globalPos = new Vector2(UP_LEFT, m_folower.GetPointInCurve(m_layerArrowUp.globalPos, true));
                SetSkyPosition(new Vector2((m_defaultPosition.x * 2 - UP_LEFT) * 1.1f, m_layerSky.globalPos.y));
            }

            //  LEFT

            if (m_leftArrowMouseDown)
            {
                if (m_layerArrowLeft.globalPos.y <= LEFT_UP || m_layerArrowLeft.globalPos.y >= LEFT_DOWN)
                {
                    MoveScroll(m_layerArrowLeft, m_folowerLeft, LEFT_ANGLE_ROTATION, m_leftAngleStep, false);
                }
            }

            // Above LEFT_UP the left arrow is snapped to the fixed point (641, 730). Below
            // LEFT_DOWN it stays on its curve at y = 366, with sky y = (1080 − 366)·1.2 = 856.8.
            if (m_layerArrowLeft.globalPos.y > LEFT_UP)
            {
                m_layerArrowLeft.globalPos = new Vector2(641, LEFT_UP);
                SetSkyPosition(new Vector2(m_layerSky.globalPos.x, (m_defaultPosition.y * 2 - LEFT_UP) * 1.21f));
            }

            if (m_layerArrowLeft.globalPos.y < LEFT_DOWN)
            {
                m_layerArrowLeft.globalPos = new Vector2(m_folowerLeft.GetPointInCurve(m_layerArrowLeft.globalPos, false), LEFT_DOWN);
                SetSkyPosition(new Vector2(m_layerSky.globalPos.x, (m_defaultPosition.y * 2 - LEFT_DOWN) * 1.2f));
            }

            // The win check runs only on release, so passing through the target mid-drag does not
            // count.
            if (Input.GetMouseButtonUp(0))
            {
                m_upArrowMouseDown = false;
                m_leftArrowMouseDown = false;

                if ( IsWin())
                {
                    m_animationGlow.ShowAndPlay();
                    m_layerButton.ignoreMouse = false;
                    GameState.Set("09_coordinates_set_" + m_name, true);
                }
            }
        }
    }

    /// <summary>
    /// Moves one arrow along its curve. With changeHorizontal the up arrow's x follows the mouse
    /// and its y comes from the curve; otherwise the left arrow's y follows the mouse and its x
    /// comes from the curve. Both the tilt and the curve lookup use the arrow's position from
    /// before this move.
    /// </summary>
    private void MoveScroll(Sprite layer,PathFolower folower,float rotationEdge,float rotationStep,bool changeHorizontal,bool oneTime = false)
    {

        float distance;
        float angle;
        Vector2 position;

        if ( changeHorizontal)
        {
            // Example: with the mouse at x = 1100, distance is 140 and the arrow moves to x =
            // 1100. If the arrow was already there, the angle is 0.057·(960 − 1100) ≈ −8°.
            distance    = (oneTime ? m_winXPosition : App.mousePosition2D.x ) - m_defaultPosition.x;
            angle       = rotationStep*(m_defaultPosition.x - layer.globalPos.x);
            position    = new Vector2( m_defaultPosition.x + distance,folower.GetPointInCurve(layer.globalPos,true));
        }
        else
        {
            distance    = (oneTime ? m_winYPosition + 50 : App.mousePosition2D.y ) - m_defaultPosition.y;
            angle       = rotationStep * (layer.globalPos.y - m_defaultPosition.y);
            position    = new Vector2(folower.GetPointInCurve(layer.globalPos, false), m_defaultPosition.y + distance);
        }

        // Clamp to ±rotationEdge: the left arrow at y = 730 gives −0.103·190 ≈ −19.7°, which is
        // held at −18°.
        if ( angle > rotationEdge)
        {
            angle = rotationEdge;
        }
        else if( angle < -rotationEdge)
        {
            angle = -rotationEdge;
        }
            
        layer.globalPos = position;
        var rotation = layer.transform.rotation;
        // Only the z Euler angle is replaced, and the existing x and y rotations are kept.
        layer.transform.rotation = Quaternion.Euler(rotation.eulerAngles.x, rotation.eulerAngles.y, angle);
        if (changeHorizontal)
        {
            // The sky moves opposite to the arrow, so the example above gives sky x = (960 −
            // 140)·1.1 = 902.
            SetSkyPosition(new Vector2((m_defaultPosition.x - distance) * 1.1f, m_layerSky.globalPos.y));
        }
        else
        {
            SetSkyPosition(new Vector2(m_layerSky.globalPos.x,(m_defaultPosition.y - distance) * 1.2f));
        }
    }
    
    /// <summary>
    /// Strict bounds on both arrows' pos values: with m_winXPosition = 1000, the up arrow must lie
    /// between 990 and 1010, exclusive.
    /// </summary>
    private bool IsWin()
    {
        return m_layerArrowUp.pos.x > m_winXPosition - WIN_OFFSET 
            && m_layerArrowUp.pos.x < m_winXPosition + WIN_OFFSET
            && m_layerArrowLeft.pos.y > m_winYPosition - WIN_OFFSET
            && m_layerArrowLeft.pos.y < m_winYPosition + WIN_OFFSET;
    }

    private void SetSkyPosition(Vector2 position)
    {
        m_layerSky.globalPos = position;
    }

    public override void OnLeave()
    {
        // Puts the paper back under this object on leaving, as the fade timer does.
        base.OnLeave();
            m_layerPaper.transform.parent = transform;
    }
}
