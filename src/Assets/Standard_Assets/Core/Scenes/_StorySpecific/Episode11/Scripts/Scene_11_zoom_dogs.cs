/*
 * Runs a dogs-and-box zoom in a fixed order: both dog mouths must be opened before the iron bone
 * can be applied. The bone reveals the box, the open box reveals the ladder, and taking the ladder
 * disables the scene. Each step hides its own zone and shows the next, setting its game state only
 * on a fresh action.
 */
using UnityEngine;

public class Scene_11_zoom_dogs : ZoomSceneWide {

	const string GS_DOGS_LEFT_OPEN = "11_zoom_dogs_left_open", GS_DOGS_RIGHT_OPEN = "11_zoom_dogs_right_open", GS_BONE_APPLAYED = "11_zoom_dogs_bone_applyed", GS_LADDER_FOUND = "11_zoom_dogs_ladder_found", GS_BOX_OPEN = "11_zoom_dogs_box_open";
	const string T_IRON_BONE = "10_iron_bone", T_LADDER = "11_ladder";
	const string S_APPLY_IRON_BONE = "11/apply_iron_bone", S_OPEN_BOX = "11/open_box";
	const string TIP_APPLY_BONE = "11_zoom_dogs_apply_bone";

	[SerializeField] ActiveZone m_zoneLeftDog, m_zoneRightDog, m_zoneBone, m_zoneOpenBox, m_zoneGetLadder;
	[SerializeField] Sprite m_layerLeftDogClosed, m_layerRightDogClosed, m_layerLeftDogOpen, m_layerRightDogOpen, m_layerBone, m_layerBoxOpen, m_layerLadder;

	public override void Awake() {
		base.Awake();
		m_zoneBone.Hide(); m_zoneOpenBox.Hide(); m_zoneGetLadder.Hide();
		m_layerBone.Hide(); m_layerBoxOpen.Hide(); m_layerLadder.Hide();
		m_layerLeftDogOpen.Hide(); m_layerRightDogOpen.Hide();
	}

	public override void Start() {
		base.Start();
		AddTriggerTask(m_zoneLeftDog, (task) => {
			m_zoneLeftDog.Hide();
			m_layerLeftDogClosed.Hide();
			m_layerLeftDogOpen.Show();
			if (!task.complete) {
				PlaySound("11/open_mouth");
				GameState.Set(GS_DOGS_LEFT_OPEN, true);
			}
			// Either dog can open first; the one opened second sees the other's flag and reveals
			// the bone zone. Example: left opens, the right flag is absent, so the bone stays
			// hidden; then right opens, the left flag is set, and the bone is shown.
			if (GameState.Has(GS_DOGS_RIGHT_OPEN)) {
				m_zoneBone.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddTriggerTask(m_zoneRightDog, (task) => {
			m_zoneRightDog.Hide();
			m_layerRightDogClosed.Hide();
			m_layerRightDogOpen.Show();
			if (!task.complete) {
				PlaySound("11/open_mouth");
				GameState.Set(GS_DOGS_RIGHT_OPEN, true);
			}
			if (GameState.Has(GS_DOGS_LEFT_OPEN)) {
				m_zoneBone.Show();
			}
		}, Cursor.Type.HandAnimated);

		AddApplyToolTask(T_IRON_BONE, m_zoneBone, (task) => {
			m_zoneBone.Hide();
			m_zoneOpenBox.Show();
			m_layerBone.Show();
			if (!task.complete) {
				PlaySound(S_APPLY_IRON_BONE);
				GameState.Set(GS_BONE_APPLAYED, true);
			}
		}, TIP_APPLY_BONE, false);

		AddTriggerTask(m_zoneOpenBox, (task) => {
			m_zoneOpenBox.Hide();
			m_zoneGetLadder.Show();
			m_layerBone.Hide();
			m_layerLeftDogOpen.Hide();
			m_layerRightDogOpen.Hide();
			m_layerBoxOpen.Show();
			m_layerLadder.Show();
			if (!task.complete) {
				PlaySound(S_OPEN_BOX);
				GameState.Set(GS_BOX_OPEN, true);
			}
		}, Cursor.Type.HandAnimated);

		// A ladder task already complete disables the scene here; a fresh pickup disables it in
		// OnToolFoundFinish instead.
		AddFindToolTask(T_LADDER, m_layerLadder.gameObject, m_zoneGetLadder, (task) => {
			m_layerLadder.Hide();
			m_zoneGetLadder.Hide();
			if (!task.complete) {
				GameState.Set(GS_LADDER_FOUND, true);
			} else {
				DisableAt(1.5f);
			}
		});
	}

	/// <summary>
	/// Calls DisableAt(1.5f) only when the finished tool is T_LADDER; other tools are ignored.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool) {
		base.OnToolFoundFinish(tool);
		if (tool.name == T_LADDER) {
			DisableAt(1.5f);
		}
	}
}
