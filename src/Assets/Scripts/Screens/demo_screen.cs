/*
 * Hides the in-game and inventory panels, and returns to the main menu when its button is clicked.
 */
using UnityEngine;

public class demo_screen : Screen
{
	[SerializeField]
	private Button m_btnMainMenu;
	
	public override void Awake()
		{
				base.Awake();
		}
	
	public override void Start()
		{
			base.Start();

			IngamePanel.Hide();
			GenericPanel<InventoryPanel>.Hide();
			
			m_btnMainMenu.onMouseClick += (responder) => {
				App.LoadLevel("main_menu");
			};
		}
}
