/*
 * Wide zoom with no tasks of its own. Start adds a story page to the current profile's journal and
 * makes one zone show a tip when tapped.
 */
using UnityEngine;

public class Scene_12_zoom_bomb : ZoomSceneWide
{
	#region Constants

	private const string TIP_BOMB = "12_zoom_bomb";

	#endregion

	#region Variables

	[SerializeField]
	private ActiveZone m_zoneTip;

	#endregion
	#region ZoomScene methods

	public override void Awake ()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		//
		// Дополнения в журнал после H&S
		//
		Profiles.current.journal.AddPage("Chapter_02/Story_02_24");

		//
		// Триггер тапа
		//
		ShowTipOnClick(m_zoneTip, TIP_BOMB);
	}

	#endregion
}
