/*
 * Runs a steam jet that turns on and off forever. After a start delay, taken at random from 0 to 3
 * seconds when m_random is set, it repeats a 5-second cycle: spit for 1.5 seconds, then rest for
 * 3.5. The split flag shows or hides the steam sprite, and Jim reads it to decide whether contact
 * kills him. onSpit fires at the start of each spit so the scene can play sound.
 */
using System;
using UnityEngine;

public class num_mg23_spiter : Sprite
{

	[SerializeField]
	private Sprite m_split;
	private bool m_isSplit = false;
	[SerializeField]
	private float m_startActionDelay = 0f;
	[SerializeField]
	private bool m_random;
    public System.Action onSpit;

    public bool split
    {
        get
        {
            return m_isSplit;
        }
        private set
        {
            // Turning on restarts the steam animation from its first frame each cycle.
            if (value)
            {
                m_split.Show();
                m_split.PlayAnimation(ChangeType.StartToEnd);
            }
            else
            {
                m_split.Hide();
            }
            m_isSplit = value;
        }
    }


	public override void Awake(){
		base.Awake();
	}

	public override void Start()
	{
		base.Start();
		// Sets the field directly instead of through split, so the setter's show/animate path is
		// not triggered at load.
		m_split.Hide();
		m_isSplit = false;
		
		if (m_random)
		{
			m_startActionDelay = Randomizer.Float(0f, 3f);
		}
			AddTimer(m_startActionDelay, (Timer ttimer) =>
            {
                SplitCicle();
            });
	}
	
	
    public void SplitCicle(){
        RunAction(Actions.Cyclic.Create(Actions.Sequence.Create(
			Actions.CallFunc.Create(() =>
			{
				split = true;
                if(onSpit != null){
                    onSpit();
                }
			}),
            Actions.Nop.Create(1.5f),
            Actions.CallFunc.Create(() =>
			{
				split = false;
			}),
            Actions.Nop.Create(3.5f)            
		)));
    }


}
