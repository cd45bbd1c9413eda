/*
 * Represents a puzzle part that sits in a zone and belongs to the left or right group. The handle
 * and scene flip its public taked and used flags and match it to disc slots by selfIndex. SkipAnim
 * flies it to the matching slot of a given disc, shows that slot and hides the part.
 */
using UnityEngine;


public class num_mg103_parts : GameElement {

    // блок левой или првой группы
    [SerializeField]
    private orientation m_orientation = orientation.none;

    public enum orientation
    {
        left,
        right,
        none
    }

    // решенный блок
    [SerializeField]
    private Sprite m_solvedPart;

    // собственный индекс для эффективного матчинга
    [SerializeField]
    private int m_selfIndex = 0;
    public int selfIndex{get{return m_selfIndex;}}

    // положение в зоне
    [SerializeField]
    private int m_posIndex = -1;
    public bool taked = false;
    public bool used = false;

    private Vector3 m_startPos = Vector3.zero;

    public System.Action<MouseResponder> onMouseDown {get {return selfSprite.onMouseDown;} set{selfSprite.onMouseDown = value;}}
    public System.Action<MouseResponder> onMouseClick {get {return selfSprite.onMouseClick;} set{selfSprite.onMouseClick = value;}}

    public Sprite selfSprite{get{return GetComponent<Sprite>();}}
	public int posIndex{get{return m_posIndex;}}
	public orientation blockOrientation{get{return m_orientation;}}
    public Vector3 startPos{get{return m_startPos;}}

	public override void Awake()
    {
        base.Awake();
    }

	public void Start()
    {
        // The start position is captured here; the handle uses it to put a returned part back.
        m_startPos = transform.position;
    }



    // анимация установки компонента
    public void SkipAnim(num_mg103_circle m_circle)
    {
        // Takes the first slot with the same selfIndex; if none matches, the part does not move.
        num_mg103_part_circle  otherPart = m_circle.parts.Find(pred => {return selfIndex == pred.selfIndex;});
        
        if(otherPart != null)
        {
            print("good");
                    
            RunAction(Actions.Sequence.Create(Actions.MoveTo.Create(0.6f, otherPart.transform.position),
            Actions.CallFunc.Create(() => {
                otherPart.Show();
                Hide();
            })));
        }
        else
        {
            print("bad");
        }
    }


    // показать решенный блок
    public void ShowSolved()
    {
        m_solvedPart.Show();
        selfSprite.Hide();
    }

}
