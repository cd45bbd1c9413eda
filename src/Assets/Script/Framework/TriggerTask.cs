// Completes on a click of its trigger with no tool in hand; done when GameState has its name.
public class TriggerTask : Task
{
    private MouseResponder m_trigger;

    public TriggerTask(string name, MouseResponder trigger)
        : base(name)
    {
        m_trigger = trigger;
        if (GameState.Has(name))
        {
            complete = true;
        }
        else if (trigger != null)
        {
            trigger.onMouseClick += OnTriggerClick;
        }
    }

    public MouseResponder trigger
    {
        get { return m_trigger; }
    }

    private void OnTriggerClick(MouseResponder responder)
    {
        InventoryPanel panel = GenericPanel<InventoryPanel>.instance;
        if (complete || (panel != null && panel.activeTool != null))
        {
            return;
        }
        GameState.Set(name, true);
        complete = true;
    }
}
