/*
 * Zoomed coffee table where the player picks up the second book part. Picking it sets
 * GS_BOOK_ON_TABLE_PICKED, and both a restored task and a finished pickup close the zoom after 1.5
 * s.
 */
using UnityEngine;

public class Scene_08_zoom_coffee_table : ZoomSceneTall 
{

	private const string GS_BOOK_ON_TABLE_PICKED		= "08_book_on_table_picked";


	private const string T_BOOK_PART_2				= "07_book#2";
	/////////////////////////////////////////////////
	
	[SerializeField] private ActiveZone m_zoneBook;
	
	[SerializeField] private Sprite m_layerBook;

		
		/////////////////////////////////////////////////
	
	public override void Awake()
	{
		base.Awake();

	}

	////////////////////////////////////////////////

	public override void Start() 
	{
		base.Start();

		AddFindToolTask(T_BOOK_PART_2, m_layerBook.gameObject, m_zoneBook, delegate(Task task) {
			if(!task.complete)
			{
				GameState.Set(GS_BOOK_ON_TABLE_PICKED, true);
			}
			else
			{
				DisableAt(1.5f);
			}
			
		});
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish(tool);

		// Any finished pickup closes the zoom, since the book is the only task here.
		DisableAt(1.5f);
	}

}
