/*
 * A wall zoom holding two pickups, a crane and a magnet, grouped into one composite task. Each
 * pickup sets its own picked flag only on a new find. The zoom is disabled after 1.5 s either when
 * the composite completes or when the second of the two tools finishes its found screen.
 */
using UnityEngine;

public class Scene_10_zoom_wall: ZoomSceneTall {

    private const string GS_MAGNET_PICKED = "10_magnet_picked";
    private const string GS_CRANE_PICKED = "10_crane_picked";

    private const string T_CRANE = "10_crane";
    private const string T_MAGNET = "10_magnet";
    
    private const string CT_NAME = "10_zoom_wall_ct";
    
    [SerializeField]
    private ActiveZone m_zoneTakeCrane;
    [SerializeField]
    private ActiveZone m_zoneTakeMagnete;

    [SerializeField]
    private Sprite m_layerCrane;
    [SerializeField]
    private Sprite m_layerMagnete;

    public override void Awake() {
        base.Awake();
    }

    public override void Start() {
        base.Start();

        MakeCompositeTask(CT_NAME, new[] {
            AddFindToolTask(T_CRANE, m_layerCrane.gameObject, m_zoneTakeCrane, task => {
                if (!task.complete) {
                    GameState.Set(GS_CRANE_PICKED, true);
                }
            }),
            AddFindToolTask(T_MAGNET, m_layerMagnete.gameObject, m_zoneTakeMagnete, task => {
                if (!task.complete) {
                    GameState.Set(GS_MAGNET_PICKED, true);
                }
            })
        }).onComplete = delegate(Task task) {
            if (task.complete) {
                DisableAt(1.5f);
            }
        };
    }

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so this holds when the found tool is one of the pair and
    /// the other is already owned. For example, finding the magnet while holding the crane disables
    /// the zoom. Finding the magnet first does not.
    /// </summary>
    override protected void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);

        if (tool.name == T_MAGNET && Tools.Have(T_CRANE) || tool.name == T_CRANE && Tools.Have(T_MAGNET)) {
            DisableAt(1.5f);
        }
    }
}
