using UnityEngine;

// Keeps its object (a thread sprite) stretched between two objects: in the middle of them, turned along the line.
public class Spring : MonoBehaviour
{
    GameObject m_from;
    GameObject m_to;

    public void SetEdges(GameObject gameObject, GameObject target)
    {
        m_from = gameObject;
        m_to = target;
        Update();
    }

    void Update()
    {
        if (m_from == null || m_to == null)
        {
            return;
        }
        Vector3 a = m_from.transform.position;
        Vector3 b = m_to.transform.position;
        transform.position = new Vector3((a.x + b.x) / 2, (a.y + b.y) / 2, transform.position.z);
        transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg);
    }
}
