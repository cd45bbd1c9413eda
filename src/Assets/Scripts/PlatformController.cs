/*
 * Drives two wheel-operated platforms, left and right, which the player cranks by holding the
 * mouse on a control zone. Start restores each side from GameState and wires the zone events to
 * MouseDown and MouseUp. Those handlers only set the hold flag, direction and per-side state (0
 * idle, 1 advancing, -1 returning, 2 finished). DoUpdate then calls UpdatePanel for each side
 * every frame to move a time position through the action sequence and turn the wheel sprite. Each
 * side's fields are passed by ref, so one set of methods serves both sides.
 */
using System;
using UnityEngine;

public class PlatformController : MonoBehaviourEx
{
    public const string GS_LEFT_PANEL_COMPLETE = "113_left_panel_complete";
    public const string GS_RIGHT_PANEL_COMPLETE = "113_right_panel_complete";

    private const string T_CONTROL_WHEEL = "113_control_wheel";

    private const string TIP_ON_CENTRAL_BRIDGE_CREATED = "113_central_bridge_created";

    /// <summary>
    /// Wheel turn rate in degrees per second. UpdatePanel multiplies it by the frame's timeDelta,
    /// so a 0.5 s frame turns the wheel 45 degrees.
    /// </summary>
    private const float ANGLE_FOR_ROTATION_PER_SECOND = 90f;

    [SerializeField]
    private ActiveZone m_zoneLeftPanelControl;

    [SerializeField]
    private CompositionSequence m_animLeftPlatformAction;

    [SerializeField]
    private CompositionSequence m_animLeftPlatformIdleBegin;

    [SerializeField]
    private CompositionSequence m_animLeftPlatformIdleEnd;

    [SerializeField]
    private Sprite m_layerLeftWheel;

    [SerializeField]
    private ActiveZone m_zoneRightPanelControl;

    [SerializeField]
    private CompositionSequence m_animRightPlatformAction;

    [SerializeField]
    private CompositionSequence m_animRightPlatformIdleBegin;

    [SerializeField]
    private CompositionSequence m_animRightPlatformIdleEnd;

    [SerializeField]
    private Sprite m_layerRightWheel;

    /// <summary>
    /// Direction of the next hold on each side: true means the next press advances the platform,
    /// false means it winds back. MouseUp flips it after each advancing or returning hold, and
    /// reaching the start again while returning resets it to true.
    /// </summary>
    private bool m_leftPanelMoveRight = true;
    private bool m_rightPanelMoveLeft = true;

    /// <summary>
    /// Per-side state: 0 idle, 1 advancing, -1 returning, 2 finished. Only Start (on restore) and
    /// UpdatePanel set 2, and no code leaves it.
    /// </summary>
    private short m_leftPanelState;
    private short m_rightPanelState;

    private bool m_flagLeftWheelMouseDown;
    private bool m_flagRightWheelMouseDown;

    /// <summary>
    /// Playback position in seconds within the action sequence. It grows in state 1 and shrinks in
    /// state -1, where it can end slightly below zero; state 0 and MouseDown handle that case.
    /// </summary>
    private float m_leftPanelCurrentTimePosition;
    private float m_rightPanelCurrentTimePosition;

    /// <summary>
    /// Runs once when a side completes. Start combines the scene's layer check with a tip shown one
    /// second later if both sides are done.
    /// </summary>
    private Action ValidateLayers;

