// A hidden object scene: its tasks are FindObjectTasks listed on HiddenObjectPanel. Completion is
// GameState "<name>_complete"; OnComplete records it and loads m_returnLocationID.
public class HiddenObjectScene : Scene
{
    public virtual void OnComplete()
    {
        if (m_complete)
        {
            return;
        }
        m_complete = true;
        GameState.Set(name + "_complete", true);
        HiddenObjectPanel.Clear();
        GenericPanel<HiddenObjectPanel>.Hide();
        App.LoadLevel(m_returnLocationID);
    }
}
