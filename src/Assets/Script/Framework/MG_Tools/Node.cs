using UnityEngine;

namespace MG_Tools
{
// A point of a path (Path) that walkers (PathWalker) move along; next/prev are the neighbouring nodes,
// one a way (a nodal node joins several ways: next[i], prev[i] for way i).
public class Node : MonoBehaviour
{
    public enum Type
    {
        none,
        nodal,
        sub,
        sttn        // an end station of a way
    }

    public Node[] next = new Node[0];
    public Node[] prev = new Node[0];
    public Type nodal = Type.none;
    public Color m_handleColor = Color.white;     // editor handle

    public Vector3 globalPos
    {
        get { return transform.position; }
    }

    // the way on which node follows this one, -1 if none
    public int NextConteinsNode(Node node)
    {
        return System.Array.IndexOf(next, node);
    }

    // a node stands for its place
    public static implicit operator Vector3(Node node)
    {
        return node.transform.position;
    }

    public static implicit operator Vector2(Node node)
    {
        return node.transform.position;
    }
}
}
