/*
 * Moves an element between six fixed local positions set in the inspector, and toggles a highlight
 * when its sprite is clicked. Start hooks the sprite's click event to Shine, which switches the
 * highlight on and off. Go adds a LocalPositionChanger to tween toward the chosen slot, records
 * the new slot only when that tween finishes, and clears the highlight. IsRightPos compares the
 * recorded slot with the expected one, so it stays false until the tween ends. Start must run
 * before Go, Shine or the sprite property are used, because it fetches the Sprite component.
 */
using UnityEngine;

public class MovableElement : MouseResponder
{
    /// <summary>
    /// Go raises any shorter duration to this value, so Go(0.1f, CenterUp) still tweens over 0.25.
    /// </summary>
    private const float TIME_MIN_TO_CHANGE = 0.25f;
    private const float MAX_SHINING = 0.5f;

    /// <summary>
    /// Go has no case for None, so Go(t, None) starts no tween and keeps the recorded slot, but it
    /// still removes the highlight.
    /// </summary>
    public enum MovableElementPosition
    {
        None,
        LeftUp,
        CenterUp,
        RightUp,
        LeftDown,
        CenterDown,
        RightDown
    };

    [SerializeField]
    private Vector2 m_vectorPositionLeftUp = new Vector2();
    [SerializeField]
    private Vector2 m_vectorPositionCenterUp = new Vector2(); 
    [SerializeField]
    private Vector2 m_vectorPositionRightUp = new Vector2(); 
    [SerializeField]
    private Vector2 m_vectorPositionLeftDown = new Vector2(); 
    [SerializeField]
    private Vector2 m_vectorPositionCenterDown = new Vector2(); 
    [SerializeField]
    private Vector2 m_vectorPositionRightDown = new Vector2(); 
    /// <summary>
    /// The slot this element must end in; IsRightPos compares it with m_enumCurrentPos.
    /// </summary>
    [SerializeField]
    private MovableElementPosition m_enumRightPosition;
    /// <summary>
    /// Written only from a tween's onFinish callback, so it keeps the previous slot while a move is
    /// running.
    /// </summary>
    [SerializeField]
    private MovableElementPosition m_enumCurrentPos;

    private Sprite m_spriteComponent;
    /// <summary>
    /// True while the highlight is on; Shine sets it and Unshine clears it.
    /// </summary>
    private bool m_boolActive;

    public void Start()
    {
        // Each later click on this sprite calls Shine.
        m_spriteComponent = gameObject.GetComponent<Sprite>();
        m_spriteComponent.onMouseClick += Shine;
    }

    /// <summary>
    /// Each call adds a new LocalPositionChanger component; Go does not stop a tween that is still
    /// running.
    /// </summary>
    public void Go(float time, MovableElementPosition to)
    {
        if (time < TIME_MIN_TO_CHANGE)
            time = TIME_MIN_TO_CHANGE;

        switch (to)
        {
            case MovableElementPosition.LeftUp:
                // The target takes x and y from the slot and keeps the current local z, so only
                // the planar position changes.
                gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(m_vectorPositionLeftUp.x, m_vectorPositionLeftUp.y, transform.localPosition.z), 0, time, ChangeType.StartToEnd).onFinish += delegate()
                {
                    m_enumCurrentPos = MovableElementPosition.LeftUp;
                };
                    break;

            case MovableElementPosition.CenterUp:
                gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(m_vectorPositionCenterUp.x, m_vectorPositionCenterUp.y, transform.localPosition.z), 0, time, ChangeType.StartToEnd).onFinish += delegate()
                {
                    m_enumCurrentPos = MovableElementPosition.CenterUp;
                };
                break;

            case MovableElementPosition.RightUp:
                gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(m_vectorPositionRightUp.x, m_vectorPositionRightUp.y, transform.localPosition.z), 0, time, ChangeType.StartToEnd).onFinish += delegate()
                {
                    m_enumCurrentPos = MovableElementPosition.RightUp;
                };
                break;

            case MovableElementPosition.LeftDown:
                gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(m_vectorPositionLeftDown.x, m_vectorPositionLeftDown.y, transform.localPosition.z), 0, time, ChangeType.StartToEnd).onFinish += delegate()
                {
                    m_enumCurrentPos = MovableElementPosition.LeftDown;
                };
                break;

            case MovableElementPosition.CenterDown:
                gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(m_vectorPositionCenterDown.x, m_vectorPositionCenterDown.y, transform.localPosition.z), 0, time, ChangeType.StartToEnd).onFinish += delegate()
                {
                    m_enumCurrentPos = MovableElementPosition.CenterDown;
                };
                break;

            case MovableElementPosition.RightDown:
                gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(m_vectorPositionRightDown.x, m_vectorPositionRightDown.y, transform.localPosition.z), 0, time, ChangeType.StartToEnd).onFinish += delegate()
                {
                    m_enumCurrentPos = MovableElementPosition.RightDown;
                };
                break;
        }
        // Runs even when no case matched, so any call to Go turns the highlight off.
        Unshine();
    }

    public MovableElementPosition CurrentPos
    {
        get
        {
            return m_enumCurrentPos;
        }
    }

    public bool IsRightPos
    {
        get
        {
            // Reads the recorded slot, so it turns true only after the move's onFinish has fired.
            return m_enumRightPosition == CurrentPos;
        }
    }

    public bool IsActive
    {
        get
        {
            return m_boolActive;
        }
    }


    public Sprite sprite
    {
        get
        {
            return m_spriteComponent;
        }
    }

    /// <summary>
    /// The first click adds a ShininessChanger with 0.5 and marks the element active. The next
    /// click calls Unshine, which uses 0 instead.
    /// </summary>
    private void Shine(MouseResponder responder)
    {
        if (IsActive)
        {
            Unshine();
        }
        else
        {
            gameObject.AddComponent<ShininessChanger>().Change(0.5f, 0, 0.25f, ChangeType.StartToEnd);
            // This branch only runs when the element is inactive, so the toggle always sets the
            // flag to true.
            m_boolActive = !m_boolActive;
        }
    }

    private void Unshine()
    {
        // Adds a new ShininessChanger without removing any earlier one, and clears the active flag
        // right away.
        gameObject.AddComponent<ShininessChanger>().Change(0, 0, 0.25f, ChangeType.StartToEnd);
        m_boolActive = false;
    }
}
