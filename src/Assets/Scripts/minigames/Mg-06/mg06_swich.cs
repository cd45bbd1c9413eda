/*
 * Runs an on/off switch whose state sprites animate through a middle frame on each toggle: element
 * 2 is off, 1 is the transition and 0 is on. Start builds both animation sequences and hooks
 * clicks on the on and off sprites to ChangeSwich, which flips isSwichOn at once and plays the
 * matching sequence. Listeners hear onSwichChinge before the change, and onSwichON or onSwichOFF,
 * with the switch index, only when the sequence ends. rotateBase drives the same two-frame colored
 * flicker that mg06_propeller uses.
 */
using UnityEngine;

public class mg06_swich : GameElement {
    [SerializeField]
    private Sprite[] m_swichStateSprite;
    [SerializeField]
    private int index;
    [SerializeField]
    private Sprite[] m_coloredRot;

    public int m_win_prop1;
    public int m_win_prop2;

    private Actions.SingleAction m_swichOnAnim;
    private Actions.SingleAction m_swichOffAnim;

    private float elapsedTime = 0;

    public System.Action<int, mg06_swich> onSwichON;
    public System.Action<int, mg06_swich> onSwichOFF;
    public System.Action onSwichChinge;

    private bool m_isSwichOn;
    private bool m_rotateBase;

    public bool rotateBase {
        get { return m_rotateBase; }
        // Clearing it hides both colored frames so neither stays lit; setting it leaves them
        // hidden until the first swap in DoUpdate shows frame 0.
        set {
            m_rotateBase = value;
            if (value == false)
            {
                m_coloredRot[0].Hide();
                m_coloredRot[1].Hide();
            }
        }
    }

    public bool isSwichOn
    {
        get { return m_isSwichOn; }
        private set
        {
            // Turning off also hides the colored frames; if rotateBase is still set, DoUpdate
            // shows them again on its next swap.
            m_isSwichOn = value;
            if (value == false)
            {
                m_coloredRot[1].Hide();
                m_coloredRot[0].Hide();
            }
        }
    }

    public int swich_index
    {
        get { return index; }
    }

    public void HideOFFSprite()
    {
        m_swichStateSprite[3].RunAction(Actions.FadeOut.Create(0.3f));
    }

    public override void Awake()
    {
        // Starts off: the on and transition sprites are hidden, and the off sprite is left as it
        // is.
        base.Awake();
        isSwichOn = false;
        m_swichStateSprite[0].Hide();
        m_swichStateSprite[1].Hide();
    }

    public new void Start()
    {
        // Each sequence is built once and replayed on every toggle; the 0.3 s Nop holds the
        // transition sprite before it fades out and the end-state sprite fades in.
        m_swichOnAnim = Actions.Sequence.Create(
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[2].Hide();
                m_swichStateSprite[2].RunAction(Actions.FadeOut.Create(0.3f));
            }),
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[1].Show();
                m_swichStateSprite[1].RunAction(Actions.FadeIn.Create(0.3f));
            }),
            Actions.Nop.Create(0.3f),
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[1].Hide();
                m_swichStateSprite[1].RunAction(Actions.FadeOut.Create(0.3f));
            }),
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[0].Show();
                m_swichStateSprite[0].RunAction(Actions.FadeIn.Create(0.3f));
                if (onSwichON != null)
                    onSwichON.Invoke(index, this);
            })
        );
        m_swichOffAnim = Actions.Sequence.Create(
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[0].Hide();
                m_swichStateSprite[0].RunAction(Actions.FadeOut.Create(0.3f));
            }),
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[1].Show();
                m_swichStateSprite[1].RunAction(Actions.FadeIn.Create(0.3f));
            }),
            Actions.Nop.Create(0.3f),
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[1].Hide();
                m_swichStateSprite[1].RunAction(Actions.FadeOut.Create(0.3f));
            }),
            Actions.CallFunc.Create(() => {
                m_swichStateSprite[2].Show();
                m_swichStateSprite[2].RunAction(Actions.FadeIn.Create(0.3f));
                // This is called only at the end of the off sequence, so listeners see the switch
                // after its animation, not at the moment it was clicked.
                if (onSwichOFF != null)
                    onSwichOFF.Invoke(index, this);
            })
        );
        m_swichStateSprite[2].onMouseClick += (MouseResponder) =>
        {
            // ignoreMouse blocks clicks, and clicks on the transition sprite are not handled here.
            if (!ignoreMouse)
                ChangeSwich();
        };
        m_swichStateSprite[0].onMouseClick += (MouseResponder) =>
        {
            if (!ignoreMouse)
                ChangeSwich();
        };
        m_coloredRot[0].Hide();
        m_coloredRot[1].Hide();
    }

    public void ChangeSwich()
    {
        if (onSwichChinge != null)
            onSwichChinge.Invoke();
        
        // isSwichOn changes before the animation runs, so it already reads the new state during
        // the 0.3 s transition.
        if (isSwichOn)
        {
            isSwichOn = false;
            RunAction(m_swichOffAnim);
        }
        else
        {
            isSwichOn = true;
            RunAction(m_swichOnAnim);
        }
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (rotateBase)
        {
            if (elapsedTime > 0.01f)
            {
                if (m_coloredRot[0].visible)
                {
                    m_coloredRot[1].Show();
                    m_coloredRot[0].Hide();
                }
                else
                {
                    m_coloredRot[0].Show();
                    m_coloredRot[1].Hide();
                }
                elapsedTime = 0;
            }
            elapsedTime += timeDelta;
        }
    }
}
