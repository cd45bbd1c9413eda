using System.Collections.Generic;
using UnityEngine;

namespace MG_Tools
{
// A path given by its points (world positions).
public class PathVector3 : MonoBehaviour
{
    [SerializeField] List<Vector3> m_path = new List<Vector3>();

    public List<Vector3> path
    {
        get { return m_path; }
    }

    public Vector3 this[int index]
    {
        get { return m_path[index]; }
    }
}
}
