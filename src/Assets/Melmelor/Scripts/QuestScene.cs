/*
 * A quest scene: on non-widescreen displays it sets equal left and right scroll margins, and on
 * start it records itself as the profile's last level and shows only the inventory panel.
 */
using UnityEngine;

public class QuestScene : Scene
{
	public QuestScene()
	{
	}
	
	void OnAwake()
	{	
		if (!App.widescreen)
		{
			scrolled = true;
			// Each margin is half the spare width; a screen width of 1024 and a view width of 800
			// give 112 on each side.
			m_scrollLeftDistance = (App.ScreenWidth - UI.viewSize.x)/2;
			m_scrollRightDistance = (App.ScreenWidth - UI.viewSize.x)/2;
		}
	}
	
	public override void Awake()
	{
		base.Awake();
		OnAwake();
		
		AudioSystem.StopInternoise();
	}
	
	public override void Start()
	{
		base.Start();
		
		if (Profiles.current != null)
		{
			// This is skipped when no profile is loaded.
			Profiles.current.lastLevel = this.name;
			Profiles.current.Save();
		}
		
		InventoryPanel.Reload(true);
		InventoryPanel.Show();		
		
		HiddenObjectPanel.Hide();		
		MinigamePanel.Hide();
	}
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);			
	}
}
