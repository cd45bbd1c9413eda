/*
 * Runs a zoomed trolley puzzle in two stages: before the motor runs, the rope handle and then the
 * coil are applied, and afterwards a lever and a flask come into play. Progress lives in GameState
 * flags, so Start rebuilds the right stage from them through StateRun or StateNotRun. StateRun
 * picks the lever side with StateLeft or StateRight and wires the flask remove and refill tasks.
 * Task callbacks take a complete flag. When it is false they play sounds and animations and write
 * flags. When it is true they only restore what is on screen.
 */
using UnityEngine;

public class Scene_07_zoom_trolley : ZoomSceneWide
{
    private const string GS_TROLLEY_RUN = "07_trolley_run";
    private const string GS_PALM_COMPLETE = "07_trolley_first_action_begin";
    private const string GS_FLASK_PLACED = "07_flask_placed";
    private const string GS_TROLLEY_RIGHT = "07_trolley_right";
    private const string GS_SECOND_ACTION = "07_trolley_second_action_begin";
    private const string GS_TROLLEY_OPEN = "07_trolley_open";
    private const string GS_TROLLEY_TOP_ROTATED = "07_trolley_top_rotated";

    private const string GS_FLASK_EMPTY = "07_flask_empty";
    private const string GS_PALM_DONE = "07_palm_done";

    private const string T_WIRE_CUTTER = "07_wire_cutter";
    private const string T_ROPE_HANDLE = "05_rope_handle";
    private const string T_EMPTY_BOTTLE = "07_empty_bottle";
    private const string T_BOTTLE = "07_bottle_accelerator_growth";

    private const string TIP_PALM_COMPLETE = "07_palm_complete";
    private const string TIP_PALM_COMPLETE2 = "07_palm_complete2";
    private const string TIP_FLYCATCHER_COMPLETE = "07_flycatcher_complete";
    private const string TIP_HANDLE = "07_zoom_trolley_handle";
    private const string TIP_FLASK = "07_flask";
    private const string TIP_NEED_COLB = "07_need_colb";

    private const string S_LEVER_IN_TROLLEY = "07/lever_in_trolley";
    private const string S_START_TROLLEY = "07/start_trolley";
    private const string S_REMOVE_FLASK = "07/remove_flask";
    private const string S_PLACE_FLASK = "07/place_flask";

    /// <summary>
    /// Zones, sprites and sequences below are assigned in the Unity Editor, and Awake touches most
    /// of them, so any left unassigned fails there.
    /// </summary>
    [SerializeField] private ActiveZone m_zoneCoil; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneEmptyFlask,// Reference on gizmo scene script, set in Unity Editor manually
        m_zoneApplyFlask, // Reference on gizmo scene script, set in Unity Editor manually
        m_zoneApplyRope; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private ActiveZone m_zoneLeverLeft, // Reference on gizmo scene script, set in Unity Editor manually
        m_zoneLeverRight; // Reference on gizmo scene script, set in Unity Editor manually

    [SerializeField] private ActiveZone m_zoneWire;
    [SerializeField] private ActiveZone m_zoneLeverTip; 
    [SerializeField] private ActiveZone m_zoneLeverColbTip; 
    [SerializeField] private ActiveZone m_zoneFlaskTip; 
    [SerializeField] private ActiveZone m_zoneLeverBeforeRunTip;
    [SerializeField] private ActiveZone m_zoneLeverTipFlaskEmpty;


    [SerializeField] private Sprite m_layerLever, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerLever2, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerRope, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerCoil, // Reference on gizmo scene script, set in Unity Editor manually
        m_layerWire;

    [SerializeField] private CompositionSequence m_animationFlaskAdd,// Reference on gizmo scene script, set in Unity Editor manually
        m_animationFlaskRemove; // Reference on gizmo scene script, set in Unity Editor manually
    [SerializeField] private CompositionSequence m_animationLeverStart, // Reference on gizmo scene script, set in Unity Editor manually
        m_animationMotorStart,  // Reference on gizmo scene script, set in Unity Editor manually
        m_animationMotorWork; // Reference on gizmo scene script, set in Unity Editor manually

    /// <summary>
    /// Initialize this instance.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        // Awake puts every zone and animation in a neutral hidden or stopped state, and Start then
        // shows only what the saved flags call for.
        m_zoneEmptyFlask.Hide();

