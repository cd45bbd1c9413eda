/*
 * Runs the zoom view of a hollow, where the player clicks an eye, then clears three layers of
 * leaves, then takes a robot. The steps form a strict chain because each trigger hides its own
 * zone and shows only the next one: eye, leaves 1, leaves 2, leaves 3, then the robot. When a task
 * is not yet complete, the step plays its sound and animation while m_inputBlocker is up, and
 * lowers the blocker in the animation's onFinish. When the task is already complete, the same end
 * state is set at once, with no sound or animation. Taking the robot records GS_ROBOT_FOUND and
 * adds a journal page, and the view then disables itself after 1.5.
 */
using UnityEngine;

public class Scene_03_zoom_hollow : ZoomSceneWide
{
	const string GS_ROBOT_FOUND			= "03_robot_found";

	const string T_ROBOT				= "03_robot";
	const string S_HOLLOW_EYE			= "03/zoom_holoow_eye";
	const string S_HOLLOW_LEAVES		= "03/zoom_hollow_leaves";

	/// <summary>
	/// Leaf zones are clicked in numeric order; only m_zoneEye is left visible by Awake, so the
	/// chain always starts at the eye.
	/// </summary>
	[SerializeField] ActiveZone m_zoneTakeOffLeaves1	= null;
	[SerializeField] ActiveZone m_zoneTakeOffLeaves2	= null;
	[SerializeField] ActiveZone m_zoneTakeOffLeaves3	= null;
	[SerializeField] ActiveZone m_zoneEye				= null;
	[SerializeField] ActiveZone m_zoneTakeRobot			= null;
	[SerializeField] Sprite m_layerLeaves				= null;
	[SerializeField] Sprite m_layerRobot				= null;
	[SerializeField] Sprite m_layerShadow				= null;
	[SerializeField] CompositionSequence m_animationEyeRobot = null;
	[SerializeField] CompositionSequence m_animationleaves1	= null;
	[SerializeField] CompositionSequence m_animationleaves2	= null;
	[SerializeField] CompositionSequence m_animationleaves3	= null;

    public override void Awake()
    {
		base.Awake();

		// The robot stays hidden until the third leaf trigger passes it to ShowItemForTask.
		m_layerRobot.Hide();

		// Every animation is stopped here so none runs before its trigger, and the leaf animations
		// are also hidden until the eye animation finishes.
		m_animationEyeRobot.Stop();
		m_animationleaves1.Stop();
		m_animationleaves2.Stop();
		m_animationleaves3.Stop();

		m_animationleaves1.Hide();
		m_animationleaves2.Hide();
		m_animationleaves3.Hide();

		m_zoneTakeRobot.Hide();
		m_zoneTakeOffLeaves1.Hide();
		m_zoneTakeOffLeaves2.Hide();
		m_zoneTakeOffLeaves3.Hide();
    }

	public override void Start()
	{
		base.Start();

		AddTriggerTask(m_zoneEye, (task) =>
		{
			m_zoneEye.Hide();
			if (!task.complete)
			{
				PlaySound(S_HOLLOW_EYE);
				m_zoneTakeOffLeaves1.Show();
				// The blocker is raised before Play and lowered in onFinish, so no zone can be
				// clicked while the eye animation runs.
				m_inputBlocker.Show();
				m_animationEyeRobot.Play();
				m_animationEyeRobot.onFinish = (finish) =>
				{
					m_animationEyeRobot.Hide();
					m_inputBlocker.Hide();
					// All three leaf layers appear together; afterwards each one is hidden only by
					// its own trigger.
					m_animationleaves1.Show();
					m_animationleaves2.Show();
					m_animationleaves3.Show();
				};
			}
			else
			{
				m_animationEyeRobot.Hide();
				m_zoneTakeOffLeaves1.Show();
				m_animationleaves1.Show();
				m_animationleaves2.Show();
				m_animationleaves3.Show();
			}
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneTakeOffLeaves1, (task) =>
		{
			m_zoneTakeOffLeaves1.Hide();
			if (!task.complete)
			{
				PlaySound(S_HOLLOW_LEAVES);
				m_zoneTakeOffLeaves2.Show();
				m_inputBlocker.Show();
				m_animationleaves1.Play();
				m_animationleaves1.onFinish = (finish) =>
				{
					m_animationleaves1.Hide();
					m_inputBlocker.Hide();
				};
			}
			else
			{
				m_animationleaves1.Hide();
				m_zoneTakeOffLeaves2.Show();
			}
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneTakeOffLeaves2, (task) =>
		{					
			m_zoneTakeOffLeaves2.Hide();
			if(!task.complete)
			{
				PlaySound(S_HOLLOW_LEAVES);
				m_zoneTakeOffLeaves3.Show();
				m_inputBlocker.Show();
				m_animationleaves2.Play();
				m_animationleaves2.onFinish = (finish) => 
				{
					m_animationleaves2.Hide();
					m_inputBlocker.Hide();
				};
			}
			else
			{
				m_animationleaves2.Hide();
				m_zoneTakeOffLeaves3.Show();
			}
		}, Cursor.Type.HandAnimated);
		AddTriggerTask(m_zoneTakeOffLeaves3, (task) =>
		{
			// Unlike the first two leaf steps, this sound plays in both branches, and the static
			// leaves layer is removed as well.
			PlaySound(S_HOLLOW_LEAVES);
			m_zoneTakeOffLeaves3.Hide();
			m_layerLeaves.Hide();
			if (!task.complete)
			{				
				m_zoneTakeRobot.Show();
				m_inputBlocker.Show();
				m_animationleaves3.Play();
				m_animationleaves3.onFinish = (finish) =>
				{
					m_animationleaves3.Hide();
					m_inputBlocker.Hide();
				};
			}
			else
			{
				m_animationleaves3.Hide();
				m_zoneTakeRobot.Show();
			}
			// The robot is revealed in both branches, so it is visible whether this step runs
			// fresh or is being restored.
			ShowItemForTask(m_layerRobot, task);
		}, Cursor.Type.HandAnimated);

		AddFindToolTask(T_ROBOT, m_layerRobot.gameObject, m_zoneTakeRobot, (task) =>
		{
			// The shadow is hidden whether the robot is taken now or was taken before.
			m_layerShadow.Hide();
			if (!task.complete)
			{
				GameState.Set(GS_ROBOT_FOUND, true);
				Profiles.current.journal.AddPage("Chapter_01/Story_01_06");
			}
			else
			{
				// When the task is already complete, the view disables here; a fresh find disables
				// from OnToolFoundFinish after the found screen closes.
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// The view closes only for the robot; any other found tool leaves it open.
		if (tool.name == T_ROBOT)
		{
			DisableAt(1.5f);
		}
	}
}
