/*
 * A clickable star with five positions, each a 72-degree turn. Each position has a colour in
 * m_light and a lamp sprite in m_lightsSprites, and both arrays need five entries. firstLight is
 * the colour at the current position and secondLight the colour at the next one, with wrap-around.
 * LampsSwiching shows the two lamps for the current position. Rotation turns the star one step and
 * only then advances the state and notifies onRotationFinish.
 */
using UnityEngine;
using GarveNor;
using GarveNor.Actions;
using System;

//zoom_light_star
public class mg05_light_star : Sprite
{
    /// <summary>
    /// Cast to int by the light button to index its colour sprites.
    /// </summary>
    public enum LightsColor
    {
        Blue,
        Green,
        Red,
        yellow,
    }

    [SerializeField] LightsColor[] m_light;
    [SerializeField] Sprite[] m_lightsSprites;
    [SerializeField] float m_winAngle;
    [SerializeField] Sprite[] m_lampSprites;
    public System.Action onRotationFinish;

    [HideInInspector]
    public bool Rotating = false;

    int m_state;
    public int state
    {
        get { return m_state; }
    }

    /// <summary>
    /// Hiding also hides the lamp sprites; showing refreshes the lamps and makes the optional
    /// m_lampSprites ignore the mouse.
    /// </summary>
    public void SwichVisible(bool vivsible)
    {
        if (!vivsible)
        {
            foreach (var l in m_lightsSprites)
                l.Hide();
            Hide();
        }
        else
        {
            Show();
            LampsSwiching();

            if (m_lampSprites != null)
            foreach (var l in m_lampSprites)
            {
                l.ignoreMouse = true;
            }
        }
    }

    public LightsColor firstLight
    {
        get { return m_light[m_state]; }
    }

    public LightsColor secondLight
    {
        // Wraps after the last position: at state 4 this reads m_light[0].
        get { if (m_state < 4) return m_light[m_state + 1]; else return m_light[0]; }
    }

    

    /// <summary>
    /// Every Sprite component on this object is first set to ignore the mouse, and then this one is
    /// re-enabled, so only the star itself takes clicks. For example, state 4 shows lamps 4 and 0.
    /// </summary>
    public void LampsSwiching()
    {

            foreach (var l in m_lightsSprites)
                l.Hide();
            foreach (var l in GetComponents<Sprite>())
                l.ignoreMouse = true;
            m_lightsSprites[m_state].Show();
            m_lightsSprites[m_state].ignoreMouse = true;
            if (m_state < 4)
            {
                m_lightsSprites[m_state+1].Show(); 
                m_lightsSprites[m_state+1].ignoreMouse = true;
            }
            else
            {
                m_lightsSprites[0].Show(); 
                m_lightsSprites[0].ignoreMouse = true;
            }
            ignoreMouse = false;
    }

    /// <summary>
    /// Sets the state directly and turns by -72 × state degrees in 0.01 s; state 3 gives -216.
    /// </summary>
    public void LampsSwichToState(int tState)
    {
        m_state = tState;
        RunAction(GarveNor.Actions.RotateBy.Create(0.01f, -72 * m_state));
        LampsSwiching();
       
    }

    public void Rotation()
    {
        if (!Rotating)
        {
            Rotating = true;
            // The state changes only in the callback after the 0.3 s turn, so firstLight and
            // secondLight keep their old values while the star is moving.
            RunAction(
                GarveNor.Actions.Sequence.Create(
                    GarveNor.Actions.RotateBy.Create(0.3f, -72f),
                    GarveNor.Actions.CallFunc.Create(
                        () =>
                        {
                            Rotating = false;
                            // Advances 0 → 1 → … → 4 → 0.
                            if (m_state < 4)
                                m_state++;
                            else
                                m_state = 0;
                            LampsSwiching();
                            if (onRotationFinish != null)
                                onRotationFinish();
                        }   
                    )
                )
            );
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        LampsSwiching();
        
        
    }

    /// <summary>
    /// Turns to m_winAngle and blocks clicks without touching m_state, so the colour getters still
    /// reflect the state from before the skip.
    /// </summary>
    public void SkipAnim()
    {
        ignoreMouse = true;
        RunAction(
            GarveNor.Actions.Sequence.Create(
                GarveNor.Actions.RotateTo.Create(0.3f, m_winAngle)
                )
            );
    }


}
