/*
 * Shows the player's journal as a two-tab book. Story pages are paged through the Journal's own
 * cursor (Prev, Next, currentPage), and goal pages through a local index that is saved to
 * GameState. Start picks the opening tab and wires every button, then plays an opening animation
 * with input blocked. Only when that animation ends are the hidden buttons and the first page
 * shown and the tutorial step registered. Each page is a prefab loaded from Resources by name and
 * destroyed before the next one is shown. Closing plays the same animation backwards and pops the
 * screen when it ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class JournalScreen : Scene
{
	[SerializeField] Button m_buttonLeft;
	[SerializeField] Button m_buttonRight;
	[SerializeField] Button m_buttonGoals;
	[SerializeField] Button m_buttonStory;
	[SerializeField] Button m_buttonClose;
	[SerializeField] Sprite m_parentLayer;
	[SerializeField] CompositionSequence m_animationOpening;
	[SerializeField] CompositionSequence m_animationIdle;

	Journal m_journal;
	Font m_journalFont;
	Texture m_dotTexture;

	public override void Awake()
	{
		base.Awake();

		m_animationIdle.StopAndHide();
		m_animationOpening.StopAndHide();

		m_buttonClose.Hide();
		m_buttonRight.Hide();
		m_buttonGoals.Hide();
		m_buttonStory.Hide();
	}

	public override void Start()
	{
		m_journal = Profiles.current.journal;

		// do not move this down! set default tab before start!

		m_journal.SortPages();

		// The flag defaults to true, so the Story tab is the default. Goals opens first only when
		// the last added page was a goal page and at least one goal exists.
		bool storyIsLastAdded = (bool)GameState.Get("diary_page_added_is_story", true);
		m_journal.currentTab = Journal.TabType.Story;
		if (storyIsLastAdded == false && m_journal.goalsCount > 0)
			m_journal.currentTab = Journal.TabType.Goals;

		// The index is stored as a float, so it is read back through float to int. For example, a
		// saved 2.0f resumes on goal page 2. ShowPage writes it back in the same form.
		wiki_current_page = (int)(float)GameState.Get("wiki_current_page", 0.0f);

		base.Start();

		z = -8000;

		// On the Story tab the bounds check is left to Journal.Prev, which reports whether it
		// moved. On the Goals tab the local index is checked against zero here.
		m_buttonLeft.onMouseClick += delegate(MouseResponder responder) {
			if (m_journal.currentTab == Journal.TabType.Story)
			{
				if (m_journal.Prev())
				{
					ShowPage(m_journal.currentTab);
					ValidateButtons();
				}
			}
			else
			{
				if (wiki_current_page > 0)
				{
					wiki_current_page--;
					ShowPage(m_journal.currentTab);
					ValidateButtons();
				}				
			}
		};
		
		m_buttonRight.onMouseClick += delegate(MouseResponder responder) {
			if (m_journal.currentTab == Journal.TabType.Story)
			{
				if (m_journal.Next())
				{
					ShowPage(m_journal.currentTab);
					ValidateButtons();
				}
			}
			else
			{
				// The last valid goal index is goalsCount - 1. With 3 goals the index stops at 2.
				if (wiki_current_page < m_journal.goalsCount - 1)
				{
					wiki_current_page++;
					ShowPage(m_journal.currentTab);
					ValidateButtons();
				}
			}
		};

		// Input stays blocked while the opening animation plays, so the unwired Left button and
		// the page area can't be used before a page exists.
		m_inputBlocker.Show();
		PlaySound("common/diary_opening");
		m_animationOpening.ShowAndPlay();
		// Runs once the opening finishes. It reveals the controls, swaps to the looping idle
		// sequence, renders the current tab and only then offers the journal tutorial.
		m_animationOpening.onFinish = delegate(CompositionSequence sequence) {
			m_buttonGoals.Show();
			m_buttonStory.Show();
			m_animationOpening.StopAndHide();
			m_animationIdle.ShowAndPlay();
			m_buttonClose.Show();
			m_buttonRight.Show();
			m_inputBlocker.Hide();
			ShowPage(m_journal.currentTab);
			AddTutorial();
		};
		
		m_buttonGoals.onMouseClick += delegate(MouseResponder obj) {
			if (m_journal.currentTab != Journal.TabType.Goals && m_journal.goalsCount > 0)
			{
				m_journal.currentTab = Journal.TabType.Goals;
				ShowPage(m_journal.currentTab);
				ValidateButtons();
			}
		};
		
		m_buttonStory.onMouseClick += delegate(MouseResponder obj) {
			if (m_journal.currentTab != Journal.TabType.Story && m_journal.pagesCount > 0)
			{
				m_journal.currentTab = Journal.TabType.Story;
				ShowPage(m_journal.currentTab);
				ValidateButtons();
			}
		};

		// Closing hides every control and the page, then rewinds the opening sequence and plays it
		// backwards. The onFinish handler is reassigned, replacing the one that revealed the
		// buttons, so the reversed run pops the screen instead.
		m_buttonClose.onMouseClick += delegate(MouseResponder obj) {
			m_buttonGoals.Hide();
			m_buttonStory.Hide();
			HidePage();
			m_inputBlocker.Show();
			m_buttonClose.Hide();
			m_buttonLeft.Hide();
			m_buttonRight.Hide();
			m_animationIdle.StopAndHide();
			m_animationOpening.Show();
			m_animationOpening.Rewind(1.433f);
			m_animationOpening.PlayBackwards();
			m_animationOpening.onFinish = delegate(CompositionSequence sequence) {
				screenStack.Pop(this);
			};
		};

		// A non-negative lastAddedPage means a page was added since the last visit. The journal
		// jumps to it, and the value is reset to -1 so the next opening does not jump again.
		if (m_journal.lastAddedPage >= 0)
		{
			m_journal.GoToPage(m_journal.lastAddedPage);
			m_journal.lastAddedPage = -1;
		}

		ValidateButtons();
	}

	/// <summary>
	/// Disables a tab button when its tab is empty; this method never re-enables one. It also sets
	/// each arrow from the index of the active tab.
	/// </summary>
	void ValidateButtons()
	{
		if (m_journal.pagesCount < 1)
		{
			m_buttonStory.Disable();
		}

		if (m_journal.goalsCount < 1)
		{
			m_buttonGoals.Disable();
		}

		if (m_journal.currentTab == Journal.TabType.Story)
		{
			// For example, with 4 story pages and currentPage 3, Left is enabled and Right is
			// disabled.
			m_buttonLeft.enabled = (m_journal.currentPage > 0);
			m_buttonRight.enabled = (m_journal.currentPage < m_journal.pagesCount - 1);
		}
		else
		{
			m_buttonLeft.enabled = (wiki_current_page > 0);
			m_buttonRight.enabled = (wiki_current_page < m_journal.goalsCount - 1);
		}
	}

	/// <summary>
	/// The font is loaded from Resources on first access and cached in m_journalFont afterwards.
	/// </summary>
	Font journalFont
	{
		get
		{
			if (m_journalFont == null)
			{
				m_journalFont = (Font) Resources.Load("gui/font/mvboli_40");
			}

			return m_journalFont;
		}
	}

	/// <summary>
	/// The texture is fetched through WebPTexturesCache on first access and cached afterwards.
	/// </summary>
	Texture dotTexture
	{
		get
		{
			if (m_dotTexture == null)
			{
				m_dotTexture = WebPTexturesCache.GetTextureEx("journal/Textures/dot");
			}

			return m_dotTexture;
		}
	}

	/// <summary>
	/// Index into m_journal.goals for the Goals tab. It is kept between visits through the
	/// "wiki_current_page" key.
	/// </summary>
	int wiki_current_page;

	GameObject m_currentPageObject = null;

	/// <summary>
	/// Destroys the previous page object first, so at most one page is live under m_parentLayer.
	/// </summary>
	public void ShowPage(Journal.TabType tab)
	{
		if (m_currentPageObject != null)
		{
			Destroy(m_currentPageObject);
			m_currentPageObject = null;
		}

		// An empty tab only logs and returns, leaving no page object on screen.
		if ((tab == Journal.TabType.Story && m_journal.pages.Count < 1) || (tab == Journal.TabType.Goals && m_journal.goalsCount < 1))
		{
			DebugUtils.Log("No pages found in Journal " + tab.ToString());
			return;
		}

		string page = string.Empty;
		if (tab == Journal.TabType.Story)
		{
			page = m_journal.pages[m_journal.currentPage];
		}
		else if (tab == Journal.TabType.Goals)
		{
			page = m_journal.goals[wiki_current_page];
			// The goal index is saved every time a goal page is shown, so reopening the journal
			// resumes on it.
			GameState.Set("wiki_current_page", (float)wiki_current_page);
		}

		// Any failure to load or instantiate the prefab is caught and logged with the page name.
		// m_currentPageObject then stays null and the parenting step below is skipped.
		try
		{
			m_currentPageObject = (GameObject) Instantiate(Resources.Load("journal/" + page));

			TextMesh[] meshes = m_currentPageObject.GetComponentsInChildren<TextMesh>();
			
			foreach(TextMesh mesh in meshes)
			{
				// Each text mesh is given its font's material, then tinted with a fixed colour.
				mesh.renderer.material = mesh.font.material;
				mesh.renderer.material.color = new Color32(255, 242, 157, 255);
				mesh.AlignWords(340f);
			}
		}
		catch
		{
			Debug.LogError("cannot load diary page");
			Debug.LogError(page);
		}

		if (m_currentPageObject != null)
		{
			// The page is attached under the parent layer, scaled by 0.63 with a z scale of 0, and
			// set 1 unit in front of the layer.
			m_currentPageObject.transform.parent = m_parentLayer.transform;
			m_currentPageObject.transform.localScale = new Vector3(0.63f, 0.63f, 0);
			m_currentPageObject.transform.localPosition = new Vector3(0, 0, -1);
		}
	}

	/// <summary>
	/// Besides destroying the page, this asks Unity to unload assets nothing references any more,
	/// which includes the page prefab just released.
	/// </summary>
	public void HidePage()
	{
		if (m_currentPageObject != null)
		{
			Destroy(m_currentPageObject);
			m_currentPageObject = null;
		}

		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Does nothing once the tutorial is complete. Otherwise it registers step 5, whose only action
	/// object is the input blocker. The blocker is shown when the step starts and hidden when it
	/// finishes, and clicks on it are forwarded to the step.
	/// </summary>
	void AddTutorial()
	{
		if(Tutorial2.isComplete) return;
		Tutorial2 tut = Tutorial2.instance;
		
		Tutorial2Step journalTutorialStep = new Tutorial2Step {
			text = "05_journal_buttons",
			actionText = "05_journal_buttons_action",
			scene = this,
			position = new Vector3(1044,424,-1000),
			arrows = new List<Vector2> {
				new Vector2(864,935), 
				new Vector2(1107,931),
			},
			availableObjects = new HashSet<Tutorial2Step.TutorialActionObject>{
				new Tutorial2Step.TutorialActionObject {
					alredyUsed = false,
					displayAction = Tutorial2Step.DisplayAction.None,
					stepAction = Tutorial2Step.StepAction.None,
					element = m_inputBlocker,
				},
			},
		};
		
		journalTutorialStep.onStart += (Tutorial2Step step) => {
			m_inputBlocker.Show();
		};
		journalTutorialStep.onFinish += (Tutorial2Step step) => {
			m_inputBlocker.Hide();
		};
		
		m_inputBlocker.onMouseClick += journalTutorialStep.OnElementAction;
		
		tut.RegisterTutorialStep(5, journalTutorialStep);
		tut.Start(this, false);
	}
	
	/// <summary>
	/// On leaving in HARDCORE mode, a tutorial sitting at step 6 or 7 is moved on to step 8.
	/// </summary>
	public override void OnLeave()
	{
		base.OnLeave();

		if (App.HARDCORE)
		{
			if (Tutorial2.currentStep == 6 || Tutorial2.currentStep == 7)
			{
				Tutorial2.currentStep = 8; //дополняем обратный переход
			}
		}
	}
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);

		// Escape pops the screen at once, skipping the reversed closing animation that the Close
		// button plays.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			screenStack.Pop(this);
		}
	}
}
