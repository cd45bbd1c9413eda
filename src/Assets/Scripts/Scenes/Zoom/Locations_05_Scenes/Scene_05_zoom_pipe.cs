/*
 * Runs the pipe close-up. The grid is opened through a linked bolt zoom; a taser then drives off a
 * centipede, revealing a token and a rope handle to collect. ValidateLayers redraws grid, bolt and
 * centipede from GameState on start and whenever a child zoom closes. The taser, the two find
 * tasks and the completion check follow in that order. The zoom closes 1.5 s after both items are
 * held.
 */
using UnityEngine;

//zoom_pipe
public class Scene_05_zoom_pipe : ZoomSceneWide
{
    const string GS_GRID_OPEN = "05_grid_open";
    const string GS_GRID_OPENING = "05_grid_opening";
    const string GS_BOLT_PLACED = "05_bol_placed";
    const string GS_CENTIPEDE_GONE = "05_centipede_gone";

    const string LVL_Z_BOLT = "05_zoom_bolt";

    const string TIP_CENTIPEDE_1 = "05_zoom_pipe_centipede";
    const string TIP_CENTIPEDE_2 = "05_zoom_pipe_centipede2";
    const string TIP_GRID = "05_zoom_pipe_on_click_grid";

    const string CT_NAME = "05_pipe_picked";
    const string T_TOKEN = "05_token";
    const string T_ROPE_HANDLE = "05_rope_handle";
    const string T_TASER = "04_taser";

    const string S_OPEN_PIPE = "05/open_pipe";
    const string S_PIPE_IDLE = "05/pipe_idle";
    const string S_SCREAM = "05/scream";
    const string S_APPLY_TASER = "05/apply_thesar";
    const string S_CENTIPEDE_GONE = "05/centipede_gone";

    [SerializeField] ActiveZone m_zoneZoomBolt;
    [SerializeField] ActiveZone m_zoneToken;
    [SerializeField] ActiveZone m_zoneHandle;
    [SerializeField] ActiveZone m_zoneCentipede;

    [SerializeField] ActiveZone m_zoneTipGrid;

    [SerializeField] Sprite m_layerGridOpen;
    [SerializeField] Sprite m_layerToken;
    [SerializeField] Sprite m_layerHandle;
    [SerializeField] Sprite m_layerBoltOpen;
    [SerializeField] Sprite m_layerBoltClose;
    [SerializeField] Sprite m_layerCentipedeIdle;
    [SerializeField] Sprite m_layerCentipedeAway;
    [SerializeField] Sprite m_layerCentipedeScream;

    [SerializeField] CompositionSequence m_animBlind;
    [SerializeField] CompositionSequence m_animationShocker;

    [SerializeField] CompositionElement m_bolt;

    public override void Awake()
    {
        base.Awake();
        m_animBlind.Stop();

        // Clicking the bolt zone opens the LVL_Z_BOLT zoom; closing it comes back through
        // OnZoomClose.
        CreateZoomLink( m_zoneZoomBolt, LVL_Z_BOLT );

        m_layerBoltOpen.Hide();
        m_layerBoltClose.Hide();


        m_zoneToken.Hide();
        m_zoneHandle.Hide();
        m_zoneCentipede.Hide();
        m_layerCentipedeAway.Hide();
        m_layerCentipedeScream.Hide();

        m_animationShocker.StopAndHide();
    }

