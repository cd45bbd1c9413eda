/*
 * Runs a puzzle with three idols that appear once the idols tool is applied. Every update, if
 * exactly two idols are selected by clicking, they swap positions. A light layer shows progress
 * from which idols stand in their right places, and having all three right disables the scene
 * after 1.5 seconds.
 */
using UnityEngine;

public class Scene_22_zoom_idols : ZoomSceneWide {
	private const string T_IDOLS = "21_idols";
	private const float TIME_TO_CHANGE = 0.5f;
	private const string TIP_IDOLS = "22_zoom_idols";
	private const string S_INTERNOISE = "22/idols_idle";
	private const string S_RIGHT = "22/idols_right";
	[SerializeField] private ActiveZone m_zoneApplyIdols = null;
	[SerializeField] private SingleIdol_22_zoom_idols m_layerIdol1 = null;
	[SerializeField] private SingleIdol_22_zoom_idols m_layerIdol2 = null;
	[SerializeField] private SingleIdol_22_zoom_idols m_layerIdol3 = null;
	[SerializeField] private Sprite m_layerLightState1 = null;
	[SerializeField] private Sprite m_layerLightState2 = null;
	[SerializeField] private Sprite m_layerLightState3 = null;

	public override void Awake()
	{
		base.Awake();

		m_layerIdol1.Hide();
		m_layerIdol2.Hide();
		m_layerIdol3.Hide();
		m_layerLightState2.Hide();
		m_layerLightState3.Hide();

		AddApplyToolTask(T_IDOLS, m_zoneApplyIdols, delegate(Task task) {
			m_zoneApplyIdols.Hide();
			m_layerIdol1.Show();
			m_layerIdol2.Show();
			m_layerIdol3.Show();

			if (!task.complete)
			{
				PlaySound("22/apply_idols");
			}
		}, TIP_IDOLS);
	}

	public override void Start()
	{
		base.Start();

		PlayInternoise(S_INTERNOISE);
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);

		UpdatePositions();
		UpdateLigth();
	}

	private void UpdatePositions()
	{
		// Each idol moves to the other's current position. Go clears both selections at once, so
		// on the next update fewer than two are active and the swap starts only once. CurrentPos
		// changes only when a move finishes.
		SingleIdol_22_zoom_idols[] idols = GetActives();
		if (idols.Length == 2)
		{
			PlaySound("22/chnge_idols_position");
			idols[0].Go(TIME_TO_CHANGE, idols[1].CurrentPos);
			idols[1].Go(TIME_TO_CHANGE, idols[0].CurrentPos);
		}
	}

	private SingleIdol_22_zoom_idols[] GetActives()
	{
		System.Collections.Generic.List<SingleIdol_22_zoom_idols> actives = new System.Collections.Generic.List<SingleIdol_22_zoom_idols>();
		foreach (SingleIdol_22_zoom_idols idol in gameObject.GetComponentsInChildren<SingleIdol_22_zoom_idols>())
		{
			if (idol.IsActive) actives.Add(idol);
		}
		return actives.ToArray();
	}

	private void UpdateLigth()
	{
		// Each idol is a decimal digit: idol1 adds 100, idol2 adds 10 and idol3 adds 1. For
		// example, idol1 and idol3 right give 101, which falls to the default light; only 100 and
		// 110 show the middle light, and 111 solves the puzzle.
		int key = 0;
		key += m_layerIdol1.IsRightPos ? 100 : 0;
		key += m_layerIdol2.IsRightPos ? 10 : 0;
		key += m_layerIdol3.IsRightPos ? 1 : 0;

		switch (key) {
		case 100:
			m_layerLightState1.Hide();
			m_layerLightState2.Show();
			m_layerLightState3.Hide();
			break;
		case 110:
			m_layerLightState1.Hide();
			m_layerLightState2.Show();
			m_layerLightState3.Hide();
			break;
		case 111:
			PlaySound(S_RIGHT, true);
			m_layerLightState1.Hide();
			m_layerLightState2.Hide();
			m_layerLightState3.Show();
			DisableAt(1.5f);
			break;
		default:
			m_layerLightState1.Show();
			m_layerLightState2.Hide();
			m_layerLightState3.Hide();
			break;
		}

		// Set on every pass, so none of the light layers ever takes mouse clicks.
		m_layerLightState1.ignoreMouse = true;
		m_layerLightState2.ignoreMouse = true;
		m_layerLightState3.ignoreMouse = true;
	}
}
