/*
 * Runs a statue puzzle with three parts, each cycling through three states on click; the puzzle is
 * won when all three parts reach state 2. A click advances the clicked part and fades its sprite
 * set so that only the sprite at the new state index is visible, while m_canClicked blocks input
 * during the fades. Until the game-state key 08_mg_statue_activate exists, each click shows a tip
 * and resets that part to 0 after 0.3 s. A win sets the completion flags and disables the scene.
 */
using UnityEngine;
using Actions;
using MG_Tools;

public class minigame_08_statue : ZoomSceneTall
{
    public enum statuePart
    {
        head,
        leftHand,
        rightHand,
    }

    [SerializeField]    Sprite[]        m_head;    
    [SerializeField]    Sprite[]        m_leftHand;
    [SerializeField]    Sprite[]        m_rightHand;

    [SerializeField]    ActiveZone      m_zone_head;
    [SerializeField]    ActiveZone      m_zone_leftHand;
    [SerializeField]    ActiveZone      m_zone_rightHand;

    /// <summary>
    /// Indexed by casting statuePart; values wrap from 2 back to 0.
    /// </summary>
    int[] m_statue_status = new int[3];  // 0 - all closed        1 - hand opened             2 - all opened
    /// <summary>
    /// Cleared when a fade starts and set again from that fade's callback.
    /// </summary>
    bool m_canClicked     = true;

    public bool IsWin()
    {
        if (    m_statue_status[(int)statuePart.head]      != 2 ||          // head all open
                m_statue_status[(int)statuePart.leftHand]  != 2 ||          // left hand all open
                m_statue_status[(int)statuePart.rightHand] != 2)            // right hand all open
            return false;
        return true;
    }

    public void ShowSprite(Sprite sprt)
    {
        m_canClicked = false;
        // The first child is a second Sprite shown together with its parent. The parent's 0.3 s
        // fade and the callback are combined with Spawn, and the callback starts the child's own
        // 0.1 s fade-in. Childless sprites use a Sequence of a 0.1 s fade followed by the
        // callback.
        if (sprt.transform.GetChildCount()>0)
        {
            sprt   .Show();
            // Assumes the first child carries a Sprite component.
            sprt.transform.GetChild(0).GetComponent<Sprite>().Show();

            sprt.RunAction(  Actions.Spawn.Create(   Actions.FadeIn   .Create(0.3f),
                                                     Actions.CallFunc .Create( delegate(){
                                                                                   sprt.transform.GetChild(0).GetComponent<Sprite>().RunAction(Actions.FadeIn.Create(0.1f));
                                                                                   m_canClicked = true;                                                                                   
                                                                                  }
                     )));
        }
        else
        {
            sprt.Show();
            sprt.RunAction(Actions.Sequence.Create(  Actions.FadeIn.Create(0.1f),
                                                     Actions.CallFunc.Create( delegate(){
                                                                                   m_canClicked = true;
                                                                                  }
                     )));
            
        }
    }

    /// <summary>
    /// Mirrors ShowSprite with fade-outs; the child's fade-out lasts 0.3 s.
    /// </summary>
    public void HideSprite(Sprite sprt)
    {
        m_canClicked = false;
        if (sprt.transform.GetChildCount()>0)
        {
            sprt.Hide();
            sprt.transform.GetChild(0).GetComponent<Sprite>().Hide();
            sprt.RunAction(Actions.Spawn.Create(Actions.FadeOut.Create(0.3f),
                                      Actions.CallFunc.Create(delegate()
                                      {
                                          sprt.transform.GetChild(0).GetComponent<Sprite>().RunAction(Actions.FadeOut.Create(0.3f));
                                          m_canClicked = true;                                          
                                      }
            )));
        }
        else
        {
            sprt.Hide();
            sprt.RunAction(Actions.Sequence.Create(Actions.FadeOut.Create(0.1f),
                                     Actions.CallFunc.Create(delegate()
                                     {
                                         m_canClicked = true;
                                     }
            )));
        }
    }

    public void SwichView(statuePart part)
    {
        PlaySound("08/rotate_part");
        switch (part)
        {
            case statuePart.head:
                    // Sprite index i stands for status i, so the sprite matching the new status is
                    // shown and the others are hidden; indices above 2 are always hidden.
                    for (int i = 0; i < m_head.Length; i++ )
                    {
                        if (i == m_statue_status[(int)part])
                            ShowSprite(m_head[i]);
                        else
                            HideSprite(m_head[i]);
                    }
                break;
            case statuePart.leftHand:
                    for (int i = 0; i < m_leftHand.Length; i++)
                    {
                        if (i == m_statue_status[(int)part])
                            ShowSprite(m_leftHand[i]);
                        else
                            HideSprite(m_leftHand[i]);
                    }
                break;
            case statuePart.rightHand:
                    for (int i = 0; i < m_rightHand.Length; i++)
                    {
                        if (i == m_statue_status[(int)part])
                            ShowSprite(m_rightHand[i]);
                        else
                            HideSprite(m_rightHand[i]);
                    }
                break;
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public void IncrStatus(statuePart part)
    {
        // Cycles 0 → 1 → 2 → 0.
        if (m_statue_status[(int)part] < 2)
            m_statue_status[(int)part]++;  
        else
            m_statue_status[(int)part] = 0;
    }

    public void CompleteGame()
    {
        // Runs on every click, including ignored ones, so once the puzzle is won each further
        // click sets the flags again and calls DisableAt again.
        if (IsWin())
        {
            Debug.Log("Win!!!");
            GameState.Set("08_mg_statue_complete", true);
            GameState.Set("08_mg_statue_activate", false);
            DisableAt(0.4f);
        }
    }

    public void ObjectClickProccesing(statuePart type)
    {        
        // Clicks are ignored while a fade runs or after the puzzle is won.
        if (m_canClicked && !IsWin())
        {
            
            IncrStatus(type);
            SwichView(type);
            // Before activation the advance is still shown; then after a 0.3 s Nop the part is
            // reset to 0 and redrawn, so progress cannot build up.
            if (!GameState.Has("08_mg_statue_activate"))
            {
                ShowTip("08_mg_statue");
                RunAction(Actions.Sequence.Create(  Actions.Nop.Create(0.3f),
                                                    Actions.CallFunc.Create(delegate()
                    {
                        m_statue_status[(int)type] = 0;
                        SwichView(type);
                    }
                )));                
            }
        }
        CompleteGame();
    }

    public override void Start()
    {
        base.Start();
        // Registers hint info with the right-hand zone's name and the activation key.
        GlobalHint.RegisterMiniQuestInfo(name, m_zone_rightHand.name, "08_mg_statue_activate", true);
        // Each handler ignores its MouseResponder argument and passes a fixed part.
        m_zone_head     .onMouseClick   = delegate(MouseResponder a) { ObjectClickProccesing(statuePart.head); };
        m_zone_leftHand .onMouseClick   = delegate(MouseResponder a) { ObjectClickProccesing(statuePart.leftHand); };
        m_zone_rightHand.onMouseClick   = delegate(MouseResponder a) { ObjectClickProccesing(statuePart.rightHand); };       
    }    
}    