    public override void Start()
    {
        base.Start();

        Profiles.current.journal.GoalsAdd( "wiki/viki_05" );

        ShowTipOnClick( m_zoneTipGrid, TIP_GRID );

        ValidateLayers();

        // The idle sound plays only while the centipede is still present.
        if( !GameState.Has( GS_CENTIPEDE_GONE ) )
        {
            PlaySound( S_PIPE_IDLE, true );
        }

        // Both handlers added to this zone run on each click. This one plays the scream when no
        // tool is held, and the visible check keeps a second click from restarting a scream
        // already playing.
        m_zoneCentipede.onMouseClick += delegate( MouseResponder responder )
        {
            if( InventoryPanel.instance.activeTool == null && !m_layerCentipedeScream.visible )
            {
                PlaySound( S_SCREAM, false );
                m_layerCentipedeIdle.Hide();
                m_layerCentipedeScream.Show();
                m_layerCentipedeScream.PlayAnimation( ChangeType.StartToEnd ).onFinish = delegate()
                {
                    m_layerCentipedeScream.Hide();
                    m_layerCentipedeIdle.Show();
                };
            }
        };

        m_zoneCentipede.onMouseClick += delegate( MouseResponder a )
        {
            if( InventoryPanel.instance.activeTool == null )
            {
                ShowTip( Randomizer.Bool() ? TIP_CENTIPEDE_1 : TIP_CENTIPEDE_2 );
            }
        };

        AddApplyToolTask( T_TASER, m_zoneCentipede, task =>
        {
            m_zoneCentipede.Hide();
            // Recorded on both branches, before the live animation starts.
            GameState.Set( GS_CENTIPEDE_GONE, true );
            if (!task.complete )
            {
                PlaySound( S_APPLY_TASER, false );
                StopSound( S_PIPE_IDLE );
                PlaySound( S_CENTIPEDE_GONE, false );

                m_animationShocker.ShowAndPlay();
                m_animationShocker.onFinish = delegate(CompositionSequence finish)
                {
                    m_animationShocker.Hide();
                };

                m_zoneHandle.Show();
                m_zoneToken.Show();
                // Input stays blocked until the away animation finishes; that chain starts 0.7 s
                // after the taser: scream, then away, then unblock.
                m_inputBlocker.Show();


                AddTimer( 0.7f, timer =>
                {
                    m_layerCentipedeIdle.Hide();
                    m_layerCentipedeScream.Show();
                    m_layerCentipedeScream.PlayAnimation( ChangeType.StartToEnd ).onFinish = delegate()
                    {
                        m_layerCentipedeScream.Hide();

                        m_layerCentipedeAway.Show();
                        m_layerCentipedeAway.PlayAnimation( ChangeType.StartToEnd ).onFinish = delegate()
                        {
                            m_layerCentipedeAway.Hide();
                            m_inputBlocker.Hide();
                        };
                    };
                } );

            }
            else
            {
                // Completed path: the centipede is removed and both pickups are offered at once.
                m_layerCentipedeIdle.Hide();
                m_zoneHandle.Show();
                m_zoneToken.Show();
            }
        } );

        // The composite completes only when both find tasks do; DisableAt runs in its handler only
        // when the composite reports complete.
        MakeCompositeTask( CT_NAME,
                           AddFindToolTask( T_TOKEN, m_layerToken.gameObject, m_zoneToken ),
                           AddFindToolTask( T_ROPE_HANDLE, m_layerHandle.gameObject, m_zoneHandle )
                           ).onComplete = delegate( Task obj )
        {
            if( obj.complete )
            {
                DisableAt( 1.5f );
            }
        };
    }

    protected override void OnToolFoundFinish( Tool tool )
    {
        base.OnToolFoundFinish( tool );

        // Closes the zoom when whichever of the two items is found second finishes its found
        // sequence, in either order.
        if( (tool.name == T_TOKEN && Tools.Have( T_ROPE_HANDLE )) || (tool.name == T_ROPE_HANDLE && Tools.Have( T_TOKEN )) )
        {
            DisableAt( 1.5f );
        }
    }

    public override void OnZoomClose( ZoomScene zoom )
    {
        base.OnZoomClose( zoom );

        // Re-reads GameState so that changes made while another zoom was open show here.
        ValidateLayers();
    }

    void ValidateLayers()
    {
        // Has tests only that the key exists, while the branch below reads its bool value.
        m_zoneTipGrid.visible = !GameState.Has( GS_GRID_OPEN );

        if( (bool)GameState.Get( GS_GRID_OPEN, false ) )
        {
            // GS_GRID_OPENING marks that the opening was already played: the first time plays the
            // sound and starts the blind animation; later visits only rewind it.
            if( !GameState.Has( GS_GRID_OPENING ) )
            {
                PlaySound( S_OPEN_PIPE, false );
                GameState.Set( GS_GRID_OPENING, true );
                m_animBlind.PlayAt( 0.5f );
                m_bolt.Show();
            }
            else
            {
                m_bolt.Show();
                m_animBlind.Rewind( false );
                m_animBlind.Rewind( true );
            }

            m_layerGridOpen.Show();
            m_layerBoltClose.Hide();

            m_layerBoltOpen.Show();
            // The centipede zone appears only once the grid is open and only until the taser is
            // used.
            if( !GameState.Has( GS_CENTIPEDE_GONE ) )
                m_zoneCentipede.Show();
        }
        else
        {
            // With the grid closed, the closed bolt shows only after the bolt has been placed.
            if( GameState.Has( GS_BOLT_PLACED ) )
                m_layerBoltClose.Show();
            else
                m_layerBoltClose.Hide();

            m_layerGridOpen.Hide();
            m_layerBoltOpen.Hide();
            m_zoneCentipede.Hide();
        }
    }
}
