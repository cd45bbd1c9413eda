/*
 * Runs a zoomed scene where applying the resin tool plays a glue animation, a trigger then plays
 * the mask animation, and the mask becomes collectable, beside a separate pear pickup. Each step
 * reveals the next step's zone. Each task callback has a first-time branch with sound and
 * animation, and a complete branch that sets the final layers directly. The scene disables itself
 * 1.5 seconds after both the mask and the pear are held.
 */
using UnityEngine;

public class Scene_21_zoom_mask : ZoomSceneWide {
	private const string GS_MASK_FIXED = "21_mask_fixed";
	private const string GS_MASK_PICKED = "21_mask_picked";
	private const string T_HONEY_STICK = "22_adhesive_resin";
	private const string T_MASK = "21_mask";
	private const string T_PEAR = "21_food_for_snails";
	private const string TIP_GLUE = "21_zoom_mask_glue";
	private const string S_APPLY_GLUE = "21/apply_glue";
	[SerializeField] private ActiveZone m_zoneApplyHoneyStick = null;
	[SerializeField] private ActiveZone m_zoneFindMask = null;
	[SerializeField] private ActiveZone m_zoneTriggerFixMaskBug = null;
	[SerializeField] private ActiveZone m_zoneTakePaer = null;
	[SerializeField] private Sprite m_layerPear = null;
	[SerializeField] private CompositionSequence m_animationGlue = null;
	[SerializeField] private CompositionSequence m_animationMask = null;

	/// <summary>
	/// Starting state: only the resin zone is clickable, and both animations are stopped, with the
	/// mask animation also hidden.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		m_zoneFindMask.Hide();
		m_zoneApplyHoneyStick.Show();
		m_zoneTriggerFixMaskBug.Hide();
		m_animationGlue.Stop();
		m_animationMask.StopAndHide();
	}

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_PEAR, m_layerPear.gameObject, m_zoneTakePaer, delegate(Task task) {
			// Если же лягуха надела маску и получила грушу, то ждем 1.5 секунды и уходим.
			if (task.complete && Tools.Have(T_MASK))
			{
				DisableAt(1.5f);
			}
		});

		AddApplyToolTask(T_HONEY_STICK, m_zoneApplyHoneyStick, delegate(Task task) {
			m_zoneApplyHoneyStick.Hide();

			if (!task.complete)
			{
				PlaySound(S_APPLY_GLUE);
				m_animationGlue.Play();
				m_zoneTriggerFixMaskBug.Show();
				// Input stays blocked until the glue animation ends, so the trigger zone shown
				// just above cannot be clicked while the glue is still playing.
				m_inputBlocker.Show();
				m_animationGlue.onFinish = delegate(CompositionSequence sequence) {
					m_animationGlue.StopAndHide();
					m_animationMask.Show();
					m_inputBlocker.Hide();
				};
			}
			else
			{
				m_animationGlue.StopAndHide();
				m_animationMask.Show();
				m_zoneTriggerFixMaskBug.Show();
			}
		}, TIP_GLUE);

		AddTriggerTask(m_zoneTriggerFixMaskBug, delegate(Task task) {
			m_zoneTriggerFixMaskBug.Hide();

			if (!task.complete)
			{
				GameState.Set(GS_MASK_FIXED, true);
				m_animationMask.Play();
				m_animationMask.onFinish = delegate(CompositionSequence sequence) {
					// Дали воспроизвестись заплатке и тогда же показываем зону для подбора маска.
					m_zoneFindMask.Show();
				};
			}
			else
			{
				m_animationMask.Rewind(true);
				m_zoneFindMask.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddFindToolTask(T_MASK, m_animationMask.gameObject, m_zoneFindMask, delegate(Task task) {
			m_zoneFindMask.Hide();

			if (!task.complete)
				GameState.Set(GS_MASK_PICKED, true);
			else if (Tools.Have(T_PEAR))
				DisableAt(1.5f);
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		// Both tools are needed, so whichever pickup arrives second starts the 1.5-second disable;
		// the pear and mask task callbacks make the same check.
		if (Tools.Have(T_MASK) && Tools.Have(T_PEAR)) {
			DisableAt(1.5f);
		}
	}
}
