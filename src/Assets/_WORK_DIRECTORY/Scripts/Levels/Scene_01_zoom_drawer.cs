/*
 * Runs the drawer zoom: attach the handle by clicking, screw in the bolt tool, push the handle to
 * open the drawer, then find two tool parts, after which the drawer closes and the zoom shuts.
 * Clicking the bolt zone empty-handed knocks the handle off and returns to the handle stage. Start
 * restores the stage from the handle, bolt and drawer flags, and the task callbacks skip
 * animations for completed tasks.
 */
using UnityEngine;

public class Scene_01_zoom_drawer : ZoomSceneWide{
	// ----------------------------
	// Constants
	// ----------------------------
	private const string GS_HANDLE_ON = "01_handle_on";

	private const string GS_BOLT_APPLAYED = "01_bolt_applied";

	private const string GS_BOX_2_OPEN = "01_box2_open";

	private const string GS_BOX_2_CLOSE = "01_box2_close";

	private const string TIP_BOX_DROP_HANDLE = "01_box_drop_handle";

	private const string T_BOLT_LAMB = "01_bolt_lamb";
	private const string T_WING_PART_2 = "01_wing_fan#2";
	private const string T_CRYSTAL_PART_2 = "01_crystal#2";

	private const string S_TWIST_IN_BOLT = "01/zoom_drawer_twist_in_bolt";
	private const string S_DRAWER_OPEN = "01/zoom_drawer_open";
	private const string S_DRAWER_CLOSE = "01/zoom_drawer_close";
	private const string S_DRAWER_DROP_HANDLE = "01/zoom_drawer_drop_handle";
	
	private const string CT_NAME = "01_zoom_drawer_ct";
	
	//------------------

	// Scene components
	//-------------------
	[SerializeField] private ActiveZone m_zoneApplyHandle;

	[SerializeField] private ActiveZone m_zoneApplyBolt;

	[SerializeField] private ActiveZone m_zonePushHandle;

	[SerializeField] private ActiveZone m_zoneTakeWing;

	[SerializeField] private ActiveZone m_zoneTip;

	[SerializeField] private ActiveZone m_zoneTakeCrystal;

	[SerializeField] private Sprite m_layerHandle1;

	[SerializeField] private Sprite m_layerCrystal;

	[SerializeField] private CompositionSequence m_animApplyHandle;

	[SerializeField] private CompositionSequence m_animDropHandle;

	[SerializeField] private CompositionSequence m_animTwistBolt;

	[SerializeField] private CompositionSequence m_animBoxOpen;

	[SerializeField] private CompositionSequence m_animBoxClose;

	[SerializeField] CompositionElement m_layerWing;

	/// <summary>
	/// Hides the later zones and sequences; the apply-handle sequence is stopped and rewound but
	/// not hidden. The bolt click handler is added here, once per scene instance.
	/// </summary>
	public override void Awake ()
	{
		base.Awake ();
		
		m_zoneTip.Hide();
		m_zoneTakeWing.Hide();
		m_zonePushHandle.Hide();
		m_zoneApplyBolt.Hide();
		m_zoneTakeCrystal.Hide();
		
		m_layerHandle1.Hide();
	    m_animDropHandle.StopAndHide();

		m_animApplyHandle.Stop();
        m_animApplyHandle.Rewind(false);
        m_animApplyHandle.Rewind(true);
        
        m_animTwistBolt.StopAndHide();
		m_animBoxOpen.StopAndHide();
		m_animBoxClose.StopAndHide();

        m_zoneApplyBolt.onMouseClick += OnApplyBoltClick;

	}

