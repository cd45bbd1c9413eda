/*
 * Runs the heart-tree location as three flag-driven stages, rebuilt by ValidateLayers on Start and
 * after each zoom. Winning the roots minigame raises the heart; on the first pass this plays a
 * one-time sequence and a long movie. Once the key tool has been used, the heart turns green.
 * After the key is inserted, and until the branch is in the inventory, a spirit movie plays once
 * and the branch becomes takeable; taking it plays a diffusion movie through OnToolFoundFinish.
 */
using System;
using UnityEngine;

public class Scene_24_heart_tree : QuestScene {
    // Game States
    private const string GS_BRANCH_ANIMATION_SHOWED = "24_branch_animation_showed";
    private const string GS_KEY_INSERTED = "24_key_inserted";
    private const string GS_SILUETE_COMPLETE = "24_siluete_complete";
    private const string GS_WIRE_COMPLETE = "24_wire_complete";
    private const string GS_MG_ROOTS_WIN = "24_mg_watergate_complete";
    private const string GS_MOVIE_SHOVED = "24_movie_showed";
    private const string GS_HEART_IN_TOP = "24_heart_in_top";
    /// <summary>
    /// Set the first time the red-to-green transform plays, so later visits show the green idle
    /// directly.
    /// </summary>
    private const string GS_HEART_ALREADY_GREEN = "24_heart_alredy_green";
    
    // Levels
    private const string LVL_23_TREE_INSIDE = "23_tree_inside";
    private const string LVL_MG_ROOTS = "24_mg_watergate";
    private const string LVL_Z_HEART = "24_zoom_heart";
    private const string LVL_MG_WIRES = "24_mg_wires";

    // Tasks
    private const string T_BRANCH = "24_sprout_tree";
    private const string T_KEY = "23_key_to_the_larvae";

    // Movies
    private const string M_SPIRIT = "24_accumulation";
    /// <summary>
    /// MT_* values are passed to PlayMovie with their movies: 10 for the spirit movies and 45 for
    /// the full movie.
    /// </summary>
    private const float MT_SPIRIT = 10f;
    private const string MV_SPIRIT = "24/24_accumulation_voice";
    private const string MS_SPIRIT = "24/accumulation_redheart";

    private const string M_ALL = "24_red_all";
    private const float MT_ALL = 45f;
    private const string MS_ALL = "24/all";

    private const string M_SPIRIT_DIFFUSE = "24_spirit_diffusion";
    private const float MT_SPIRIT_DIFFUSE = 10f;
    private const string MS_SPIRIT_DIFFUSE = "24/diffusion_redheart";

    // SFX
    private const string S_SFX = "24/spirit_sfx";
    private const string S_HEARTH_UP = "24/heard_up";

    [SerializeField] private ActiveZone m_portalBack;
    [SerializeField] private ActiveZone m_mgRoots;
    [SerializeField] private ActiveZone m_zoomHeart;
    [SerializeField] private ActiveZone m_zoneTakeBranch;

    [SerializeField] private Sprite m_layerWater;

    [SerializeField] private CompositionSequence m_animHeartBottomIdle;
    [SerializeField] private CompositionSequence m_animHeartGetUp;
    [SerializeField] private CompositionSequence m_animHeartTopGreenIdle;
    [SerializeField] private CompositionSequence m_animHeartTopIdle;
    [SerializeField] private CompositionSequence m_animTransformRedToGreen;

    [SerializeField] private CompositionSequence m_animationBranchIdle;
    [SerializeField] private CompositionSequence m_animationBranchStart;

    [SerializeField] private Sprite m_animationSpiritIdle;

    public override void Awake() {
        base.Awake();

        m_animationBranchStart.StopAndHide();
        m_animationBranchIdle.StopAndHide();
        m_animHeartBottomIdle.Play();
        m_animHeartGetUp.StopAndHide();
        m_animHeartTopGreenIdle.StopAndHide();
        m_animHeartTopIdle.StopAndHide();
        m_animTransformRedToGreen.StopAndHide();

        // The location left through when this scene is exited.
        m_returnLocationID = LVL_23_TREE_INSIDE;
        
        CreateLevelLink(m_portalBack, LVL_23_TREE_INSIDE, Cursor.Type.MoveDown);

        CreateMGLink(m_mgRoots, LVL_MG_ROOTS, Cursor.Type.Zoom);

        CreateZoomLink(m_zoomHeart, LVL_Z_HEART);
        // The heart zoom stays hidden until the heart reaches the top.
        m_zoomHeart.Hide();

        m_animationSpiritIdle.Hide();

        m_zoneTakeBranch.Hide();
    }

    public override void Start() {
        base.Start();

        AudioSystem.PlayInternoise("24/internoise");
        AudioSystem.PlayMusic("Les");

        // Runs before the branch task is registered, so it may show m_zoneTakeBranch before its
        // handler exists.
        ValidateLayers();

        AddFindToolTask(
            T_BRANCH,
            m_zoneTakeBranch,
            (task) => {
                m_animationBranchIdle.StopAndHide();
                // On restore of a taken branch, only the idle layers are cleared; the tip and
                // journal page are for first pickup only.
                if (task.complete) {
                    m_animationSpiritIdle.Hide();
                    return;
                }

                ShowTip("24_take_branch");
                Profiles.current.journal.AddPage("Chapter_03/Story_03_23");
            }
        );
    }

