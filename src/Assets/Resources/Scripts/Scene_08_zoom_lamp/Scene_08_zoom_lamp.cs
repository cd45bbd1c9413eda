/*
 * Round zoom of a lamp socket where the UV lamp tool is inserted and then switched on by a click.
 * Inserting it reveals the lamp in its off state and a switch zone. Switching it on shows the lit
 * layers, sets GS_LAMP_ON and closes the zoom after 1.5 s.
 */
using UnityEngine;

public class Scene_08_zoom_lamp : ZoomSceneRound 
{

	private const string GS_LAMP_INSERTED		= "08_lamp_inserted";
	private const string GS_LAMP_ON				= "08_lamp_on";
	
	private const string TIP_LAMP				= "08_lamp";
	
	private const string T_UV_LAMP				= "07_uv_lamp";
	/////////////////////////////////////////////////
	
	[SerializeField] private ActiveZone m_zoneApplyLamp;
	[SerializeField] private ActiveZone m_zoneTurnLamp;
	
	[SerializeField] private Sprite m_layerLampOffPath;
	[SerializeField] private Sprite m_layerLampOff;
	[SerializeField] private Sprite m_layerLampOffShadow;
	[SerializeField] private Sprite m_layerLampOn;
	[SerializeField] private Sprite m_layerLampOnPath;
	
	
	/////////////////////////////////////////////////
	
	public override void Awake()
	{
		base.Awake();
		
		m_layerLampOffPath.Hide();
		m_layerLampOff.Hide();
		m_layerLampOffShadow.Hide();
		m_layerLampOn.Hide();
		m_layerLampOnPath.Hide();
		
		m_zoneTurnLamp.Hide();
	}
	
	////////////////////////////////////////////////
	
	public override void Start() 
	{
		base.Start();
		
		m_zoneApplyLamp.onMouseClick += delegate(MouseResponder a) 
		{
			if(GenericPanel<InventoryPanel>.instance.activeTool == null)
				ShowTip(TIP_LAMP);
		};
		
		// Applying the lamp shows it in its off state and exposes the switch zone. The sound and
		// GS_LAMP_INSERTED happen only on first completion.
		AddApplyToolTask(T_UV_LAMP, m_zoneApplyLamp, delegate(Task task) 
		{
			m_zoneApplyLamp.Hide();
			
			m_zoneTurnLamp.Show();
			m_layerLampOff.Show();
			m_layerLampOffPath.Show();
			m_layerLampOffShadow.Show();
			
			if(!task.complete)
			{
				PlaySound("08/insert_lamp", false);
				GameState.Set(GS_LAMP_INSERTED, true);
			}
		});
		
		// Turning the lamp on sets GS_LAMP_ON, which the niche scene reads to show its UV layers,
		// and also a visit flag that the niche's Start clears.
		AddTriggerTask(m_zoneTurnLamp, delegate(Task task) 
		{
			m_zoneTurnLamp.Hide();
			m_layerLampOff.Hide();
			m_layerLampOffPath.Hide();
			m_layerLampOffShadow.Hide();
			m_layerLampOn.Show();
			m_layerLampOnPath.Show();
			
			if(!task.complete)
			{
				GameState.Set("08_uv_niche_visited", true);
				PlaySound("08/on_lamp", false);
				GameState.Set(GS_LAMP_ON, true);
				DisableAt(1.5f);
			}
		}, Cursor.Type.HandAnimated);
	}

}
