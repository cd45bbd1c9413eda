/*
 * Runs the drum repair zoom as a fixed sequence. The player places the skin, removes the circle,
 * peels the old skin, cuts a patch with the razor, removes the old piece, fits the new one,
 * reattaches the circle, then takes the finished drum. Each step hides its own zone and shows the
 * next step's zone when its animation finishes, so the order is kept by zone visibility alone.
 * Steps write game-state flags that the shaman hut reads. Already complete steps take a branch
 * that sets the end visuals with Rewind(true) and no sound.
 */
using System;
using UnityEngine;

public class Scene_21_zoom_drum : ZoomSceneWide
{
	private const string T_SKIN = "20_skin";

	private const string T_DRUM = "21_drum";

	private const string T_RAZOR = "21_razor";

	private const string GS_CIRCLE_REMOVED = "21_zoom_drum_circle_removed";

	private const string GS_OLD_SKIN_REMOVED = "21_zoom_drum_circle_old_skin_removed";

	private const string GS_OLD_DETAIL_REMOVED = "21_zoom_drum_old_detail_removed";

	private const string GS_NEW_DETAIL_ATTACHED = "21_zoom_drum_new_detail_attached";

	private const string GS_CIRCLE_ATTACHED = "21_zoom_dram_circle_attached";

	private const string GS_DRUM_TAKED = "21_zoom_drum_taked";

	private const string GS_SKIN_PLACED = "21_zoom_drum_skin_placed";

	private const string TIP_DRUM = "21_zoom_drum";

	private const string TIP_RAZOR = "21_zoom_drum_razor";

	private const string S_APPLY_CIRCLE = "21/apply_circle";

	private const string S_CUTTING_SKIN = "21/cutting_skin";

	private const string S_INSERT_SKIN = "21/insert_skin";

	private const string S_REMOVE_CIRCLE = "21/remove_circle";

	private const string S_REMOVE_OLD_SKIN = "21/remove_old_skin";

	private const string S_REMOVE_SAMPEL = "21/remove_sample";

	[SerializeField]
	private ActiveZone m_zoneApplyRazor;

	[SerializeField]
	private ActiveZone m_zoneApplySkin;

	[SerializeField]
	private ActiveZone m_zoneTakeDrum;

	[SerializeField]
	private ActiveZone m_zoneTriggerAttachCircle;

	[SerializeField]
	private ActiveZone m_zoneTriggerAttachNewDetail;

	[SerializeField]
	private ActiveZone m_zoneTriggerRemoveCircle;

	[SerializeField]
	private ActiveZone m_zoneTriggerRemoveOldDetail;

	[SerializeField]
	private ActiveZone m_zoneTriggerRemoveOldSkin;

	[SerializeField]
	private CompositionSequence m_layerCircle;

	[SerializeField]
	private CompositionElement m_layerDrum;

	[SerializeField]
	private Sprite m_layerSkin;

	[SerializeField]
	private Sprite m_layerSkinWithHole;

	[SerializeField]
	private CompositionSequence m_animAttachCirsle;

	[SerializeField]
	private CompositionSequence m_animAttachNewDetail;

	[SerializeField]
	private CompositionSequence m_animCreateNewDetail;

	[SerializeField]
	private CompositionSequence m_animRemoveCircle;

	[SerializeField]
	private CompositionSequence m_animRemoveOldDetail;

	[SerializeField]
	private CompositionSequence m_animRemoveOldScin;