        m_animationFlaskAdd.Stop();
        m_animationFlaskAdd.Rewind(true);

        m_animationFlaskRemove.StopAndHide();
        m_animationLeverStart.Stop();

        m_animationMotorStart.StopAndHide();
        m_animationMotorWork.StopAndHide();

        m_zoneLeverLeft.Hide();
        m_zoneLeverRight.Hide();
        m_zoneCoil.Hide();
        m_zoneApplyFlask.Hide();
        m_zoneLeverTip.Hide();
        // Clicking this zone in StatePalmComplete or StateFlyComplete only shows a tip, so it uses
        // the zoom cursor rather than an action cursor.
        m_zoneLeverTip.cursor = Cursor.Type.Zoom;

        m_zoneLeverColbTip.Hide();
        m_zoneLeverTipFlaskEmpty.Hide();
    }

    /// <summary>
    /// Start work.
    /// </summary>
    public override void Start()
    {
        base.Start();

        ShowTipOnClick(m_zoneLeverTipFlaskEmpty, "07_lever_turn_lever_empty_flask");
		ShowTipOnClick(m_zoneFlaskTip, "07_flask_tip");
		ShowTipOnClick(m_zoneLeverBeforeRunTip, "07_lever_before_run_tip");

        // These handlers show a hint only when no inventory tool is active, so applying a tool to
        // the same zone does not also pop a tip.
        m_zoneApplyFlask.onMouseClick += responder =>
        {
            if (GenericPanel<InventoryPanel>.instance.activeTool == null)
                ShowTip(TIP_FLASK);
        };
        m_zoneApplyRope.onMouseClick += responder =>
        {
            if (GenericPanel<InventoryPanel>.instance.activeTool == null)
                ShowTip(TIP_HANDLE);
        };
		
        // This flag is written once on the first visit and is never cleared here.
        if (!GameState.Has(GS_TROLLEY_OPEN))
			GameState.Set(GS_TROLLEY_OPEN, true);

        // The trolley-run flag decides which stage is rebuilt. StateNotRun reaches StateRun itself
        // once the motor animation finishes.
        if (GameState.Has(GS_TROLLEY_RUN))
        {
            StateRun();
        }
        else
        {
            StateNotRun();
        }

		// The wire cutter pickup is registered in both stages, independent of the trolley state.
		AddFindToolTask(T_WIRE_CUTTER, m_layerWire.gameObject, m_zoneWire);
    }

    /// <summary>
    /// Change lever position to left.
    /// </summary>
    private void StateLeft()
    {
        // GS_FLASK_PLACED defaults to true when unset, so on a fresh save the flask counts as
        // placed and not empty, and the lever is usable at once.
        if ((bool)GameState.Get(GS_FLASK_PLACED, true) && !(bool)GameState.Get(GS_FLASK_EMPTY, false))
            m_zoneLeverLeft.Show();

        // With the flask removed, the lever zone stays hidden and this tip zone explains that a
        // flask is needed.
        if (!(bool)GameState.Get(GS_FLASK_PLACED, true))
        {
            m_zoneLeverColbTip.Show();
            ShowTipOnClick(m_zoneLeverColbTip, TIP_NEED_COLB);
        }

		AddTriggerTask(m_zoneLeverLeft, task =>
        {
            m_zoneLeverLeft.Hide();
			// A first pull empties the flask and marks the palm action done. The zoom then closes
			// shortly after the lever animation ends. On reload, only the palm-complete view is
			// restored.
			if (!task.complete)
			{
				PlaySound(S_LEVER_IN_TROLLEY);
                GameState.Set(GS_PALM_DONE, true);
                GameState.Set(GS_PALM_COMPLETE, true);
				GameState.Set(GS_FLASK_EMPTY, true);
                m_layerLever.Hide();
                m_layerLever2.Hide();

                m_animationLeverStart.ShowAndPlay();
                m_animationLeverStart.onFinish = finish =>
                {
                    CloseAt(0.5f);
                };
			}
            else
            {
                StatePalmComplete();
            }
        });
    }

    /// <summary>
    /// Change lever position to right.
    /// </summary>
    private void StateRight()
    {
        // The same gating as StateLeft applies: the lever works only with a full flask in place.
        if ((bool)GameState.Get(GS_FLASK_PLACED, true) && !(bool)GameState.Get(GS_FLASK_EMPTY, false))
            m_zoneLeverRight.Show();

        if (!(bool)GameState.Get(GS_FLASK_PLACED, true))
        {
            m_zoneLeverColbTip.Show();
            ShowTipOnClick(m_zoneLeverColbTip, TIP_NEED_COLB);
        }

		AddTriggerTask(m_zoneLeverRight, task =>
        {
            m_zoneLeverRight.Hide();
            // Unlike the left side, this marks the second action and rewinds the lever animation
            // before playing it again. The right side restores the fly-complete view instead.
            if (!task.complete)
            {
                PlaySound(S_LEVER_IN_TROLLEY);
                GameState.Set(GS_FLASK_EMPTY, true);
                GameState.Set(GS_SECOND_ACTION, true);

                m_layerLever.Hide();
                m_layerLever2.Hide();
                m_animationLeverStart.Rewind(false);

                m_animationLeverStart.ShowAndPlay();
                m_animationLeverStart.onFinish = finish =>
                {
                    CloseAt(0.5f);
                };
            }
            else
            {
                StateFlyComplete();
            }
        });
    }

    /// <summary>
    /// Start state: show zones, animations and tasks
    /// </summary>
    private void StateNotRun()
    {
		// Applying the rope handle swaps the static rope and coil layers for the first frame of
		// the motor animation and exposes the coil zone. Both live play and restore need that same
		// visual, so it sits outside the complete check.
		AddApplyToolTask(T_ROPE_HANDLE, m_zoneApplyRope, task =>
		{
			m_zoneApplyRope.Hide();

			m_layerRope.Hide();
			m_layerCoil.Hide();

			m_animationMotorStart.Rewind(false);
			m_animationMotorStart.Show();
			m_zoneCoil.Show();

			if (!task.complete)
			{
				PlaySound("07/apply_rope");
			}
		});
		// Clicking the coil is what starts the trolley. The run flag is saved right away, but the
		// switch to StateRun waits for the motor-start animation to finish.
		AddTriggerTask(m_zoneCoil, task =>
		{
			m_zoneCoil.Hide();
			if (!task.complete)
			{
				ShowTip("07_run_tip");
				PlaySound(S_START_TROLLEY);
				GameState.Set(GS_TROLLEY_RUN, true);
				m_animationMotorStart.Play();
				m_animationMotorStart.onFinish = finish =>
				{
					m_animationMotorStart.Stop();

					m_animationMotorWork.ShowAndPlay();

					m_zoneLeverLeft.Show();
					m_animationLeverStart.StopAndHide();

					StateRun();
				};
			}
		});
	}

    /// <summary>
    /// Start state: call if trolley runned
    /// </summary>
    private void StateRun()
    {
		// The looping work sound and the motor-work animation start whether StateRun is reached
		// from Start or from the coil animation.
		PlaySound("07/trolley_work", true);
		m_zoneFlaskTip.Hide();
		m_zoneLeverBeforeRunTip.Hide();
		m_zoneApplyRope.Hide();
		m_zoneCoil.Hide();

        // The start sequence is rewound and stopped so it stays still under the running motor
        // animation.
        m_animationMotorStart.Rewind(true);
        m_animationMotorStart.Rewind(false);
        m_animationMotorStart.Stop();
		m_animationMotorWork.ShowAndPlay();
		m_animationLeverStart.StopAndHide();

        // GS_TROLLEY_RIGHT defaults to false, so the left lever is used unless that flag holds
        // true.
        if ((bool)GameState.Get(GS_TROLLEY_RIGHT, false))
        {
            StateRight();
        }
        else
        {
            StateLeft();
        }

		// Taking out the empty flask clears GS_FLASK_PLACED and, after the removal animation,
		// opens the refill zone and grants the empty bottle.
		AddTriggerTask(m_zoneEmptyFlask, task =>
		{
			m_zoneEmptyFlask.Hide();
			if (!task.complete)
			{
				PlaySound(S_REMOVE_FLASK);
				m_zoneLeverColbTip.Show();
				GameState.Set(GS_FLASK_PLACED, false);
				m_animationFlaskRemove.ShowAndPlay();
				m_animationFlaskRemove.onFinish = finish =>
				{
					m_animationFlaskRemove.Hide();
					m_zoneApplyFlask.Show();
					ToolFoundScreen.Show(Tools.Add(T_EMPTY_BOTTLE));
				};
            }
            else
            {
                // On restore, the empty bottle is granted only if the inventory lacks it, so
                // revisiting does not add a second one.
                if (!Tools.Have(T_EMPTY_BOTTLE))
                    ToolFoundScreen.Show(Tools.Add(T_EMPTY_BOTTLE));
                m_animationFlaskRemove.Hide();
                m_zoneApplyFlask.Show();
            }
        });
		// Applying the growth bottle refills the flask: placed becomes true and empty becomes
		// false. The lever zone for the current side reappears, which reopens the StateLeft or
		// StateRight trigger.
		AddApplyToolTask(T_BOTTLE, m_zoneApplyFlask, task =>
		{
			m_zoneApplyFlask.Hide();
			m_zoneLeverTipFlaskEmpty.Hide();
			if (!task.complete)
			{
                GameState.Set("07_handle_ready_to_hint", true);
				ShowTip("07_apply_colb");
				PlaySound(S_PLACE_FLASK);
				m_zoneLeverColbTip.Hide();
				GameState.Set(GS_FLASK_PLACED, true);
				GameState.Set(GS_FLASK_EMPTY, false);
				m_animationFlaskAdd.Rewind();
				m_animationFlaskAdd.ShowAndPlay();

				// This chooses between the left and right lever zones with the same default-false
				// rule used in StateRun.
				if ((bool)GameState.Get(GS_TROLLEY_RIGHT, false))
					m_zoneLeverRight.Show();
				else
					m_zoneLeverLeft.Show();
			}
			else
			{
				// Restoring an already-refilled flask shows the add sequence on its reset frame
				// instead of replaying it.
				m_zoneLeverTipFlaskEmpty.Show();
                m_animationFlaskAdd.Rewind(true);
				m_animationFlaskAdd.Show();
			}
		});

        // The flask visuals follow three cases. If it is placed and empty, the removal view shows
        // with the empty-flask zone. If it is placed and full, the add view shows. If it is not
        // placed, both views are hidden.
        if ((bool)GameState.Get(GS_FLASK_EMPTY, false) && (bool)GameState.Get(GS_FLASK_PLACED, true))
        {
            m_animationFlaskAdd.Hide();
            m_animationFlaskRemove.Rewind(true);
            m_animationFlaskRemove.Rewind();
            m_animationFlaskRemove.Show();
			m_zoneEmptyFlask.Show();
        }
        else if (!(bool)GameState.Get(GS_FLASK_EMPTY, false) && (bool)GameState.Get(GS_FLASK_PLACED, true))
        {
            // A full flask that is in place is shown through the add sequence held at its reset
            // frame.
            m_animationFlaskAdd.Rewind(false);
            m_animationFlaskAdd.Rewind(true);
            m_animationFlaskAdd.Show();
            m_animationFlaskRemove.Hide();
        }
        else if (!(bool)GameState.Get(GS_FLASK_PLACED, true))
        {
            // With no flask in place, both flask sequences are hidden and only the refill zone set
            // up above is relevant.
            m_animationFlaskRemove.Hide();
            m_animationFlaskAdd.Hide();
        }
    }

    /// <summary>
    /// Phase 2: show zone and some sprites, set reaction to click
    /// </summary>
    private void StatePalmComplete()
    {
        m_animationFlaskAdd.Hide();
        m_animationFlaskRemove.Show();

        m_zoneLeverTip.Show();
        // Each click picks one of two palm tips at random through Randomizer.Bool.
        m_zoneLeverTip.onMouseClick += click =>
        {
            ShowTip( Randomizer.Bool() ? TIP_PALM_COMPLETE : TIP_PALM_COMPLETE2);
        };
    }

    /// <summary>
    /// Phase 3: show zone and some sprites, set reaction to click
    /// </summary>
    private void StateFlyComplete()
    {
        m_animationFlaskAdd.Hide();
        // The removal sequence is reset before it is shown, so it appears at its start frame.
        // StatePalmComplete shows it as it stands.
        m_animationFlaskRemove.Rewind(true);
        m_animationFlaskRemove.Rewind();
        m_animationFlaskRemove.Show();

        m_zoneLeverTip.Show();
        // After the right-side action, the lever tip always shows the same flycatcher message.
        m_zoneLeverTip.onMouseClick += click =>
        {
            ShowTip(TIP_FLYCATCHER_COMPLETE);
        };
    }
}
