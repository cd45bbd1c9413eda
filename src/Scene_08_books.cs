/*
 * Shelf puzzle in which books are dragged onto each other to swap places. The m_books array
 * mirrors the shelf order: dropping a book on another swaps their entries, AlignBook lays all
 * books out again from the left border in that order, and the puzzle is won when slot i holds the
 * book whose index is i. Solving plays a reveal that opens the doors and exposes the figurine to
 * pick up. Saved flags restore the solved look on later visits, and three books stay hidden until
 * a book item is applied.
 */
using UnityEngine;

public class minigame_08_books : ZoomSceneWide
{
	[SerializeField]
	mg08_book[] m_books;
	[SerializeField]
	ActiveZone m_leftBorder;

	[SerializeField]
	Sprite[] m_doors;
	[SerializeField]
	Sprite m_mask_table;
	[SerializeField]
	Sprite m_layerHorse;

	Vector3 m_prevBookPos = Vector3.zero;

	[SerializeField]
	ActiveZone m_apply_books;

	[SerializeField]
	ActiveZone m_zonePickedBook = null;

	public override void Awake()
	{
		base.Awake ();
		m_zonePickedBook.Hide();
	}

	/// <summary>
	/// Puts the scene into its solved look. The first time, it plays the door reveal. On later
	/// visits it only reopens the figurine zone, and only if the figurine has not been found.
	/// </summary>
	public void GetWinState()
	{

		m_mask_table.Show();

		foreach (mg08_book book in m_books) 
		{
			book.Hide();
			book.ignoreMouse = false;
		}

		GameState.Set("08_mg_books_inserted", false);


		if (GameState.Has("08_figure_alredy_showed") == false) {
			m_zonePickedBook.Show();
			// The input blocker stays up until the sequence ends, and it stays up if the figurine
			// has already been found.
			m_inputBlocker.Show();
			for (int i = 0; i< m_books.Length; i++) 
			{
				//start bookSprite animation
				m_books[i].z -= 30;
				// Every book runs the same sequence, but only the first one drives the doors, so
				// each door animation runs once.
				bool lead = (i == 0);
				m_books[i].RunAction(
					Actions.Sequence.Create(

						Actions.Nop.Create(1f),
						Actions.MoveBy.Create(0.5f, new Vector3(0, -600, 0)),
						Actions.Nop.Create(0.3f),

						Actions.CallFunc.Create(()=>{
								if (lead) m_doors[0].RunAction(Actions.FadeOut.Create(0.3f));
							}),

						Actions.Nop.Create(0.3f),

						Actions.CallFunc.Create(()=>{
								if (lead) m_doors[1].RunAction(Actions.MoveBy.Create(0.5f, new Vector3(0, -400, 0)));
							}),



						Actions.CallFunc.Create(()=>{
								// This callback runs once per book. The flag stops the reveal from
								// playing again on the next visit.
								if (GameState.Has("08_figure_found") == false) {
									m_inputBlocker.Hide();
								}
								GameState.Set("08_figure_alredy_showed", true);
							})
					)
				);
			}
		} else {
			if(GameState.Has("08_figure_found") == false)
			{
				m_zonePickedBook.Show();
			}
		}
		foreach (mg08_book book in m_books) 
		{
			book.Hide();
			book.ignoreMouse = false;
		}
	}

	/// <summary>
	/// Example: books with indices 0, 2, 1 fail at slot 1, while 0, 1, 2 win.
	/// </summary>
	public bool IsWin()
	{
		
		for(int i = 0; i < m_books.Length; i++)
		{
			if (i != m_books[i].index) 
			{
				return false;
			}
		}
        return true;
	}

