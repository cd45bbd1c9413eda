/*
 * Handles the bag close-up. A trigger opens the bag and reveals the tweezers and a puzzle piece.
 * The tweezers must be taken before the piece's zone appears. Finding the piece sets
 * 03_puzzle_found, which the yard uses to hide this zoom's link, and 03_open_bag, set on the first
 * opening, makes the yard show the open bag.
 */
using UnityEngine;

public class Scene_03_zoom_bag : ZoomSceneRound
{
	private const string GS_OPEN_BAG = "03_open_bag";
	private const string GS_PUZZLE_FOUND = "03_puzzle_found";
	private const string T_PART_OF_PUZZLE_PART_1 = "03_part_of_puzzle#1";
	private const string T_TWEEZERS = "10_tweezers";
	
	[SerializeField] ActiveZone m_zoneOpenBag;
	[SerializeField] ActiveZone m_zoneTakePartOfPuzzle;
	[SerializeField] ActiveZone m_zoneTakeTweezers;
	
	[SerializeField] Sprite m_layerBagClose;
	[SerializeField] Sprite m_layerBagOpen;
	[SerializeField] Sprite m_layerPartOfPuzzle;
	[SerializeField] GameContainer m_layerTweezers;

	public override void Awake()
	{	
		base.Awake();
		
		m_layerBagOpen.Hide();
		m_layerPartOfPuzzle.Hide();
		m_layerTweezers.Hide();
		
		m_zoneTakeTweezers.Hide();
		m_zoneTakePartOfPuzzle.Hide();

	}
	
	public override void Start()
	{	
		base.Start();
		
		AddTriggerTask(m_zoneOpenBag, (task)=>
		{
			m_zoneOpenBag.Hide();
			m_layerBagClose.Hide();
			m_layerBagOpen.Show();
			m_layerPartOfPuzzle.Show();
			m_layerTweezers.Show();
			m_zoneTakeTweezers.Show();	

			// The reveals run on both branches; only the flag depends on task.complete.
			if (!task.complete)
			{
				GameState.Set(GS_OPEN_BAG, true);
			}
		}, Cursor.Type.HandAnimated);
		
		AddFindToolTask(T_TWEEZERS, m_layerTweezers.gameObject, m_zoneTakeTweezers, (task) =>
		{
			m_zoneTakeTweezers.Hide();
			m_zoneTakePartOfPuzzle.Show();		
		});
		
		AddFindToolTask(T_PART_OF_PUZZLE_PART_1, m_layerPartOfPuzzle.gameObject, m_zoneTakePartOfPuzzle, (task) =>
		{	
			if (!task.complete)
			{
				GameState.Set(GS_PUZZLE_FOUND, true);
			}
			else
			{
				DisableAt(1.5f);
			}
		});
	}
	
	/// <summary>
	/// Once the puzzle piece is found, the zoom closes 1.5 after a found tool finishes.
	/// </summary>
	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);
		
		if (GameState.Has(GS_PUZZLE_FOUND))
		{
			DisableAt(1.5f);
		}
	}
}
