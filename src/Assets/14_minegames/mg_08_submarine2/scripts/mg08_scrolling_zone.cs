/*
 * Scrolls the world container sideways by 10 units per frame while the mouse is over this zone's
 * collider, within a band around an x center chosen for the submarine's current stage. Stage
 * values of 3 or more stop the scrolling. onMouseEnterNStay fires on every hover frame after the
 * scroll step.
 */
using UnityEngine;
using MG_Tools;

public class mg08_scrolling_zone : ActiveZone
{
    public enum ScrollingDir
    {
        left,
        right,
        none
    }

    [SerializeField]
    GameObject m_worldContainer;

    [SerializeField]
    mg08_submarine m_submarine;
    [SerializeField]
    ScrollingDir m_scrollingDir = ScrollingDir.none;
    /// <summary>
    /// Invoked on every frame the mouse is inside the collider, not only on entry.
    /// </summary>
    public System.Action<mg08_scrolling_zone> onMouseEnterNStay;
    /// <summary>
    /// Container x centers, indexed by currentStage 0 to 2.
    /// </summary>
    float[] m_stage = { 1537.203f, 4.677734f, -1500.506f };
    const float m_delta = 230f;
    
    public void Start()
    {
        // Hover is detected by the mesh cast in DoUpdate.
        ignoreMouse = true;
    }

    public void Scroll()
    {
        if (m_submarine.currentStage < 3)
        {
            Debug.Log("TryScroll "+m_scrollingDir);
            if (m_scrollingDir == ScrollingDir.left)
            {
                // A step is taken while x is below center + 240, so x can end up to 10 units past
                // that limit: with stage 1 (about 4.68), x 240 moves to 250 and then stops.
                if (m_worldContainer.transform.localPosition.x < m_stage[m_submarine.currentStage] + m_delta + 10)
                    m_worldContainer.transform.localPosition = new Vector3(m_worldContainer.transform.localPosition.x + 10, m_worldContainer.transform.localPosition.y, m_worldContainer.transform.localPosition.z);
            }
            else if (m_scrollingDir == ScrollingDir.right)
            {
                // Mirror of the left case: steps continue while x is above center − 240.
                if(m_worldContainer.transform.localPosition.x > m_stage[m_submarine.currentStage] - m_delta - 10)
                    m_worldContainer.transform.localPosition = new Vector3(m_worldContainer.transform.localPosition.x - 10, m_worldContainer.transform.localPosition.y, m_worldContainer.transform.localPosition.z);
            }
            else
                Debug.Log("Errore!!!");
        }
        
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (MG_Tool_Functions.MeshCast(this.collider, App.mousePosition))
        {
            Scroll();
            if (onMouseEnterNStay != null)
                onMouseEnterNStay(this);
        }        
    }   
}
