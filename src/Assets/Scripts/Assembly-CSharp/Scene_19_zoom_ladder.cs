/*
 * Runs the ladder zoom's chain of steps. Applying the assegai opens the bag and reveals the
 * glowworm zone, and finding the glowworm reveals the rope-ladder zone. Applying the ladder shows
 * it along with the swamp zoom link. DoUpdate raises the done flag that the tree-roots scene reads
 * when this zoom closes.
 */
using UnityEngine;

public class Scene_19_zoom_ladder : ZoomSceneWide {

	const string T_ASSEGAI = "20_assegai";
	const string T_ROPE_LADDER = "25_rope_ladder";
	const string T_GLOWWORM = "19_glowworm";

	const string LVL_Z_SWAMP = "19_zoom_swamp";

	const string GS_ZOOM_LADDER_DONE = "19_zoom_ladder_done";

	const string TIP_BAG = "19_zoom_ladder_bag";
	const string TIP_LADDER = "19_zoom_ladder_ladder";

	const string S_APPLY_ASSEGAI = "19/apply_asagai";

	[SerializeField] ActiveZone m_zoneApplyAssegai;
	[SerializeField] ActiveZone m_zoneApplyRopeLadder;
	[SerializeField] ActiveZone m_zoneFindGlowWorm;
	[SerializeField] ActiveZone m_zoneZoomSwamp;

	[SerializeField] Sprite m_layerGlowworm;
	[SerializeField] Sprite m_layerLedder;

	[SerializeField] CompositionSequence m_animationBag;

	public override void Awake() {
		base.Awake();

		// Each of these zones stays hidden until the previous step's callback shows it.
		m_zoneFindGlowWorm.Hide();
		m_zoneZoomSwamp.Hide();

		m_zoneApplyRopeLadder.Hide();

		m_animationBag.Stop();

		m_layerLedder.Hide();

		CreateFSZoomLink(m_zoneZoomSwamp, LVL_Z_SWAMP, Cursor.Type.MoveUp);
	}

	public override void Start() {
		base.Start();

		AddApplyToolTask(T_ROPE_LADDER, m_zoneApplyRopeLadder, delegate(Task task) {
			m_zoneApplyRopeLadder.Hide();
			m_layerLedder.Show();
			m_zoneZoomSwamp.Show();
			if (!task.complete) {
				PlaySound("19/apply_ladder");
			}
		}, TIP_LADDER, false);

		AddApplyToolTask(T_ASSEGAI, m_zoneApplyAssegai, delegate(Task task) {
			m_zoneApplyAssegai.Hide();
			// On first use, input is blocked and the held assegai is dropped while the bag
			// animation plays; input returns in onFinish. When the task is already complete, the
			// bag is rewound rather than replayed.
			if (!task.complete) {
				m_zoneFindGlowWorm.Show();
				m_inputBlocker.Show();
				PlaySound(S_APPLY_ASSEGAI);
				GenericPanel<InventoryPanel>.instance.DropActiveTool(true, true);
				m_animationBag.Play();
				m_animationBag.onFinish = delegate(CompositionSequence sequence) {
					m_inputBlocker.Hide();
				};
			} else {
				m_animationBag.Rewind(true);
				m_zoneFindGlowWorm.Show();
			}
		}, TIP_BAG, true);

		AddFindToolTask(T_GLOWWORM, m_layerGlowworm.gameObject, m_zoneFindGlowWorm, delegate(Task task) {
		  m_zoneFindGlowWorm.Hide();
		  m_zoneApplyRopeLadder.Show();
		  m_animationBag.StopAndHide();
		});

	}

	public override void DoUpdate(float timeDelta){
		base.DoUpdate(timeDelta);

		// Checked every frame, so the flag is set again on each frame after both conditions hold.
		if (Tools.AlreadyBeenUsed(T_ROPE_LADDER) && Tools.Have(T_GLOWWORM)) {
			GameState.Set(GS_ZOOM_LADDER_DONE);
		}
	}
}
