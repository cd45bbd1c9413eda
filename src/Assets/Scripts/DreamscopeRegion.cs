/*
 * A clickable area that only reacts while the dreamscope is activated and the region is visible.
 * Each update hit-tests the mouse against this object's collider and reports entering and leaving
 * to Dreamscope. A press shows an optional tip, hands the region's animation and y offset to
 * Dreamscope and fires onShowDream. Three flags carry state between frames: whether the region is
 * hidden, whether the cursor is inside, and whether the current press was already handled.
 */
using System;
using UnityEngine;

public class DreamscopeRegion : GameElement
{
	[SerializeField]
	private CompositionSequence m_animation = null;

	[SerializeField]
	private float m_yOffset = 0;

	[SerializeField]
	private string m_tip = string.Empty;
	
	private bool m_hidden = false;
	private bool m_entered = false;
    private bool m_pressed = false;
    
	private Action m_onShowDream = null;
    
    public Action onShowDream
    {
        get
        {
            return m_onShowDream;
        }
        set
        {
            m_onShowDream = value;
        }
    }

	public override void Awake()
	{
		base.Awake();
		
		// Starts the optional animation stopped and hidden, ready for a click to pass it to
		// Dreamscope.ShowAnimation.
		if(m_animation)
			m_animation.StopAndHide();
	}

	public override bool visible
	{
		get
		{
			return !m_hidden;
		}
		set
		{
			// m_hidden equals value only when the requested visibility differs from the current
			// one, so the body runs just on a real change. Hiding also makes the region ignore the
			// mouse. Example: visible is true (m_hidden false) and is set to false; false ==
			// false, so m_hidden and ignoreMouse both become true.
			if(m_hidden == value)
			{
				m_hidden = !value;
				ignoreMouse = !value;

				if(onToggleVisible != null)
					onToggleVisible(this);
			}
		}
	}
	
	public string tip
	{
		get
		{
			return m_tip;
		}
		set
		{
			m_tip = value;
		}
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;
				
		BoxCollider collider = GetComponent<BoxCollider>();
		if (collider != null)
		{
			Vector3 p1 = collider.size;
			Vector3 p2 = collider.size;
			Vector3 p3 = collider.size;
			Vector3 p4 = collider.size;
			// Corners of the collider box in local space, with x and y halved and signed and z
			// kept at full size, then mapped to world space so the outline follows the transform.
			p1.Scale(new Vector3(-0.5f, -0.5f, 1.0f));
			p2.Scale(new Vector3(-0.5f, 0.5f, 1.0f));
			p3.Scale(new Vector3(0.5f, 0.5f, 1.0f));
			p4.Scale(new Vector3(0.5f, -0.5f, 1.0f));
			
			p1 = transform.TransformPoint(p1);
			p2 = transform.TransformPoint(p2);
			p3 = transform.TransformPoint(p3);
			p4 = transform.TransformPoint(p4);
			
			Gizmos.DrawLine(p1, p2);
			Gizmos.DrawLine(p2, p3);
			Gizmos.DrawLine(p3, p4);
			Gizmos.DrawLine(p4, p1);
		}
	}
	
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);

		if(Dreamscope.activated && visible)
		{
			// m_entered makes entering and leaving edge-triggered, so Found and StopFounding run
			// once per crossing rather than every frame.
			if(!m_entered && MeshCast(gameObject, (Vector3)App.mousePosition2D))
			{
				OnScopeEnter();
			}
			
			if(m_entered && !MeshCast(gameObject, (Vector3)App.mousePosition2D))
			{
				OnScopeLeave();
			}
			
			// m_pressed turns a held button into a single click; it is cleared once the button is
			// released while the region is still visible and activated.
			if(m_entered && Input.GetMouseButton(0) && !m_pressed)
			{
				OnScopeClick();
			}

            if(m_pressed && !Input.GetMouseButton(0))
            {
                m_pressed = false;
            }
		}
	}
	
	private void OnScopeEnter()
	{
        Dreamscope.Found();
		m_entered = true;
	}
	
	private void OnScopeLeave()
	{
		Dreamscope.StopFounding();
		m_entered = false;
	}
	
	private void OnScopeClick()
	{
		Scene currentScene = App.screenStack.Top() as Scene;
		
		if(!string.IsNullOrEmpty(m_tip) && currentScene != null)
			currentScene.ShowTip(m_tip);
		
		Dreamscope.ShowAnimation(m_animation, m_yOffset);
		
		m_pressed = true;
        
		if(m_onShowDream != null)
            m_onShowDream();
	}
	
	private bool MeshCast(GameObject obj, Vector3 mousePos)
	{	
		Collider collider = obj.GetComponent<Collider>();
		if (collider != null)
		{
			RaycastHit hit;
			// The ray points along +z from z = -10000 at the mouse's x and y; its length of 11000
			// reaches z = 1000, so a collider under the cursor anywhere between those depths
			// counts as a hit.
			Ray ray = new Ray( new Vector3(mousePos.x, mousePos.y, -10000.0f), new Vector3(0.0f, 0.0f, 1.0f));
			
			if (collider.Raycast(ray, out hit, 11000.0f))
			{
				return true;
			}
		}
			
		return false;
	}
}
