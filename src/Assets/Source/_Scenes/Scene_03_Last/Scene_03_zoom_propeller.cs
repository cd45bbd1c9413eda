/*
 * Runs the zoom view of a propeller mechanism that starts when the bicycle chain is applied. A
 * fresh apply stops the idle sound, plays the bucket-up sound and restarts the idle loop after it.
 * The mechanism-on animation is then followed by the bucket idle loop and the link to the bucket
 * zoom. When any nested zoom closes, the view disables itself if GS_SCISSORS_PICKED is set.
 */
using UnityEngine;

public class Scene_03_zoom_propeller : ZoomSceneWide
{
	const string GS_ZOOM_BUCKET_DISABLE		= "03_zoom_bucket_disabled";
	const string GS_SCISSORS_PICKED			= "03_scissors_picked";

	const string T_BICYCLE_CHAIN			= "03_bicycle_chain";

	const string LVL_Z_BUCKET				= "03_zoom_bucket";
	const string TIP_PROPELLER_CHAIN		= "03_zoom_propeller_chain";
	const string S_PROPELLER_IDLE			= "03/zoom_propeller_idle";
	const string S_PROPELLER_BUCKET_UP		= "03/zoom_propeller_bucket_up";

	[SerializeField] ActiveZone m_zoneApplyChain		= null;
	[SerializeField] ActiveZone m_zoneZoomBucket		= null;
	[SerializeField] CompositionSequence m_animationMechanismOff= null;
	[SerializeField] CompositionSequence m_animationMechanismOn	= null;
	[SerializeField] CompositionSequence m_animationBucketIdle	= null;

    public override void Awake()
    {
		base.Awake();

		// The bucket zoom link is created in Awake but kept hidden until the mechanism is running.
		CreateZoomLink(m_zoneZoomBucket, LVL_Z_BUCKET);

		m_animationMechanismOn.StopAndHide();
		m_animationBucketIdle.StopAndHide();
		m_zoneZoomBucket.Hide();
    }

	public override void Start()
	{
		base.Start();

		PlaySound(S_PROPELLER_IDLE, true);
		ShowTipOnClick(m_zoneApplyChain, TIP_PROPELLER_CHAIN);

		AddApplyToolTask(T_BICYCLE_CHAIN, m_zoneApplyChain, (task) =>
		{
			m_zoneApplyChain.Hide();
			// The stopped-mechanism animation is removed in both branches, before either the on
			// animation or the bucket idle takes its place.
			m_animationMechanismOff.StopAndHide();

			if (!task.complete)
			{
				StopSound(S_PROPELLER_IDLE);
				PlaySound(S_PROPELLER_BUCKET_UP).onFinish = (finish) =>
				{
					PlaySound(S_PROPELLER_IDLE, true);
				};
				m_animationMechanismOn.ShowAndPlay();
				m_animationMechanismOn.onFinish = (anim) =>
				{
					m_animationMechanismOn.Hide();
					m_animationBucketIdle.ShowAndPlay();
					m_zoneZoomBucket.Show();
				};
			}
			else
			{
				m_animationBucketIdle.ShowAndPlay();
				// When the task is being restored, the bucket link stays hidden if
				// GS_ZOOM_BUCKET_DISABLE is set.
				if(!GameState.Has(GS_ZOOM_BUCKET_DISABLE))
				{
					m_zoneZoomBucket.Show();
				}
			}
		});
	}

	public override void OnZoomClose(ZoomScene zoom)
	{
		base.OnZoomClose(zoom);
		// The scissors state is rechecked each time a nested zoom closes.
		ValidateLayers();
	}

	private void ValidateLayers()
	{
		if (GameState.Has(GS_SCISSORS_PICKED))
		{
			Disable();
		}
	}
}
