/*
 * Holds one find-tool task: the punch card is picked up through the handle layer and its find
 * zone, and once the found-tool sequence finishes the zoom calls DisableAt(1.5f).
 */
using UnityEngine;
using System.Xml.XPath;

public class Scene_33_zoom_sphere : ZoomSceneRound {

	private const string T_PUNCHCARD = "33_punch_card";

	[SerializeField]
	private ActiveZone m_zoneFindPunchCard;
	[SerializeField]
	private Sprite m_layerHandle;

	public override void Awake() {
		base.Awake();
	}

	public override void Start() {
		base.Start();
		AddFindToolTask(T_PUNCHCARD, m_layerHandle.gameObject, m_zoneFindPunchCard);
	}
	
	protected override void OnToolFoundFinish(Tool tool) {
		base.OnToolFoundFinish(tool);
		DisableAt(1.5f);
	}
}
