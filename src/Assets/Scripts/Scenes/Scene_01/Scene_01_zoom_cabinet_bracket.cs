/*
 * Clears a cabinet shelf by sliding items aside in a fixed order (cup, dishes, grinder, milk jar,
 * plate) to uncover a bracket part. Each trigger task hides its own move zone, shows the next
 * item's move zone and hides that item's shake zone. Before its turn an item only wobbles when
 * clicked; after that it slides. Awake hides every move zone except the cup's, and also the
 * bracket zone, which the plate step reveals. Tasks that are already complete set items directly
 * at their end positions instead of animating them.
 */
using UnityEngine;

public class Scene_01_zoom_cabinet_bracket : ZoomSceneWide
{
    private const string T_BRACKET_PART_5 = "01_bracket#5";
    /// <summary>
    /// Diagonal shake offsets in Sprite.pos units. ShakeSprite adds RIGHT, subtracts LEFT, then
    /// adds RIGHT again.
    /// </summary>
    private const int LEFT_SHAKE_OFFSET = 4;
    private const int RIGHT_SHAKE_OFFSET = 2;
    /// <summary>
    /// Duration passed to MoveTo for each item's and shadow's slide to its end position.
    /// </summary>
    private const float TIME_ON_MOVIE = 0.5f;
    /// <summary>
    /// Duration of each shake move, and also the delay before the second move. TIME_TO_SHAKE_BACK
    /// delays the third move, so the moves start at 0, 0.1 and 0.2.
    /// </summary>
    private const float TIME_TO_SHAKE = 0.1f;
    private const float TIME_TO_SHAKE_BACK = 0.2f;

    [SerializeField]
    private ActiveZone m_zoneTakeBracket;
    [SerializeField]
    private ActiveZone m_zoneMoveMilkJar;
    [SerializeField]
    private ActiveZone m_zoneMoveDishes;
    [SerializeField]
    private ActiveZone m_zoneMovePlate;
    [SerializeField]
    private ActiveZone m_zoneMoveCup;
    [SerializeField]
    private ActiveZone m_zoneMoveGrinder;
    [SerializeField]
    private ActiveZone m_zoneShakeMilkJar;
    [SerializeField]
    private ActiveZone m_zoneShakeDishes;
    [SerializeField]
    private ActiveZone m_zoneShakePlate;
    [SerializeField]
    private ActiveZone m_zoneShakeGrinder;
    [SerializeField]
    private Sprite m_layerBracket;
    [SerializeField]
    private Sprite m_layerMilkJar;
    [SerializeField]
    private Sprite m_layerDishes;
    [SerializeField]
    private Sprite m_layerPlate;
    [SerializeField]
    private Sprite m_layerCup;
    [SerializeField]
    private Sprite m_layerGrinder;
    [SerializeField]
    private Sprite m_layerMilkJarShadow;
    [SerializeField]
    private Sprite m_layerDishesShadow;
    [SerializeField]
    private Sprite m_layerPlateShadow;
    [SerializeField]
    private Sprite m_layerCupShadow;
    [SerializeField]
    private Sprite m_layerGrinderShadow;


    /// <summary>
    /// Slide targets in Sprite.pos space. Each item and its shadow have separate targets so the
    /// pair ends up together.
    /// </summary>
    private Vector2 plateEndPosition = new Vector2(1217, 526);
    private Vector2 plateShadowNewPosition = new Vector2(1294, 465);
    private Vector2 grinderEndPosition = new Vector2(1110, 535);
    private Vector2 grinderShadowEndPosition = new Vector2(1106, 573);
    private Vector2 milkJarEndPosition = new Vector2(1007, 434);
    private Vector2 milkJarShadowEndPosition = new Vector2(1119, 517);
    private Vector2 dishesEndPosition = new Vector2(1123, 355);
    private Vector2 dishesShadowEndPosition = new Vector2(1161, 361);
    private Vector2 cupEndPosition = new Vector2(1283, 302);
    private Vector2 cupShadowEndPosition = new Vector2(1327, 315);

