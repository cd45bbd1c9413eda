/*
 * Runs a walker hazard that moves between a safe and an attack spot in an endless 5-second cycle.
 * It walks out in 0.625s, is deadly for 1.225s, walks back in 0.725s and waits 2.425s. The start
 * can be delayed by a random 0 to 3 seconds.
 */
using UnityEngine;

public class num_mg23_walker : Sprite
{

	[SerializeField]
	private Vector3 m_safePos = Vector3.zero;
	[SerializeField]
	private Vector3 m_atackPos = Vector3.zero;
	[SerializeField]
	private float m_startActionDelay = 0f;
	[SerializeField]
	private bool m_random;

    public bool atack { get; private set; }

	public override void Awake(){
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		// Both poses take the current local z, so the walk only changes x and y and keeps the
		// walker's depth.
		m_safePos.z = transform.localPosition.z;
		m_atackPos.z = transform.localPosition.z;
		transform.localPosition = m_safePos;
		atack = false;
		
		if (m_random)
		{
			m_startActionDelay = Randomizer.Float(0f, 3f);
		}
		AddTimer(m_startActionDelay, (Timer ttimer) =>
        {
            AttackCicle();
        });
	}
	
	
    public void AttackCicle(){
        RunAction(Actions.Cyclic.Create(Actions.Sequence.Create(
            Actions.LocalMoveTo.Create(0.625f, m_atackPos),
			Actions.CallFunc.Create(() =>
			{
				// Set only once the walker has arrived, so it is harmless while moving in either
				// direction.
				atack = true;
			}),
            Actions.Nop.Create(1.225f),
            Actions.CallFunc.Create(() =>
			{
				atack = false;
			}),
            Actions.LocalMoveTo.Create(0.725f, m_safePos),
            Actions.Nop.Create(2.425f)            
		)));
    }


}
