/*
 * A clickable part of the globe with its own lit or dark state. A press on its mesh fires onClick.
 * Holding for over 0.2 s without moving, or releasing at the exact press point, fires OnMeshCast,
 * which the scene treats as the actual selection.
 */
using UnityEngine;

public class mg08_globe_part : GameElement
{
	bool m_isSwichOn;

	public bool isSwichOn 
    {
		get{ return m_isSwichOn;}
	}

    Vector3 m_start_pos = Vector3.zero;
    float m_spend_time = 0;

    public System.Action onClick; 
    public int m_index;

    public System.Action<mg08_globe_part> OnMeshCast;

	public override void Awake ()
	{
		base.Awake();

		// The material is copied so color and shininess changes affect only this part, not every
		// part sharing the material.
		renderer.material = Instantiate(renderer.material) as Material;
	}

	public void SwitchOn(bool on )
    {
		m_isSwichOn = on;
		if (on == true) {
			renderer.material.color = Color.white;
			renderer.material.SetFloat("_Shininess", 0.5f);
		}
		else{
            renderer.material.SetFloat("_Shininess", 0);
			// Dark state: grey of about half intensity per channel and no shine.
			renderer.material.color = new Color (0.5058824f, 0.5058824f, 0.5058824f);

		}

	}

    public bool MeshCast()
    {
        MeshCollider collider = this.GetComponent<MeshCollider>();
        if (collider != null)
        {
            RaycastHit hit;
            Ray ray = new Ray(new Vector3(App.mousePosition.x, App.mousePosition.y, -10000), new Vector3(0, 0, 1));
            if (collider.Raycast(ray, out hit, 11000))
            {
                return true;
            }
        }
        return false;
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if (Input.GetMouseButtonDown(0) && MeshCast())
        {
            if (onClick != null)
                onClick();
           // A zero start point means no press is in progress for the checks below.
           m_start_pos = App.mousePosition;
        }

        if (Input.GetMouseButton(0))
        {
            if (m_start_pos != Vector3.zero)
            {
                m_spend_time += timeDelta;
            }

            // Every 0.2 s of holding, the timer restarts. If the cursor is still within 10 units
            // of the press point, the part is selected once. Clearing the start point then stops
            // any further hold or release trigger.
            if (m_spend_time > 0.2f)
            {
                m_spend_time = 0;
                if (Vector2.Distance(m_start_pos, App.mousePosition2D) < 10f)
                {
                    if (OnMeshCast != null)
                        OnMeshCast(this);
                    m_start_pos = Vector3.zero;
                }
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A quick click with no movement is selected here, because the hold branch never
            // cleared the start point.
            if (m_start_pos == App.mousePosition)
            {
                if (OnMeshCast != null)
                    OnMeshCast(this);
            }
            m_start_pos = Vector3.zero;
            m_spend_time = 0;
        }
    }

}
