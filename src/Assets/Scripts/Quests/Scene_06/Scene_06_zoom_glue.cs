/*
 * Runs the zoomed glue spot. Applying the thinner tool dissolves the glue and reveals the disk,
 * taking the disk sets a GameState flag, and the zoom disables itself 1.5 seconds later.
 */
using UnityEngine;

// растворитель
public class Scene_06_zoom_glue : ZoomSceneTall
{
	const string GS_HANDLE_FOUND = "06_handle_found";

	const string TIP_ZOOM_GLUE = "06_zoom_glue";
	const string TIP_ZOOM_GLUE2 = "06_zoom_glue2";

	const string T_THINNER = "07_thinner";
	const string T_DISK = "06_disk";

	const string S_APPLY_THINER = "06/apply_thiner";

	[SerializeField] ActiveZone m_zoneGlue;
	[SerializeField] ActiveZone m_zoneDisk;

	[SerializeField] Sprite m_layerDisk;

	[SerializeField] CompositionSequence m_animationSolvent;

	public override void Awake()
	{
		base.Awake();

		m_zoneDisk.Hide();
		m_animationSolvent.Stop();
	}

	public override void Start()
	{
		base.Start();

		m_zoneGlue.onMouseClick += delegate(MouseResponder a) {
			if (GenericPanel< InventoryPanel >.instance.activeTool == null)
			{
				ShowTip(Randomizer.Bool() ? TIP_ZOOM_GLUE : TIP_ZOOM_GLUE2);
			}
		};

		AddApplyToolTask(T_THINNER, m_zoneGlue, delegate(Task task) {
			m_zoneGlue.Hide();
			if (!task.complete)
			{
				PlaySound(S_APPLY_THINER);

				m_zoneDisk.Show();
				// Input stays blocked until the solvent animation's onFinish handler hides the
				// blocker, so the disk cannot be taken mid-animation.
				m_inputBlocker.Show();
				m_animationSolvent.Play();
				m_animationSolvent.onFinish = delegate(CompositionSequence finish) {
					m_inputBlocker.Hide();
				};
			}
			else
			{
				// The completed branch rewinds the animation and shows the disk without blocking
				// input or playing a sound.
				m_animationSolvent.Rewind(true);

				m_zoneDisk.Show();
			}
		}, false);

		AddFindToolTask(T_DISK, m_layerDisk.gameObject, m_zoneDisk, delegate(Task task) {
			if (!task.complete)
			{
				GameState.Set(GS_HANDLE_FOUND, true);
			}
			else
			{
				DisableAt(1.5f);
			}
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		if (tool.name == T_DISK)
		{
			DisableAt(1.5f);
		}
	}
}
