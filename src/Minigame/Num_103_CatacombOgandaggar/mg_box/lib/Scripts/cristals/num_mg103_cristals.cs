/*
 * Represents one draggable crystal in the crystal puzzle. Start records its starting position and
 * angle. DropWin snaps it to its target sprite, hides its own sprite and shadow, shows the target
 * and sets isRightPos. HideWin is the only member that clears isRightPos.
 */
using UnityEngine;
using Actions;
using MG_Tools;


public class num_mg103_cristals : GameElement {

	[SerializeField]
	private Sprite m_winPosSprite;


    [SerializeField]
    private Sprite m_shadow;

    [SerializeField]
    private int m_index = -1;

    private Vector3 m_startPos = Vector3.zero;

    private float m_startAngle;

    public int index{get{return m_index;}}

    public float startAngle{get{return m_startAngle;}}
	/// <summary>
	/// The target is read live from the target sprite's transform, so moving that sprite moves the
	/// goal.
	/// </summary>
	public Vector3 winPos{get{return m_winPosSprite.transform.position;}} 
    /// <summary>
    /// The Vector3 start position is returned as a Vector2, which drops z.
    /// </summary>
    public Vector2 startPos{get{return m_startPos;}}

    public Sprite selfSprite{get{return GetComponent<Sprite>();}}

    public bool isRightPos{get; private set;}

	public override void Awake()
	{
		base.Awake();
	}

    public void Start()
    {
        m_startPos = transform.position;
        m_startAngle = transform.eulerAngles.z;
        print(m_startAngle + " " + transform.eulerAngles.z);
    }


	public void ShowWin()
	{
		m_winPosSprite.Show();
	}
    public void HideWin()
	{
		m_winPosSprite.Hide();
        isRightPos = false;
	}
	
	public void Show()
	{
        selfSprite.Show();
        m_shadow.Show();
	}

	public void Hide()
	{
        selfSprite.Hide();
        m_shadow.Hide();
	}


    public void DropWin()
    {
        transform.position = winPos;
        Hide();
        ShowWin();
        isRightPos = true;
    }

}
