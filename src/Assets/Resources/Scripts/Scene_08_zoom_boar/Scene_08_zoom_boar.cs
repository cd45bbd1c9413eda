/*
 * Wide zoom of the boar figure with two pickups. The hook can be taken at once. The propeller
 * blade appears only after the boar fang is applied, which opens the mouth and shows the blade
 * with its zone. Each pickup and the fang insertion set their own GameState flags, and a composite
 * of the two find tasks closes the zoom once both are done.
 */
using UnityEngine;

public class Scene_08_zoom_boar : ZoomSceneWide 
{
	private const string GS_HOOK_PICKED				= "08_hook_picked";
	private const string GS_HORN_INSERTED			= "08_horn_inserted";
	private const string GS_PROPELLER_PICKED		= "08_propeller_picked";
	
	private const string TIP_BOAR					= "08_zoom_boar";
	private const string T_FANG_BOAR				= "09_fang_boar";
	private const string T_HOOK						= "08_hook";
	private const string T_BLADE_PROPELLER_PART_1	= "08_blade_propeller#1";

	private const string CT_NAME					= "08_boar_task";
	/////////////////////////////////////////////////
	
	[SerializeField] private ActiveZone m_zoneHook;
	[SerializeField] private ActiveZone m_zoneApplyHorn;
	[SerializeField] private ActiveZone m_zoneVane;
	
	[SerializeField] private Sprite m_layerHook;
	[SerializeField] private Sprite m_layerHorn;
	[SerializeField] private Sprite m_layerOpenMounth;
	[SerializeField] private Sprite m_layerPath;
	[SerializeField] private Sprite m_layerProppeler;
	[SerializeField] private Sprite m_layerProppelerShadow;
	
	
	/////////////////////////////////////////////////
	
	public override void Awake()
	{
		base.Awake();
		
		m_layerHorn.Hide();
		m_layerOpenMounth.Hide();
		m_zoneVane.Hide();
		m_layerProppeler.Hide();
		m_layerProppelerShadow.Hide();
		m_layerPath.Hide();
	}

	////////////////////////////////////////////////

	public override void Start() 
	{
		base.Start();

		m_zoneApplyHorn.onMouseClick += delegate(MouseResponder a) 
		{
			if(GenericPanel<InventoryPanel>.instance.activeTool == null)
				ShowTip(TIP_BOAR);
		};

		// Applying the fang opens the mouth and reveals the blade and its pick zone. The sound and
		// GS_HORN_INSERTED happen only when task.complete is false, so a restored task replays
		// just the visuals.
		AddApplyToolTask(T_FANG_BOAR, m_zoneApplyHorn, delegate(Task task) 
		{
			m_zoneApplyHorn.Hide();
			
			m_zoneVane.Show();
			m_layerOpenMounth.Show();
			m_layerHorn.Show();
			m_layerPath.Show();
			
			m_layerProppeler.Show();
			m_layerProppelerShadow.Show();
			
			if(!task.complete)
			{
				PlaySound("08/open_mouth", false);
				GameState.Set(GS_HORN_INSERTED, true);
			}
		});

		Task hookTask = AddFindToolTask(T_HOOK, m_layerHook.gameObject, m_zoneHook, delegate(Task task) 
		{
			if(!task.complete)
			{
				GameState.Set(GS_HOOK_PICKED, true);
			}
			
		});

		Task propellerTask = AddFindToolTask(T_BLADE_PROPELLER_PART_1, m_layerProppeler.gameObject, m_zoneVane, delegate(Task task) 
		{
			if(!task.complete)
			{
				GameState.Set(GS_PROPELLER_PICKED, true);
			}
		});

		// Completing the composite closes the zoom once both pickups are done.
		MakeCompositeTask(CT_NAME, hookTask, propellerTask).onComplete = delegate(Task task) 
		{
			if(task.complete)
			{
				DisableAt(1.5f);
			}
		};
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);


		// Both pickup flags are checked here as well, so whichever tool is found second closes the
		// zoom after 1.5 s.
		if (GameState.Has(GS_HOOK_PICKED) && GameState.Has(GS_PROPELLER_PICKED)) 
		{
			DisableAt(1.5f);

		}
	}

}
