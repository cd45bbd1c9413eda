/*
 * Handles the trough close-up: applying the bucket tool plays the water sequence, after which a
 * zone for taking the clay appears, and the clay find task's callback shows a tip. The clay zone
 * starts hidden in Awake, and the bucket task's callback is the only code here that reveals it.
 */
using UnityEngine;

public class Scene_26_zoom_trough : ZoomSceneWide
{
        private const string T_BUCKET_OF_ARROW = "28_bucket_of_water";
        
        private const string T_CLAY = "26_clay";
        
        private const string S_INTERNOISE = "26/zoom_02_idle";
        
        private const string S_APPLY_WATER = "26/apply_water";
        
        private const string TIP_CLAY = "26_zoom_through";
        
        // Элементы сцены

        [SerializeField] private ActiveZone m_zoneApplyBucketOfWater;
        
        [SerializeField] private ActiveZone m_zoneTakeClay;

        [SerializeField] private CompositionSequence m_animationWater;


        public override void Awake()
        {
            base.Awake();
            
            m_animationWater.Stop();
            
            m_zoneTakeClay.Hide();
        }
        
        
        
        public override void Start ()
        {
            base.Start();

            PlayInternoise(S_INTERNOISE);

            AddApplyToolTask(T_BUCKET_OF_ARROW, m_zoneApplyBucketOfWater, task =>
            {
                m_zoneApplyBucketOfWater.Hide();

                if (!task.complete)
                {
                    PlaySound(S_APPLY_WATER);

                    // When the task is not yet complete, the clay zone waits for the water
                    // sequence to finish; the already-complete branch rewinds with true and
                    // reveals the zone immediately.
                    m_animationWater.Play();

                    m_animationWater.onFinish = (seq) =>
                    {
                        m_zoneTakeClay.Show();
                    };
                }
                else
                {
                    m_animationWater.Rewind(true);
                    
                    m_zoneTakeClay.Show();
                }
            }, TIP_CLAY);

            AddFindToolTask(T_CLAY, m_zoneTakeClay, task =>
            {
                ShowTip("26_take_clay");
            });
        }



        protected override void OnToolFoundFinish(Tool tool)
        {
            base.OnToolFoundFinish(tool);

            // Each tool-found finish in this zoom calls DisableAt(1.5f) after the base handling;
            // the clay is the only find task registered here.
            DisableAt(1.5f);
        }
}
