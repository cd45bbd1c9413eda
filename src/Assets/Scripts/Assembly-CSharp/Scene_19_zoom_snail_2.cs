/*
 * Runs the sad-snail zoom, which loops a sad sound until the snail food is applied. The callback
 * then swaps the sad regions, animations and sound for happy ones and calls DisableAt(1.5f). The
 * tree-roots scene separately checks that this food was used before playing its portal movie.
 */
using UnityEngine;

public class Scene_19_zoom_snail_2 : ZoomSceneWide {
	const string T_FOOD_FOR_SNAILS = "21_food_for_snails";

	const string TIP_SNAIL = "19_zoom_snail";

	const string S_SAD = "19/snail_sad";
	const string S_HAPPY = "19/snail_happy";

	[SerializeField] ActiveZone m_zoneApplyFoodForSnails;
	[SerializeField] DreamscopeRegion m_zoneSad;
	[SerializeField] DreamscopeRegion m_zoneHappy;

	[SerializeField] CompositionSequence m_snailHappy;
	[SerializeField] CompositionSequence m_snailSad;

	public override void Awake() {
		base.Awake();

		m_snailHappy.StopAndHide();
		m_zoneHappy.Hide();
	}

	public override void Start() {
		base.Start();
		// The sad sound loops until the food callback stops it.
		PlaySound(S_SAD, true);

		AddApplyToolTask(T_FOOD_FOR_SNAILS, m_zoneApplyFoodForSnails, delegate(Task task) {
			m_zoneSad.Hide();
			m_zoneHappy.Show();
			m_zoneApplyFoodForSnails.Hide();
			StopSound(S_SAD);
			PlaySound(S_HAPPY);
			m_snailSad.StopAndHide();
			m_snailHappy.ShowAndPlay();
			DisableAt(1.5f);
		}, TIP_SNAIL, false);
	}
}
