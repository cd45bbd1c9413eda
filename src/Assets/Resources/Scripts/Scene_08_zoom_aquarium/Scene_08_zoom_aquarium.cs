/*
 * Wide zoom of the aquarium that links to the submarine minigame and to the round box zoom, and
 * reflects their results through shared GameState flags. Applying the bathyscaph tool reveals the
 * minigame link. Once GS_MG_WIN is set, ValidateLayers opens the box. Once GS_KEY_PICKED is set,
 * it hides the box link and closes this zoom. ValidateLayers runs at Start and again whenever a
 * child zoom closes.
 */
using UnityEngine;

public class Scene_08_zoom_aquarium : ZoomSceneWide 
{


	private const string GS_BOX_OPENING				= "08_box_opening";
	private const string GS_MG_RUN					= "08_submarine_run";
	private const string GS_MG_WIN					= "08_mg_submarine_complete";
	private const string GS_KEY_PICKED				= "08_capitan_key_picked";
	private const string GS_BOX_OPEN				= "08_box_open";

	private const string LVL_MG_SUBMARINE			= "08_mg_submarine";
	private const string LVL_Z_AQUARIUM				= "08_zoom_aquarium_box";

	private const string T_BATHYSCAF				= "09_bathyscaf";
	private const string TIP_BATHYSCAF				= "08_zoom_bathyscaf";

	private const string S_IDLE						= "08/aquarium_idle";
	private const string S_APPLY_BOAT				= "08/appy_boat";
	////////////////////////////////////////////////

	[SerializeField] private ActiveZone m_zoomBox;
	[SerializeField] private ActiveZone m_mgSubmarine;
	[SerializeField] private ActiveZone m_applyBathyskaf;

	[SerializeField] private Sprite		m_layerBoxOpen;
	[SerializeField] private Sprite		m_layerBoxClose;
	[SerializeField] private Sprite		m_layerKeyInWater;
	[SerializeField] private Sprite		m_layerKeyInBox;

	[SerializeField] private CompositionSequence	m_animationApplyBoat;
	[SerializeField] private CompositionSequence	m_animationBaotInWater;
	[SerializeField] private CompositionSequence	m_animationOpenBox;
	
	////////////////////////////////////////////////
	
	public override void Awake()
	{
		base.Awake();

		// The minigame link is created here but hidden below; it appears only after the boat tool
		// is applied, and ValidateLayers hides it again once the minigame is won.
		CreateMGLink(m_mgSubmarine, LVL_MG_SUBMARINE, Cursor.Type.Zoom);
		CreateZoomLink(m_zoomBox, LVL_Z_AQUARIUM); 
	
		m_animationApplyBoat.StopAndHide();
		m_animationBaotInWater.StopAndHide();
		m_layerBoxOpen.Hide();
		m_layerKeyInBox.Hide();
		m_mgSubmarine.Hide();
		m_animationOpenBox.StopAndHide();
	}
	
	////////////////////////////////////////////////

	public override void Start() 
	{
		base.Start();

		GlobalHint.RegisterMiniQuestInfo(name, m_zoomBox.name, "08_aqu_box_visited", true);

		PlayInternoise(S_IDLE);

		// With no tool selected, a click only shows a hint; with a tool selected, the apply task
		// handles the click.
		m_applyBathyskaf.onMouseClick += delegate(MouseResponder responder) 
		{
			if(GenericPanel<InventoryPanel>.instance.activeTool == null)
				ShowTip(TIP_BATHYSCAF);
		};

		AddApplyToolTask(T_BATHYSCAF, m_applyBathyskaf, delegate(Task task) 
		{
			m_applyBathyskaf.Hide();
			m_mgSubmarine.Show();

			// The first application plays the launch animation and chains the floating-boat
			// animation through onFinish; a restored task shows the floating boat rewound, without
			// the launch.
			if(!task.complete)
			{
				PlaySound(S_APPLY_BOAT, false);
				m_animationApplyBoat.ShowAndPlay();
				m_animationApplyBoat.onFinish = delegate(CompositionSequence finish) 
				{
					ShowTip("08_apply_submarine");
					m_animationApplyBoat.Hide();
					m_animationBaotInWater.ShowAndPlay();
				};
			}
			else
			{
				m_animationBaotInWater.Rewind();
				m_animationBaotInWater.Show();
			}
		});

		ValidateLayers();
	}
	
	public override void OnZoomClose(ZoomScene zoom) 
	{
		base.OnZoomClose(zoom);
		// Re-checking state here means that picking the key in the box zoom hides the box link and
		// disables this scene as soon as that zoom closes.
		ValidateLayers();
	}
	
	private void ValidateLayers()
	{
		if(GameState.Has(GS_MG_WIN))
		{
			m_layerKeyInWater.Hide();
			m_mgSubmarine.Hide();

			// GS_BOX_OPENING marks that the opening animation already ran. The first pass after
			// the win plays it with its sound, both delayed 1.5 s; later passes show the static
			// open-box sprite instead.
			if(!GameState.Has(GS_BOX_OPENING))
			{
				m_layerBoxClose.Hide();
				m_layerBoxOpen.Hide();

				GameState.Set(GS_BOX_OPENING, true);
				
				PlaySoundAt("08/open_box", 1.5f);
				m_animationOpenBox.Show();
				m_animationOpenBox.PlayAt(1.5f);

				GameState.Set(GS_BOX_OPEN, true);
			}
			else
			{
				m_layerBoxClose.Hide();
				m_layerBoxOpen.Show();
			}

			if(!GameState.Has(GS_KEY_PICKED))
			{
				m_layerKeyInBox.Show();
			}
			else
			{
				m_zoomBox.Hide();
				m_layerKeyInBox.Hide();
				DisableAt(1.5f);
			}
		}
	}
}
