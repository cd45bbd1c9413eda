/*
 * Drives one fuzz ball: a random push at start, random jitter every physics step, and a cap on
 * speed outside the bottle. The cursor fuzz skips all of this, and fixed fuzzes skip the pushes.
 * Reaching "enterence_trigger" opens its petal once through BendPetalBy, then slides the fuzz to
 * m_bottle_center and hides it. Staying in "BottleTrigger" sets m_inBotle, which the minigame's
 * IsWin reads; leaving clears it. Freezing makes only fuzzes outside the bottle kinematic.
 */
using UnityEngine;

public class mg23_fuzz : Sprite
{
	private const float m_blinkDellay = 0.1f;
	private const float m_speedLimit = 150f;
	private const float m_additiv_force = 30f;
	[SerializeField]
    private bool  m_isCursor;
	[SerializeField]
	private int  m_index;
    [SerializeField]
    private bool  m_fixedPosition;
	[SerializeField]
	private BoxCollider  m_bottleSecurityCollider;
	private bool  m_petalOpened;
	public  bool  m_inBotle;
	/// <summary>
	/// Overwritten in the minigame's Start with the bottle trigger's position for every fuzz in its
	/// list.
	/// </summary>
	public Vector3 m_bottle_center = new Vector3(418.6118f,365.5386f,-214.2646f);
	public System.Action<int> BendPetalBy;
	
	public override void Start()
	{
		base.Start();
		if (!m_fixedPosition)
		if (!m_isCursor)
		{
			// Start impulse up to 350 on each axis, so the loose fuzzes begin scattered.
			float vX = Randomizer.Float(-350,350);
			float vY = Randomizer.Float(-350,350);
		    rigidbody.AddForce(new Vector2(vX,vY));
		}
	}
	
	public void FixedUpdate()
	{
	
		if (!m_isCursor)
		{
			if (m_inBotle)
			{
				if (!m_fixedPosition)
					rigidbody.AddForce(new Vector2(Randomizer.Float(-120,120),Randomizer.Float(-120,120)));
			}
			else
			{
				if (!m_fixedPosition)
					rigidbody.AddForce(new Vector2(Randomizer.Float(-120,120),Randomizer.Float(-120,120)));
			}
			
			if (!m_inBotle)
			if (!rigidbody.isKinematic)
			{
				// Each axis is capped at ±150 on its own; e.g. (200, -10) becomes (150, -10), so
				// diagonal speed can reach about 212. Assigning a Vector2 also sets z velocity to
				// 0.
				if (rigidbody.velocity.x > 0)
				{
					if (rigidbody.velocity.x > m_speedLimit)
					{
						rigidbody.velocity = new Vector2 (m_speedLimit,rigidbody.velocity.y);
					}
				}
				if (rigidbody.velocity.x < 0)
				{
					if (rigidbody.velocity.x < -1*m_speedLimit)
					{
						rigidbody.velocity = new Vector2 (-1*m_speedLimit,rigidbody.velocity.y);
					}
				}	
				if (rigidbody.velocity.y > 0)
				{
					if (rigidbody.velocity.y > m_speedLimit)
					{
						rigidbody.velocity = new Vector2 (rigidbody.velocity.x, m_speedLimit);
					}
				}
				if (rigidbody.velocity.y < 0)
				{
					if (rigidbody.velocity.y < -1*m_speedLimit)
					{
						rigidbody.velocity = new Vector2 (rigidbody.velocity.x, -1*m_speedLimit);
					}
				}
			}
		}
	}
	
	public bool isCursor
	{
		get{return m_isCursor;}
	}
	public int getIndex
	{
		get{return m_index;}
	}
	
	/// <summary>
	/// Fixing makes the body kinematic, so it no longer reacts to forces or to collisions pushing
	/// it; unfixing restores normal physics.
	/// </summary>
	public bool fixedPosition
    {
        set
        {
            m_fixedPosition = value;
            rigidbody.isKinematic = value;
            if (value)
            {
                float vX = Randomizer.Float(-350, 350);
                float vY = Randomizer.Float(-350, 350);
                rigidbody.AddForce(new Vector2(vX, vY));
            }
        }
        get{return m_fixedPosition;}
    }
	
	public void OnTriggerStay(Collider trigger)
	{
		if (trigger.name == "BottleTrigger")
		{
			// Kinematic or trigger-collider fuzzes are not counted, so one already absorbed by the
			// entrance sequence does not set the flag here.
			if (!rigidbody.isKinematic)
			if (!collider.isTrigger)
			{
				m_inBotle = true;
				// The security collider was ignored at Start; turning collision back on makes it
				// solid for this fuzz.
				Physics.IgnoreCollision(collider,m_bottleSecurityCollider,false);
			}
		}
	}
	
	
	public void OnTriggerEnter(Collider trigger)
	{
		if (trigger.name == "enterence_trigger")
		{
		    AudioSystem.PlaySound("23/mg_flowers/one_in");
			// m_petalOpened makes each fuzz open its petal only once, even if it enters the
			// entrance again; the sound still plays every time.
			if (!m_petalOpened)
				if (BendPetalBy != null)
				{
					BendPetalBy(m_index);
					m_petalOpened = true;
				}
			RunAction(Actions.Sequence.Create(
				Actions.MoveTo.Create(0.5f,m_bottle_center),
				Actions.Nop.Create(0.5f),
				Actions.CallFunc.Create(() =>
			   {
					Hide();
                    FadeOut();
					// After the slide and a 0.5s pause, the fuzz stops being pushed by physics and
					// no longer blocks others.
					rigidbody.isKinematic = true;
					collider.isTrigger = true;
			   })
			));
		}
	}
	
	public void OnTriggerExit(Collider trigger)
	{
		if (trigger.name == "BottleTrigger")
		{
			m_inBotle = false;		
		}
	}
	/// <summary>
	/// A fuzz in the bottle keeps its body state through freeze and unfreeze, so those two never
	/// change it.
	/// </summary>
	public override void OnFreeze()
	{
		if (!m_inBotle)
		{
			rigidbody.isKinematic = true;
		}
		base.OnFreeze();
	}
	
	public override void OnUnFreeze()
	{
		if (!m_inBotle)
		{
			rigidbody.isKinematic = false;
		}
		base.OnUnFreeze();
		
	}
}
