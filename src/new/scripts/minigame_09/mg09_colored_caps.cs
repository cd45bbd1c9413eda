/*
 * Drives one draggable cap of the minigame_09 puzzle. A mouse press picks which track level the
 * cap moves on, dragging moves its PathWalker along that track by the mouse delta, and release
 * snaps the pressed cap and the chain of caps linked to it onto nodes. Every cap runs the same
 * per-frame code, so the statics pushed and m_aligningForSubway carry the press from the clicked
 * cap into release handling. Only the cap whose walker is pushed does the snapping, while every
 * cap fires OnAligne. HideLight and ShowLight take a cap's colour out of play and restore it.
 */
using UnityEngine;
using System.Collections.Generic;

public class mg09_colored_caps : Sprite
{
    public enum Colors { orange, blue, violet, green, yellow, none }
    /// <summary>
    /// Compared by the scene's win check; HideLight sets it to none, which no win rule matches.
    /// </summary>
    [SerializeField] private Colors m_capColor = Colors.violet;
    [SerializeField] private Sprite m_colorSprite = null;
    /// <summary>
    /// Local position the scene's skip puts this cap's walker at.
    /// </summary>
    [SerializeField] private Vector3 m_winPoses = Vector3.zero;
    
    public System.Action OnAligne = null;
    public System.Action<mg09_colored_caps> onMove = null;
    
    public minigame_09_capitan_key main = null;

    private bool m_isDrag = false;

    /// <summary>
    /// Walker of the cap most recently pressed, shared by all caps; release handling snaps only
    /// this one, and it stays set after release.
    /// </summary>
    public static PathWalker pushed = null;
    /// <summary>
    /// Shared across caps: true while movement and snapping use the branch (index 1) entries of
    /// nodes instead of the main (index 0) ones.
    /// </summary>
    private static bool m_aligningForSubway = false;

    private Vector2 m_startPos = Vector3.zero;

    /// <summary>
    /// Looked up on every access; the walker is on the same GameObject as the cap.
    /// </summary>
    public PathWalker path_walker { get { return GetComponent<PathWalker>(); } }
    public Colors cap_color { get { return m_capColor; } }
    public static bool aligningForSubway { get { return m_aligningForSubway; } }
    public Vector3 winPoses { get { return m_winPoses; } }
    public bool isDrag { get { return m_isDrag; } }

    /// <summary>
    /// Colour saved by HideLight for ShowLight; seeded in Awake so a ShowLight without a prior
    /// HideLight keeps the inspector colour.
    /// </summary>
    private Colors tmpColor = Colors.none;

    public void HideLight()
    {
        // Calls are meant to alternate with ShowLight: a second HideLight in a row would save none
        // over the stored colour.
        tmpColor = m_capColor;
        m_capColor = Colors.none;
        m_colorSprite.Hide();
        m_colorSprite.gameObject.SetActive(false);
    }
    public void ShowLight()
    {
        m_colorSprite.gameObject.SetActive(true);
        m_capColor = tmpColor;
        m_colorSprite.Show();
        // Keeps the light sprite from taking clicks so presses land on the cap.
        m_colorSprite.ignoreMouse = true;
    }

    public override void Awake()
    {
        tmpColor = m_capColor;
        base.Awake();
    }

    private bool m_checkedWayOnNodal = false;
    public override void Start()
    {
        base.Start();

        // Caps that start on the subway track move on level 1 from the first drag.
        if (path_walker.isOnSubways)
            way_level = 1;

        // A press on a node whose type is not none starts the drag and, on a nodal node or while
        // on subways, switches every walker to subway connections with the branch still open for
        // the drag to decide. A press on a plain node starts the drag with main connections and
        // marks the branch as already chosen.
        onMouseDown = delegate (MouseResponder arg1)
        {
            m_aligningForSubway = false;

            MG_Tools.Node node = path_walker.currentBase;

            if (node.nodal != MG_Tools.Node.Type.none)
            {
                m_isDrag = true;
                m_startPos = App.mousePosition2D;
                // Published statically so the release code in every cap knows which walker to
                // snap.
                pushed = GetComponent<PathWalker>();

                if (node.nodal == MG_Tools.Node.Type.nodal || path_walker.isOnSubways)
                {
                    m_aligningForSubway = true;
                    way_level = 1;
                    for (int i = 0; i < path_walker.m_otherPW.Count; i++)
                        path_walker.m_otherPW[i].CorectingConections(true);

                }
            }
            else
            {
                m_isDrag = true;
                m_startPos = App.mousePosition2D;
                pushed = GetComponent<PathWalker>();

                m_aligningForSubway = false;
                // Off a junction there is no branch to choose, so DoUpdate walks straight away.
                m_checkedWayOnNodal = true;
                for (int i = 0; i < path_walker.m_otherPW.Count; i++)
                    path_walker.m_otherPW[i].CorectingConections(false);
            }
        };
    }
    /// <summary>
    /// Track level passed to WalkToByDelta: 0 for main routes, 1 for subway routes.
    /// </summary>
    public int way_level = 0;
    

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (Input.GetMouseButtonDown(0))
        {
        }

