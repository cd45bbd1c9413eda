/*
 * Runs a shredder zoom in three steps: the stack of paper is applied, a sheet is fed in, and then
 * the tumbler runs the shredder animation. The tumbler step also sets the dirt-in-the-room flag
 * and closes the scene one second later. A fake tumbler zone stays visible until a sheet is fed;
 * clicking it plays the same animation as a dry run and then restores the zones. The paper and
 * tumbler trigger tasks are kept in fields so that OnLeave can reset them after a completed shred,
 * which lets the feed-and-shred steps be repeated on a later visit.
 */
using UnityEngine;

public class Scene_06_zoom_shredder : ZoomSceneWide
{
	const string GS_DIRT_IN_THE_ROOM = "06_dirt_in_the_room";
	const string GS_SHREDER_COMPLETE = "06_shreder_complete";

	const string TIP_SHREDER_1 = "06_zoom_shredder";
	const string TIP_SHREDER_2 = "06_zoom_shredder2";

	const string T_STACK_PAPER 	= "04_stack_paper";
	
	const string S_SHREDER 		= "06/shreder";
	
	[SerializeField]
	ActiveZone m_zoneTumbler;

	[SerializeField]
	ActiveZone m_zonePaperPlace;

	[SerializeField]
	ActiveZone m_zonePaper;					 

	[SerializeField]
	ActiveZone m_zoneTumblerFake;

	[SerializeField]
	Sprite m_layerPaperInShredder;

	[SerializeField]
	Sprite m_layerPaperInShredderShadow;

	[SerializeField]
	Sprite m_layerPaper1;

	[SerializeField]
	Sprite m_layerPaper2;	

	[SerializeField]
	Sprite m_layerPaper3;
	
	[SerializeField]
	Sprite m_layerPaperShadow;
	
	[SerializeField]
	CompositionSequence m_animationShrader;

	TriggerTask trigetTaskPaper;
	TriggerTask taskTumbler;

	public override void Awake()
	{
		base.Awake();

		m_layerPaper1.Hide();
		m_layerPaper2.Hide();
		m_layerPaper3.Hide();
		m_layerPaperShadow.Hide();

		// The sequence is stopped and rewound with both argument values, so it starts from a reset
		// state before any play.
		m_animationShrader.Stop();
		m_animationShrader.Rewind(true);
		m_animationShrader.Rewind(false);
		m_zonePaper.Hide();

		m_zoneTumbler.Hide();
		m_layerPaperInShredder.Hide();
		m_layerPaperInShredderShadow.Hide();

		m_zoneTumblerFake.cursor = Cursor.Type.HandAnimated;
	}
	public override void Start()
	{
		base.Start();

		m_zonePaperPlace.onMouseClick += (responder) => {

			if (GenericPanel<InventoryPanel>.instance.activeTool == null) {
		
				ShowTip(Randomizer.Bool() ? TIP_SHREDER_1 : TIP_SHREDER_2);
			}
		};
		
		AddApplyToolTask(T_STACK_PAPER, m_zonePaperPlace, (task) => {
				
			m_zonePaperPlace.Hide();
			m_zonePaper.Show();


			
			m_layerPaper1.Show();
			m_layerPaper2.Show();
			m_layerPaper3.Show();
			m_layerPaperShadow.Show();

			if (!task.complete) { 			
				
				GameState.Set("06_put_paper_all", true);				
				PlaySound("06/apply_paper");
			}
			
		}, false);
		
		trigetTaskPaper = AddTriggerTask(m_zonePaper, (task) => {

			// Feeding the sheet hides the fake tumbler and shows the real one, so the real shred
			// can only start after this step.
			m_zonePaper.Hide();

			m_layerPaper3.Hide();
			m_zoneTumblerFake.Hide();

			m_layerPaperInShredder.Show();
			m_layerPaperInShredderShadow.Show();			

			m_zoneTumbler.Show();
			
			if (!task.complete) { 
				
				GameState.Set("06_put_paper_leaf", true);				
				PlaySound("06/turn_paper");; 
			}

		}, Cursor.Type.HandAnimated);
		
		taskTumbler = AddTriggerTask(m_zoneTumbler, (task) => {

			if (!task.complete) {

				PlaySound(S_SHREDER); 

				GameState.Set(GS_DIRT_IN_THE_ROOM, true);
				GameState.Set(GS_SHREDER_COMPLETE, true);

				m_animationShrader.ShowAndPlay();
				// onFinish is assigned, not added, so it replaces any handler left by an earlier
				// fake-tumbler dry run.
				m_animationShrader.onFinish = (finish) => { CloseAt(1f); };
			}

		}, Cursor.Type.HandAnimated);

		m_zoneTumblerFake.onMouseClick += (responder) => {

			// The tip depends on whether the stack of paper has been applied: before that, one of
			// two random tips is shown; after it, a fixed one.
			if (!Tools.AlreadyBeenUsed(T_STACK_PAPER))
				ShowTip(Randomizer.Bool() ? "06_zoom_shrader_lever" : "06_zoom_shrader_lever_2");
			else
				ShowTip("06_zoom_shreder_lever_3");

			PlaySound(S_SHREDER);

			m_zonePaper.Hide();
			m_zoneTumblerFake.Hide();

			m_animationShrader.ShowAndPlay();
	
			m_layerPaperInShredder.Hide();
			m_layerPaperInShredderShadow.Hide();

			// After the dry run the sequence is rewound and the fake tumbler is shown again. The
			// paper zone comes back only if the paper stack was already applied, because the click
			// above hid it.
			m_animationShrader.onFinish = (finish) => {
			
				m_animationShrader.Rewind(false);
				
				m_layerPaperInShredder.Hide();
				m_layerPaperInShredderShadow.Hide();
			
				m_zoneTumblerFake.Show();
				if (Tools.AlreadyBeenUsed(T_STACK_PAPER))
					m_zonePaper.Show();
			};
		};

	}

	public override void OnLeave()
	{						   
		// Resetting happens only after a completed shred. It removes the GameState keys built from
		// the scene name, the zone name and "_trg", clears the completion and leaf flags, and
		// marks both tasks incomplete so the sheet can be fed and shredded again. The
		// 06_put_paper_all flag stays set, so the applied stack is kept.
		if (GameState.Get(GS_SHREDER_COMPLETE, false)) {
			
			GameState.Remove(name + m_zoneTumbler.name + "_trg");
			GameState.Remove(name + m_zonePaper	 .name + "_trg");

			GameState.Set(GS_SHREDER_COMPLETE, false);
			GameState.Remove("06_put_paper_leaf");

			trigetTaskPaper.complete = false;
			taskTumbler	   .complete = false;
		} 

		base.OnLeave();
	}
}
