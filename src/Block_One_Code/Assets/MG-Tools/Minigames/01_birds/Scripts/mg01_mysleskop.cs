/*
 * Drives one draggable puzzle piece. The piece either snaps onto a fixed target pose or, if it is
 * a crystal, into one of three slots on a left or right zone. It can be dragged (OnPartMouseDrag,
 * installed as onMouseDown in Start, or OnPartPrepareDrag followed by OnPartDrag), or tapped to
 * select it; DoUpdate then makes the selected piece follow the mouse and drops it on the next
 * press. Each of these routes ends in DropPart, which asks the OnDrop callback for permission and
 * either locks the piece or animates it back to where the move began. The selected piece, the slot
 * tables and the two click-suppression flags are static, so all pieces share them.
 */
using UnityEngine;
using System;
using MG_Tools;
public class mg01_mysleskop : Sprite
{
	

	/// <summary>
	/// True while this piece is the tap-selected one. OnPartTap sets it; it is cleared on a second
	/// tap, on a press-to-drop in DoUpdate, or when OnPartPrepareDrag starts a drag.
	/// </summary>
	public bool swiched
	{
		get
		{
			return m_swiched;
		}
		set
		{
			m_swiched = value;
		}
	}

	/// <summary>
	/// Set by DropPart once the piece is locked in place, always together with ignoreMouse.
	/// OnPartDrag will not start a drag while it is true.
	/// </summary>
	public bool in_right_pos
	{
		get
		{
			return m_in_right_pos;
		}
	}

	public int solv_in_pos
	{
		get
		{
			return m_solv_in_step;
		}
	}

	public int index
	{
		get
		{
			return m_index;
		}
	}
    public override void Awake()
    {
        base.Awake();
        // Each instance's Awake replaces both static tables with fresh zeroed arrays, so every
        // slot reads as free again whenever any piece awakes. DropPart treats a zero entry as an
        // empty slot.
        s_leftSlots = new int[3];
        s_leftSlots[0] = 0;
        s_leftSlots[1] = 0;
        s_leftSlots[2] = 0;
        s_rightSlots = new int[3];
        s_rightSlots[0] = 0;
        s_rightSlots[1] = 0;
        s_rightSlots[2] = 0;
    }

