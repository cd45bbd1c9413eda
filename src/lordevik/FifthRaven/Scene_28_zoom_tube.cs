/*
 * Drives the tube close-up as a chain of tasks: place the empty bucket, open the crane to fill it,
 * take the bucket of water, insert the tube, then turn the crane a second time. Each task callback
 * hides its own zone and shows the next, so the order is fixed. The crane and water sequences are
 * linked through onFinish handlers that are assigned rather than added, and the last trigger
 * reassigns the crane handler to change what the crane animation does when it finishes. During the
 * animated steps m_inputBlocker stops clicks until the animation ends.
 */
using UnityEngine;

public class Scene_28_zoom_tube : ZoomSceneWide
{
    private const string T_BUCKET                       = "27_bucket";
    private const string T_BUCKET_OF_WATER              = "28_bucket_of_water";
    private const string T_TUBE                         = "26_tube";

    private const string GS_CRANE_OPENED                = "28_zoom_tube_crane_opened";
    private const string GS_TUBE_APPLAYED               = "28_tube_applayed";
    private const string GS_BOAT_COMPLETE               = "28_boat_complete";

    private const string TIP_TUBE                       = "28_zoom_tube_click_on_tube_target_place";

    private const string S_INTERNOISE                   = "28/zoom_03_idle";
    private const string S_CRANE_ACTION                 = "28/zoom_03_crane_action";
    private const string S_TUBE_INSERTING               = "28/zoom_03_tube_inserting";
    private const string S_WATER_POURING                = "28/zoom_03_water_pouring";
 
    [SerializeField] private ActiveZone m_zoneApplyBucket               = null;
    [SerializeField] private ActiveZone m_zoneApplyTube                 = null;
    [SerializeField] private ActiveZone m_zoneFindBucketOfWater         = null;
    [SerializeField] private ActiveZone m_zoneTriggerOpenCrane          = null;
    [SerializeField] private ActiveZone m_zoneTurnCraneSecond           = null;

    [SerializeField] private CompositionSequence m_layerWaterDrop       = null;
    [SerializeField] private GameContainer m_layerBucket                = null;

    [SerializeField] private CompositionSequence m_animationInsertCrane = null;
    [SerializeField] private CompositionSequence m_animationCraneOff    = null;
    [SerializeField] private CompositionSequence m_animationCraneOn     = null;
    [SerializeField] private CompositionSequence m_animationTube        = null;
    [SerializeField] private CompositionSequence m_animationWaterIdle   = null;
    [SerializeField] private CompositionSequence m_animationWaterPouring= null;

    public override void Awake()
    {
        base.Awake();
        // Only the bucket zone starts active. Every later zone is revealed by the task before it.
        m_zoneApplyBucket.Show();
        m_zoneApplyTube.Hide();
        m_zoneFindBucketOfWater.Hide();
        m_zoneTriggerOpenCrane.Hide();

        m_animationInsertCrane.StopAndHide();
        m_animationCraneOff.StopAndHide();
        // The crane-on sequence is stopped but left visible, so it shows the crane at rest. The
        // other sequences are hidden.
        m_animationCraneOn.Stop();
        m_animationTube.StopAndHide();
        m_animationWaterIdle.StopAndHide();
        m_animationWaterPouring.StopAndHide();

        m_layerBucket.Hide();
        m_zoneTurnCraneSecond.Hide();
    }

