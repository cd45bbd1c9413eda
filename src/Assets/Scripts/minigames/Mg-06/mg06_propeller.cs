/*
 * Draws a propeller that is either still, showing its image and shadow, or spinning, where it
 * hides both and flickers between two colored frames. isRotate picks the mode, DoUpdate swaps the
 * frames on a short timer, and Invert adds or removes a quarter turn.
 */
using UnityEngine;

public class mg06_propeller : Sprite {
    [SerializeField]
    private Sprite m_shadow;
    [SerializeField]
    private Sprite[] m_coloredRot;
    [SerializeField]
    private int m_index = -1;
    [SerializeField]
    private Vector3 m_skipingPos = Vector3.zero;

    private bool m_isRotate;
    private float elapsedTime = 0f;

    public Vector3 skipingPos
    {
        get { return m_skipingPos; }
    }
    public bool isRotate {
        get { return m_isRotate; }
        set {
            if (value)
                this.Hide();
            else {
                // Stopping restores the image and shadow and hides both colored frames so neither
                // stays lit.
                this.Show();
                m_coloredRot[0].Hide();
                m_coloredRot[1].Hide();
            }
            m_isRotate = value;
        }
    }

    public bool isInverted {
        get;
        private set;
    }

    public int index
    {
        get { return m_index; }
    }

    public override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// isInverted guards each direction, so repeated calls don't add up: from angle 0, Invert(true)
    /// gives 90, a second Invert(true) does nothing, and Invert(false) returns to 0.
    /// </summary>
    public void Invert(bool forward) {
        if (!forward && isInverted) {
            angle -= 90;
            isInverted = false;
        }
        else if (forward && !isInverted) {
            angle += 90;
            isInverted = true;
        }
    }

    public override void Start()
    {
        base.Start();
        m_coloredRot[0].Hide();
        m_coloredRot[1].Hide();
        isInverted = false;
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (isRotate)
        {
            // The check comes before timeDelta is added: at 0.0167 s per frame, the first frame
            // only accumulates time, and after that the frames swap every frame.
            if(elapsedTime > 0.01f)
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

    public new void Show()
    {
        base.Show();
        m_shadow.Show();
    }

    public new void Hide()
    {
        base.Hide();
        m_shadow.Hide();
    }
}
