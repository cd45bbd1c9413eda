/*
 * Button that, when clicked, shows its on sprites and stops taking clicks; after the wait built by
 * Nop.Create(3) it shows the off sprite again and takes clicks once more.
 */
using Actions;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class mg10_restButton : GameElement
{
    [SerializeField]
    private GameContainer m_onSprite;

    [SerializeField]
    private Sprite m_offSprite;

    private bool m_swichedOn;
    private void Toogle()
    {
        // ignoreMouse is cleared only by the callback at the end of the sequence, so a click
        // during the wait does not start a second timer.
        ignoreMouse = true;
        SwichOn = true;
        RunAction(Sequence.Create(Nop.Create(3), CallFunc.Create(() => { SwichOn = false; ignoreMouse = false; })));
    }
    
    /// <summary>
    /// Swich ON/OFF   
    /// </summary>
    public bool SwichOn
    {
        get
        {
            return m_swichedOn;
        }
        private set
        {
            if (value)
            {
                m_offSprite.Hide();
                m_onSprite.Show();
                // The sprites inside the on container get ignoreMouse set, and nothing here clears
                // it.
                foreach (Sprite sp in m_onSprite.GetObjects<Sprite>())
                {
                    sp.ignoreMouse = true;
                }
            }
            else
            {
                m_offSprite.Show();
                m_onSprite.Hide();
            }
            m_swichedOn = value;
        }
    }

    public override void Awake()
    {
        base.Awake();
    }



    public void Start()
    {
        // Starts in the off state; the click handler is attached once, here.
        SwichOn = false;
        onMouseClick += (a) =>
        {
            Toogle();
        };
    }
    
}