    private void Start()
    {
        ValidateLayers += GetComponent<Scene_113_mine>().ValidateLayers;

        ValidateLayers += () =>
        {
            if (GameState.Has(GS_LEFT_PANEL_COMPLETE) && GameState.Has(GS_RIGHT_PANEL_COMPLETE))
            {
                AddTimer(1f, t => { GetComponent<Scene_113_mine>().ShowTip(TIP_ON_CENTRAL_BRIDGE_CREATED); });
            }
        };

        // A finished side skips the control and shows the end loop directly; with state 2,
        // UpdatePanel's switch does nothing for it.
        if (GameState.Has(GS_LEFT_PANEL_COMPLETE))
        {
            m_zoneLeftPanelControl.Hide();
            m_animLeftPlatformAction.Hide();
            m_animLeftPlatformIdleBegin.Hide();
            m_animLeftPlatformIdleEnd.ShowAndPlay();
            m_leftPanelState = 2;
        }
        else
        {
            m_zoneLeftPanelControl.Show();
            m_animLeftPlatformAction.StopAndHide();
            m_animLeftPlatformIdleBegin.ShowAndPlay();
            m_animLeftPlatformIdleEnd.StopAndHide();
            m_leftPanelState = 0;
        }

        if (GameState.Has(GS_RIGHT_PANEL_COMPLETE))
        {
            m_zoneRightPanelControl.Hide();
            m_animRightPlatformAction.Hide();
            m_animRightPlatformIdleBegin.Hide();
            m_animRightPlatformIdleEnd.ShowAndPlay();
            m_rightPanelState = 2;
        }
        else
        {
            m_zoneRightPanelControl.Show();
            m_animRightPlatformAction.StopAndHide();
            m_animRightPlatformIdleBegin.ShowAndPlay();
            m_animRightPlatformIdleEnd.StopAndHide();
            m_rightPanelState = 0;
        }

        m_zoneLeftPanelControl.cursor = Cursor.Type.HandAnimated;
        m_zoneLeftPanelControl.onMouseDown += a =>
        {
            MouseDown(ref m_flagLeftWheelMouseDown, ref m_leftPanelState, ref m_leftPanelMoveRight,
                ref m_leftPanelCurrentTimePosition, m_animLeftPlatformIdleBegin, m_animLeftPlatformAction);
        };
        m_zoneRightPanelControl.cursor = Cursor.Type.HandAnimated;
        // The right wheel reacts to presses only once the control wheel tool has been used.
        // Release and leave events are wired regardless, and with the state still 0 they only
        // clear the flag and keep the begin loop cyclic.
        m_zoneRightPanelControl.onMouseDown += a =>
        {
            if (Tools.AlreadyBeenUsed(T_CONTROL_WHEEL))
                MouseDown(ref m_flagRightWheelMouseDown, ref m_rightPanelState, ref m_rightPanelMoveLeft,
                    ref m_rightPanelCurrentTimePosition, m_animRightPlatformIdleBegin, m_animRightPlatformAction);
        };

        m_zoneLeftPanelControl.onMouseUp +=
            responder => { MouseUp(ref m_flagLeftWheelMouseDown, ref m_leftPanelState, ref m_leftPanelMoveRight, m_animLeftPlatformIdleBegin); };
        // Leaving the zone counts as a release, so dragging off the wheel stops it just as a
        // button-up would.
        m_zoneLeftPanelControl.onMouseLeave +=
            responder => { MouseUp(ref m_flagLeftWheelMouseDown, ref m_leftPanelState, ref m_leftPanelMoveRight, m_animLeftPlatformIdleBegin); };
        m_zoneRightPanelControl.onMouseUp +=
            responder => { MouseUp(ref m_flagRightWheelMouseDown, ref m_rightPanelState, ref m_rightPanelMoveLeft, m_animRightPlatformIdleBegin); };
        m_zoneRightPanelControl.onMouseLeave +=
            responder => { MouseUp(ref m_flagRightWheelMouseDown, ref m_rightPanelState, ref m_rightPanelMoveLeft, m_animRightPlatformIdleBegin); };
    }

    /// <summary>
    /// Starts a hold. From the very start (position at or below zero), advancing is deferred: the
    /// begin sequence becomes non-cyclic, and its onFinish hides it, shows the action and sets
    /// state 1. Partway along, state 1 starts at once. A press while the direction is backward
    /// starts returning (-1). Presses in states 1, -1 or 2 only set the flag.
    /// </summary>
    private void MouseDown(ref bool mouseDown, ref short panelState, ref bool moveForward, ref float timePos, CompositionSequence begin, CompositionSequence action)
    {
        mouseDown = true;

        if (panelState == 0 && moveForward)
        {
            if (timePos <= 0f)
            {
                // Clamps a slightly negative leftover from returning, so advancing starts from
                // exactly zero.
                timePos = 0;
                begin.cyclic = false;
                begin.onFinish = anim =>
                {
                    begin.Hide();
                    action.Show();

                    // The side is picked by comparing the finished sequence with the left begin
                    // sequence.
                    SetPanelState(1, anim == m_animLeftPlatformIdleBegin);
                };
            }
            else panelState = 1;
        }
        else if (panelState == 0 && !moveForward)
            panelState = -1;
    }

    /// <summary>
    /// Ends a hold. If released while still in state 0, the begin sequence is made cyclic again so
    /// it keeps looping, and the direction does not change. If released while advancing or
    /// returning, the side drops back to idle and the direction flips, so holds alternate between
    /// pushing out and pulling back.
    /// </summary>
    private void MouseUp(ref bool FlagMouseDown, ref short panelState, ref bool moveForward, CompositionSequence begin)
    {
        FlagMouseDown = false;

        if (panelState == 0)
        {
            begin.cyclic = true;
        }

        if (panelState == 1 || panelState == -1)
        {
            panelState = 0;
            moveForward = !moveForward;
        }
    }

    /// <summary>
    /// Writes the field directly because the begin sequence's onFinish lambda cannot capture
    /// MouseDown's ref state parameter.
    /// </summary>
    private void SetPanelState(short state, bool isLeft)
    {
        if (isLeft)
            m_leftPanelState = state;
        else
            m_rightPanelState = state;
    }

