/*
 * Runs a three-step safe puzzle: applying the safe key reveals the valve zone, triggering the
 * valve opens the door and reveals the dynamite zone, and finding the dynamite adds it to the
 * robot inventory and disables the scene. Each step's callback checks task.complete. On a fresh
 * action it plays the animation and writes a GameState flag. Otherwise it jumps straight to the
 * end state, so earlier steps are restored without replaying their animations.
 */
using UnityEngine;

public class Scene_06_zoom_safe : ZoomSceneRound
{
	const string GS_KEY_APPLYED		= "06_safe_key_applayed";
	const string GS_SAFE_OPEN		= "06_safe_open";
	const string GS_TNT_ON_SAFE_FOUND	= "06_red_tnt_pickde";

	const string T_TNT 		= "06_sticks_dynamite";
	const string T_KEY_SAFE	= "06_key_safe";

	const string TIP_SAFE 			= "06_safe";
	const string TIP_ON_LEY_APPLIED = "06_on_key_applied";

	const string S_KEY 		= "06/safe_key_applying";
	const string S_OPEN 	= "06/safe_opening";


	[SerializeField]
	ActiveZone m_zoneKey;

	[SerializeField]
	ActiveZone m_zoneValve;

	[SerializeField]
	ActiveZone m_zoneDynamite;

	[SerializeField]
	Sprite m_layerDynamite;

	[SerializeField]
	Sprite m_layerKey;

	[SerializeField]
	Sprite m_layerOpenDoor;

	[SerializeField]
	Sprite m_layerValve;

	[SerializeField]
	Sprite m_layerWithoutDynamite;

	/// <summary>
	/// Hides the dynamite, key, open-door and no-dynamite layers and the valve and dynamite zones.
	/// That leaves m_zoneKey as the only one of the three zones open at the start.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

		m_layerDynamite.Hide();		
		m_layerKey.Hide();		
		m_layerOpenDoor.Hide();
		
		m_zoneDynamite.Hide();
		m_zoneValve.Hide();
		m_layerWithoutDynamite.Hide();
	}

	public override void Start()
	{
		base.Start();

		AddApplyToolTask  (T_KEY_SAFE, m_zoneKey, (task) => {

			PlaySound(S_KEY);
			ShowTip(TIP_ON_LEY_APPLIED);

			m_zoneKey.Hide();
			
			if (!task.complete) {
				
				m_layerKey.Show();
				// The valve zone appears only when the key animation ends, so the valve cannot be
				// triggered while the key is still turning.
				m_layerKey.PlayAnimation(ChangeType.StartToEnd).onFinish+= m_zoneValve.Show;
				
				GameState.Set(GS_KEY_APPLYED, true);
				RobotInventoryPanel.instance.RemoveTool();
	
			} else {

				// Setting the last frame shows the turned key at once instead of replaying its
				// animation.
				m_layerKey.frame = m_layerKey.framesCount - 1;
				m_layerKey.Show();
				m_zoneValve.Show();
			}

		}, false);

		AddTriggerTask(m_zoneValve, (task) => {

			PlaySound(S_OPEN);

			m_zoneValve.Hide();
			
			if (!task.complete) {
				
				m_layerValve.Show();
				// The key and valve layers are hidden only after the valve animation ends, and
				// only then does the door animation start.
				m_layerValve.PlayAnimation(ChangeType.StartToEnd).onFinish += () => {
					
					m_layerKey  .Hide();				
					m_layerValve.Hide();
					
					m_zoneDynamite.Show();
					
					m_layerOpenDoor.Show();	
					m_layerOpenDoor.PlayAnimation(ChangeType.StartToEnd);	
				};

				GameState.Set(GS_SAFE_OPEN, true);
				
			} else {
				
				m_layerKey  .Hide();				
				m_layerValve.Hide();				
				m_layerOpenDoor.frame = m_layerOpenDoor.framesCount - 1;
				
				m_layerOpenDoor.Show();		
				m_zoneDynamite.Show();			  
			}
			
		}, Cursor.Type.HandAnimated);

		m_zoneKey.onMouseClick += (responder) => {

			if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
				ShowTip(TIP_SAFE);
			}
		};

		AddFindToolTask(T_TNT, m_layerDynamite.gameObject, m_zoneDynamite, (task) => {
		
			m_zoneDynamite.Hide();

			m_layerWithoutDynamite.Show();
			m_layerOpenDoor.Hide();
		
			if (!task.complete) {
		
				RobotInventoryPanel.instance.AddTool(T_TNT);
				GameState.Set(GS_TNT_ON_SAFE_FOUND, true);
		
			} else { 
				// When the dynamite was already found, the callback disables the scene itself; on
				// a fresh find, OnToolFoundFinish does it instead.
				DisableAt(1.5f); 
			}
		});
	}
	
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		// Only the dynamite closes this scene, 1.5 seconds after the base class has handled the
		// found tool.
		if (tool.name == T_TNT) {
			DisableAt(1.5f);
		}
	}
}
