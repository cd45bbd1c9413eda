/*
 * Runs the barrel zoom, where applying the wrench unscrews two bolts and drops the barrel. The
 * tool-task callback chains right bolt, left bolt and movie through onFinish handlers, and the
 * last handler disables the zoom.
 */
using UnityEngine;

public class Scene_103_zoom_barrel : ZoomSceneWide
{
  // Ga states
  const string GS_BARREL_DOWN = "103_barrel_down";

  // Tools
  const string T_WRENCH = "101_wrench";

  // Tips
  const string TIP_WRENCH = "103_zoom_03_click_on_nut";

  // Currency
  const string M_BARREL_MOVE_DOWN = "103_barrel_move_down";
  const float MT_BARREL_MOVE_DOWN = 5f;

  // Music
  const string S_BARREL_STEEL = "103/103_zoom_barrel_steel";
  const string S_BARREL_UNSCREW_1_SCREW = "103/103_zoom_barrel_unskrew_1_skrew";
  const string S_BARREL_UNSCREW_2_SCREW = "103/103_zoom_barrel_unskrew_2_skrew";
  const string S_BARREL_FALL = "103/103_barrel_fall";

  // Elements
  [SerializeField]
  ActiveZone m_zoneApplyWrench;

  [SerializeField]
  CompositionSequence m_animationFall;
  [SerializeField]
  CompositionSequence m_animationLeftSkrew;
  [SerializeField]
  CompositionSequence m_animationRightSkrew;

  public override void Awake()
  {
    base.Awake();

    m_animationFall.Stop();
    m_animationLeftSkrew.Stop();
    m_animationRightSkrew.Stop();
  }

  public override void Start()
  {
    base.Start();

    AddApplyToolTask(T_WRENCH, m_zoneApplyWrench, (task) =>
    {
      m_zoneApplyWrench.Hide();

      // If the task is not yet complete, the full unscrew sequence plays; if it is already
      // complete, the zoom is only disabled.
      if (!task.complete)
      {
        // Raises the hint flag for the well ratchet step; the well zoom resets it on Start.
        GameState.Set("103_zoom_well_ready_to_hint", true);

        m_animationRightSkrew.Play();
        PlaySound(S_BARREL_UNSCREW_1_SCREW);
        m_animationRightSkrew.onFinish += (sequence) => 
        {
          m_animationRightSkrew.StopAndHide();
          PlaySound(S_BARREL_UNSCREW_2_SCREW);
          m_animationLeftSkrew.Play();
        };

        m_animationLeftSkrew.onFinish += (sequence) => 
        {
          m_animationLeftSkrew.StopAndHide();
          PlaySound(S_BARREL_FALL);
          Movie movie = PlayMovie(M_BARREL_MOVE_DOWN, MT_BARREL_MOVE_DOWN);
          movie.onFinish += () => 
          {
            StopSound(S_BARREL_FALL);
            Disable();
          };
        };

        // Set at once, before the animations end, so the catacomb's ValidateLayers and barrel-fall
        // tip see it when this zoom closes.
        GameState.Set(GS_BARREL_DOWN, true);
      }
      else
        Disable();
    }, TIP_WRENCH, false);
  }
}
