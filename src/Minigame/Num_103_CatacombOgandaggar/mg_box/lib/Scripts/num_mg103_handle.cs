/*
 * Drives one mechanical handle that fetches parts from zones and inserts them into a disc slot.
 * TryToTakePart, TryToDropBack and TryToDropPart each check m_isMoving, show m_zoneBlocker and
 * move the handle. They then hand off to GetPartAnim, DropBackAnim or DropAnim, which run the hook
 * out and back and reparent the part. m_isMoving is cleared only at the end of that chain, so a
 * handle runs one operation at a time. The On* actions let the scene play sounds at each step.
 */
using UnityEngine;
using System.Collections.Generic;
using MG_Tools;
using Actions;
using Action = System.Action;


public class num_mg103_handle : GameElement {

    [SerializeField]
    private Sprite  m_hook;

    // положения для зоны
    [SerializeField]
    private List<Vector3> m_poses;

    /// <summary>
    /// The hook moves to m_localPopOut before a part is attached or released, and back to
    /// m_localPushIn afterwards.
    /// </summary>
    [SerializeField]
    private Vector3   m_localPushIn = Vector3.zero;

    [SerializeField]
    private Vector3   m_localPopOut = Vector3.zero;

    /// <summary>
    /// Local position the handle moves to before inserting a part into the disc.
    /// </summary>
    [SerializeField]
    private Vector3   m_toCirclePos = Vector3.zero;


    [SerializeField]
    private ActiveZone m_zoneBlocker;

    [SerializeField]
    private num_mg103_parts.orientation m_orientation = num_mg103_parts.orientation.none;

    /// <summary>
    /// Set when an operation starts and cleared at the end of its hook sequence; while it is true,
    /// every Try method does nothing.
    /// </summary>
    private bool m_isMoving = false;

    private num_mg103_parts m_takedPart;

    // хранит родителя блока
    private Transform m_prevPartParent;

    // хранит последнюю зону;
    private num_mg103_zone m_prevZone;


    public Sprite selfSprite{get {return GetComponent<Sprite>();}}

    public num_mg103_parts.orientation handleOrientation{get{return m_orientation;}}
    // взятая деталь
    public num_mg103_parts takedPart
    {
        get{return m_takedPart;}
        private set {m_takedPart = value;}
    }

    //захвачен ли блок
    public bool isEngaged{get;private set;}

    public Action OnTakeAnim;
    public Action OnDropAnim;
    public Action OnDropBackAnim;

    public Action OnMove;

	public override void Awake()
	{
		base.Awake();
        
	}
    // завершает получение блока через вызов GetPart
    public void GetPartAnim(num_mg103_parts tPart)
    {
        if(OnTakeAnim !=null)
            OnTakeAnim();

        // The part is attached while the hook is extended, so it travels with the hook as it
        // retracts.
        m_hook.RunAction(Actions.Sequence.Create(


                    Actions.LocalMoveTo.Create(0.3f, m_localPopOut),
                    Actions.CallFunc.Create(()=>{GetPart(tPart);}),
                    Actions.LocalMoveTo.Create(0.3f, m_localPushIn),
                    Actions.CallFunc.Create(()=>{m_isMoving = false;})
                ));
    }

    // завершает бросание блока через DropPart
    public void DropBackAnim(num_mg103_parts tPart)
    {
        if(OnDropBackAnim !=null)
            OnDropBackAnim();

        m_hook.RunAction(Actions.Sequence.Create(

                    
                    Actions.LocalMoveTo.Create(0.3f, m_localPopOut),
                    Actions.CallFunc.Create(()=>{DropPart();
                        // DropPart restores the part's original parent before its position is
                        // reset to the start position saved in the part's Start.
                        tPart.transform.position = tPart.startPos;
                        }),

                    
                    Actions.LocalMoveTo.Create(0.3f, m_localPushIn),
                    Actions.CallFunc.Create(()=>{m_isMoving = false;})

            
                ));
    }

