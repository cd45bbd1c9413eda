/*
 * Zoom on a hole that takes two items in order. Applying the fuzzies starts their idle sound,
 * shows them and opens the flower zone. Applying the flower then sets the completion flag and
 * inflates them.
 */
using UnityEngine;

public class Scene_25_zoom_hole : ZoomSceneWide
{
	private const string GS_HOLE_COMPLETE 				= "25_zoom_hole_complete";

	private const string T_FUZZIES 					= "19_fuzzies";
	private const string T_FLOWER 						= "19_flower";

	private const string S_INTERNOISE 					= "25/fuzzies_idle";
	private const string S_INFLATE 					= "25/fuzzies_inflate";

	[SerializeField] private ActiveZone m_zoneApplyFl;
	[SerializeField] private ActiveZone m_zoneApplyFlowers;
	[SerializeField] private CompositionSequence m_animationFlower;
	[SerializeField] private CompositionSequence m_animationPushistikInfllate;

	public override void Awake()
	{
		base.Awake();

		m_animationFlower.StopAndHide();
		m_animationPushistikInfllate.StopAndHide();
		m_zoneApplyFlowers.Hide();
	}

	public override void Start()
	{
		base.Start();

		// This callback does not check task.complete, so restoring a finished task repeats the
		// same steps.
		AddApplyToolTask(T_FUZZIES, m_zoneApplyFl, delegate(Task task) {
		    PlayInternoise(S_INTERNOISE);

		    m_zoneApplyFl.Hide();

		    m_animationPushistikInfllate.Show();
		    m_zoneApplyFlowers.Show();
		}, "25_apply_fuzzies");

		AddApplyToolTask(T_FLOWER, m_zoneApplyFlowers, delegate(Task task) {
		    m_zoneApplyFlowers.Hide();

		    // On restore only the zone is hidden. A fresh apply plays the flower, then swaps it
		    // for the inflate animation, and disables the zoom after 6.
		    if (!task.complete) {
		        PlaySound(S_INFLATE, false);

		        GameState.Set(GS_HOLE_COMPLETE, true);

		        m_animationFlower.ShowAndPlay();
		        m_animationFlower.onFinish += delegate(CompositionSequence sequence) {
		            m_animationFlower.StopAndHide();
		            m_animationPushistikInfllate.Play();
		        };

		        DisableAt(6);
		    }
		}, "25_apply_flower");
	}
}
