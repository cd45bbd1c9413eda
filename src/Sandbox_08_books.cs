/*
 * A draggable book for the shelf puzzle. It holds its own slot index, start position and half
 * width, and it slides itself into a new place with a tween while mouse input is blocked.
 */
using UnityEngine;


public class mg08_book : ActiveZone
{
	[SerializeField]
	int m_index = -1;
	Vector3 m_startPos = Vector3.zero;

	public Vector3 newPos = Vector3.zero;
	public Vector3 start_pos { get { return m_startPos; } }
	public int index { get { return m_index; } }
	[SerializeField]
	public Sprite m_bookSprite;

	public float width;

	public override void Awake ()
	{
		base.Awake();

	}

	public void StratInit()
	{
		// This must run before any alignment, because the scene reads start_pos and width from
		// here.
		m_startPos = transform.position;
		// This is half the collider width: center minus left edge.
		width = collider.bounds.center.x - collider.bounds.min.x;
	}

	public void SpriteForvard()
	{
		// This is paired with SpriteBack during a drag, so the two 100-unit shifts cancel out.
		m_bookSprite.z += 100;
	}

	public void SpriteBack()
	{
		m_bookSprite.z -= 100;
	}

	public void ShowBook()
	{
		m_bookSprite.Show();
	}

	public void HideBook()
	{
		m_bookSprite.Hide();
	}

	public void AligneBook(Vector3 newPos)
	{
		// Dragging is blocked for the 0.5 s move, and the final callback turns input back on.
		ignoreMouse = true;
		RunAction(Actions.Sequence.Create(
				Actions.MoveTo.Create(0.5f, newPos),
				Actions.CallFunc.Create(() => {
						ignoreMouse = false;
					})
			));
	}
}