    // подчищает манипуляции с блоком и только зону
    public void DropAnim(num_mg103_part_circle tPart)
    {
        if(OnDropAnim !=null)
            OnDropAnim();

        // Turns 180 degrees in 0.3 s, then runs the hook out and in while the body waits 0.7 s,
        // then turns back 180 degrees. At the hook's extended point, the carried part is hidden
        // and released, and the disc slot is shown, which marks the slot complete.
        RunAction(Actions.Sequence.Create(
            Actions.RotateBy.Create(0.3f, 180),
            Actions.CallFunc.Create(()=>{
                m_hook.RunAction(Sequence.Create(
                    Actions.LocalMoveTo.Create(0.3f, m_localPopOut),
                    Actions.CallFunc.Create(()=>{
                        takedPart.Hide();
                        DropPart();
                        tPart.Show();
                        
                    }),
                    Actions.LocalMoveTo.Create(0.3f, m_localPushIn)

                    ));
            }),
            Actions.Nop.Create(0.7f),
            Actions.RotateBy.Create(0.3f, 180)
        ));
    }


    // получает блок, в подпишет стать дочерним
    public void GetPart(num_mg103_parts tPart)
    {
        if(tPart != null)
        {
            // The old parent is kept so DropPart can return the part to where it was in the
            // hierarchy. A null part leaves the handle unchanged.
            m_prevPartParent = tPart.transform.parent;
            tPart.transform.parent = m_hook.transform;
            takedPart = tPart;
            isEngaged = true;
        }
                
    }

    // отпускает блок с родителя блока
    public num_mg103_parts DropPart()
    {
        // Requires a held part, because takedPart is used without a null check.
        isEngaged = false;
        takedPart.transform.parent  = m_prevPartParent;
        m_prevPartParent = null;
        var temp = takedPart;
        takedPart = null;
        return temp;
    }

    // а тут конец вернее начало =) пытаемся взять блок
    public void TryToTakePart(num_mg103_zone tZone)
    {
        
            
        // The part is marked taked at once, before the handle arrives, and the scene's click logic
        // reads that flag. m_zoneBlocker is shown during the 0.3-second approach.
        if(!m_isMoving && !tZone.part.used && !isEngaged)
        {
            m_zoneBlocker.Show();
            tZone.part.taked = true;

            // The move sound plays only when heading to a different zone than the last one
            // visited.
            if(OnMove != null && m_prevZone != tZone)
                OnMove();
            m_isMoving = true;

            RunAction(Actions.Sequence.Create(
                    Actions.LocalMoveTo.Create(0.3f, m_poses[tZone.posIndex]), 

                    Actions.CallFunc.Create(() => {
                        m_zoneBlocker.Hide();
                        GetPartAnim(tZone.part);
                        m_prevZone = tZone;
                    })));
        }
        
    }

    // пытаемся вернуть блок на место;
    public num_mg103_parts TryToDropBack(num_mg103_zone tZone)
    {
        
        // Together, the last two tests let this run only when the zone's part is marked taked and
        // the handle holds a part; the part must also not be used.
        if(!m_isMoving 
            && !tZone.part.used 
            && tZone.part.taked 
            && tZone.part.taked == (takedPart != null))
        {
            m_zoneBlocker.Show();
            tZone.part.taked = false;

                if(OnMove != null && m_prevZone != tZone)
                OnMove();
            
            m_isMoving = true;
                
            RunAction(Actions.Sequence.Create(
                    Actions.LocalMoveTo.Create(0.3f, m_poses[tZone.posIndex]), 
                    
                    Actions.CallFunc.Create(() => {
                        m_zoneBlocker.Hide();
                        DropBackAnim(tZone.part);
                        m_prevZone = tZone;
            })));
        }

            // Returns null in every case.
            return null;
    }

    //пытаемся вставить блок в диск;
    public num_mg103_parts TryToDropPart(num_mg103_part_circle tPart)
    {
        if(!m_isMoving && takedPart != null)
        {
             // Inserts only when the slot's selfIndex matches the held part's.
             if(tPart.selfIndex == takedPart.selfIndex)
             {
                m_zoneBlocker.Show();
                 if(OnMove != null)
                    OnMove();
                m_isMoving = true;
                // used is set immediately, so the part can no longer be taken or returned.
                takedPart.used = true;
               
                // The 1.3 s wait covers DropAnim's 0.3 + 0.7 + 0.3 seconds before the handle is
                // unlocked and the blocker hidden.
                RunAction(Actions.Sequence.Create(

                    Actions.LocalMoveTo.Create(0.3f, m_toCirclePos),
                    Actions.CallFunc.Create(()=>{DropAnim(tPart);}),
                    Actions.Nop.Create(1.3f),
                    Actions.CallFunc.Create(()=>{m_isMoving = false; m_zoneBlocker.Hide();})
                ));
             }
        }
            
        return null;
    }
}
