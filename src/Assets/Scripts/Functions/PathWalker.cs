/*
 * Moves a game object along a Path of Node objects in response to drag deltas, as one member of a
 * doubly linked chain of walkers joined through prev and next. WalkToByDelta is the entry point:
 * it scores the joints of the current base node against the drag, sets the direction flag, limits
 * the step, moves the transform and then rebuilds the movingFrom/movingTo segment. On way level 1
 * it also pushes segment changes through the whole chain with ResetMovingNodesSubWays, and asks
 * CanMovingNext how much room the chain's end walker has before moving. currentBase caches the
 * node the walker belongs to and updates it lazily when the nearest node changes, while
 * CorectingConections rebuilds the prev/next links from the walkers in m_otherPW. A node that
 * lists itself as its own next or prev entry is treated as a line end, and several branches stop
 * there.
 */
using MG_Tools;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathWalker : MonoBehaviour
{
    /// <summary>
    /// Node graph the walker snaps to; FindeNearNode scans every node of it.
    /// </summary>
    [SerializeField]
    private Path m_path;

    /// <summary>
    /// Walker behind this one in the chain; FindeExtremum and the backward propagation follow these
    /// links until they reach a null link or a link to the walker itself.
    /// </summary>
    [SerializeField]
    private PathWalker m_prev;

    [SerializeField]
    private PathWalker m_next;//подможет редактировать движение если будет попаться нелинейный участок
                              //false - если будет 2 соседные точки при движении вперекрест, со смысоженнием развязки

    private bool m_nextMove;//для установки движения в зависимости от соседней точки

    private bool m_wayChainged;//определяет совпадает ли вектор движения в зависимости от точки основания
    private bool m_chaingedViewed;//для того чтоб можно было теретировать информацию с одного кадра
    /// <summary>
    /// Invoked just before each position change in WalkToByDelta, so handlers still see the old
    /// position.
    /// </summary>
    public Action onMove;
    /// <summary>
    /// Backing cache for currentBase; it stays null until the first read fills it from the nearest
    /// node.
    /// </summary>
    private Node old_current_base;

    /// <summary>
    /// Candidate walkers for FindeWolkerByNode; only walkers in this list can become prev or next
    /// through CorectingConections.
    /// </summary>
    public List<PathWalker> m_otherPW;
    /// <summary>
    /// A change of direction is flagged as a reversal only while the cap is being dragged, so
    /// changes made outside a drag never reach wayChainged.
    /// </summary>
    private bool s_next
    {
        get { return m_nextMove; }
        set
        {
            if (color_cap.isDrag && m_nextMove != value)
                m_wayChainged = true;
            m_nextMove = value;
        }
    }
    /// <summary>
    /// Reads alternate. The first read marks the flag as seen and returns it, and the next read
    /// clears both fields and returns false. A reversal recorded while the seen mark is already set
    /// is cleared on the next read without being reported.
    /// </summary>
    public bool wayChainged
    {
        get
        {
            if (m_chaingedViewed)
            {
                m_chaingedViewed = false;
                m_wayChainged = false;
            }
            else
                m_chaingedViewed = true;
            return m_wayChainged;
        }
    }
    public PathWalker prev
    {
        get { return m_prev; }
        set { m_prev = value; }
    }
    public PathWalker next
    {
        get { return m_next; }
        set { m_next = value; }
    }
    /// <summary>
    /// Reads the nearest node on each access but does not adopt it directly: when it differs from
    /// the cache, the base advances to one joint of the old base.
    /// </summary>
    public Node currentBase
    {
        get
        {
            if (old_current_base == null)
            {
                old_current_base = FindeNearNode(transform.position);
                return old_current_base;
            }
            else if (old_current_base != FindeNearNode(transform.position))
            {
                // Candidates are the old base's joints on the cap's current way level, so one read
                // moves the base by at most one joint.
                List<Node> temp_nodes = FindeNodesByJoints(old_current_base, color_cap.way_level);
                List<float> paths = new List<float>();
                foreach (var node in temp_nodes)
                {
                    // Score is how much nearer the walker is to the joint than the old base is:
                    // with the old base at (0,0), joints at (10,0) and (-10,0) and the walker at
                    // (6,0), the scores are 10-4=6 and 10-16=-6, so (10,0) becomes the base.
                    paths.Add(((Vector2)old_current_base - (Vector2)node).magnitude - ((Vector2)transform.position - (Vector2)node).magnitude);
                }
                float max_value = paths[0];
                int index = 0;
                for (int i = 0; i < paths.Count; ++i)
                {
                    if (paths[i] > max_value)
                    {
                        max_value = paths[i];
                        index = i;
                    }
                }
                old_current_base = temp_nodes[index];
                return old_current_base;
            }
            return old_current_base;
        }
        set { old_current_base = value; }
    }
    /// <summary>
    /// Nearest joint of the current base over all its next and prev entries, since the default way
    /// level -1 ignores levels.
    /// </summary>
    public Node near_nbase_node
    {
        get { return FindeNearNodeByJoint(transform.position, currentBase); }
    }                         //точка по параметрам движения | если движется вдоль  точки | если вдоль линии
    public bool isOnSubways
    {
        get { return currentBase.nodal == Node.Type.sub; }
    }
    public bool isNext
    {
        get { return s_next; }
    }
    /// <summary>
    /// Fetched with GetComponent on every access; the setters below read it on each assignment.
    /// </summary>
    public mg09_colored_caps color_cap
    {
        get { return GetComponent<mg09_colored_caps>(); }
    }
    public Path path
    {
        get { return m_path; }
    }
    Node m_movingTo;
    /// <summary>
    /// While dragging, the old target's handle turns white and the new one red; elsewhere in this
    /// class the private field is assigned directly, which skips this recolouring.
    /// </summary>
    public Node movingTo
    {
        get
        {
            return m_movingTo;
        }
        set
        {
            if (m_movingTo != null && color_cap.isDrag)
                m_movingTo.m_handleColor = Color.white;
            if (value == null)
                Debug.Log("TrySetNull!!!");
            m_movingTo = value;
            if (color_cap.isDrag && m_movingTo != null)
                m_movingTo.m_handleColor = Color.red;
        }
    }
    Node m_movingFrom;
    /// <summary>
    /// Same handling as movingTo, with blue marking the origin handle.
    /// </summary>
    public Node movingFrom
    {
        get
        {
            return m_movingFrom;
        }
        set
        {
            if (m_movingFrom != null && color_cap.isDrag)
                m_movingFrom.m_handleColor = Color.white;
            if (value == null)
                Debug.Log("TrySetNull!!!");
            m_movingFrom = value;
            if (color_cap.isDrag && m_movingFrom != null)
                m_movingFrom.m_handleColor = Color.blue;
        }
    }
    /// <summary>
    /// Point on the movingFrom-movingTo segment matching the walker, parameterised on the axis the
    /// segment spans more. For a segment from (0,0) to (10,2), the walker's x goes to
    /// FindeDotBetweenByX; equal spans only log a warning and use y. Returns Vector3.zero when
    /// either end is missing.
    /// </summary>
    public Vector3 posOnLine
    {
        get
        {
            if (m_movingTo == m_movingFrom)
                Debug.Log("Errore!!! MovingFrom == MovingTo!!!");
            if (m_movingTo != null && m_movingFrom != null)
            {
                float xRatio = Mathf.Abs(m_movingTo.transform.position.x - movingFrom.transform.position.x);
                float yRatio = Mathf.Abs(m_movingTo.transform.position.y - movingFrom.transform.position.y);
                if (xRatio == yRatio)
                    Debug.LogWarning("xRatio == yRatio!!!! Errore!!!");
                if (xRatio > yRatio)//Границы выделения точек при которых можно выделить h:w < 1
                    return MG_Tool_Functions.FindeDotBetweenByX(m_movingFrom.transform.position, m_movingTo.transform.position, transform.position.x);
                else
                    return MG_Tool_Functions.FindeDotBetweenByY(m_movingFrom.transform.position, m_movingTo.transform.position, transform.position.y);
            }
            else
                return Vector3.zero;
        }
    }
    /// <summary>
    /// Fraction of the segment still to go to movingTo, not the distance covered from movingFrom.
    /// The /100 steps cancel, so a segment 50 long with the walker 10 from movingTo gives
    /// (10/0.5)/100 = 0.2. Missing ends return 0.1, and a zero length is replaced by 0.1 before
    /// dividing.
    /// </summary>
    public float posOnLinePercentage
    {
        get
        {
            if (m_movingFrom == null || m_movingTo == null)
            {
                Debug.Log("Errore!!!: null moving point " + name + " " + (m_movingFrom != null) + " " + (m_movingTo != null));
                return 0.1f;
            }
            if (m_movingFrom == m_movingTo)
                Debug.Log("Come From == go to");
            float length = ((Vector2)m_movingTo.transform.position - (Vector2)m_movingFrom.transform.position).magnitude;
            if (length == 0)
            {
                Debug.Log("bad_length");
                length = 0.1f;
            }
            float result = (((Vector2)transform.position - (Vector2)m_movingTo.transform.position).magnitude / (length / 100f)) / 100f;
            if (float.IsInfinity(result))
                Debug.Log("INFINITY " + ((Vector2)transform.position - (Vector2)m_movingTo.transform.position).magnitude + " " + ((Vector2)m_movingTo.transform.position - (Vector2)m_movingFrom.transform.position).magnitude);
            return result;
        }
    }
    /// <summary>
    /// Call count for FindeOtherBaseNRecalcMovingFromNMovingToNodes, printed when both segment ends
    /// coincide.
    /// </summary>
    uint counter = 0;
    /// <summary>
    /// Rebuilds the segment around the current base from its neighbours: index 1 only when sub-way
    /// mode is requested and the base is nodal, otherwise index 0. The fields are written directly,
    /// bypassing the setters' handle colouring.
    /// </summary>
    public void FindeOtherBaseNRecalcMovingFromNMovingToNodes(bool tIsSubWay = false)
    {
        counter++;
        Node
            tFirstNode = null,
            tSecondNode = null;
        float
            tFirstDistance = -1,
            tSecondDistance = -1;
        Node current_base = currentBase;
        int way_level = 0;
        if (tIsSubWay && current_base.nodal == Node.Type.nodal)
        {
            way_level = 1;
        }
        else
        {
            way_level = 0;
        }
        // A neighbour that is missing or equal to the base (a line end) counts as absent, and its
        // distance stays -1.
        tSecondNode = current_base.next[(current_base.nodal == Node.Type.nodal ? way_level : 0)];
        if (current_base.next != null && tSecondNode != null && tSecondNode != current_base)
            tSecondDistance = Vector2.Distance(tSecondNode.transform.position, transform.position);
        else
            tSecondNode = null;
        tFirstNode = current_base.prev[(current_base.nodal == Node.Type.nodal ? way_level : 0)];
        if (current_base.prev != null && tFirstNode != null && tFirstNode != current_base)
            tFirstDistance = Vector2.Distance(tFirstNode.transform.position, transform.position);
        else
            tFirstNode = null;
        // With both neighbours present, the farther one shows which side of the base the walker is
        // on. For example, prev 8 away and next 3 away puts the walker between base and next:
        // moving forward gives base→next, moving back gives next→base.
        if (s_next)
        {
            if (tFirstNode != null && tSecondNode != null)
            {
                if (tFirstDistance > tSecondDistance)
                {
                    m_movingFrom = current_base;
                    m_movingTo = tSecondNode;
                }
                else
                {
                    m_movingFrom = tFirstNode;
                    m_movingTo = current_base;
                }
            }
        }
        else
        {
            if (tFirstNode != null && tSecondNode != null)
            {
                if (tFirstDistance > tSecondDistance)
                {
                    m_movingFrom = tSecondNode;
                    m_movingTo = current_base;
                }
                else
                {
                    m_movingFrom = current_base;
                    m_movingTo = tFirstNode;
                }
            }
        }
        // With only one neighbour, the segment always runs through that neighbour, oriented by the
        // direction flag; with none, the previous segment is kept.
        if (tFirstNode != null && tSecondNode == null)
        {
            if (s_next)
            {
                m_movingTo = current_base;
                m_movingFrom = tFirstNode;
            }
            else
            {
                m_movingTo = tFirstNode;
                m_movingFrom = current_base;
            }
        }
        else if (tSecondNode != null && tFirstNode == null)
        {
            if (s_next)
            {
                m_movingTo = tSecondNode;
                m_movingFrom = current_base;
            }
            else
            {
                m_movingTo = current_base;
                m_movingFrom = tSecondNode;
            }
        }
        else if (tFirstNode == null && tSecondNode == null)
        {
            Debug.Log("ALL BAD!!!");//добые проверки
        }
        if (m_movingTo == m_movingFrom)
        {
            Debug.LogWarning("Errore Here!!! " + current_base.name + " " + counter);
        }
    }
    /// <summary>
    /// Derives this walker's segment from the walker ahead via next. Forward, the segment ends
    /// where that walker's segment starts and begins at that node's prev[0]; backward, it starts at
    /// that walker's target. A null is caught and logged, and any field already assigned stays
    /// assigned.
    /// </summary>
    public void ResetMovingNodes(bool tMovingForward)
    {
        try
        {
            if (tMovingForward)
            {
                m_movingTo = next.m_movingFrom;
                m_movingFrom = m_movingTo.prev[0];
            }
            else
            {
                m_movingFrom = next.m_movingTo;
                m_movingTo = m_movingFrom.prev[0];
            }
        }
        catch (NullReferenceException)
        {
            Debug.Log("NullReferenceException(ReseteMovingNodes(CicledWay)): " + name + " " + (next != null ? next.name : "null") + " " + (prev != null ? prev.name : "null"));
        }
    }
    /// <summary>
    /// Recursive step of ResetMovingNodesSubWays: tPrevCap is the caller, tRecForward picks whether
    /// recursion follows next links (true) or prev links (false), and tMovingForaward is the moved
    /// walker's direction. Each walker takes the segment adjacent to its caller's, so the chain
    /// ends up on consecutive segments.
    /// </summary>
    void ResetMovingNodeSubWaysR(bool tMovingForaward, PathWalker tPrevCap, bool tRecForward)
    {
        try
        {
            if (tRecForward)
            {
                if (tMovingForaward)
                {
                    // This segment starts at the caller's target and runs one node further, taking
                    // next[1] on a nodal node and next[0] elsewhere.
                    m_movingFrom = tPrevCap.m_movingTo;
                    if (m_movingFrom.next != null && m_movingFrom.next.Length > 0)
                    {
                        if (m_movingFrom.nodal == Node.Type.nodal)
                        {
                            m_movingTo = m_movingFrom.next [1];
                        }
                        else if (m_movingFrom.next [0] != m_movingFrom)
                        {
                            m_movingTo = m_movingFrom.next [0];
                        }
                        else
                        {
                            // A node whose next[0] is itself marks the end of the line; the target
                            // is cleared and recursion stops at this walker.
                            Debug.Log("Errore!!!");
							m_movingTo = null;
                            return;
                        }
                    }
                    else
                        Debug.Log("Errore!!! " + (m_movingFrom.next != null) + " " + (m_movingFrom.next.Length > 0));
                    if (m_movingTo == m_movingFrom)
                        Debug.Log("Errore movingTo == MovingFrom");
                    // Recursion goes on only while the new target is not a line end and a distinct
                    // next walker exists.
                    if (m_movingTo.next != null && m_movingTo.next.Length > 0 && m_movingTo.next [0] != m_movingTo && next != null && next != this)
                    {
                        next.ResetMovingNodeSubWaysR(tMovingForaward, this, tRecForward);
                    }
                }
                else
                {
                    // Backward motion reverses the segment: it ends at the caller's origin and
                    // starts one node further along next.
                    m_movingTo = tPrevCap.movingFrom;
                    if (m_movingTo.next != null && m_movingTo.next.Length > 0)
                    {
                        if (m_movingTo.nodal == Node.Type.nodal)
                        {
                            m_movingFrom = m_movingTo.next [1];
                        }
                        else if (m_movingTo.next [0] != m_movingTo)
                        {
                            m_movingFrom = m_movingTo.next [0];
                        }
                        else
                        {
                            Debug.Log("Errore!!! ");
							m_movingFrom = null;
                            return;
                        }
                    }
                    else
                        Debug.Log("Errore!!! " + (m_movingTo.next != null) + " " + (m_movingTo.next.Length > 0));
                    if (m_movingFrom == m_movingTo)
                        Debug.Log("Errore movingTo == MovingFrom");
                    if (m_movingFrom.next != null && m_movingFrom.next.Length > 0 && m_movingFrom.next [0] != m_movingFrom && next != null && next != this)
                    {
                        next.ResetMovingNodeSubWaysR(tMovingForaward, this, tRecForward);
                    }
                }
            }
            else
            {
                if (tMovingForaward)
                {
                    // Walking the chain through prev links mirrors the forward case, using the
                    // prev arrays and index 1 on nodal nodes.
                    m_movingTo = tPrevCap.m_movingFrom;
                    if (m_movingTo.prev != null && m_movingTo.prev.Length > 0)
                    {
                        if (m_movingTo.nodal == Node.Type.nodal)
                        {
                            m_movingFrom = m_movingTo.prev [1];
                        }
                        else if (m_movingTo.prev [0] != m_movingTo)
                        {
                            m_movingFrom = m_movingTo.prev [0];
                        }
                        else
                        {
                            Debug.Log("Errore!!!");
							m_movingFrom = null;
                            return;
                        }
                    }
                    else
                        Debug.Log("Errore!!! " + (m_movingTo.prev != null) + " " + (m_movingTo.prev.Length > 0));
                    if (m_movingTo == m_movingFrom)
                        Debug.Log("Errore movingTo == MovingFrom");
                    if (m_movingFrom.prev != null && m_movingFrom.prev.Length > 0 && m_movingFrom.prev [0] != m_movingFrom && prev != null && prev != this)
                    {
                        prev.ResetMovingNodeSubWaysR(tMovingForaward, this, tRecForward);
                    }
                }
                else
                {
                    m_movingFrom = tPrevCap.m_movingTo;
                    if (m_movingFrom.prev != null && m_movingFrom.prev.Length > 0)
                    {
                        if (m_movingFrom.nodal == Node.Type.nodal)
                        {
                            m_movingTo = m_movingFrom.prev [1];
                        }
                        else if (m_movingFrom.prev [0] != m_movingFrom)
                        {
                            m_movingTo = m_movingFrom.prev [0];
                        }
                        else
                        {
                            Debug.Log("Errore!!! " + m_movingFrom.prev [0].name + " " + m_movingFrom.name + " isNodal" + (m_movingFrom.nodal == Node.Type.nodal));
							m_movingTo = null;
                            return;
                        }
                    }
                    else
                        Debug.Log("Errore!!! " + (m_movingFrom.prev != null) + " " + (m_movingFrom.prev.Length > 0));
                    if (m_movingFrom == m_movingTo)
                        Debug.Log("Errore movingTo == MovingFrom");
                    if (m_movingTo.prev != null && m_movingTo.prev.Length > 0 && m_movingTo.prev [0] != m_movingTo && prev != null && prev != this)
                    {
                        prev.ResetMovingNodeSubWaysR(tMovingForaward, this, tRecForward);
                    }
                }
            }
        }
        catch (NullReferenceException)
        {
            // Any null met here ends propagation at this walker; walkers further along keep their
            // old segments.
            Debug.Log("NullReferenceException(ResetMovingNodesSubWays): " + name + " " + (next != null ? next.name : "null") + " " + (prev != null ? prev.name : "null") + " movingForward: " + s_next);
        }
    }
    public void ResetMovingNodesSubWays(PathWalker tMovedCap)//Просчитывает базу(позицию) каждого капсула и перезаписывает данные опорных точек
    {
        // Propagation starts on both sides of the moved walker with its current direction; walkers
        // beyond a missing or self link are not visited.
        if (tMovedCap.next != null && tMovedCap.next != tMovedCap)
            tMovedCap.next.ResetMovingNodeSubWaysR(tMovedCap.isNext, tMovedCap, true);
        if (tMovedCap.prev != null && tMovedCap.prev != tMovedCap)
            tMovedCap.prev.ResetMovingNodeSubWaysR(tMovedCap.isNext, tMovedCap, false);
    }
    /// <summary>
    /// Follows next or prev links until a walker with no link, or a link to itself, and returns
    /// that end walker; tMovedCap is only passed along. Recursion depth equals the chain length on
    /// that side.
    /// </summary>
    public PathWalker FindeExtremum(PathWalker tMovedCap,PathWalker tCurr, bool tIsNext)// ресурсоемкий поиск последнего
    {
        if(tIsNext)
        {
            if(tCurr.next!=null && tCurr.next != tCurr)
                return FindeExtremum(tMovedCap,tCurr.next,tIsNext);
            return tCurr;
        }
        else
        {
            if(tCurr.prev!=null && tCurr.prev!=tCurr) 
                return FindeExtremum(tMovedCap,tCurr.prev,tIsNext);
            return tCurr;
        }
    }
    public void Start()
    {
        transform.position = FindeNearNode(transform.position).globalPos;//может помещать капусл не в тот путь
    }
    public void AligneByNear()
    { 
        transform.position = FindeNearNode(transform.position).globalPos;
    }
    /// <summary>
    /// Linear scan in the XY plane; nodes 15000 or more away are never chosen, and the first node
    /// is returned in that case.
    /// </summary>
    public Node FindeNearNode(Vector3 t_nearPos)
    {
        int t_index = 0;
        float t_dictinse = 15000f;
        for (int i = 0; i < m_path.path.Count; i++)
        {
            float t_distance = Vector2.Distance(t_nearPos, m_path[i].transform.position);
            if (t_distance < 0)
                Debug.LogError("Errore: Bad Length!!!");
            if (t_distance < t_dictinse)
            {
                t_dictinse = t_distance;
                t_index = i;
            }
        }
        return m_path[t_index];
    }
    /// <summary>
    /// Picks the nearest of the joints from FindeNodesByJoints by full 3D distance to globalPos,
    /// falling back to the first joint when none is closer than 1500.
    /// </summary>
    public Node FindeNearNodeByJoint(Vector3 tNearPos, Node tPathPoint, int way_level = -1)//by Path
    {
        List<Node> tTemp_nodes = FindeNodesByJoints(tPathPoint, way_level);
        int t_index = 0;
        float t_magnitudeDist = 1500;
        for (int i = 0; i < tTemp_nodes.Count; ++i)
        {
            float Temp = (tNearPos - tTemp_nodes[i].globalPos).magnitude;
            if (Temp < t_magnitudeDist)
            {
                t_magnitudeDist = Temp;
                t_index = i;
            }
        }
        return tTemp_nodes[t_index];
    }
    /// <summary>
    /// Level -1 or a non-nodal point yields every next entry, then every prev entry; this can
    /// include the point itself where it marks a line end. A nodal point with a level yields only
    /// next[level] and prev[level]. Callers keep the first of equal scores, so next entries win
    /// ties.
    /// </summary>
    public List<Node> FindeNodesByJoints(Node tPathPoint, int way_level = -1)
    {
        List<Node> tTemp_nodes = new List<Node>();
        if (way_level == -1 || tPathPoint.nodal != Node.Type.nodal)
        {
            foreach (var node in tPathPoint.next)
            {
                tTemp_nodes.Add(node);
            }
            foreach (var node in tPathPoint.prev)
            {
                tTemp_nodes.Add(node);
            }
        }
        else
        {
            tTemp_nodes.Add(tPathPoint.next[way_level]);
            tTemp_nodes.Add(tPathPoint.prev[way_level]);
        }
        return tTemp_nodes;
    }
    /// <summary>
    /// Uses UnityEngine.Object equality, so a destroyed object compares equal to null.
    /// </summary>
    public bool ExistInArray<T>(T[] t_list, T t_obj) where T: UnityEngine.Object
    {
        for (int i = 0; i < t_list.Length; i++)
            if (t_list[i] == t_obj)
                return true;
        return false;
    }
    /// <summary>
    /// Moves the walker one drag step from t_prev_dot toward t_next_dot and returns the joint it
    /// moved toward, or null when the move is refused.
    /// </summary>
    public Node WalkToByDelta(Vector2 t_prev_dot, Vector2 t_next_dot, int way_level)
    {
        Node l_base = currentBase;
        if (mg09_colored_caps.aligningForSubway)//t_way_level - если 0 - позицианирование с уровнем дорог, 1 - с уровнем подтокодов
            if (currentBase.nodal == Node.Type.nodal)
                way_level = 1;//если мы движемся по уровню 1 то мы используем его даже в стрелках
        List<Node> t_nodes = FindeNodesByJoints(l_base, way_level);//!!!!!!И так лиш используем 2 основных направления
        //далее выбираем то напрваление движения в котором минимальное отлонениие (условно на 360 градусов)
        List<float> t_temp = new List<float>();//раскладываем по координатам (магнитуда полученого вектора дает ответ про отдаленность точки)
        // Each joint scores by how much the drag brings the pointer nearer to it. With a drag from
        // (0,0) to (5,0), a joint at (10,0) scores 10-5=5 and one at (-10,0) scores 10-15=-5; the
        // first highest score wins.
        foreach (var node in t_nodes)
        {
            t_temp.Add((t_prev_dot - (Vector2)node).magnitude - (t_next_dot - (Vector2)node).magnitude);
        }
        float maxValue = t_temp[0];
        int t_index_of_maxValue = 0;
        for (int i = 0; i < t_temp.Count; i++)
        {
            if (t_temp[i] > maxValue)
            {
                maxValue = t_temp[i];
                t_index_of_maxValue = i;
            }
        }
        // The array holding the winning joint sets the direction flag; next is checked first, so a
        // node found in both arrays counts as forward.
        if (ExistInArray(l_base.next, t_nodes[t_index_of_maxValue]))
            s_next = true;
        else if (ExistInArray(l_base.prev, t_nodes[t_index_of_maxValue]))// бывает такое что выбранное напрвление не является конечна точкой
            s_next = false;//поэтому мы просто в таком случае двигаемся в ту сторону в которой точка находится
        else//тогда капс заго
            return null;

        //движение
        float way_Control_value = -1;
        // On level 1 the whole chain's segments are refreshed first, then the walker at the
        // chain's leading end in the move direction reports the room left.
        if (way_level == 1)
        {
            FindeOtherBaseNRecalcMovingFromNMovingToNodes(true);
            ResetMovingNodesSubWays(this);

            PathWalker tExtrem = FindeExtremum(this, this, s_next);
            way_Control_value = CanMovingNext(tExtrem, s_next);
            // With no room left, the move is refused when this walker's own target is a line end,
            // or when the check returned exactly -1 (bad segment, or a terminal target within 10
            // units).
            if (way_Control_value <= 0)
            {
                if (s_next)
                {
                    if (m_movingTo != null)
                    {
                        if (m_movingTo.next == null || m_movingTo.next.Length <= 0 || m_movingTo.next[0] == movingTo)
                            return null;
                    }
                }
                else
                {
                    if (m_movingTo != null)
                    {
                        if (m_movingTo.prev == null || m_movingTo.prev.Length <= 0 || m_movingTo.prev[0] == movingTo)
                            return null;
                    }
                }
                if (way_Control_value == -1)
                {
                    return null;
                }
            }
        }
        // Step length is the drag length, capped at 20 on level 1 and 40 on level 0.
        float t_deltaMagnitude = (t_prev_dot - t_next_dot).magnitude;
        if (way_level == 1)
        {
            if (t_deltaMagnitude > 20f)//Контролируемая част!!!!
                t_deltaMagnitude = 20f;//хз какая часть !!!!
        }
        else
        {
            if (t_deltaMagnitude > 40f)
                t_deltaMagnitude = 40f;
        }
        // When the leading walker's target is a line end, a step longer than its remaining room is
        // refused outright rather than shortened.
        if (way_level == 1)
        {
            PathWalker t_extrem = FindeExtremum(this, this, s_next);
            if (t_extrem.movingTo == null)
                return null;
            if (t_extrem.movingFrom == null)
                return null;
            if (s_next)
            {
                if (t_extrem.movingTo != null && t_extrem.movingTo.next != null && t_extrem.movingTo.next.Length > 0 && t_extrem.movingTo.next[0] == t_extrem.movingTo)
                    if (t_deltaMagnitude > way_Control_value)
                        return null;
            }
            else
            {
                if (t_extrem.movingTo != null && t_extrem.movingTo.prev != null && t_extrem.movingTo.prev.Length > 0 && t_extrem.movingTo.prev[0] == t_extrem.movingTo)
                    if (t_deltaMagnitude > way_Control_value)
                        return null;
            }
        }
        if (way_level == 1)
        {
            if (t_deltaMagnitude > 20f)//Контролируемая част!!!!
                t_deltaMagnitude = 20f;//хз какая часть !!!!
        }
        else
        {
            if (t_deltaMagnitude > 40f)
                t_deltaMagnitude = 40f;
        }
        // Steps toward the chosen joint when the walker is already nearer to it than the base is,
        // or within 5 of the base; otherwise it steps back toward the base first. Base (0,0),
        // joint (10,0): at (3,0) 7<10, and at (-3,0) 3<5, so both move toward the joint; at (-6,0)
        // neither holds, so it moves to the base.
        if (((Vector2)transform.position - (Vector2)t_nodes[t_index_of_maxValue]).magnitude <
             ((Vector2)l_base - (Vector2)t_nodes[t_index_of_maxValue]).magnitude ||

           ((Vector2)l_base - (Vector2)transform.position).magnitude < 5f)//через термометрию не прикольно ибо периодичность
        {
            if (onMove != null)
                onMove();
            transform.position = transform.position + ((Vector3)t_nodes[t_index_of_maxValue] - transform.position).normalized * t_deltaMagnitude;
        }
        else
        {
            if (onMove != null)
                onMove();
            transform.position = transform.position + ((Vector3)l_base - transform.position).normalized * t_deltaMagnitude;
        }

        // After a reversal during a drag the walker is snapped onto its segment; on level 0 this
        // is still the segment from before this step.
        if (wayChainged)
            transform.position = posOnLine;

        // The segment is rebuilt after the move, and on level 1 pushed through the chain again,
        // before the mg09_colored_caps component's onMove is called.
        if (way_level == 0)
        {
            FindeOtherBaseNRecalcMovingFromNMovingToNodes(false);
            this.color_cap.onMove(color_cap);
        }
        else
        {
            FindeOtherBaseNRecalcMovingFromNMovingToNodes(true);
            ResetMovingNodesSubWays(this);
            this.color_cap.onMove(color_cap);
        }

        return t_nodes[t_index_of_maxValue];
    }
    /// <summary>
    /// Room left for the chain's end walker: its distance to its target minus 10, when the target
    /// has a further node in the move direction or is more than 10 away. Distance 25 gives 15, a
    /// non-terminal target 4 away gives -6, and a terminal target 8 away gives -1, as does a
    /// missing or degenerate segment.
    /// </summary>
    public float CanMovingNext(PathWalker tExtremCap, bool tIsMoveNext)//будет идти не на границу, по ней! тот что и подтокодов
    {
        if (tExtremCap.movingTo == tExtremCap.movingFrom||
            tExtremCap.movingTo == null||
            tExtremCap.movingFrom == null)
        {
            Debug.Log("Bad Moving Points!!!");
            return -1;
        }
        if (tIsMoveNext)
        {
            Node t_base = null;
            if (tExtremCap.movingTo.nodal == Node.Type.nodal)
                t_base = tExtremCap.movingTo.next[1];
            else
                t_base = tExtremCap.movingTo.next[0];
            if ((tExtremCap.movingTo.next != null && tExtremCap.movingTo.next.Length > 0 && t_base != null && t_base != tExtremCap.movingTo) || 
                Vector2.Distance(tExtremCap.transform.position, tExtremCap.movingTo.transform.position) > 10f)
                return Vector2.Distance(tExtremCap.transform.position, tExtremCap.movingTo.transform.position) - 10f;//10 - величина поля выхода через стрелки
        }
        else
        {
            Node t_base = null;
            if (tExtremCap.movingTo.nodal == Node.Type.nodal)
                t_base = tExtremCap.movingTo.prev[1];
            else
                t_base = tExtremCap.movingTo.prev[0];
            if ((tExtremCap.movingTo.prev != null && tExtremCap.movingTo.prev.Length > 0 && t_base != null && t_base != tExtremCap.movingTo) ||
                Vector2.Distance(tExtremCap.transform.position, tExtremCap.movingTo.transform.position) > 10f)
                return Vector2.Distance(tExtremCap.transform.position, tExtremCap.movingTo.transform.position) - 10f;//10 - величина поля выхода через стрелки
        }
        return -1;
    }
    /// <summary>
    /// Returns the first walker in m_otherPW that IsNear places within 5 of the node, or null; the
    /// list order decides between several.
    /// </summary>
    public PathWalker FindeWolkerByNode(Node tNode)
    {
        if (tNode != null)
            for (int i = 0; i < m_otherPW.Count; ++i)
            {
                if (MG_Tool_Functions.IsNear(m_otherPW[i].transform.position, tNode.transform.position, 5f))
                {
                    return m_otherPW[i];
                }
            }
        return null;
    }
    /// <summary>
    /// Relinks this walker according to the type of its nearest node. On a nodal node, forSubWays
    /// sets the way level, old neighbours are unlinked on both sides, and walkers on that level's
    /// prev and next nodes are linked both ways. In sub-way mode, links to walkers that also stand
    /// on nodal nodes are dropped again.
    /// </summary>
    public void CorectingConections(bool forSubWays)
    {
        Node temp_test = FindeNearNode(transform.position);
        if (temp_test.nodal == Node.Type.nodal)
        {
            if (forSubWays)
                color_cap.way_level = 1;
            else
                color_cap.way_level = 0;
            PathWalker temp = FindeWolkerByNode(temp_test.prev[color_cap.way_level]);
            PathWalker temp1 = FindeWolkerByNode(temp_test.next[color_cap.way_level]);
            if (m_prev != null)
                m_prev.next = null;
            m_prev = null;
            if (m_next != null)
                m_next.prev = null;
            m_next = null;
            m_prev = temp;
            m_next = temp1;
            if (temp != null)
                temp.next = this;
            if (temp1 != null)
                temp1.prev = this;
            if (forSubWays)
            {
                if (next != null && next.FindeNearNode(next.transform.position).nodal == Node.Type.nodal)
                {
                    next.prev = null;
                    next = null;
                }
                if (prev != null && prev.FindeNearNode(prev.transform.position).nodal == Node.Type.nodal)
                {
                    prev.next = null;
                    prev = null;
                }
            }
        }
        else if (temp_test.nodal == Node.Type.sub)
        {
            // On a sub node the way level is always 1, and links change only in sub-way mode.
            // Former neighbours keep their back links; only this walker's side and the new
            // neighbour's side are written.
            color_cap.way_level = 1;
            if (forSubWays)
            {
                PathWalker temp = null;
                PathWalker temp1 = null;
                if (temp_test.next != null && temp_test.next.Length > 0)
                {
                    temp = FindeWolkerByNode(temp_test.next[0]);
                    if (temp != null && temp != this)
                    {
                        next = temp;
                        temp.prev = this;
                    }
                    else
                        next = null;
                    // A link through a nodal neighbour node is cut again when the walker found
                    // there stands on a nodal node; this test reads currentBase rather than the
                    // nearest node.
                    if (currentBase.next[0].nodal == Node.Type.nodal && temp != null && temp.FindeNearNode(temp.transform.position).nodal == Node.Type.nodal)
                    {
                        temp.prev = null;
                        next = null;// лучше так делать чем просто прибовлять, что бы не нарушить полностью целостность
                    }
                }
                if (temp_test.prev != null && temp_test.prev.Length > 0)
                {
                    temp1 = FindeWolkerByNode(temp_test.prev[0]);
                    if ((temp1 != null && temp1 != this))
                    {
                        prev = temp1;
                        temp1.next = this;
                    }
                    else
                        prev = null;
                    if (currentBase.prev[0].nodal == Node.Type.nodal && temp1 != null && temp1.FindeNearNode(temp1.transform.position).nodal == Node.Type.nodal)
                    {
                        temp1.next = null;
                        prev = null;// таже ситуация что и с next
                    }
                }
            }
        }
        else if (temp_test.nodal == Node.Type.sttn && forSubWays == false)
        {
            // Station nodes outside sub-way mode only reset the way level and leave links
            // unchanged; station nodes in sub-way mode change nothing.
            color_cap.way_level = 0;
        }
    }
}
