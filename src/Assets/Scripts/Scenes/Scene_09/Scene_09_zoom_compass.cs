/*
 * Shows a zoomed compass where applying the arrow tool plays an arrow animation that reveals a
 * plate, and the plate can then be picked up. GameState flags record that the arrow was placed and
 * that the animation finished. On later visits the arrow is set straight to its final pose instead
 * of replaying. Finding the plate, or finishing any tool named "08_blade_propeller", calls
 * DisableAt(1.5f).
 */
using UnityEngine;

public class Scene_09_zoom_compass : ZoomSceneRound
{
    private const string GS_ARROW_PLACED            = "09_arrow_placed";
    private const string GS_BLADE_PROPELLER_PART_2  = "08_blade_propeller#2";
    private const string GS_ANIMATION_FINISHED      = "09_zoom_compas_animation_finished";
    
    private const string TIP_COMPASS                = "09_zoom_compass";
    private const string T_ARROW_COMPASS            = "08_arrow_compass";
    private const string S_COMPASS                  = "09/compas";
    //----------------------------------------------------------
    [SerializeField] private ActiveZone m_zonePickedPlate;
    [SerializeField] private ActiveZone m_zoneApplyArrow;
    //----------
    [SerializeField] private CompositionElement         m_layerPlate;
    [SerializeField] private CompositionSequence        m_animArrow;
    //----------------------------------------------------------
    public Scene_09_zoom_compass(): base()
    {}

    //  Awake is called when the script instance is being loaded.
    override public void Awake()
    {
        base.Awake();
        // The plate, its pick zone and the arrow animation start hidden, and the apply-tool
        // callback in Start decides which of them appear.
        m_layerPlate.Hide();
        m_zonePickedPlate.Hide();
        m_animArrow.StopAndHide();
    }

    //  Use this for initialization
    override public void Start()
    {
        base.Start();
        // A click on the arrow zone with no inventory tool selected only shows the compass tip,
        // and applying the arrow is left to the task registered below.
        m_zoneApplyArrow.onMouseClick += (a) =>
        {
            if (GenericPanel<InventoryPanel>.instance.activeTool == null)
            {
                ShowTip(TIP_COMPASS);
            }
        };
        AddApplyToolTask(T_ARROW_COMPASS, m_zoneApplyArrow, (task) =>
        {
            m_zoneApplyArrow.Hide();
            // GS_ANIMATION_FINISHED separates the first application from later ones. The first
            // plays the sound and animation and blocks input until it ends. Later ones jump
            // straight to the end state.
            if (!GameState.Has(GS_ANIMATION_FINISHED))
            {
                PlaySound(S_COMPASS);
                m_animArrow.ShowAndPlay();
                m_zonePickedPlate.Show();
                m_inputBlocker.Show();
                // The plate appears and the finished flag is stored only when the arrow animation
                // ends, so without that flag the animation plays again next time.
                m_animArrow.onFinish += (a) =>
                {
                    m_inputBlocker.Hide();
                    m_layerPlate.Show();
                    GameState.Set(GS_ANIMATION_FINISHED, true);
                };
            }
            else
            {
                // Rewinds the arrow sequence to the plate animator's m_lifeTimeEnd, so the arrow
                // shows its end state without playing or blocking input.
                m_animArrow.Rewind(m_layerPlate.animator.m_lifeTimeEnd);
                m_animArrow.Show();
                m_zonePickedPlate.Show();
            }
            if (!task.complete)
            {
                GameState.Set(GS_ARROW_PLACED, true);
            }
        }, false);
        // Picking the plate up hides its zone, and DisableAt(1.5f) is called only when the find
        // task reports complete.
        AddFindToolTask(GS_BLADE_PROPELLER_PART_2, m_layerPlate.gameObject, m_zonePickedPlate, (task) =>
        {
            m_zonePickedPlate.Hide();
            if (task.complete)
            {
                DisableAt(1.5f);
            }
        });
    }

    override protected void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        if (tool.name == "08_blade_propeller")
        {
            DisableAt(1.5f);
        }
    }
}
