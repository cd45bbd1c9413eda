/*
 * Runs a flower minigame where the pointer drives a cursor fuzz that pushes loose fuzz balls into
 * a bottle. Each physics step, every free fuzz is pushed away from the cursor and from every other
 * fuzz that is not already in the bottle. A fuzz entering the bottle calls BendPetal with its
 * index to open one petal. When every fuzz is flagged in the bottle, the light shows and
 * completion follows one second later. Start must set each fuzz's bottle centre and petal callback
 * before any fuzz can reach the entrance.
 */
using UnityEngine;

public class Minigame_23_fuzz : MinigameScene
{
	private const string TIP_FLOWER = "23_flower";

    [SerializeField]
    private Vector3 m_fuzzSkipPose = Vector3.zero;
	[SerializeField]
	private mg23_fuzz m_cursore;
	[SerializeField]
	private mg23_fuzz[] m_fuzzes;
	[SerializeField]
	private BoxCollider m_SecurityCollider;
	[SerializeField]
    private Sprite[] m_openedParts;
	[SerializeField]
    private Sprite[] m_closedParts;
	[SerializeField]
	private Sprite m_light;
	[SerializeField]
	private GameObject m_bottleTrigger;
	[SerializeField]
    private ActiveZone m_zoneTip;
    [SerializeField]
    private BoxCollider m_leftCollider;
    [SerializeField]
    private BoxCollider m_rightCollider;

    private Vector3 m_mousePose;
	private bool  isWin;
    private bool  m_isSkip;

    public override void Awake()
    {
        base.Awake();
		m_returnLocationID = "23_tree_inside";
    }
	
	public override void Start()
	{
		base.Start();
		
		if (!App.widescreen)
		{
			// On narrow screens both side walls move inward by half the width gap; e.g. screen
			// 1366 and view 1024 shift each by 171.
			float panelShift = (App.ScreenWidth - UI.viewSize.x) / 2f;
			
			Vector3 leftPos = m_leftCollider.transform.position;
			leftPos.x += panelShift;
			m_leftCollider.transform.position = leftPos;
			
			Vector3 rightPos = m_rightCollider.transform.position;
			rightPos.x -= panelShift;
			m_rightCollider.transform.position = rightPos;
		}
		
		ShowTipOnClick(m_zoneTip, TIP_FLOWER);
		
		// Turns collisions back on between default-layer objects, so the fuzzes bump into each
		// other.
		Physics.IgnoreLayerCollision(0, 0, false);
		
		m_light.Hide ();
		// Indexes m_closedParts with m_openedParts' length, so the closed array must be at least
		// as long; petals are matched by index.
		for (int i=0;i<m_openedParts.Length;i++)
		{
			m_openedParts[i].Hide();
			m_closedParts[i].Show();
		}
		
		foreach (var fuzz in m_fuzzes)
		{
			// Lets fuzzes pass the security collider at first; mg23_fuzz turns collision with its
			// own security collider back on once inside the bottle.
			Physics.IgnoreCollision(fuzz.collider, m_SecurityCollider);
			fuzz.BendPetalBy = new System.Action<int>(BendPetal);
			fuzz.m_bottle_center = m_bottleTrigger.transform.position;
		}
	}
	
	public override void DoUpdate(float timeDelta)
	{	
		base.DoUpdate(timeDelta);
	}
	
	/// <summary>
	/// Returns true for an empty array, since no fuzz fails the check.
	/// </summary>
	public bool IsWin()
	{
		foreach (var fuzz in m_fuzzes)
		{
			if (!fuzz.m_inBotle)
			{
				return false;
			}
		}
		return true;
	}
	
	public override void OnSkip()
	{
        // Guards against repeated skips, since the timer and moves would otherwise stack.
        if (!m_isSkip)
        {
            GameState.SetIfNot(name + "_complete", true);
            
            foreach (var fuzz in m_fuzzes)
            {
				// Kinematic bodies ignore forces, so the scripted 0.3s move to m_fuzzSkipPose is
				// not disturbed by FixedUpdate's pushes.
				fuzz.rigidbody.isKinematic = true;
                fuzz.RunAction(Actions.MoveTo.Create(0.3f, m_fuzzSkipPose));
            }

            AddTimer(1f, (timer) =>
            {
                base.OnSkip();
            });

            m_isSkip = true;
        }
	}
	
	/// <summary>
	/// Does the reverse of BendPetal for every petal, closing all of them at once.
	/// </summary>
	public void PlayAnim()
	{
		foreach (var sptite in m_openedParts)
		{
			sptite.Hide();
			sptite.FadeOut();
		}
		foreach (var sptite in m_closedParts)
		{
			sptite.Show();
			sptite.FadeIn();
		}
	}
	
	/// <summary>
	/// index comes from the fuzz's m_index and must be valid in both petal arrays.
	/// </summary>
	public void BendPetal(int index)
	{
		PlaySound("23/mg_flowers/open_one");
		m_closedParts[index].Hide ();
		m_closedParts[index].FadeOut();
		m_openedParts[index].Show ();
		m_openedParts[index].FadeIn();
	}
	
	public void FixedUpdate()
	{
		m_mousePose = App.mousePosition;
		Vector3 cpose = m_mousePose;
		cpose.z = -46.4408f;
		m_cursore.transform.localPosition = new Vector3(cpose.x, cpose.y, m_cursore.transform.localPosition.z);
		
		foreach (var fuzz in m_fuzzes)
		{
			if (fuzz != null)
			    if (!fuzz.isCursor)
			        if (!fuzz.fixedPosition)
			    	    fuzz.rigidbody.AddExplosionForce(300, m_cursore.transform.localPosition, 150);
			// Pairs are matched by m_index, so two fuzzes that share an index do not push each
			// other.
			foreach (var ff in m_fuzzes)
			{
				if (!fuzz.m_inBotle)
				if (!fuzz.isCursor)
				if (fuzz.getIndex != ff.getIndex)
				if (!fuzz.fixedPosition)
					fuzz.rigidbody.AddExplosionForce(300, ff.transform.localPosition, 60);
			}
		}
			
		// isWin makes this fire once even though IsWin stays true in later steps.
		if (IsWin() && !isWin)
		{
			PlaySound("23/mg_flowers/open_all");
			m_light.Show();
			m_light.FadeIn();
			isWin = true;
			GameState.Set(name + "_complete", true);
			Invoke("OnComplete",1f);
		}
	}
}
