/*
 * Acts as a static controller for the dreamscope effect in the in-game panel. Found and
 * StopFounding play the panel's start-founding animation forward or backward and toggle found.
 * ShowAnimation plays the activation animation, then a given CompositionSequence inside it with a
 * looping sound, then reverses the activation. If still activated after the activation's duration,
 * it then deactivates. The showing flag, set by ShowAnimation, blocks Found, StopFounding and a
 * second sequence; only Deactivate and the public setter set it back to false.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;


public static class Dreamscope
{
    /// <summary>
    /// Raised by ShowAnimation just before it sets showing.
    /// </summary>
    public static Action onShowAnimation { get; set; }
    /// <summary>
    /// Raised at the end of Deactivate, after all flags are cleared.
    /// </summary>
    public static Action onDeactivate { get; set; }

    private static bool m_activated = false;
    public static bool activated { get { return m_activated; } }

    private static bool m_found = false;
    public static bool found { get { return m_found; } }

    private static bool m_showing = false;
    public static bool showing { get { return m_showing; } set { m_showing = value; } }

    private static bool m_showingAnimation = false;
    public static bool showingAnimation { get { return m_showingAnimation; } set { m_showingAnimation = value; } }

    private static CompositionSequence m_currentAnim;

    /// <summary>
    /// Only sets the flag; the timers in ShowAnimation read it to decide whether to deactivate when
    /// the animation ends.
    /// </summary>
    public static void Activated()
    {
        m_activated = true;
    }

    public static void Deactivate()
    {
        m_showingAnimation = false;
        m_activated = false;
        showing = false;
        m_found = false;

        AudioSystem.StopSound("dreamscope/loop");

        // m_currentAnim is hidden but kept, so a later ShowAnimation with the same sequence reuses
        // it.
        if (m_currentAnim != null)
        {
            m_currentAnim.StopAndHide();
        }

        if (onDeactivate != null)
        {
            onDeactivate();
        }
    }

    public static void Found()
    {
        // Does nothing while an animation is showing or when there is no panel; found turns true
        // at once, not when the animation ends.
        if (IngamePanel.instance != null && !showing)
        {

            // Kept alive at the end so StopFounding can play the same sequence backwards.
            IngamePanel.instance.m_animationDreamscopeStartFounding.destroysOnEnd = false;
            IngamePanel.instance.m_animationDreamscopeStartFounding.Play();
            // When the forward run finishes, it is swapped for the found animation.
            IngamePanel.instance.m_animationDreamscopeStartFounding.onFinish = delegate(CompositionSequence sequence)
                                                                                          {
                                                                                              IngamePanel.instance.m_animationDreamscopeStartFounding.StopAndHide();
                                                                                              IngamePanel.instance.m_animationDreamscopeFound.ShowAndPlay();
                                                                                          };
            m_found = true;
        }
    }

    public static void StopFounding()
    {
        if (IngamePanel.instance != null && !showing)
        {
            IngamePanel.instance.m_animationDreamscopeStartFounding.destroysOnEnd = false;
            IngamePanel.instance.m_animationDreamscopeFound.StopAndHide();
            IngamePanel.instance.m_animationDreamscopeStartFounding.Show();
            // Replaces Found's handler, so the backward run clears found instead of showing the
            // found animation again.
            IngamePanel.instance.m_animationDreamscopeStartFounding.onFinish = delegate(CompositionSequence sequence)
                                                                                          {
                                                                                              m_found = false;
                                                                                          };
            IngamePanel.instance.m_animationDreamscopeStartFounding.PlayBackwards();
        }
    }
	
	public static void ShowAnimation(CompositionSequence anim, float yOffset=0)
	{
        // A different previous sequence is destroyed even when nothing else happens below, for
        // example when showing is already true.
        if (m_currentAnim != null && !m_currentAnim.Equals(anim))
        {
            m_currentAnim.Destroy();
        }
        m_currentAnim = anim;
		
        if (IngamePanel.instance != null && m_currentAnim != null && !showing)
        {
            if (onShowAnimation != null)
            {
                onShowAnimation();
            }

            showing = true;

            // The shared count is raised only when SetIfNot returns true for the key built from
            // this animation's name.
            if(GameState.SetIfNot("dreamscope_animation_" + m_currentAnim.name + "_showed", true))
            {
                if (GameState.Has("dreamscope_animation_showed_count"))
                {
                    var count = (float) GameState.Get("dreamscope_animation_showed_count");
                    count++;
                    GameState.Set("dreamscope_animation_showed_count", count);
                    // Example: the tenth counted animation brings the count to 10 and reports part
                    // (3, 2). From then on each new count reports it again, and from 20 on part
                    // (4, 2) is reported too.
                    if(count >= 10)
                    {
                        AchievementsScreen.FindNewAchievementPart(3, 2);
                    }
                    if(count >= 20)
                    {
                        AchievementsScreen.FindNewAchievementPart(4, 2);
                    }
                }
                else
                {
                    GameState.Set("dreamscope_animation_showed_count", 1);
                }
            }
            // Moves the sequence and all its children to the Default layer.
            SetChildLayer(m_currentAnim.transform);
            
            m_currentAnim.Rewind(true);
            m_currentAnim.Rewind(false);
			
            IngamePanel.instance.m_animationDreamscopeStartFounding.StopAndHide();
            IngamePanel.instance.m_animationDreamscopeFound.StopAndHide();

            // The sequence is parented to the activation animation, placed 50 units nearer on z
            // and shifted by yOffset on y.
            m_currentAnim.transform.parent = IngamePanel.instance.m_animationDreamscopeActivation.transform;
            m_currentAnim.transform.position = new Vector3(IngamePanel.instance.m_animationDreamscopeActivation.transform.position.x, IngamePanel.instance.m_animationDreamscopeActivation.transform.position.y + yOffset, IngamePanel.instance.m_animationDreamscopeActivation.transform.position.z - 50);

            IngamePanel.instance.m_animationDreamscopeFound.StopAndHide();
            IngamePanel.instance.m_animationDreamscopeStartFounding.StopAndHide();
            IngamePanel.instance.m_animationDreamscopeActivation.ShowAndPlay();
            // The sequence is hidden here and shown only when the activation animation finishes.
            m_currentAnim.StopAndHide();

            IngamePanel.instance.m_animationDreamscopeActivation.onFinish =
                sequence =>
                    {

                        // showingAnimation is true only while the sequence itself plays.
                        showingAnimation = true;
                        m_currentAnim.ShowAndPlay();
                        AudioSystem.PlaySound("dreamscope/loop", true);

                    };

            m_currentAnim.onFinish = sequence =>
            {
                AudioSystem.StopSound("dreamscope/loop");

                showingAnimation = false;
                m_currentAnim.StopAndHide();

                // Clearing onFinish keeps the backward run from restarting the sequence.
                IngamePanel.instance.m_animationDreamscopeActivation.PlayBackwards();
                IngamePanel.instance.m_animationDreamscopeActivation.onFinish = null;

                // Waits for the activation's duration, then deactivates only if still activated,
                // hides the activation and detaches the sequence.
                IngamePanel.instance.AddTimer(IngamePanel.instance.m_animationDreamscopeActivation.duration,
                                              timer =>
                                                {
                                                    if (m_activated)
                                                    {
                                                        IngamePanel.instance.DeactivateDreamscope();
                                                        Deactivate();
                                                    }
                                                    IngamePanel.instance.m_animationDreamscopeActivation.StopAndHide();
                                                    m_currentAnim.transform.parent = null;
                                                });

            };

        }
        else if (IngamePanel.instance != null && m_currentAnim == null)
        {

            // With no sequence, the activation plays forward and then straight back; this branch
            // does not check showing.
            if (onShowAnimation != null)
            {
                onShowAnimation();
            }

            showing = true;
        
            IngamePanel.instance.m_animationDreamscopeFound.StopAndHide();
            IngamePanel.instance.m_animationDreamscopeStartFounding.StopAndHide();
            IngamePanel.instance.m_animationDreamscopeActivation.ShowAndPlay();

            IngamePanel.instance.m_animationDreamscopeActivation.onFinish =
           sequence =>
               {
                   // showingAnimation stays true until the timer after the backward run.
                   showingAnimation = true;
                   IngamePanel.instance.m_animationDreamscopeActivation.PlayBackwards();

                   IngamePanel.instance.AddTimer(IngamePanel.instance.m_animationDreamscopeActivation.duration,
                                                 timer =>
                                                     {
                                                         if (m_activated)
                                                         {
                                                             IngamePanel.instance.DeactivateDreamscope();
                                                             Deactivate();
                                                         }
                                                         showingAnimation = false;
                                                         IngamePanel.instance.m_animationDreamscopeActivation.StopAndHide();
                                                     });
               };
        }
    }

    /// <summary>
    /// Depth-first, setting each node before its children.
    /// </summary>
    private static void SetChildLayer(Transform tr)
    {
        tr.gameObject.layer = LayerMask.NameToLayer("Default");
        foreach (Transform child in tr)
        {
            SetChildLayer(child);
        }
    }
}
