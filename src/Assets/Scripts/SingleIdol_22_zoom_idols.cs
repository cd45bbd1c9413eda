/*
 * Makes an idol sprite that is clickable: a click toggles a selected state with a shine fade, and
 * Go moves it to one of three configured positions and clears the selection. The position field
 * updates only when a move finishes, so IsRightPos compares the right position with the last
 * position reached, not with the target.
 */
using UnityEngine;

public class SingleIdol_22_zoom_idols : Sprite {
	public enum Position {
		None,
		Left,
		Center,
		Right
	}

	// Маленькое значение для того, чтобы успевать переключать идолы.
	private const float TIME_MIN_TO_CHANGE = 0.25f;
	private const float MAX_SHINING = 0.66f;
	/// <summary>
	/// If both fields are left as None, IsRightPos reports true until the idol first moves.
	/// </summary>
	[SerializeField] private Position m_enumRightPosition = Position.None;
	[SerializeField] private Position m_enumCurrentPos = Position.None;
	[SerializeField] private Vector2 m_vectorPositionLeft = new Vector2();
	[SerializeField] private Vector2 m_vectorPositionCenter = new Vector2();
	[SerializeField] private Vector2 m_vectorPositionRight = new Vector2();
	private bool m_boolActive = false;

	public override void Start()
	{
		base.Start();
		onMouseClick += Shine;
	}

	public Position CurrentPos
	{
		get { return m_enumCurrentPos; }
	}

    public bool IsRightPos
    {
        get { return m_enumRightPosition == CurrentPos; }
    }

    public bool IsActive
    {
        get { return m_boolActive; }
    }

    /// <summary>
    /// The time is clamped up to 0.25 seconds, so 0.5 from the zoom stays 0.5 and 0.1 becomes 0.25.
    /// Each call adds a new LocalPositionChanger component. Position.None does not move the idol
    /// but still unshines it.
    /// </summary>
    public void Go(float time, Position to)
    {
		if (time < TIME_MIN_TO_CHANGE)
			time = TIME_MIN_TO_CHANGE;

        switch (to) {
        case Position.Left:
            gameObject.AddComponent<LocalPositionChanger>().Change(
                new Vector3(m_vectorPositionLeft.x, m_vectorPositionLeft.y, transform.localPosition.z),
                0f, time, ChangeType.StartToEnd).onFinish += delegate() {
                m_enumCurrentPos = Position.Left;
            };
            break;
        case Position.Center:
            gameObject.AddComponent<LocalPositionChanger>().Change(
                new Vector3(m_vectorPositionCenter.x, m_vectorPositionCenter.y, transform.localPosition.z),
                0f, time, ChangeType.StartToEnd).onFinish += delegate() {
                m_enumCurrentPos = Position.Center;
            };
            break;
        case Position.Right:
            gameObject.AddComponent<LocalPositionChanger>().Change(
                new Vector3(m_vectorPositionRight.x, m_vectorPositionRight.y, transform.localPosition.z),
                0f, time, ChangeType.StartToEnd).onFinish += delegate() {
                m_enumCurrentPos = Position.Right;
            };
            break;
        }

		// Runs at once, not at the end of the move, so the idol stops counting as selected as soon
		// as the move starts.
		Unshine();
    }

    /// <summary>
    /// Clicking a selected idol deselects it; otherwise it fades to 0.66 shine over 0.25 seconds
    /// and becomes selected, since the flag was false here.
    /// </summary>
    private void Shine(MouseResponder responder)
    {
        if (IsActive)
        {
            Unshine();
        }
        else
        {
            gameObject.AddComponent<ShininessChanger>().Change(MAX_SHINING, 0f, TIME_MIN_TO_CHANGE, ChangeType.StartToEnd);
            m_boolActive = !m_boolActive;
        }
    }

    private void Unshine()
    {
		// Fades the shine back to zero over the same 0.25 seconds and clears the selection at
		// once.
		gameObject.AddComponent<ShininessChanger>().Change(0f, 0f, TIME_MIN_TO_CHANGE, ChangeType.StartToEnd);
		m_boolActive = false; 
	}
}