	public override void Start () {
		base.Start();
	    // The drop-handle tip zone is only active while the handle is off.
	    if ( !(bool)GameState.Get(GS_HANDLE_ON, false) ) m_zoneTip.Show();
        ShowTipOnClick(m_zoneTip, TIP_BOX_DROP_HANDLE);
        GlobalHint.RegisterMiniQuestInfo(name, m_zoneApplyHandle.name, GS_HANDLE_ON, false);

	    m_zoneApplyHandle.cursor = Cursor.Type.HandAnimated;
	    // Attaching the handle is not a task: it sets the flag and plays the rewound apply
	    // sequence backwards. A fixed 0.467 s timer, not onFinish, then swaps to the
	    // attached-handle frame and the bolt zone.
	    m_zoneApplyHandle.onMouseClick = click => 
	    {
	        GameState.Set(GS_HANDLE_ON, true);
            m_zoneTip.Hide();
	        m_zoneApplyHandle.Hide();
	        PlaySound("01/attach_handle");
	        m_animApplyHandle.Rewind(false);
            m_animApplyHandle.PlayBackwards();

            AddTimer(0.467f, t =>
            {
                m_animApplyHandle.StopAndHide();
                m_animDropHandle.Show();
                m_zoneApplyBolt.Show();
            } );

	    };

        // First application sets the flag, blocks input during the twist and shows the push zone
        // at once. The restored path rewinds the twist sequence and shows the push zone.
        AddApplyToolTask ( T_BOLT_LAMB, m_zoneApplyBolt, ( Task task ) => {
            m_zoneApplyBolt.Hide();
            m_animDropHandle.Hide();
			m_animTwistBolt.Show();

		    if (!task.complete)
		    {
		        PlaySound(S_TWIST_IN_BOLT);
		        GameState.Set(GS_BOLT_APPLAYED, true);
		        m_zonePushHandle.Show();
		        m_inputBlocker.Show();
		        m_animTwistBolt.Play();
		        m_animTwistBolt.onFinish = ( finish ) => m_inputBlocker.Hide();
		    }
		    else
		    {
		        m_animTwistBolt.Rewind(false);
		        m_animTwistBolt.Rewind(true);
                m_zonePushHandle.Show();
            }
		} );

	    // Restores the handle stage before the bolt: handle on shows the attached frame and bolt
	    // zone; handle off shows the handle zone. Once the bolt is in, only the handle elements
	    // are hidden, and the bolt task callback shows the rest.
	    if ( !GameState.Has(GS_BOLT_APPLAYED) )
	    {
            if ((bool)GameState.Get(GS_HANDLE_ON, false))
            {
                m_animDropHandle.Show();
                m_animApplyHandle.StopAndHide();
                m_zoneApplyBolt.Show();
                m_zoneApplyHandle.Hide();
            }
            else
            {
                m_animDropHandle.StopAndHide();
                m_zoneApplyBolt.Hide();
                m_zoneApplyHandle.Show();
            }
        }
        else 
        {
            m_animApplyHandle.Hide();
            m_zoneApplyHandle.Hide();
        }

        //-- 01_box2_open
        AddTriggerTask ( m_zonePushHandle, ( Task task ) =>  {
		    m_animTwistBolt.Hide();
		    m_animBoxOpen.Show();
		    m_zonePushHandle.Hide();
			if (!task.complete)
			{
                PlaySound(S_DRAWER_OPEN);
                GameState.Set ( GS_BOX_2_OPEN, true );
		        m_animBoxOpen.Play();
		        m_animBoxOpen.onFinish = ( finish ) =>
		        {
		            m_zoneTakeWing.Show();
		            m_zoneTakeCrystal.Show();
		        };
			}
			else
			{
                m_zoneTakeCrystal.Show();
                m_zoneTakeWing.Show();
                m_animBoxOpen.Rewind(false);
			    m_animBoxOpen.Rewind(true);
            }
		}, Cursor.Type.HandAnimated );

        //-- 01_box2_close
		Task ctPartsFound = MakeCompositeTask(CT_NAME,
		    AddFindToolTask ( T_WING_PART_2, m_layerWing.gameObject, m_zoneTakeWing ),
		    AddFindToolTask ( T_CRYSTAL_PART_2, m_layerCrystal.gameObject, m_zoneTakeCrystal )
		);

		ctPartsFound.onComplete = (task) => {
		    GameState.Set(GS_BOX_2_CLOSE, true);
		    GameState.Set(GS_BOX_2_OPEN, false);
		    AddTimer(0.5f, timer => {
		        m_animBoxOpen.Hide();
				m_animBoxClose.ShowAndPlay();
				PlaySound(S_DRAWER_CLOSE);
            });

			if ( task.complete ) DisableAt(1.5f);
		};
	}

	protected override void OnToolFoundFinish(Tool tool)
	{
		base.OnToolFoundFinish ( tool );
		// Closes the zoom only after GS_BOX_2_CLOSE is set, so finding the first part alone keeps
		// it open.
		if ( (bool)GameState.Get ( GS_BOX_2_CLOSE, false ) ) DisableAt(1.5f);
	}


	//---- CALLBACKS ---

    private void OnApplyBoltClick(MouseResponder m)
    {
        // Only an empty-handed click knocks the handle off; with a tool active this does nothing
        // and the apply-tool task handles the click. The handler clears GS_HANDLE_ON, and the
        // onFinish below resets the apply sequence and reopens the handle zone, ready for another
        // attach.
        if (GenericPanel<InventoryPanel>.instance.activeTool == null)
        {
            PlaySound(S_DRAWER_DROP_HANDLE);
            m_zoneTip.Show();
            GameState.Set(GS_HANDLE_ON, false);
            m_zoneApplyBolt.Hide();
            m_animDropHandle.Play();
            // Assigned rather than added, so repeated knocks do not stack handlers.
            m_animDropHandle.onFinish = (a) =>
            {
                m_animDropHandle.Rewind(false);
                m_animDropHandle.Hide();
                m_animApplyHandle.Show();
                m_animApplyHandle.Rewind(false);
                m_animApplyHandle.Rewind(true);
                m_zoneApplyHandle.Show();
            };
        }
    }
}