    public override void Awake()
    {
        base.Awake();
        m_zoneTakeBracket.Hide();
        m_zoneMoveMilkJar.Hide();
        m_zoneMoveDishes.Hide();
        m_zoneMovePlate.Hide();
        m_zoneMoveGrinder.Hide();
    }

    public override void Start()
    {
        base.Start();
        // Shake zones react to clicks on items that cannot move yet. Each is hidden when its
        // item's move zone is shown.
        m_zoneShakeMilkJar.onMouseClick += delegate (MouseResponder click)
        {
            ShakeSprite(m_layerMilkJar, m_layerMilkJarShadow);
        };

        m_zoneShakeDishes.onMouseClick += delegate (MouseResponder click)
        {
            ShakeSprite(m_layerDishes, m_layerDishesShadow);
        };

        m_zoneShakePlate.onMouseClick += delegate (MouseResponder click)
        {
            ShakeSprite(m_layerPlate, m_layerPlateShadow);
        };

        m_zoneShakeGrinder.onMouseClick += delegate (MouseResponder click)
        {
            ShakeSprite(m_layerGrinder, m_layerGrinderShadow);
        };

        // First step of the chain. The cup has no shake zone, and its move zone is the only one
        // Awake leaves visible.
        AddTriggerTask(m_zoneMoveCup, delegate (Task task)
        {
            if (!task.complete)
            {
                PlaySound("01/move_jar", false);
                m_layerCup.MoveTo(cupEndPosition, TIME_ON_MOVIE);
                m_layerCupShadow.MoveTo(cupShadowEndPosition, TIME_ON_MOVIE);
            }
            else {
                m_layerCup.pos = cupEndPosition;
                m_layerCupShadow.pos = cupShadowEndPosition;
            }
            // Hands off to the dishes. Hiding the dishes' shake zone as their move zone appears
            // keeps the two clicks from overlapping.
            m_zoneMoveCup.Hide();
            m_zoneMoveDishes.Show();
            m_zoneShakeDishes.Hide();
        });

        AddTriggerTask(m_zoneMoveDishes, delegate (Task task)
        {
            if (!task.complete)
            {
                PlaySound("01/move_green_dishes", false);
                m_layerDishes.MoveTo(dishesEndPosition, TIME_ON_MOVIE);
                m_layerDishesShadow.MoveTo(dishesShadowEndPosition, TIME_ON_MOVIE);
            }
            else {
                m_layerDishes.pos = dishesEndPosition;
                m_layerDishesShadow.pos = dishesShadowEndPosition;
            }
            m_zoneMoveDishes.Hide();
            // Hands off to the grinder, swapping its shake zone for its move zone.
            m_zoneMoveGrinder.Show();
            m_zoneShakeGrinder.Hide();
        });

        AddTriggerTask(m_zoneMoveGrinder, delegate (Task task)
        {
            if (!task.complete)
            {
                PlaySound("01/move_grinder", false);
                m_layerGrinder.MoveTo(grinderEndPosition, TIME_ON_MOVIE);
                m_layerGrinderShadow.MoveTo(grinderShadowEndPosition, TIME_ON_MOVIE);
            }
            else {
                m_layerGrinder.pos = grinderEndPosition;
                m_layerGrinderShadow.pos = grinderShadowEndPosition;
            }
            m_zoneMoveGrinder.Hide();
            // Hands off to the milk jar, swapping its shake zone for its move zone.
            m_zoneMoveMilkJar.Show();
            m_zoneShakeMilkJar.Hide();
        });

        AddTriggerTask(m_zoneMoveMilkJar, delegate (Task task)
        {
            if (!task.complete)
            {
                PlaySound("01/move_dishes", false);
                m_layerMilkJar.MoveTo(milkJarEndPosition, TIME_ON_MOVIE);
                m_layerMilkJarShadow.MoveTo(milkJarShadowEndPosition, TIME_ON_MOVIE);
            }
            else {
                m_layerMilkJar.pos = milkJarEndPosition;
                m_layerMilkJarShadow.pos = milkJarShadowEndPosition;
            }
            // Hands off to the plate, the last item before the bracket.
            m_zoneMovePlate.Show();
            m_zoneShakePlate.Hide();
            m_zoneMoveMilkJar.Hide();
        });

        AddTriggerTask(m_zoneMovePlate, delegate (Task task)
        {
            if (!task.complete)
            {
                PlaySound("01/move_dishe", false);
                m_layerPlate.MoveTo(plateEndPosition, TIME_ON_MOVIE);
                m_layerPlateShadow.MoveTo(plateShadowNewPosition, TIME_ON_MOVIE);
            }
            else {
                m_layerPlate.pos = plateEndPosition;
                m_layerPlateShadow.pos = plateShadowNewPosition;
            }
            m_zoneMovePlate.Hide();
            // Final shelf step: the bracket zone becomes clickable only after the plate has moved.
            m_zoneTakeBracket.Show();
        });



        // Here the complete branch comes first and disables the scene. Otherwise the bracket flag
        // is recorded in GameState.
        AddFindToolTask(T_BRACKET_PART_5, m_layerBracket.gameObject, m_zoneTakeBracket, delegate (Task task) {
            if (task.complete)
            {
                DisableAt(1.5f);
            }
            else
            {
                GameState.Set("01_bracer_found", true);
            }
        });
    }


