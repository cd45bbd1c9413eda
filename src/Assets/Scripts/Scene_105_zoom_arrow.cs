/*
 * Close-up where the arrow and the pin are picked up; it closes once both are held. Each find task
 * records its picked flag, which the rooftop uses to hide the matching layer and, once both flags
 * are set, the arrow close-up zone.
 */
using UnityEngine;

public class Scene_105_zoom_arrow : ZoomSceneRound
{
    private const string GS_ARROW_PICKED = "105_arrow_picked";
    private const string GS_PIN_PICKED = "105_pin_picked";
    private const string T_PIN = "105_pin";
    private const string T_ARROW = "105_arrow";

    [SerializeField] private ActiveZone m_zoneTakeArrow;
    [SerializeField] private ActiveZone m_zoneTakePin;

    [SerializeField] private Sprite m_layerArrow;
    [SerializeField] private Sprite m_layerPin;

    public override void Awake()
    {
        base.Awake();
    }


    public override void Start()
    {
        base.Start();

        AddFindToolTask(T_ARROW, m_layerArrow.gameObject, m_zoneTakeArrow, delegate(Task task)
        {
            // On the completed path with the pin already held, the close-up closes; in every other
            // case, including completion without the pin, the picked flag is set.
            if (task.complete && Tools.Have(T_PIN))
            {
                DisableAt(1.5f);
            }
            else
            {
                GameState.Set(GS_ARROW_PICKED, true);
            }
        });

        AddFindToolTask(T_PIN, m_layerPin.gameObject, m_zoneTakePin, delegate(Task task)
        {
            if (task.complete && Tools.Have(T_ARROW))
            {
                DisableAt(1.5f);
            }
            else
            {
                GameState.Set(GS_PIN_PICKED, true);
            }
        });
    }
    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (Tools.Have(T_ARROW) && Tools.Have(T_PIN))
        {
            DisableAt(1.5f);
        }
    }
}
