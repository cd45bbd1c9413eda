/*
 * Represents one bird part that sits in a numbered slot and moves between slots on request.
 * CurrentBird records the current slot, and birdType the slot where the part belongs. Slot
 * positions are serialized per part, scaled once in Awake and again on each move, then offset by
 * (960, 540). onFlyComplete reports (birdType, slot) when a move ends, and the shared input
 * blocker is shown while it runs.
 */
using UnityEngine;
using System;


public class mg01_movible_part : Sprite
{

	// Methods
    public override void Awake()
    {
        base.Awake();
        // Scales the serialized positions in place once per instance, so SetPos works with the
        // serialized values times 1.4064697.
        for (int i = 0; i < m_birdPartPosition.Length; i++) 
        {
            m_birdPartPosition[i] *= 1.4064697f;
        }
    }

    public override void Start()
    {
        base.Start();
        m_zPos = transform.localPosition.z;
    }

    public void HideMe()
    {
        Hide();
    }

    public void ShowMe()
    {
        Show();
    }

    // Properties
    public int CurrentBird
    {
        get
        {
            return m_currentType;
        }
        set
        {
            m_currentType = value;
        }
    }

    public PartType partType
    {
        get
        {
            return m_type;
        }
    }

    /// <summary>
    /// CurrentBird changes at once, before the move ends. Example: a serialized x of 100 becomes
    /// about 140.65 in Awake; times 0.7111111 that is about 100.016, plus 960 gives about 1060.02.
    /// z is the start local z times 0.7111111. indexPos must be within m_birdPartPosition, and
    /// m_zoneInputBlocker must be assigned first.
    /// </summary>
    public void SetPos(int indexPos, float tMovingTime = 0.3f)
    {
        m_currentType = indexPos;
        Vector3 vector = new Vector3(960f, 540f, 0f);
        Vector3 vector2 = (new Vector3(m_birdPartPosition[indexPos].x, m_birdPartPosition[indexPos].y, m_zPos)) * scalee;
		vector2 = vector2 + vector;
        m_zoneInputBlocker.Show();
        this.RunAction(Actions.Sequence.Create( 
        Actions.MoveTo.Create( tMovingTime , vector2) , 
        Actions.CallFunc.Create( delegate 
        {
            if (this.onFlyComplete != null)
            {
                this.onFlyComplete(m_birdType, indexPos);
            }
            m_zoneInputBlocker.Hide();
        })));
    }


    /// <summary>
    /// Same placement as SetPos but with no move. The blocker is shown and hidden within the call,
    /// and onFlyComplete fires at once.
    /// </summary>
    public void SetPosWithOutAnim(int indexPos)
    {
        m_currentType = indexPos;
        Vector3 vector = new Vector3(960f, 540f, 0f);
        Vector3 vector2 = (new Vector3(m_birdPartPosition[indexPos].x, m_birdPartPosition[indexPos].y, m_zPos))*scalee;
        vector2 += vector;
        m_zoneInputBlocker.Show();
        transform.position = vector2;
        if ( this.onFlyComplete != null )
        {
            this.onFlyComplete( m_birdType , indexPos );
        }
        m_zoneInputBlocker.Hide();
    }

    public int birdType
    {
        get
        {
            return m_birdType;
        }
    }

    // Fields
    [SerializeField]
    private PartType m_type;
    [SerializeField]
    private int m_birdType;
    [SerializeField]
    private int m_currentType;
    [SerializeField]
    private Vector2[] m_birdPartPosition;
    public Action<int, int> onFlyComplete;
    public ActiveZone m_zoneInputBlocker;
    private float m_zPos;

    private const float scalee = 0.7111111f;

    public enum PartType
    {
        Head,
        Wing,
        Tail
    }
}