    /// <summary>
    /// Tests whether a point lies strictly inside the collider's world bounds on x and y only,
    /// ignoring z. A point exactly on an edge returns false.
    /// </summary>
    public bool CheckZone(Collider tCollider, Vector2 tVec)
    {
        if (tVec.x < tCollider.bounds.max.x && tVec.x > tCollider.bounds.min.x && tVec.y < tCollider.bounds.max.y && tVec.y > tCollider.bounds.min.y)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Finishes a move at point vec. The OnDrop callback gates every placement: with no callback
    /// the flag stays false and the piece always goes back. part only supplies the rotation used
    /// for the return animation.
    /// </summary>
    public void DropPart(mg01_mysleskop part, Vector2 vec)
    {
        Debug.Log("Drop!!!");
        bool flag = false;
        if (OnDrop != null)
        {
            flag = OnDrop(this);
        }
        // Crystals skip the target-pose test below and look for a free slot, checking the left
        // zone first. m_cristalSize is the slot index, so it must be 0, 1 or 2 to fit the
        // three-entry tables.
        if (m_isCristal && flag)
        {
            Debug.Log("isCristal");
            if (MG_Tool_Functions.MeshCast(zoneInputCristalsLeft.collider, vec))
            {
                    Debug.Log("Left");
                    // Taking a free slot writes m_index into it, so later crystals of the same
                    // size are sent back. Example: two crystals with m_cristalSize 1 are dropped
                    // on the left; the first fills s_leftSlots[1], and the second finds it nonzero
                    // and returns to m_clicking_pos.
                    if ( s_leftSlots[m_cristalSize] == 0)
                    {
                        s_leftSlots[m_cristalSize] = m_index;
                        // Snaps to the left pose: its x and y become the local position at a fixed
                        // z of 80, and its z component is used as the rotation angle about z.
                        base.transform.localPosition = new Vector3(m_rightPosLeft.x, m_rightPosLeft.y, 80f);
                        base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, m_rightPosLeft.z);
                        m_in_right_pos = true;
                        // Setting ignoreMouse stops the piece from being picked up again.
                        // onAtachPart gets true for a crystal placement, and isWinCheck runs only
                        // after the placement state is written.
                        ignoreMouse = true;
                        m_disableClick[0] = false;
                        m_disableClick[1] = false;
                        if (this.onAtachPart != null)
                        {
                            this.onAtachPart(true);
                        }
                        if (isWinCheck != null)
                        {
                            isWinCheck();
                        }
                    }
                    else
                    {
                        // Occupied slot: input is blocked while the piece moves for 0.3 s back to
                        // where the move began, keeping its current depth on the way. The callback
                        // then restores the recorded z and re-enables input and both click flags.
                        ignoreMouse = true;
                        base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, part.transform.eulerAngles.z);
                        this.RunAction(Actions.Sequence.Create( 
                        Actions.MoveTo.Create( 0.3f ,new Vector3(m_clicking_pos.x,  m_clicking_pos.y , base.transform.position.z)) , 
                        Actions.CallFunc.Create( delegate 
                        {
                            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, m_clicking_pos.z);
                            ignoreMouse = false;
                            m_disableClick[0] = false;
                            m_disableClick[1] = false;
                        })));
                    }
            }
            else if (MG_Tool_Functions.MeshCast(zoneInputCristalsRight.collider, vec))
            {
                Debug.Log("Right");
                // The right zone is tried only when the left zone missed. It uses its own table
                // with the same size index and the same snap and return logic.
                if (s_rightSlots[m_cristalSize] == 0)
                {
                        s_rightSlots[m_cristalSize] = m_index;
                        base.transform.localPosition = new Vector3(m_rightPosRight.x, m_rightPosRight.y, 80f);
                        base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, m_rightPosRight.z);
                        m_in_right_pos = true;
                        ignoreMouse = true;
                        m_disableClick[0] = false;
                        m_disableClick[1] = false;
                        if (this.onAtachPart != null)
                        {
                            this.onAtachPart(true);
                        }
                        if (isWinCheck != null)
                        {
                            isWinCheck();
                        }
                }
                else
                {
                        ignoreMouse = true;
                        base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, part.transform.eulerAngles.z);
                        this.RunAction(Actions.Sequence.Create( 
                        Actions.MoveTo.Create( 0.3f ,new Vector3(m_clicking_pos.x, m_clicking_pos.y, base.transform.position.z)) , 
                        Actions.CallFunc.Create( delegate 
                        {
                            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, m_clicking_pos.z);
                            ignoreMouse = false;
                            m_disableClick[0] = false;
                            m_disableClick[1] = false;
                        })));
                }
            }
            else
            {
                    // Dropped outside both zones, the piece takes the same return animation as for
                    // an occupied slot.
                    ignoreMouse = true;
                    base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, part.transform.eulerAngles.z);
                    this.RunAction(Actions.Sequence.Create( 
                    Actions.MoveTo.Create( 0.3f ,new Vector3(m_clicking_pos.x, m_clicking_pos.y, base.transform.position.z)) , 
                    Actions.CallFunc.Create( delegate 
                    {
                        base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, m_clicking_pos.z);
                        ignoreMouse = false;
                        m_disableClick[0] = false;
                        m_disableClick[1] = false;
                    })));
            }
                
            // Crystals never reach the target-pose test below.
            return;

        }
        // Subtracts m_screen (960, 540) from the drop point and divides by multyplayer (1).
        // Example: a drop at (1060, 640) gives (100, 100), which is then compared with m_rightPos
        // through IsSame using tolerance argument 200.
        Vector2 vector = (vec - m_screen) / multyplayer;
        // Success needs OnDrop's permission plus either that match or IsNear between
        // m_secondRightPos and the current mouse position. The second test reads
        // App.mousePosition2D, not vec.
        if (((MG_Tool_Functions.IsSame(vector.x, m_rightPos.x, 200f) && MG_Tool_Functions.IsSame(vector.y, m_rightPos.y, 200f)) || MG_Tool_Functions.IsNear(m_secondRightPos, App.mousePosition2D, 200f)) && flag)
        {
            // Writes the target into the base x and y and applies the target angle. It then sets
            // the world position from globalPos while keeping the depth recorded in Start.
            // onAtachPart gets false here, marking a non-crystal placement.
            x = m_rightPos.x;
            y = m_rightPos.y;
            base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, m_right_ang);
            if (this.onAtachPart != null)
            {
                this.onAtachPart(false);
            }
            Debug.Log("here");
            base.transform.position = new Vector3(globalPos.x , globalPos.y , m_startPos.z );
            m_disableClick[0] = false;
            m_disableClick[1] = false;
            m_in_right_pos = true;
            ignoreMouse = true;
            if (isWinCheck != null)
            {
                isWinCheck();
            }
            return;
        }
        // Failed placement: the same 0.3 s return to m_clicking_pos, with input restored when it
        // ends.
        ignoreMouse = true;
        base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, part.transform.eulerAngles.z);
        this.RunAction(Actions.Sequence.Create( 
        Actions.MoveTo.Create( 0.3f ,new Vector3(m_clicking_pos.x,m_clicking_pos.y,base.transform. position.z)) , 
        Actions.CallFunc.Create( delegate 
        {
            base.transform.position = new Vector3(base.transform.position.x, base.transform.position.y, m_clicking_pos.z);
            ignoreMouse = false;
            m_disableClick[0] = false;
            m_disableClick[1] = false;
        })));
        return;
    }
		
    /// <summary>
    /// Static, so shared by every piece. Entry 0 makes the next OnPartDrag return early, and entry
    /// 1 does the same for the next OnPartTap. DoUpdate raises both before a press-to-drop.
    /// DropPart's success branches clear them at once; its failure branches clear them when the
    /// return animation ends.
    /// </summary>
    private static bool[] m_disableClick = new bool[2];
    public bool m_in_right_pos;

    /// <summary>
    /// Drag started after the hold delay in OnPartPrepareDrag. It records the start point for a
    /// failed drop and then, unless the piece is already placed, tracks the mouse with the piece at
    /// z -100 and its target angle. On release it calls DropPart with mr's component, while
    /// DropPart acts on this piece.
    /// </summary>
    public void OnPartDrag(MouseResponder mr)
    {
        if(m_disableClick[0])
        {
            m_disableClick[0] = false;
            return;
        }

        m_clicking_pos = new Vector3(base.transform.position.x , base.transform.position.y , base.transform.position.z);

        if (!m_in_right_pos)
        {
            App.TrackMouse(delegate (Vector2 vec1) {
                base.transform.position = new Vector3(vec1.x , vec1.y , -100);
                base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, m_right_ang);
            },
            delegate (Vector2 vec2) {
                DropPart(mr.GetComponent<mg01_mysleskop>(), vec2);
            });
        }
    }

    /// <summary>
    /// Press handler. onPickPart fires even when input is ignored. While following the mouse, the
    /// piece shows its target angle at z -500. On release its pre-drag angle is restored before
    /// DropPart, so a failed drop returns with the original rotation. mr must be an mg01_mysleskop,
    /// because the cast result is used directly.
    /// </summary>
    public void OnPartMouseDrag( MouseResponder mr )
    {
        if (this.onPickPart != null)
        {
            this.onPickPart();
        }
        if ( ignoreMouse )
        {
            return;
        }

        mg01_mysleskop part = mr as mg01_mysleskop;
        m_clicking_pos = new Vector3(transform.position.x , transform.position.y , transform.position.z);

        float m_badAngle = transform.eulerAngles.z;

        App.TrackMouse(delegate(Vector2 vec1) {
            part.transform.position = new Vector3(vec1.x , vec1.y ,-500);
            part.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, m_right_ang);
        },
        delegate(Vector2 vec2) {
            part.transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, m_badAngle);
            DropPart(part, vec2);
        });
    }

    /// <summary>
    /// Waits 0.2 s and starts a drag only if the left button is still held, so a quick click stays
    /// a tap. Any tap-selected piece is deselected first, so DoUpdate stops moving it.
    /// </summary>
    public void OnPartPrepareDrag(MouseResponder mr)
    {
        AddTimer(0.2f, delegate (Timer t) {
            if (Input.GetMouseButton(0))
            {
                if (selected != null)
                {
                    selected.swiched = false;
                    selected = null;
                }
                OnPartDrag(mr);
            }
        });
    }

    /// <summary>
    /// Toggles tap selection through the static selected field. With nothing selected, this piece
    /// becomes selected. Tapping the selected piece again deselects it, and tapping another piece
    /// while one is selected does nothing. A raised entry-1 flag swallows exactly one tap.
    /// </summary>
    public void OnPartTap(MouseResponder mr)
    {
        var part = mr.GetComponent<mg01_mysleskop>();
        
        if (m_disableClick[1])
        {
            Debug.Log("DisbleClick!!!");
            m_disableClick[1] = false;
            return;
        }

        if (selected == null)
        {
            Debug.Log("Swich: " + part.name);
            selected = part;
            part.swiched = true;
            // The return point for a failed drop is taken from this component's transform, not
            // from part's.
            m_clicking_pos = new Vector3(transform.position.x , transform.position.y , transform.position.z);
        }
        else 
        {
            if (part.swiched)
            {
                if (selected == part)
                {
                    Debug.Log("unswiched: " + part.name);
                    selected = null;
                    part.swiched = false;
                }
            }
        }
    }
    /// <summary>
    /// Static, so at most one piece across all instances is tap-selected at a time.
    /// </summary>
    public static mg01_mysleskop selected = null;

    // Methods
    public override void Start()
    {
        // Records the world and local start positions, which later give the drag depth, the placed
        // depth and the SkipAnim depth. It also makes the shadow ignore input and installs
        // OnPartMouseDrag as the press handler.
        base.Start();
        m_shadow.ignoreMouse = true;
        m_startPos = transform.position;
        m_localStartPos = transform.localPosition;
        onMouseDown = new Action<MouseResponder>(OnPartMouseDrag);
        m_disableClick[0] = false;
        m_disableClick[1] = false;
    }
	
	/// <summary>
	/// Shows and hides the shadow sprite together with the piece.
	/// </summary>
	public void Show()
	{
		base.Show();
		m_shadow.Show();
	}

	public void Hide()
	{
		base.Hide();
		m_shadow.Hide();
	}

    /// <summary>
    /// Moves the piece to its solved pose in 0.3 s and then sets its angle. Non-crystals use
    /// m_rightPos at their starting local depth; crystals use the left or right pose chosen by
    /// m_onLeftIfSkip, at z 80. It blocks input but sets no placement flag or slot entry.
    /// </summary>
    public void SkipAnim()
    {
        ignoreMouse = true;
        if (!m_isCristal)
        {
            this.RunAction(Actions.Sequence.Create(
            Actions.LocalMoveTo.Create(0.3f, new Vector3(m_rightPos.x, m_rightPos.y, m_localStartPos.z)),
            Actions.CallFunc.Create(delegate
            {
                base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, m_right_ang);
            })));
            return;
        }
        if (m_onLeftIfSkip)
        {
            this.RunAction(Actions.Sequence.Create(
            Actions.LocalMoveTo.Create(0.3f, new Vector3(m_rightPosLeft.x, m_rightPosLeft.y, 80f)),
            Actions.CallFunc.Create(delegate
            {
                base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, m_rightPosLeft.z);
            })));
            return;
        }
        this.RunAction(Actions.Sequence.Create(
        Actions.LocalMoveTo.Create(0.3f, new Vector3(m_rightPosRight.x, m_rightPosRight.y, 80f)),
        Actions.CallFunc.Create(delegate
        {
            base.transform.eulerAngles = new Vector3(base.transform.eulerAngles.x, base.transform.eulerAngles.y, m_rightPosRight.z);
        })));
    }

    /// <summary>
    /// Only the selected piece acts here. A left press drops it at the mouse, raising both click
    /// flags first so the same press is not read again as a tap or drag. Otherwise it follows the
    /// mouse each frame at its start z minus 500.
    /// </summary>
    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (Input.GetMouseButtonDown(0))
        {
            if (selected == this)
            {
                m_disableClick[0] = true;
                m_disableClick[1] = true;
                DropPart(this, App.mousePosition2D);
                swiched = false;
                selected = null;
            }
        }
        if (selected == this)
        {
            base.transform.position = new Vector3(App.mousePosition.x, App.mousePosition.y, m_startPos.z - 500);
        }
    }

    // Fields
    [SerializeField]
    private Sprite m_shadow;
    /// <summary>
    /// Target rotation about z; it is also shown while the piece is dragged.
    /// </summary>
    [SerializeField]
    private float m_right_ang;
    /// <summary>
    /// Target compared with the converted drop point and written into x and y on success.
    /// </summary>
    [SerializeField]
    private Vector2 m_rightPos = Vector2.zero;
    [SerializeField]
    private Vector2 m_secondRightPos = Vector2.zero;
    /// <summary>
    /// Written into a slot entry when a crystal takes a slot; the default is -1.
    /// </summary>
    [SerializeField]
    private int m_index = -1;
    [SerializeField]
    private int m_solv_in_step;
    [SerializeField]
    private bool m_isCristal;
    /// <summary>
    /// Slot index into both static tables; the valid range is 0 to 2.
    /// </summary>
    [SerializeField]
    private int m_cristalSize;
    private bool m_swiched;
    [SerializeField]
    private bool m_onLeftIfSkip;
    /// <summary>
    /// Crystal target poses: x and y are the local position, and z is used as the rotation angle.
    /// </summary>
    [SerializeField]
    private Vector3 m_rightPosLeft = Vector3.zero;
    [SerializeField]
    private Vector3 m_rightPosRight = Vector3.zero;
    /// <summary>
    /// Must return true for any placement to succeed; left null, every drop is rejected.
    /// </summary>
    public Func<mg01_mysleskop, bool> OnDrop;
    public Action<bool> onAtachPart;
    public Action onPickPart;
    public Action isWinCheck;
    private Vector2 m_screen = new Vector2(960f, 540f);
    /// <summary>
    /// Where the current move began; failed drops animate back here.
    /// </summary>
    private Vector3 m_clicking_pos = Vector3.zero;
    public ActiveZone zoneInputCristalsLeft;
    public ActiveZone zoneInputCristalsRight;

    /// <summary>
    /// Per-size occupancy shared by all crystals: 0 means free, otherwise it holds the occupant's
    /// m_index.
    /// </summary>
    private static int[] s_leftSlots = new int[3];
    private static int[] s_rightSlots = new int[3];

    private Vector3 m_startPos = Vector3.zero;
    private Vector3 m_localStartPos = Vector3.zero;
    private const float multyplayer = 1f;
}
