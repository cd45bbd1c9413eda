/*
 * Wide zoom of a niche whose look depends on GS_LAMP_ON from the lamp zoom. With the lamp off it
 * shows plain layers; with it on, it shows UV layers, the coordinates and a pressable hand.
 * Pressing the hand opens a compartment holding poison plants, and placing the notebook sheet
 * reveals a lord figure under UV. The poison pickup, page placement and mitten pickup form a
 * composite task that sets GS_NISHE_COMPLETE, and two trigger zones add journal pages.
 */
using UnityEngine;

public class Scene_08_zoom_niche : ZoomSceneWide 
{

	private const string GS_LAMP_ON				= "08_lamp_on";
	private const string GS_PAGE_PLACED			= "08_page_placed";
	private const string GS_POISON_PICKED		= "08_poison_picked";
	private const string GS_MITTEN_PICKED		= "08_mitten_picked";
	private const string GS_MG_STATUE_ACTIVATE	= "08_mg_statue_activate";
	private const string GS_NISHE_COMPLETE		= "08_niche_complite";
	private const string GS_HAND_PRESSED		= "08_hand_pressed";
	
	private const string TIP_NOTEBOOK			= "08_notebook";
	private const string TIP_COORDINATES		= "08_coordinates";
	private const string TIP_LORD				= "08_lord";

	private const string CT_NAME				= "08_niche";
	
	private const string T_POISON_PLANTS		= "08_poison_plants";
	private const string T_SHEET_NOTEBOOK		= "07_sheet_notebook";
	private const string T_MITTEN				= "07_mitten";
	
	private const string S_HAND					= "08/hand";
	/////////////////////////////////////////////////
	
	[SerializeField] private ActiveZone m_zoneApplyPaper;
	[SerializeField] private ActiveZone m_zoneCoordinates;
	[SerializeField] private ActiveZone m_zoneHand;
	[SerializeField] private ActiveZone m_zonePoisonPlants;
	[SerializeField] private ActiveZone m_zoneLord;
	[SerializeField] private ActiveZone m_zonePickedMittne;
	[SerializeField] private ActiveZone m_zoneNotebookTips;
	
	[SerializeField] private Sprite m_layerCupClose;
	[SerializeField] private Sprite m_layerCupOpen;
	[SerializeField] private Sprite m_layerPoisonPlants;
	[SerializeField] private Sprite m_layerHand;
	[SerializeField] private Sprite m_layerBackground2;
	[SerializeField] private Sprite m_layerCupCloseUV;
	[SerializeField] private Sprite m_layerNumbers;
	[SerializeField] private Sprite m_layerPage;
	[SerializeField] private Sprite m_layerPageClearUV;
	[SerializeField] private Sprite m_layerPageUV;
	[SerializeField] private Sprite m_layerMittne;

	[SerializeField] private CompositionSequence m_animationOpening;
	
	/////////////////////////////////////////////////
	
	public override void Awake()
	{
		base.Awake();
		
		m_layerCupOpen.Hide();
		m_layerPoisonPlants.Hide();
		m_layerPage.Hide();
		m_layerPageUV.Hide();
		m_layerPageClearUV.Hide();
		m_zoneLord.Hide();
		m_zonePoisonPlants.Hide();
		m_animationOpening.StopAndHide();
		
		ShowTipOnClick(m_zoneNotebookTips, new string[] {TIP_NOTEBOOK});
	}
	
	////////////////////////////////////////////////
	
