/*
 * A zoomed view where the player finds the green moss and clicks the fly to trigger the catch
 * animation. Both steps belong to one composite task, and completing it closes the view after 5.5
 * seconds. Awake hides the catch animation and the tips zone so that they only appear through the
 * fly trigger. Once shown, the tips zone gives the flycatcher tip on click.
 */
using UnityEngine;

public class Scene_07_zoom_flycatcher : ZoomSceneWide
{
  private const string CT_NAME = "07_flycatcher";
  private const string T_MOSS_GREEN = "07_moss_green";
  private const string S_FLY = "07/fly";
  private const string TIP_FLYCATCHER = "07_flycatcher";

  [SerializeField] private ActiveZone m_zoneMoss;
  [SerializeField] private ActiveZone m_zoneFly;
  [SerializeField] private ActiveZone m_zoneTips;

  [SerializeField] private Sprite m_layerMoss1;
  [SerializeField] private Sprite m_layerMoss2;
  [SerializeField] private Sprite m_layerMoss3;
  [SerializeField] private Sprite m_layerMoss4;
  [SerializeField] private Sprite m_layerMoss5;

  [SerializeField] private CompositionSequence m_animationFlyIdle;
  [SerializeField] private CompositionSequence m_animationFlyCatch;

  public override void Awake()
  {
    base.Awake();

    m_animationFlyCatch.StopAndHide();
    m_zoneTips.Hide();
  }

  public override void Start()
  {
    base.Start();

    ShowTipOnClick(m_zoneTips, TIP_FLYCATCHER);

    MakeCompositeTask(CT_NAME, new Task[] {
      AddFindToolTask(T_MOSS_GREEN, m_layerMoss2.gameObject, m_zoneMoss,
      delegate (Task task) 
      {
        // Moss layer 2 is the item that is found. The other four moss layers are hidden in both
        // branches.
        m_layerMoss1.Hide();
        m_layerMoss3.Hide();
        m_layerMoss4.Hide();
        m_layerMoss5.Hide();

        if (task.complete == false) {
        }
      }),
      AddTriggerTask(m_zoneFly, delegate (Task task) {
        // Both branches remove the idle fly and its zone. Only the live branch plays the sound and
        // the catch animation, and it shows the tip and the tips zone once the animation finishes.
        m_animationFlyIdle.StopAndHide();
        m_zoneFly.Hide();
      	
        if (task.complete == false) {
          PlaySound(S_FLY);
          m_animationFlyCatch.ShowAndPlay();
          m_animationFlyCatch.onFinish = delegate(CompositionSequence sequence) 
          {
            ShowTip(TIP_FLYCATCHER);
            m_zoneTips.Show();
          };
        }
        else {
          m_zoneTips.Show();
          // we need to play the motion in backvard to set sprite on the last picture of animation sequence
          m_animationFlyCatch.Rewind(false);
          m_animationFlyCatch.Rewind(true);
          m_animationFlyCatch.Show();
        }
      }, Cursor.Type.HandAnimated)
    }
    ).onComplete = delegate (Task task) 
    {
      DisableAt(5.5f); 
    };
  }
}