	/// <summary>
	/// Returns the index of the first other book whose collider bounds contain the dropped book's
	/// position in x and y, or -1 if the book was dropped on none.
	/// </summary>
	public int GatInCube(mg08_book movedBook)
	{
		foreach (mg08_book book in m_books) {
			if (book.index != movedBook.index) 
			{
				if( movedBook.x > book.collider.bounds.min.x)
				{
					if( movedBook.x < book.collider.bounds.max.x)
					{
						if( movedBook.y > book.collider.bounds.min.y)
						{
							if( movedBook.y < book.collider.bounds.max.y)
							{
								return book.index;
							}
						}
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Maps a book's own index to its current array slot, or -1 if no book has that index.
	/// </summary>
	public int FindeBySalfeIndex(int selfIndex)
	{
		for(int i = 0; i < m_books.Length; i++)
		{
			if(m_books[i].index == selfIndex)
			{
				return i;
			}
		}
		return -1;
	}


	public void SwapBySelfIndex(int SelfIndex1, int SelfIndex2)
	{

		PlaySound( "08/08_mg_books/moving_books" );

		// Slots are looked up again after each write. The higher slot is always written first,
		// which briefly leaves two copies of one book; the next lookup then finds the lower,
		// original slot. Example: with A in slot 3 and B in slot 1, slot 3 gets B, the search for
		// B finds slot 1, and slot 1 gets A. Equal slots change nothing.
		if(FindeBySalfeIndex(SelfIndex1) > FindeBySalfeIndex(SelfIndex2))
		{
			mg08_book temp = m_books[FindeBySalfeIndex(SelfIndex1)];
			m_books[FindeBySalfeIndex(SelfIndex1)] = m_books[FindeBySalfeIndex(SelfIndex2)];
			m_books[FindeBySalfeIndex(SelfIndex2)] = temp;
		}

		else if(FindeBySalfeIndex(SelfIndex1) < FindeBySalfeIndex(SelfIndex2))
		{
			mg08_book temp = m_books[FindeBySalfeIndex(SelfIndex2)];
			m_books[FindeBySalfeIndex(SelfIndex2)] = m_books[FindeBySalfeIndex(SelfIndex1)];
			m_books[FindeBySalfeIndex(SelfIndex1)] = temp;
		}
	}

	public void AlignBook()
	{
		for (int i = 0; i < m_books.Length; i++) 
		{
			if(i == 0)
			{
				// width is a half width, so each center is placed half the previous book plus half
				// this book further along. Example: a border edge at 100 with half widths 20 and
				// 30 gives centers 120 and 170.
				m_books[i].newPos = new Vector3(m_leftBorder.collider.bounds.max.x + m_books[i].width, m_books[i].start_pos.y, m_books[i].start_pos.z);
			}
			else 
			{
				m_books[i].newPos = new Vector3(m_books[i-1].width + m_books[i-1].newPos.x + m_books[i].width, m_books[i].start_pos.y, m_books[i].start_pos.z);
				m_books[i].ignoreMouse = true;
			}
			m_books[i].AligneBook(m_books[i].newPos);
		}
	}

    override public void Start()
    {
        base.Start();

		GlobalHint.RegisterMiniQuestInfo(name, m_books[1].m_bookSprite.name, "08_mg_books_inserted", true);

		if(GameState.Has("08_mg_books_inserted"))
		{
			m_books[1].ShowBook();
			m_books[3].ShowBook();
			m_books[5].ShowBook();
		}
		else
		{
			m_books[1].HideBook();
			m_books[3].HideBook();
			m_books[5].HideBook();
		}

        m_apply_books.onMouseClick += (responder) => {
			if (GenericPanel<InventoryPanel>.instance.activeTool == null)
            {
				ShowTip("08_mg_books");
            }
        };

		// Applying the book item shows the three missing books. The sound and the saved flag
		// happen only on first completion, while the visual changes always run.
		AddApplyToolTask("07_book", m_apply_books, (task) => {	
			m_books[1].ShowBook();
			m_books[3].ShowBook();
			m_books[5].ShowBook();
			m_apply_books.Hide();

			if(!task.complete)
			{
				PlaySound( "08/apply_books" );
				GameState.Set("08_mg_books_inserted", true);
			}
		}, false);


		for(int i = 0; i < m_books.Length; i++)
		{
			m_books[i].StratInit();
			// On press the book's sprite moves back 100 in z, and the book follows the cursor 50
			// in front of its start depth until release.
			m_books[i].onMouseDown = (mr) => {
				mg08_book book = mr as mg08_book;
				book.SpriteBack();
				m_prevBookPos = book.transform.position;

				App.TrackMouse( vec1 => {
					book.transform.position = new Vector3(vec1.x, vec1.y, book.start_pos.z - 50);
				}, vec2 => {
					book.SpriteForvard();
					// If the book is dropped on another book, the two swap, every book is
					// realigned, and the win check runs. Otherwise the book slides back to where
					// it was picked up.
					if(GatInCube(book) != -1)
					{
						SwapBySelfIndex(book.index, GatInCube(book));
						AlignBook();
						if(IsWin())
						{
							Debug.Log("WIN!!");
							PlaySound( "08/08_mg_books/final" );
							GetWinState();
                            if (!GameState.Has("08_books_solved"))
                            {
                                GameState.Set("08_books_solved", true);
                            }
                        }
					}
					else
					{
						book.AligneBook(m_prevBookPos);
					}
				});
			};
		}
        // Restores the solved look on load, before the figurine task is registered.
        if (GameState.Has("08_books_solved"))
        {
            GetWinState();
        }
        AddFindToolTask("08_figurine_clock", m_layerHorse.gameObject, m_zonePickedBook, (task)=>{
                if (!task.complete)
                {
                    GameState.Set("08_figure_found", true);
                }
            });


        // This runs after GetWinState, so the doors and book sprites stay hidden when a solved
        // scene is reloaded.
        if (GameState.Has("08_books_solved"))
        {
            foreach (Sprite door in m_doors)
            {
                door.Hide();
            }
            foreach (mg08_book book in m_books)
            {
                book.HideBook();
            }
        }
    }

    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == "08_figurine_clock")
        {
            // Closes the view 1.5 s after the figurine is taken.
            CloseAt(1.5f);
        }
    }
}