    public override void OnZoomClose(ZoomScene zoom) {
        base.OnZoomClose(zoom);

        ValidateLayers();
    }

    /// <summary>
    /// Builds the scene from flags; safe to call repeatedly because each one-time part is guarded
    /// by SetIfNot.
    /// </summary>
    private void ValidateLayers() {
        if (GameState.Has(GS_MG_ROOTS_WIN)) {
            // When SetIfNot returns false, the scene goes straight to the settled top-heart state.
            // When it returns true, the one-time rise runs: journal page, sound, get-up animation,
            // then the movie.
            if (!GameState.SetIfNot(GS_HEART_IN_TOP, true)) {
                m_animHeartBottomIdle.Hide();
                m_animHeartGetUp.Hide();
                m_animHeartTopIdle.ShowAndPlay();
                m_zoomHeart.Show();
            } else {
                Profiles.current.journal.AddPage("Chapter_03/Story_03_22");
                m_animHeartBottomIdle.Hide();
                PlaySound(S_HEARTH_UP);
                // Marks the silhouette and movie flags only after the rise ends, then plays the
                // full movie. The heart zoom appears only when the movie finishes.
                m_animHeartGetUp.onFinish += (_) => {
                    GameState.Set(GS_SILUETE_COMPLETE);
                    GameState.Set(GS_MOVIE_SHOVED);
                    m_animHeartGetUp.Hide();
                    m_animHeartTopIdle.ShowAndPlay();
                    // Builds "movie_unlock_5".
                    GameState.Set("movie_unlock_" + 5, true);
                    PlaySound(MS_ALL);
                    PlaySound(S_SFX);
                    Movie movie = PlayMovie(M_ALL, MT_ALL);
                    movie.onFinish += () => {
                        ShowTip("24_after_movie_with_scolopenda");
                        StopSound(MS_ALL);
                        m_zoomHeart.Show();
                        StopSound(S_SFX);
                    };
                };
                m_animHeartGetUp.ShowAndPlay();
            }
        }

        // Checks key use separately from the roots flag, so a green heart is shown whenever the
        // key has been used.
        if (Tools.AlreadyBeenUsed(T_KEY)) {
            if (GameState.SetIfNot(GS_HEART_ALREADY_GREEN, true)) {
                m_animHeartTopIdle.Hide();
                m_animTransformRedToGreen.onFinish += (_) => {
                    m_animTransformRedToGreen.Hide();
                    m_animHeartTopGreenIdle.ShowAndPlay();
                };
                m_animTransformRedToGreen.ShowAndPlay();
            } else {
                m_animHeartTopIdle.Hide();
                m_animHeartTopGreenIdle.ShowAndPlay();
            }
        }

        // The branch stage lasts from key insertion until the branch is held; the heart zoom is
        // hidden during it.
        if (GameState.Has(GS_KEY_INSERTED) && !Tools.Have(T_BRANCH)) {
            m_zoomHeart.Hide();
            if (GameState.SetIfNot(GS_BRANCH_ANIMATION_SHOWED, true)) {
                PlaySound(MS_SPIRIT);
                PlayVoice(MV_SPIRIT);
                Movie movie = PlayMovie(M_SPIRIT, MT_SPIRIT, "24_accumulation.srt");
                movie.onFinish += () => {
                    StopSound(MS_SPIRIT);
                    StopVoice(MV_SPIRIT);
                    m_animationSpiritIdle.Show();
                    m_animationBranchStart.ShowAndPlay();
                    m_animationBranchStart.onFinish += (sequence) => {
                        m_animationBranchStart.StopAndHide();
                        m_animationBranchIdle.ShowAndPlay();
                        m_zoneTakeBranch.Show();
                    };
                };
            } else {
                m_animationBranchIdle.ShowAndPlay();
                m_animationSpiritIdle.Show();
                m_zoneTakeBranch.Show();
                m_animationBranchIdle.ShowAndPlay();
            }
        }

        // The roots zone shows only before the win, and the water only after it.
        m_mgRoots.visible = !GameState.Has(GS_MG_ROOTS_WIN);
        m_layerWater.visible = GameState.Has(GS_MG_ROOTS_WIN);
    }

    protected override void OnToolFoundFinish(Tool tool) {
        base.OnToolFoundFinish(tool);

        // Only the branch triggers the diffusion movie, which hides the spirit when it ends.
        if (tool.name == T_BRANCH) {
            PlaySound(MS_SPIRIT_DIFFUSE);
            Movie movie = PlayMovie(M_SPIRIT_DIFFUSE, MT_SPIRIT_DIFFUSE);
            movie.onFinish += () => {
                StopSound(MS_SPIRIT_DIFFUSE);
                m_animationSpiritIdle.Hide();
            };
        }
    }
}