	public override void Start() 
	{
		base.Start();
		
		// The lamp zoom sets this flag when it switches on; clearing it on entry marks the UV
		// niche as visited.
		if(GameState.Has("08_uv_niche_visited"))
		{
			GameState.Set("08_uv_niche_visited", false);
		}

		ShowTipOnClick(m_zoneLord, new string[] {TIP_LORD});
		ShowTipOnClick(m_zoneCoordinates, new string[] {TIP_COORDINATES});
		
		// The lord and coordinates zones each add a journal page the first time they are
		// triggered.
		AddTriggerTask(m_zoneLord, delegate(Task task) 
		{
			if(!task.complete)
			{
				Profiles.current.journal.AddPage("Chapter_02/Story_02_13");
			}
		}, Cursor.Type.Zoom);
		
		AddTriggerTask(m_zoneCoordinates, delegate(Task task) 
		{
			if(!task.complete)
			{
				Profiles.current.journal.AddPage("Chapter_02/Story_02_12");
			}
		});
		
		m_zoneApplyPaper.onMouseClick += delegate(MouseResponder a) 
		{
			if(GenericPanel<InventoryPanel>.instance.activeTool == null)
				ShowTip(TIP_NOTEBOOK);
		};

			// The lamp decides the layer set. With it on, the UV background, hand, numbers and
			// coordinates show, and a placed page appears in its UV form with the lord zone. With
			// it off, only the plain cup and plain page show, and the UV zones stay hidden.
			if(GameState.Has(GS_LAMP_ON))
			{
				m_zoneNotebookTips.Hide();
				
				m_layerCupClose.Hide();
				m_layerPage.Hide();
				m_layerHand.Show();
				m_layerBackground2.Show();
				m_layerCupCloseUV.Show();
				m_animationOpening.Show();
				
				if(GameState.Has(GS_PAGE_PLACED))
				{
					m_layerPageClearUV.Show();
					m_layerPageUV.Show();
					
					m_zoneLord.Show();
				}
				
				m_layerNumbers.Show();
				m_zoneCoordinates.Show();
				m_zoneHand.Show();
			}
			else
			{
				m_layerCupClose.Show();
				m_layerHand.Hide();
				m_layerBackground2.Hide();
				m_layerCupCloseUV.Hide();
				m_layerPageClearUV.Hide();
				m_layerPageUV.Hide();
				m_layerNumbers.Hide();
				
				if(GameState.Has(GS_PAGE_PLACED))
				{
					m_layerPage.Show();
				}
				
				m_zoneCoordinates.Hide();
				m_zoneHand.Hide();
				m_zoneLord.Hide();
			}
		
		// The poison plants zone stays hidden until the hand is pressed.
		Task poisonTask = AddFindToolTask(T_POISON_PLANTS, m_layerPoisonPlants.gameObject, m_zonePoisonPlants, delegate(Task task) 
		{
			m_zonePoisonPlants.Hide();
			if(!task.complete)
			{
				GameState.Set(GS_POISON_PICKED, true);
			}
		});
		
		Task paperTask = AddApplyToolTask(T_SHEET_NOTEBOOK, m_zoneApplyPaper, delegate(Task task) 
		{
			m_zoneApplyPaper.Hide();

			// The page sprite depends on the lamp state at the moment of placement, matching the
			// branches above.
			if((bool)GameState.Get(GS_LAMP_ON, false))
			{
				m_layerPageUV.Show();
				m_zoneLord.Show();
			}
			else
			{
				m_layerPage.Show();
			}
			
			if(!task.complete)
			{
				PlaySound("08/apply_page", false);
				GameState.Set(GS_PAGE_PLACED, true);
				GameState.Set(GS_MG_STATUE_ACTIVATE, true);
			}
		});
		
		Task mittenTask = AddFindToolTask(T_MITTEN, m_layerMittne.gameObject, m_zonePickedMittne, delegate(Task task) 
		{
			if(!task.complete)
			{
				GameState.Set(GS_MITTEN_PICKED, true);
			}
		});
		
		// GS_NISHE_COMPLETE is set only when the poison pickup, page placement and mitten pickup
		// are all done.
		MakeCompositeTask(CT_NAME, poisonTask, paperTask, mittenTask).onComplete = delegate(Task task) 
		{
			GameState.Set(GS_NISHE_COMPLETE, true);
		};

		// m_zoneHand is shown only in the lamp-on branch above, so the hand can be pressed only
		// under UV light.
		AddTriggerTask(m_zoneHand, delegate(Task task) {
			m_zoneHand.Hide();
			m_layerPoisonPlants.Show();
			
			if(!task.complete)
			{
				PlaySound(S_HAND, false);
				GameState.Set(GS_HAND_PRESSED, true);
				m_zonePoisonPlants.Show();
				
				// Input is blocked while the opening animation plays and is released in its
				// onFinish.
				m_inputBlocker.Show();
				m_animationOpening.Play();
				m_animationOpening.onFinish = delegate(CompositionSequence finish) 
				{
					m_inputBlocker.Hide();
				};
			}
			else
			{
				// For a restored task the opening animation is rewound instead of played, and the
				// poison zone is offered again only if the plants were not picked.
				m_animationOpening.Rewind();
				if(!GameState.Has(GS_POISON_PICKED))
				{
					m_zonePoisonPlants.Show();
				}
			}
		}, Cursor.Type.HandAnimated);
	}

}
