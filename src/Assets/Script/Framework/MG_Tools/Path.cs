/*
 * Exposes an inspector-filled Node list; the indexer reads it directly and throws outside its
 * range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MG_Tools
{
// The nodes of a minigame's paths.
public class Path : MonoBehaviour
{
    [SerializeField] List<Node> m_path = new List<Node>();

    public List<Node> path
    {
        get { return m_path; }
    }

    public Node this[int index]
    {
        get { return m_path[index]; }
    }
}
}