	/// <summary>
	/// Only the skin zone and the circle-removal trigger start visible; each later zone is revealed
	/// by the step before it.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		m_zoneApplyRazor.Hide();
		m_zoneApplySkin.Show();
		m_zoneTakeDrum.Hide();
		m_zoneTriggerAttachCircle.Hide();
		m_zoneTriggerAttachNewDetail.Hide();
		m_zoneTriggerRemoveCircle.Show();
		m_zoneTriggerRemoveOldDetail.Hide();
		m_zoneTriggerRemoveOldSkin.Hide();
		m_animAttachCirsle.StopAndHide();
		m_animAttachNewDetail.StopAndHide();
		m_animCreateNewDetail.StopAndHide();
		// Stopped but not hidden, unlike the other animations, so the circle is still drawn on the
		// drum before it is removed.
		m_animRemoveCircle.Stop();
		m_animRemoveOldDetail.StopAndHide();
		m_animRemoveOldScin.StopAndHide();
		m_layerSkin.Hide();
		m_layerSkinWithHole.Hide();
	}

	public override void Start()
	{
		base.Start();
		// The old-skin trigger needs both the skin placed and the circle removed. This callback
		// covers the case where the skin comes second, and the circle task covers the case where
		// the circle comes second.
		AddApplyToolTask("20_skin", m_zoneApplySkin, delegate(Task task)
		{
			m_zoneApplySkin.Hide();
			m_layerSkin.Show();
			if (!task.complete)
			{
				GameState.Set("21_zoom_drum_skin_placed", true);
				if (GameState.Has("21_zoom_drum_circle_removed"))
				{
					m_zoneTriggerRemoveOldSkin.Show();
				}
			}
			else if (GameState.Has("21_zoom_drum_circle_removed"))
			{
				m_zoneTriggerRemoveOldSkin.Show();
			}
		}, "21_zoom_drum");
		AddTriggerTask(m_zoneTriggerRemoveCircle, delegate(Task task)
		{
			m_zoneTriggerRemoveCircle.Hide();
			if (!task.complete)
			{
				GameState.Set("21_zoom_drum_circle_removed", true);
				PlaySound("21/remove_circle");
				// Added with +=, so any existing finish handlers on the removal animation stay
				// attached.
				m_animRemoveCircle.onFinish += delegate(CompositionSequence anim)
				{
					// The circle was removed after the skin was used, so the old-skin step opens
					// once the removal animation ends.
					if (Tools.AlreadyBeenUsed("20_skin"))
					{
						m_zoneTriggerRemoveOldSkin.Show();
					}
				};
				m_animRemoveCircle.Play();
			}
			else
			{
				m_animRemoveCircle.Rewind(true);
				if (Tools.AlreadyBeenUsed("20_skin"))
				{
					m_zoneTriggerRemoveOldSkin.Show();
				}
			}
		}, Cursor.Type.HandAnimated);
		// Old-skin step. When this animation finishes, the razor zone opens.
		AddTriggerTask(m_zoneTriggerRemoveOldSkin, delegate(Task task)
		{
			m_zoneTriggerRemoveOldSkin.Hide();
			if (!task.complete)
			{
				GameState.Set("21_zoom_drum_circle_old_skin_removed", true);
				PlaySound("21/remove_old_skin");
				m_animRemoveOldScin.onFinish = delegate(CompositionSequence anim)
				{
					m_zoneApplyRazor.Show();
				};
				m_animRemoveOldScin.ShowAndPlay();
				m_animRemoveCircle.Hide();
				// The loose circle is moved off the drum. Its MeshRenderer and the 'circle_shadow'
				// child renderer are switched on directly, it is reparented to this zoom and set
				// at z -490, and the removal animation is hidden in its place. The restore branch
				// repeats the same steps.
				m_layerCircle.GetComponent<MeshRenderer>().enabled = true;
				m_layerCircle.GetComponentInChild<MeshRenderer>("circle_shadow").enabled = true;
				m_layerCircle.Detach();
				m_layerCircle.AttachTo(this);
				m_layerCircle.z = -490f;
				m_layerCircle.Show();
			}
			else
			{
				m_animRemoveOldScin.Show();
				m_animRemoveOldScin.Rewind(true);
				m_animRemoveCircle.Hide();
				m_layerCircle.GetComponent<MeshRenderer>().enabled = true;
				m_layerCircle.GetComponentInChild<MeshRenderer>("circle_shadow").enabled = true;
				m_layerCircle.Detach();
				m_layerCircle.AttachTo(this);
				m_layerCircle.z = -490f;
				m_layerCircle.Show();
				m_zoneApplyRazor.Show();
			}
		}, Cursor.Type.HandAnimated);
		// Razor step. The cut animation replaces the old-skin animation and shows the drum
		// element, and its finish opens the remove-old-piece trigger.
		AddApplyToolTask("21_razor", m_zoneApplyRazor, delegate(Task task)
		{
			m_zoneApplyRazor.Hide();
			if (!task.complete)
			{
				PlaySound("21/cutting_skin");
				m_animCreateNewDetail.onFinish += delegate(CompositionSequence anim)
				{
					m_zoneTriggerRemoveOldDetail.Show();
				};
				m_animRemoveOldScin.Hide();
				m_layerDrum.Show();
				m_animCreateNewDetail.ShowAndPlay();
			}
			else
			{
				m_animRemoveOldScin.Hide();
				m_layerDrum.Show();
				m_animCreateNewDetail.Show();
				m_animCreateNewDetail.Rewind(true);
				m_zoneTriggerRemoveOldDetail.Show();
			}
		}, "21_zoom_drum_razor");
		// Old-piece step. It sets the flag that makes the hut hide its lacerated leather layer,
		// and its finish opens the attach-new-piece trigger.
		AddTriggerTask(m_zoneTriggerRemoveOldDetail, delegate(Task task)
		{
			m_zoneTriggerRemoveOldDetail.Hide();
			if (!task.complete)
			{
				PlaySound("21/remove_sample");
				GameState.Set("21_zoom_drum_old_detail_removed", true);
				m_animRemoveOldDetail.onFinish += delegate(CompositionSequence anim)
				{
					m_zoneTriggerAttachNewDetail.Show();
				};
				m_animCreateNewDetail.Hide();
				m_animRemoveOldDetail.ShowAndPlay();
			}
			else
			{
				m_animCreateNewDetail.Hide();
				m_animRemoveOldDetail.Show();
				m_animRemoveOldDetail.Rewind(true);
				m_zoneTriggerAttachNewDetail.Show();
			}
		}, Cursor.Type.HandAnimated);
		// New-piece step. The skin-with-hole layer shows in both branches, and the drum element is
		// hidden in favour of the attach animation.
		AddTriggerTask(m_zoneTriggerAttachNewDetail, delegate(Task task)
		{
			m_zoneTriggerAttachNewDetail.Hide();
			m_layerSkinWithHole.Show();
			if (!task.complete)
			{
				GameState.Set("21_zoom_drum_new_detail_attached", true);
				PlaySound("21/insert_skin");
				m_animAttachNewDetail.onFinish += delegate(CompositionSequence anim)
				{
					m_zoneTriggerAttachCircle.Show();
				};
				m_layerDrum.Hide();
				m_animRemoveOldDetail.Hide();
				m_animAttachNewDetail.ShowAndPlay();
			}
			else
			{
				m_zoneTriggerAttachCircle.Show();
				m_layerDrum.Hide();
				m_animRemoveOldDetail.Hide();
				m_animAttachNewDetail.Show();
				m_animAttachNewDetail.Rewind(true);
			}
		}, Cursor.Type.HandAnimated);
		// Circle step. The loose circle object is destroyed here, so later the circle only appears
		// as part of the attach animation.
		AddTriggerTask(m_zoneTriggerAttachCircle, delegate(Task task)
		{
			m_zoneTriggerAttachCircle.Hide();
			if (!task.complete)
			{
				GameState.Set("21_zoom_dram_circle_attached", true);
				PlaySound("21/apply_circle");
				m_animAttachCirsle.onFinish += delegate(CompositionSequence anim)
				{
					m_zoneTakeDrum.Show();
				};
				m_layerCircle.Destroy();
				m_animAttachNewDetail.Hide();
				m_animAttachCirsle.ShowAndPlay();
			}
			else
			{
				m_layerCircle.Destroy();
				m_animAttachNewDetail.Hide();
				m_animAttachCirsle.Show();
				m_animAttachCirsle.Rewind(true);
				m_zoneTakeDrum.Show();
			}
		}, Cursor.Type.HandAnimated);
		// Take step. On a first run the taken flag is set, which the hut uses to hide its drum
		// layer, and the zoom is disabled later through OnToolFoundFinish; on a restore it is
		// disabled directly.
		AddFindToolTask("21_drum", m_zoneTakeDrum, delegate(Task task)
		{
			if (!task.complete)
			{
				GameState.Set("21_zoom_drum_taked", true);
				m_animAttachCirsle.Hide();
			}
			else
			{
				DisableAt(1.5f);
			}
		});
	}

	/// <summary>
	/// Called after the found-tool screen finishes. Only the drum triggers DisableAt(1.5f),
	/// matching the restore branch of the take task.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		if (tool.name == "21_drum")
		{
			DisableAt(1.5f);
		}
	}
}
