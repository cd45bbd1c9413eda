using UnityEngine;

// Base of the minigames, which App loads as levels from their location (Scene.CreateMGLink).
// Completion is GameState "<name>_complete"; OnComplete records it and loads m_returnLocationID.
// m_returnPortal, the scene's zone back to the location, leaves without completing.
public class MinigameScene : Scene
{
    [SerializeField]
    protected ActiveZone m_returnPortal = null;
    private bool m_returning = false;

    private static string ReadyStateName(string levelName)
    {
        return "mg_ready(" + levelName + ")";
    }

    // whether the minigame can be played now (kept in GameState, so the hint knows it once the player has left)
    public bool readyToPlay
    {
        get { return GameState.Get<bool>(ReadyStateName(name), false); }
        set { GameState.Set(ReadyStateName(name), value); }
    }

    public static bool GetReadyToPlayState(string levelName)
    {
        return GameState.Get<bool>(ReadyStateName(levelName), false) && !GameState.Has(levelName + "_complete");
    }

    public override void Awake()
    {
        base.Awake();
        readyToPlay = true;
        if (m_returnPortal == null)
        {
            return;
        }
        m_returnPortal.cursor = Cursor.Type.MoveDown;
        m_returnPortal.onMouseClick = delegate(MouseResponder zone) {
            InventoryPanel panel = GenericPanel<InventoryPanel>.instance;
            if (panel == null || !panel.DropActiveTool(true, true))
            {
                m_returnPortal.ignoreMouse = true;
                ReturnToParentLocation();
            }
        };
    }

    public override void Start()
    {
        base.Start();
        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<MinigamePanel>.Show();
    }

    public virtual void OnComplete()
    {
        if (m_returning)
        {
            return;
        }
        m_returning = true;
        m_complete = true;
        GameState.Set(name + "_complete", true);
        GenericPanel<MinigamePanel>.Hide();
        ReturnToParentLocation();
    }

    // the skip button of MinigamePanel: minigames play their solution, then call this
    public override void OnSkip()
    {
        OnComplete();
    }

    protected virtual void ReturnToParentLocation()
    {
        App.LoadLevel(m_returnLocationID);
    }
}
