using UnityEngine;

// Completes when its trigger is clicked with no tool in hand (Scene.OnToolFound then adds the tool).
// "tool#N" names piece N of a tool of several pieces. Done when the tool is in Tools (and the piece's tag is set).
public class FindToolTask : Task
{
    private GameObject m_refObject;
    private string m_toolName;
    private int m_pieceID = -1;
    private string m_tag;
    private GameElement m_trigger;

    public FindToolTask(string toolName, GameObject refObject, GameElement trigger)
        : base(toolName + "_fnd")
    {
        m_trigger = trigger;
        m_refObject = refObject;
        m_toolName = toolName;
        if (m_toolName.Contains("#"))
        {
            string[] pieceSplit = m_toolName.Split('#');
            m_toolName = pieceSplit[0];
            m_pieceID = int.Parse(pieceSplit[1]);
        }

        if (Tools.Get(m_toolName) != null && (m_pieceID == -1 || GameState.Has(tag)))
        {
            complete = true;
        }
        else
        {
            trigger.onMouseClick += OnTriggerClick;
        }
    }

    public GameObject reference
    {
        get { return m_refObject; }
        set { m_refObject = value; }
    }

    public GameElement trigger
    {
        get { return m_trigger; }
    }

    public string toolName
    {
        get { return m_toolName; }
    }

    public string tag
    {
        get
        {
            if (m_tag == null)
            {
                m_tag = m_pieceID > 0 ? m_toolName + "#_p" + m_pieceID + "_fnd" : name;
            }
            return m_tag;
        }
    }

    private void OnTriggerClick(MouseResponder responder)
    {
        if (complete)
        {
            return;
        }
        // a click with a tool in hand only drops the tool
        InventoryPanel panel = GenericPanel<InventoryPanel>.instance;
        if (panel != null && panel.DropActiveTool(true))
        {
            return;
        }
        GameState.Set(name, true);
        complete = true;
    }
}