    protected override void OnToolFoundFinish(Tool tool)
    {
        base.OnToolFoundFinish(tool);
        // Runs for every found screen in this scene, with no check on tool name or flag.
        DisableAt(1.5f);
    }

    /// <summary>
    /// Wobbles an item diagonally and back in three moves, the last two started by timers. Each
    /// target is computed from pos at the moment its move starts, so the item returns to its start
    /// only if each earlier move has reached its target by then. For example, start (100, 200) goes
    /// to (102, 202), then (98, 198), then back to (100, 200).
    /// </summary>
    private void ShakeSprite(Sprite target, Sprite targetShadow)
    {
        PlaySound("01/move_dishes", false);
        target.MoveTo(new Vector2(target.pos.x + RIGHT_SHAKE_OFFSET, target.pos.y + RIGHT_SHAKE_OFFSET), TIME_TO_SHAKE);
        AddTimer(TIME_TO_SHAKE, delegate (Timer action)
        {
            target.MoveTo(new Vector2(target.pos.x - LEFT_SHAKE_OFFSET, target.pos.y - LEFT_SHAKE_OFFSET), TIME_TO_SHAKE);
        });
        AddTimer(TIME_TO_SHAKE_BACK, delegate (Timer action)
        {
            target.MoveTo(new Vector2(target.pos.x + RIGHT_SHAKE_OFFSET, target.pos.y + RIGHT_SHAKE_OFFSET), TIME_TO_SHAKE);
        });

        // The shadow gets the same three-move timeline so it stays aligned with the item.
        targetShadow.MoveTo(new Vector2(targetShadow.pos.x + RIGHT_SHAKE_OFFSET, targetShadow.pos.y + RIGHT_SHAKE_OFFSET), TIME_TO_SHAKE);
        AddTimer(TIME_TO_SHAKE, delegate (Timer action)
        {
            targetShadow.MoveTo(new Vector2(targetShadow.pos.x - LEFT_SHAKE_OFFSET, targetShadow.pos.y - LEFT_SHAKE_OFFSET), TIME_TO_SHAKE);
        });
        AddTimer(TIME_TO_SHAKE_BACK, delegate (Timer action)
        {
            targetShadow.MoveTo(new Vector2(targetShadow.pos.x + RIGHT_SHAKE_OFFSET, targetShadow.pos.y + RIGHT_SHAKE_OFFSET), TIME_TO_SHAKE);
        });
    }
}
