/*
 * Hides the in-game panels, starts music and waits for a click on the background. The first click
 * switches the prompt to a loading text and ignores further clicks. It then moves the progress
 * fill and the loading sequence with PositionChanger and loads the main menu from a timer.
 */
using UnityEngine;

public class LoadingScreen : Screen 
{
    [SerializeField]
    private Sprite m_progressFill;
    [SerializeField]
    private TextMesh m_clickToCtnText;
    [SerializeField]
    private Sprite m_back;
    [SerializeField]
    private CompositionSequence m_loading;
    
    const string      MUSIC 				= "music/robots_castle_1";
    const string      CLICK_TO_CONTINUE	= "click_to_ctn";
    const string      LOADING	     		= "loading";
	
	const float 	LOAD_TIME 				= 5.5f;
	const float 	LOAD_WAIT				= 0.2f;
    
    Vector3 m_vectorEndPosition = Vector3.zero;

    public override void Start()
    {
        base.Start();
        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<MinigamePanel>.Hide();

        if (!IngamePanel.HideDynamically())
        {
            IngamePanel.MovieFadeOut();
        }

        m_loading.StopAndHide();
        AudioSystem.PlayMusic(MUSIC);
        m_clickToCtnText.text = Localization.GetString(CLICK_TO_CONTINUE);
        // The fill's target is the screen centre, pulled 1120 units toward the camera on z.
        m_vectorEndPosition = new Vector3(App.ScreenWidth / 2f, App.ScreenHeight / 2f, m_progressFill.transform.position.z - 1120f);
        
        
        m_back.onMouseClick += delegate(MouseResponder a) { 
            m_clickToCtnText.text = Localization.GetString(LOADING);
            // Ignoring the mouse keeps a second click from adding another timer and more
            // PositionChanger components.
            m_back.ignoreMouse = true;
            
            // The timer fires LOAD_TIME + 0.3 = 5.8 s after the click.
            AddTimer(LOAD_TIME + 0.3f, delegate(Timer timer) {
                m_loading.StopAndHide();
                App.LoadLevelWithoutAnim("main_menu");
            });
            
            m_loading.ShowAndPlay();
            m_progressFill.gameObject.AddComponent<PositionChanger>().Change(m_vectorEndPosition, LOAD_WAIT, LOAD_TIME);			
            m_loading.gameObject.AddComponent<PositionChanger>().Change(new Vector3((float)3017.28, m_loading.y, m_loading.z), LOAD_WAIT, LOAD_TIME);
            
        };
    }
}
