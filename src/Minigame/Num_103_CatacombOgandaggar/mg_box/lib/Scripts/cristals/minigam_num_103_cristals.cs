/*
 * Runs a crystal-placement puzzle. The player first applies an inventory item on a zone, which
 * reveals the crystals and makes each one draggable. Dropping a crystal close enough to its target
 * snaps it there and records it in GameState. Once every crystal in m_cristals reports isRightPos,
 * OnComplete is scheduled 0.3 seconds later. Start hides everything, registers the apply-tool
 * task, then replays saved per-crystal progress so crystals solved on an earlier visit reappear at
 * their targets; OnSkip animates all crystals to their targets and completes after one second.
 */
using UnityEngine;
using System.Collections.Generic;
using MG_Tools;
using Actions;

public class minigam_num_103_cristals : MinigameScene {

	/// <summary>
	/// Passed to AddApplyToolTask as the item id the zone expects; TIP_CRYSTALS is passed as the
	/// tip key.
	/// </summary>
	private const string 	T_CRYSTALS 		= "110_splinter";
	private const string    TIP_CRYSTALS	= "103_mg_30_click_on_crystal_place";


	/// <summary>
	/// IsWin returns true only when every crystal in this list is at its target.
	/// </summary>
	[SerializeField]
	private List<num_mg103_cristals> 	m_cristals;



    [SerializeField]
    private Sprite m_lampGreen;



    [SerializeField]
    private Sprite m_lampOrange;


    [SerializeField]
    private ActiveZone 	m_zoneApplyCrystals;

	public override void Awake()
	{
		base.Awake();

        m_returnLocationID = "103_catacomb";

    	
	}


	/// <summary>
	/// An empty list also returns true, because the loop never finds a crystal out of place.
	/// </summary>
	public bool IsWin()
	{
		foreach(num_mg103_cristals a in m_cristals)
		{
			if(!a.isRightPos)
				return false;
		}

		return true;
	}



// бросание кристала
	public bool DropCristal(num_mg103_cristals tCristal,Vector2 tPos)
    { 
        
       
       // A drop counts only when IsNear accepts the release point against the target with a
       // threshold of 20. Otherwise false goes back to the drag callback, which restores the
       // crystal's angle.
       if(MG_Tool_Functions.IsNear(tPos,tCristal.winPos, 20))
       {
            PlaySound("103/103_mg_cristals/apply_cristal", false);
            tCristal.DropWin();
            // The key is built from the crystal's index, so index 2 gives
            // "103_mg_cristals_solved_cristal_2". Start reads the same keys, so each crystal needs
            // its own index or their saved progress is shared.
            GameState.Set("103_mg_cristals_solved_cristal_" + tCristal.index, true);
            if(IsWin())
            {
                print("Win!!!");
                
                // Invoke finds the method by its name, so the string must match OnComplete.
                Invoke("OnComplete", 0.3f);
            }
            return true;
       }
       return false;

    }


	public override void Start()
	{
		base.Start();

		// Clicks stay disabled until the apply-tool task callback sets readyToPlay.
		readyToPlay = false;

        

		// сброс состояния лампочек
        m_lampGreen.Hide();
        m_lampOrange.Hide();


        // сброс состояния кристалов
		foreach(num_mg103_cristals a in m_cristals)
		{
			// HideWin also clears isRightPos, so every crystal starts unsolved before saved
			// progress is replayed below.
			a.Hide();
            a.HideWin();
		}

        
		GenericPanel<InventoryPanel>.Show();
		GenericPanel<MinigamePanel>.Hide();

		// добавление таска, проверка сложена ли головоломка
		AddApplyToolTask(T_CRYSTALS, m_zoneApplyCrystals, task => {
			readyToPlay = true;
			
			m_zoneApplyCrystals.Hide();
			

			foreach(num_mg103_cristals a in m_cristals)
			{
				a.Show();
			}

			GenericPanel<InventoryPanel>.Hide();
			GenericPanel<MinigamePanel>.Show();

			for(int a = 0; a < m_cristals.Count; a ++)
			{
				
				// Each crystal's sprite gets its own handler, and the crystal is fetched from the
				// responder rather than from the loop variable.
				m_cristals[a].selfSprite.onMouseDown = mr => {

					num_mg103_cristals cristal = mr.GetComponent<num_mg103_cristals>();
					// The angle is zeroed while dragging; both failure paths put back the
					// startAngle the crystal recorded in its Start.
					cristal.transform.eulerAngles = new Vector3(0, 0, 0);
					// The first callback receives the drop point and reports whether it was
					// accepted. The second moves the crystal back to startPos and startAngle.
					App.DragItem(cristal, vec1 => {

						if(DropCristal(cristal, vec1))
						{
							return true;
						}
						else
						{
							cristal.transform.eulerAngles = new Vector3(0, 0, cristal.startAngle);
							return false;
						}
					}, vec2 => {
						cristal.transform.position = cristal.startPos;
						cristal.transform.eulerAngles = new Vector3(0, 0, cristal.startAngle);
					});
					
				
				};

			}
		}, TIP_CRYSTALS);


		// Restores progress after the task is registered; if every crystal was saved as solved,
		// the puzzle completes at once.
		foreach(num_mg103_cristals a in m_cristals)
		{
            if(GameState.Has("103_mg_cristals_solved_cristal_" + a.index))
            {
                a.DropWin();
            }
		}

        if(IsWin())
        {
            print("Win!!!");
            
            Invoke("OnComplete", 0.3f);
        }
		
	}

    public override void OnSkip()
    {
        
        // Marks the scene complete by its GameObject name, only if that flag is not already set.
        GameState.SetIfNot(name + "_complete", true);
        for (int a = 0; a < m_cristals.Count; a ++)
		{
			// Only the first crystal's sequence carries the callback that, after its 0.4-second
			// move, shows every target and hides every crystal; the others just move and hide.
			if(a == 0)
            {
                m_cristals[a].RunAction(Actions.Sequence.Create(
                    Actions.MoveTo.Create(0.4f, m_cristals[a].winPos),
                    Actions.Hide.Create(),
                    CallFunc.Create(()=>
                        {
                            foreach(num_mg103_cristals cristal in m_cristals)
                            {
                                cristal.ShowWin();
                                cristal.Hide();
                            }
                    })
                    )
                   );
            }
            else
                m_cristals[a].RunAction(Sequence.Create(Actions.MoveTo.Create(0.4f, m_cristals[a].winPos), Actions.Hide.Create()));
		}

        // The one-second wait leaves time for the 0.4-second moves to end before completing.
        AddTimer(1, timer => {

            OnComplete();
            
        });
    }
}
