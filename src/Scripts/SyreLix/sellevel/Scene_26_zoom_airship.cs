/*
 * Zoom on the airship where the tube can be found. DisableAt 1.5 is scheduled after any found tool
 * finishes, whatever its name.
 */
using UnityEngine;

public class Scene_26_zoom_airship : ZoomSceneWide
{
	private const string T_TUBE 			= "26_tube";

	[SerializeField] private ActiveZone m_zoneFindTube;
	[SerializeField] private Sprite m_layerTube;

	public override void Awake()
	{
		base.Awake();
	}

	public override void Start()
	{
		base.Start();

		AddFindToolTask(T_TUBE, m_layerTube.gameObject, m_zoneFindTube);
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		DisableAt(1.5f);
	}
}
