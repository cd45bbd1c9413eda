/*
 * Close-up of a device that takes the pass: applying it shows the card, swaps the red light for
 * green and disables the scene 1.5 s later, while the red light flickers from Awake on.
 */
using UnityEngine;

public class Scene_32_zoom_device : ZoomSceneTall
{
	const string T_PASS = "32_pass";
	const string TIP_PASS = "32_zoom_device_click_on_pass";

	[SerializeField]
	ActiveZone 	m_zoneApplyCard;

	[SerializeField]
	Sprite m_layerCard;

	[SerializeField]
	Sprite m_layerCardShadow;

	[SerializeField]
	Sprite 	m_layerLightGreen;

	[SerializeField]
	Sprite 	m_layerLightRed;

	public override void Awake()
	{
		base.Awake();

		m_layerLightGreen.Hide();

		m_layerCard.Hide();
		m_layerCardShadow.Hide();

		AnimateLight( m_layerLightRed );
	}

	public override void Start()
	{
		base.Start();

		AddApplyToolTask(T_PASS, m_zoneApplyCard, task =>
		{
			// The sound plays only when the task is done now, not when an already-complete task is
			// restored.
			if(task.complete == false)
			{
				PlaySound("32/apply_pass");
			}

			m_zoneApplyCard.Hide();

			m_layerCard.Show();
			m_layerCardShadow.ShowAndFadeIn();

			m_layerLightRed.FadeOutAndHide();

			m_layerLightGreen.ShowAndFadeIn();

			DisableAt(1.5f);
		}, TIP_PASS);
	}

	/// <summary>
	/// Flicker loop: white for a random 0.05–0.6 s, dimmed to 0.8 grey for 0.05 s, then it calls
	/// itself, so chained timers repeat it indefinitely.
	/// </summary>
	static public void AnimateLight(Sprite layer)
	{
		float rndTimer = Randomizer.Float(0.05f, 0.6f);

		layer.color = Color.white;

		layer.AddTimer(rndTimer, t1 =>
		{
			layer.color = new Color(0.8f, 0.8f, 0.8f);

			layer.AddTimer(0.05f, t2 =>
			{
				AnimateLight(layer);
			});
		});
	}
}
