/*
 * Represents a disc slot that counts as complete once shown. Show sets isComplete, Hide leaves it
 * unchanged, and Awake starts it false.
 */
using UnityEngine;

public class num_mg103_part_circle : GameElement {
    
    [SerializeField]
    private int m_selfIndex = -1;
    public int selfIndex{get{return m_selfIndex;}}

    public Sprite selfSprite{get{return GetComponent<Sprite>();}}
    public bool isComplete{get;private set;}

    

    public override void Awake()
    {
        base.Awake();
        isComplete = false;
    }

    public void Start()
    {
    }

    public void Show()
    {
        selfSprite.Show();
        isComplete = true;
    }

    public void Hide()
    {
        selfSprite.Hide();
    }

}
