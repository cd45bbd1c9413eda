using UnityEngine;

// A hidden object to find: completes on a click of the object; done when GameState has its name.
public class FindObjectTask : Task
{
    private GameObject m_reference;

    public FindObjectTask(string sceneName, GameObject reference)
        : base(sceneName + "_" + reference.name + "_fo")
    {
        m_reference = reference;
        MouseResponder responder = reference.GetComponent<MouseResponder>();
        if (GameState.Has(name))
        {
            complete = true;
        }
        else if (responder != null)
        {
            responder.onMouseClick += OnClick;
        }
    }

    public GameObject reference
    {
        get { return m_reference; }
    }

    private void OnClick(MouseResponder responder)
    {
        if (!complete)
        {
            GameState.Set(name, true);
            complete = true;
        }
    }
}