        // Runs in every cap on release. All caps clear their drag flag and all call OnAligne, so a
        // handler set on each cap runs once per cap per release; only the pressed cap snaps.
        if (Input.GetMouseButtonUp(0))
        {
            m_isDrag = false;

            if (pushed == path_walker)
                AligneByPath();

            if (OnAligne != null) OnAligne();
            m_checkedWayOnNodal = false;
        }

        // Acts only while the button is held, this cap was the one pressed, and the mouse has
        // moved since the last frame.
        if (Input.GetMouseButton(0) && m_isDrag && m_startPos != App.mousePosition2D)
        {
            // Once the branch is settled or the walker is off a nodal node, movement follows the
            // mouse delta. The start point is reset each frame so the delta is per frame.
            if (m_checkedWayOnNodal || path_walker.currentBase.nodal != MG_Tools.Node.Type.nodal)
            {
                path_walker.WalkToByDelta(m_startPos, App.mousePosition2D, way_level);
                m_startPos = App.mousePosition2D;
                // Leaving the junction fixes the branch until the next release.
                if (path_walker.currentBase.nodal != MG_Tools.Node.Type.nodal)
                    m_checkedWayOnNodal = true;
            }
            else
            {
                MG_Tools.Node node = path_walker.currentBase;
                if (node.nodal != MG_Tools.Node.Type.nodal)
                {
                    m_checkedWayOnNodal = true;
                    return;
                }

                // Each value is how much the mouse's distance to a neighbour changed since the
                // press, so the most negative one marks where the drag points. next[0] and prev[0]
                // are the main route and next[1] and prev[1] the branch, so a nodal node needs at
                // least two of each. Example: dragging 5 units toward next[1] gives s = -5, with
                // n, p and u around +2 to +4, so the branch wins.
                float n = Vector2.Distance(App.mousePosition2D, node.next[0]) - Vector2.Distance(m_startPos, node.next[0]);
                float p = Vector2.Distance(App.mousePosition2D, node.prev[0]) - Vector2.Distance(m_startPos, node.prev[0]);
                float s = Vector2.Distance(App.mousePosition2D, node.next[1]) - Vector2.Distance(m_startPos, node.next[1]);
                float u = Vector2.Distance(App.mousePosition2D, node.prev[1]) - Vector2.Distance(m_startPos, node.prev[1]);

                // A result that passes neither test leaves the mode as it was but still settles
                // the branch below.
                if ((n < s && n < u) || (p < s && p < u))
                {
                    m_aligningForSubway = false;
                    way_level = 0;
                    for (int i = 0; i < path_walker.m_otherPW.Count; i++)
                        path_walker.m_otherPW[i].CorectingConections(false);
                }
                else if ((s < n && s < p) || (u < n && u < p))
                {
                    m_aligningForSubway = true;
                    way_level = 1;
                    for (int i = 0; i < path_walker.m_otherPW.Count; i++)
                        path_walker.m_otherPW[i].CorectingConections(true);
                }
                m_checkedWayOnNodal = true;
            }
        }
    }

    /// <summary>
    /// Snaps the pressed walker onto its current node, then walks its next links, placing each
    /// following cap on the node after its predecessor. In subway mode it does the same along prev
    /// links. Each walk stops at a missing link, on returning to the pressed walker, or after 50
    /// steps. alignedCaps keeps a cap from being placed twice when the chain loops.
    /// </summary>
    public void AligneByPath()
    {
        List<PathWalker> alignedCaps = new List<PathWalker>();

        if (pushed != null)
        {
            MG_Tools.Node n = pushed.currentBase;
            // Assigning a Node to a position relies on the Node type converting to a Vector3.
            pushed.transform.position = n;

            pushed.currentBase = pushed.FindeNearNode(pushed.transform.position);

            // Landing on a sub node turns on the backward pass below, even if the press chose main
            // routes.
            if (pushed.currentBase.nodal == MG_Tools.Node.Type.sub)
                m_aligningForSubway = true;

            alignedCaps.Add(pushed);

            PathWalker pw = pushed;
            int c = 0;
            while (true)
            {
                if (pw.next != null)
                {
                    pw.next.color_cap.AligneByPrev(pw, true, alignedCaps);
                    n = pw.next.FindeNearNode(pw.next.transform.position);
                    // Overwrites the predecessor's node, which AligneByPrev stored, with the node
                    // nearest the new position.
                    pw.next.currentBase = n;

                    if (pw.next != pushed)
                        pw = pw.next;
                    else break;
                }
                else break;

                c++;
                if (c >= 50)
                    break;
            }

            if (m_aligningForSubway)
            {
                c = 0;
                pw = pushed;

                while (true)
                {
                    if (pw.prev != null)
                    {
                        pw.prev.color_cap.AligneByPrev(pw, false, alignedCaps);

                        n = pw.prev.FindeNearNode(pw.prev.transform.position);

                        pw.prev.currentBase = n;

                        if (pw.prev != pushed)
                            pw = pw.prev;
                        else break;
                    }
                    else break;
                    c++;
                    if (c >= 50) break;
                }
            }
            alignedCaps.Clear();

            // Walkers on a plain node (type none) keep the place the chains gave them; the rest
            // are passed to AligneByNear.
            for (int i = 0; i < path_walker.m_otherPW.Count; i++)
            {
                if (path_walker.m_otherPW[i].currentBase.nodal != MG_Tools.Node.Type.none)
                    path_walker.m_otherPW[i].AligneByNear();
            }

            // Connections are rebuilt in subway mode for every walker after the snap, whichever
            // mode the drag used.
            for (int i = 0; i < path_walker.m_otherPW.Count; i++)
                path_walker.m_otherPW[i].CorectingConections(true);
        }
        else
            Debug.Log("Cant Be Aligned!!!");
    }

    /// <summary>
    /// Places this cap on a neighbour of the node nearest prev: a next entry when next is true, a
    /// prev entry otherwise. Entry 1 (the branch) is taken at a nodal node when subway mode is on
    /// or this cap already sits nearest a sub node; otherwise entry 0 is taken. A cap already in
    /// alignedCaps is not moved.
    /// </summary>
    public void AligneByPrev(PathWalker prev, bool next, List<PathWalker> alignedCaps)
    {
        MG_Tools.Node n = prev.FindeNearNode(prev.transform.position);

        if (next && alignedCaps.FindIndex(p => p == path_walker) < 0)
        {
            if (n.next.Length > 0)
            {
                if (m_aligningForSubway && n.nodal == MG_Tools.Node.Type.nodal)
                    transform.position = n.next[1];
                else if (path_walker.FindeNearNode(transform.position).nodal == MG_Tools.Node.Type.sub && n.nodal == MG_Tools.Node.Type.nodal)
                    transform.position = n.next[1];
                else
                    transform.position = n.next[0];
            }
            else
                Debug.Log("Errore Alignement NEXT.length < 1");

            path_walker.currentBase = n;
            alignedCaps.Add(path_walker);

        }
        else if (alignedCaps.FindIndex(p => p == path_walker) < 0)
        {
            if (n.prev.Length > 0)
            {
                if (m_aligningForSubway && n.nodal == MG_Tools.Node.Type.nodal)
                    transform.position = n.prev[1];
                else if (path_walker.FindeNearNode(transform.position).nodal == MG_Tools.Node.Type.sub && n.nodal == MG_Tools.Node.Type.nodal)
                    transform.position = n.prev[1];
                else
                    transform.position = n.prev[0];
            }
            else
                Debug.Log("Errore Alignement PREV.length < 1");

            path_walker.currentBase = n;
            alignedCaps.Add(path_walker);

        }
        else
        {
            if (!m_aligningForSubway)
            {
                Debug.Log(name);
            }
                
        }

        if (path_walker.FindeNearNode(transform.position).name == "Node6" && name == "CAP4")
        {
            Debug.Log("tryAligneCap4");
        }
    }

    /// <summary>
    /// Hides the cap and the sprites GetObjects returns for it.
    /// </summary>
    public new void Hide()
    {
        base.Hide();

        Sprite[] objs = this.GetObjects<Sprite>(false).ToArray();
        for (int i = 0; i < objs.Length; i++)
            objs[i].Hide();
    }
    /// <summary>
    /// Shown sprites are set to ignore the mouse so clicks reach the cap.
    /// </summary>
    public new void Show()
    {
        base.Show();
        Sprite[] arts = this.GetObjects<Sprite>(false).ToArray();
        for (int i = 0; i < arts.Length; i++)
        {
            arts[i].Show();
            arts[i].ignoreMouse = true;
        }
    }
}