    public override void Start()
    {
        base.Start();

        // This clears the state key built from the scene name, the second crane zone's name and
        // "_trg". It runs before the tasks are registered, so whatever an earlier visit stored
        // under that key does not carry into this one.
        GameState.Remove(name + m_zoneTurnCraneSecond.name + "_trg");

        PlayInternoise(S_INTERNOISE);
        AddApplyToolTask(T_BUCKET, m_zoneApplyBucket, (task)=>
        {
            m_zoneApplyBucket.Hide();
            m_layerBucket.Show();
            // Placing the bucket reveals the crane trigger, so the crane cannot be opened without
            // the bucket in place.
            m_zoneTriggerOpenCrane.Show();

            if (!task.complete)
            {
                PlaySound("28/apply_bucket");
            }
        }, "28_apply_bucket");

        AddTriggerTask(m_zoneTriggerOpenCrane, (task) =>
        {
            m_zoneTriggerOpenCrane.Hide();

            if (!task.complete)
            {
                PlaySound(S_CRANE_ACTION);
                // GS_CRANE_OPENED is written only on the animated path.
                GameState.Set(GS_CRANE_OPENED, true);
                m_animationCraneOn.ShowAndPlay();
                // The crane turning on starts the pouring. Because this is an assignment, the
                // handler set at the second crane turn later replaces it.
                m_animationCraneOn.onFinish = (sequence) =>
                {
                    m_animationWaterPouring.ShowAndPlay();
                    PlaySound(S_WATER_POURING);
                };
                // The falling drop is hidden while the full pour plays.
                m_layerWaterDrop.StopAndHide();

                // The water bucket zone appears at once, but m_inputBlocker keeps it unclickable
                // until the pour finishes.
                m_zoneFindBucketOfWater.Show();

                m_inputBlocker.Show();
                // When the pour ends, input is released. The pour loop is replaced by the
                // filled-bucket idle, the crane-off animation and sound play, and the drip comes
                // back.
                m_animationWaterPouring.onFinish = (sequence) =>
                {
                    m_inputBlocker.Hide();
                    m_animationWaterPouring.StopAndHide();
                    m_animationWaterIdle.ShowAndPlay();
                    m_animationCraneOff.ShowAndPlay();
                    PlaySound(S_CRANE_ACTION);
                    // Crane-on is hidden while crane-off plays. The crane-off handler below shows
                    // it again afterwards.
                    m_animationCraneOn.StopAndHide();
                    m_layerWaterDrop.ShowAndPlay();
                };

                m_animationCraneOff.onFinish = (sequence) =>
                {
                    // This swaps back to the resting crane-on sequence, which becomes the starting
                    // pose for the second turn.
                    m_animationCraneOff.StopAndHide();
                    m_animationCraneOn.Show();
                };
            }
            else
            {
                // Only the final idle water is shown. No crane or pouring animation runs in this
                // branch.
                m_animationWaterIdle.ShowAndPlay();
                m_zoneFindBucketOfWater.Show();
            }
            
        }, Cursor.Type.HandAnimated);

        // The water idle sequence's object is what gets collected as the bucket of water.
        AddFindToolTask(T_BUCKET_OF_WATER,
            m_animationWaterIdle.gameObject,
            m_zoneFindBucketOfWater, (task) =>
            {
                m_zoneFindBucketOfWater.Hide();
                m_zoneApplyTube.Show();
                // The bucket layer goes away along with the water bucket, leaving the spot for the
                // tube.
                m_layerBucket.Hide();
            });

        AddApplyToolTask(T_TUBE, m_zoneApplyTube, (task) =>
        {
            m_zoneApplyTube.Hide();
            // The drip stops once the tube is in.
            m_layerWaterDrop.StopAndHide();

            if (!task.complete)
            {
                PlaySound(S_TUBE_INSERTING);
                m_animationTube.ShowAndPlay();
                // The second crane turn becomes available as soon as the tube animation starts.
                // Input stays blocked until it finishes.
                m_zoneTurnCraneSecond.Show();

                m_inputBlocker.Show();
                m_animationTube.onFinish = (sequence) =>
                {
                    m_inputBlocker.Hide();
                };
            }
            else
            {
                m_zoneTurnCraneSecond.Show();
                // The tube is shown and rewound with true rather than played. This branch has no
                // sound and no input blocking.
                m_animationTube.Show();
                m_animationTube.Rewind(true);
            }
        }, TIP_TUBE);

        AddTriggerTask(m_zoneTurnCraneSecond, (task) =>
        {
            m_zoneTurnCraneSecond.Hide();

            // This replaces the crane-on handler from the first opening, so turning the crane
            // again does not start another pour. Instead, the close-up is disabled after 1.5 if
            // GS_BOAT_COMPLETE is already set, and otherwise it closes immediately.
            m_animationCraneOn.onFinish = (a) =>
            {
                if (GameState.Has(GS_BOAT_COMPLETE))
                {
                    DisableAt(1.5f);
                }
                else
                {
                    CloseAt(0f);
                }
            };
            
            // There is no task.complete check here, so the flag and sound are applied every time
            // this callback runs.
            GameState.Set(GS_TUBE_APPLAYED, true);
            PlaySound(S_CRANE_ACTION);
            m_animationCraneOn.ShowAndPlay();
        }, Cursor.Type.HandAnimated);
    }

}
