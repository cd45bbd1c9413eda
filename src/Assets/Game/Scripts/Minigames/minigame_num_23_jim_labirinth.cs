/*
 * Runs a maze minigame where Jim is steered toward the held mouse pointer and must reach a key
 * while dodging steam jets and walkers. Start wires sound and completion to Jim's events and to
 * each spitter's onSpit, then FixedUpdate turns mouse input into physics force every step. m_xTmp1
 * and m_xTmp2 keep last step's mouse x and Jim x, so FixedUpdate can tell whether anything moved.
 * Winning and skipping both end the same way: a tip, the key added to tools, then OnComplete once
 * its found screen closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class minigame_num_23_jim_labirinth : MinigameScene
{
    
	[SerializeField]
	private num_mg23_jim m_jim;
	[SerializeField]
	private List<num_mg23_spiter> m_spiters;
    private bool m_ticker = false;
    /// <summary>
    /// Mouse x from the previous physics step; together with m_xTmp2 (Jim's previous x) it drives
    /// the stop rule in FixedUpdate.
    /// </summary>
    private float m_xTmp1 = 0f;
    private float m_xTmp2 = 0f;


	public override void Awake(){
		base.Awake();
		m_returnLocationID = "23_tree_inside";
	}
	
    public override void Start()
    {
        base.Start();
        if (IngamePanel.instance != null)
        {
            IngamePanel.instance.HideRobotAssistant();
        }

        m_jim.onWin += delegate()
        {
            ShowTip("23_take_key");
            GenericPanel<MinigamePanel>.Hide();
            GenericPanel<InventoryPanel>.Show();
            ToolFoundScreen.Show(Tools.Add("23_key_to_the_larvae"), delegate(ToolFoundScreen sd)
            {
                OnComplete();
            });
        };
        
        // Seeded before the first FixedUpdate so the first comparison uses real positions instead
        // of zeros.
        m_xTmp2 = m_jim.transform.position.x;
		m_xTmp1 = App.mousePosition.x;

        PlaySound("23/23_mg_jim_labirinth/robo_fly_loop").cyclic = true;

        m_jim.onReset = () =>
        {
            PlaySound("23/23_mg_jim_labirinth/lose");
        };
        foreach (var spiter in m_spiters)
        {
            spiter.onSpit = () =>
            {
                PlaySound("23/23_mg_jim_labirinth/steem");
            };
        }
    }

    public override void DoUpdate(float timeDelta) 
	{	
		base.DoUpdate(timeDelta);
	}


	public void FixedUpdate()
    {

        if (Input.GetMouseButton(0))
		{		
			// Pushes if last step's Jim x and mouse x were over 1 unit apart, or closer than 1 but
			// the mouse has since moved; e.g. Jim 100, mouse 100.5 and unmoved stops him (a gap of
			// exactly 1 also stops).
			if (Mathf.Abs(m_xTmp2 - m_xTmp1) > 1f || (Mathf.Abs(m_xTmp2 - m_xTmp1) < 1f && m_xTmp1 != App.mousePosition.x))
			{
				Vector3 dir = (App.mousePosition2D - (Vector2)m_jim.transform.position).normalized;
	            // Direction is normalized, so the push is always 2500 regardless of distance to
	            // the pointer.
	            m_jim.rigidbody.AddForce(dir * 2500f);
				
				if (App.mousePosition2D.x > m_jim.transform.position.x)
				{
					// Facing only flips when the pointer is more than 5 units away in x, so small
					// jitter near Jim does not make him twitch.
					if (Mathf.Abs(App.mousePosition2D.x - m_jim.transform.position.x) > 5f)
						m_jim.LookRight();
				}
				else if (App.mousePosition2D.x < m_jim.transform.position.x)
				{
					if (Mathf.Abs(App.mousePosition2D.x - m_jim.transform.position.x) > 5f)
						m_jim.LookLeft();
				}
			}
			else
			{
                m_jim.rigidbody.velocity = new Vector3(0f, 0f, 0f);
			}
			
			// Only refreshed while the button is held, so after a release the next press compares
			// against the positions at release time.
			m_xTmp2 = m_jim.transform.position.x;
			m_xTmp1 = App.mousePosition.x;
		}
		
		// Alternates z by +0.01 and -0.01 on successive steps, so Jim's z never drifts more than
		// 0.01 from where it started.
		if (m_ticker)
		{
			m_jim.rigidbody.MovePosition(new Vector3(m_jim.transform.position.x, m_jim.transform.position.y, m_jim.transform.position.z + 0.01f));
		}
		else
		{
			m_jim.rigidbody.MovePosition(new Vector3(m_jim.transform.position.x, m_jim.transform.position.y, m_jim.transform.position.z - 0.01f));	
		}
		m_ticker = !m_ticker;
    }

	
	public override void OnSkip()
	{
		GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();
        ShowTip("23_take_key");
		ToolFoundScreen.Show(Tools.Add("23_key_to_the_larvae"), delegate(ToolFoundScreen sd)
        {
            OnComplete();
        }); 
	}
}