    /// <summary>
    /// Snapshots both time positions and updates both sides. It then runs the scene's start hook on
    /// every frame where either position changed, and its stop hook on every other frame. Turning
    /// the wheel in state 0, while the begin loop plays, moves no position and so counts as
    /// stopped.
    /// </summary>
    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        var lastLeft = m_leftPanelCurrentTimePosition;
        var lastRight = m_rightPanelCurrentTimePosition;
        UpdatePanel(timeDelta, ref m_leftPanelState, ref m_flagLeftWheelMouseDown, m_layerLeftWheel,
            ref m_leftPanelCurrentTimePosition, m_animLeftPlatformAction, m_animLeftPlatformIdleBegin,
            m_animLeftPlatformIdleEnd, ref m_leftPanelMoveRight, m_zoneLeftPanelControl, GS_LEFT_PANEL_COMPLETE);
        UpdatePanel(timeDelta, ref m_rightPanelState, ref m_flagRightWheelMouseDown, m_layerRightWheel,
            ref m_rightPanelCurrentTimePosition, m_animRightPlatformAction, m_animRightPlatformIdleBegin,
            m_animRightPlatformIdleEnd, ref m_rightPanelMoveLeft, m_zoneRightPanelControl, GS_RIGHT_PANEL_COMPLETE);

        if (lastLeft != m_leftPanelCurrentTimePosition || lastRight != m_rightPanelCurrentTimePosition)
            RunActionOnWheelRotate();
        else
            RunActionOnWheelStop();
    }

    private void UpdatePanel(float timeDelta, ref short panelState, ref bool mouseDown, Sprite wheel,
        ref float timePosition, CompositionSequence action, CompositionSequence begin, CompositionSequence end,
        ref bool moveForward, ActiveZone zone, string gs)
    {
        // The action runs at speed 0.4 below 1.5 s of position and at 1.2 beyond it. From zero,
        // that takes 3.75 s of holding (1.5 / 0.4) to reach the faster speed, and the same speed
        // applies when returning.
        if (timePosition > 1.5f)
        {
            action.speed = 1.2f;
            action.m_speedDefined = true;
        }
        else
        {
            action.speed = 0.4f;
            action.m_speedDefined = false;
        }

        // While the wheel is held at the very start, the begin sequence plays three times faster,
        // hurrying it to the onFinish handoff to state 1.
        if (mouseDown && timePosition <= 0f)
        {
            begin.speed = 3f;
            begin.m_speedDefined = true;
        }
        else
        {
            begin.speed = 1f;
            begin.m_speedDefined = false;
        }

        switch (panelState)
        {
            case 0:
                // While held in state 0, the wheel turns even though the action does not move.
                if (mouseDown)
                    wheel.transform.Rotate(0, 0, ANGLE_FOR_ROTATION_PER_SECOND * timeDelta);

                // A non-negative position holds the action on that frame. A negative one, left by
                // returning, clears the hold flag and rewinds the action with false.
                if (timePosition >= 0)
                {
                    action.Rewind(timePosition);
                }
                else
                {
                    mouseDown = false;
                    action.Rewind(false);
                }

                break;
            case 1:
                // Advances by the speed chosen above; at 1.2, a 0.1 s frame adds 0.12 s.
                timePosition += timeDelta * action.speed;
                // Manual scrubbing stops 1.8 s before the end of the sequence. Past that point the
                // side completes: its GameState key is written, ValidateLayers runs, and the zone
                // is hidden so no more presses arrive. The rest of the action then plays on its
                // own before switching to the end loop.
                if (timePosition <= action.duration - 1.8f)
                {
                    action.Rewind(timePosition);
                }
                else
                {
                    GameState.Set(gs, true);
                    if (ValidateLayers != null)
                        ValidateLayers();
                    zone.Hide();

                    action.PlayFrom(timePosition);
                    // The handler is added with +=, but this branch runs at most once per side,
                    // since state 2 is never left.
                    action.onFinish += sequence =>
                    {
                        action.Hide();
                        end.ShowAndPlay();
                    };

                    panelState = 2;
                }

                wheel.transform.Rotate(0, 0, ANGLE_FOR_ROTATION_PER_SECOND * timeDelta);

                break;
            case -1:
                // Subtracts the same way. Once the position is zero or below, the action is
                // hidden, the begin loop restarts and the next hold advances again.
                timePosition -= timeDelta * action.speed;
                if (timePosition > 0)
                {
                    action.Rewind(timePosition);
                }
                else
                {
                    action.StopAndHide();

                    begin.cyclic = true;
                    begin.ShowAndPlay();

                    moveForward = true;

                    panelState = 0;
                }

                wheel.transform.Rotate(0, 0, -ANGLE_FOR_ROTATION_PER_SECOND * timeDelta);

                break;
        }
    }

    /// <summary>
    /// Reads the scene's hook fresh on each call and runs it only when it is set.
    /// </summary>
    private void RunActionOnWheelRotate()
    {
        var actionOnWheelRotate = gameObject.GetComponent<Scene_113_mine>().OnStartWheelRotate;

        if (actionOnWheelRotate != null)
            actionOnWheelRotate();
    }

    private void RunActionOnWheelStop()
    {
        var actionOnWheelStop = gameObject.GetComponent<Scene_113_mine>().OnStopWheelRotate;

        if (actionOnWheelStop != null)
            actionOnWheelStop();
    }
}
