/*
 * Models one rotating disc of slots that parts are dropped into. Two indexes into m_parts,
 * starting from inspector values, name the slots currently at the left and right positions. Rotate
 * advances both by one with wraparound and turns the disc 45 degrees. IsComplete reports whether
 * every slot has been shown, and FallDownAnim spins the disc and moves it down.
 */
using UnityEngine;
using System.Collections.Generic;
using MG_Tools;
using Actions;

public class num_mg103_circle : GameElement {
    
    [SerializeField]
    private int m_startLeftIndex = -1;
    [SerializeField]
    private int m_startRightIndex = -1;

    [SerializeField]
    private int m_index = -1;
    private int m_leftIndex;
    private int m_rightIndex;
    private bool m_isRotation;
    //список деталей, компонуемых в диск
    [SerializeField]
    private List<num_mg103_part_circle> m_parts;

    public int index{get{return m_index;}}
    public List<num_mg103_part_circle> parts{get{return m_parts;}}

    public override void Awake()
    {
        base.Awake();
    }


    // Init
    public void Start()
    {
        // The start indexes must be valid positions in m_parts, or GetLeftPart and GetRightPart
        // throw.
        m_leftIndex = m_startLeftIndex;
        m_rightIndex = m_startRightIndex;

        // сброс состояния деталей на скрытый
        foreach(num_mg103_part_circle part in m_parts)
        {
            part.Hide();

            // All slots start hidden except, on the object named centralDisk1L, the two children
            // with the listed names; they are shown and so already count as complete.
            if(name == "centralDisk1L")
            {
                if(part.name == "figures_right1" || part.name == "figures1")
                    part.Show();
            }
        }
    }

    // получить правую деталь из диска
    public num_mg103_part_circle GetRightPart()
    {
        return m_parts[m_rightIndex];
    }
    // получить левую деталь из диска
    public num_mg103_part_circle GetLeftPart()
    {
        return m_parts[m_leftIndex];
    }



    public void Rotate()
    {
        
        


        // m_isRotation ignores presses until the 0.3-second turn ends. With 8 slots, a left index
        // of 7 wraps to 0 and a right index of 3 becomes 4.
        if(!m_isRotation)
      {
        if(m_leftIndex < m_parts.Count - 1)
        {
           m_leftIndex++; 
        }
        else
        {
            m_leftIndex = 0;
        }
        if(m_rightIndex < m_parts.Count - 1)
        {
           m_rightIndex++; 
        }
        else
        {
            m_rightIndex = 0;
        }
        m_isRotation = true;
        RunAction(Sequence.Create(
            RotateBy.Create(0.3f, -45),
            CallFunc.Create(()=>{m_isRotation = false;})
        ));
      }
    }

    // проверка диска на полное заполнение
    public bool IsComplete()
    {
        foreach(num_mg103_part_circle part in m_parts)
        {
            if(!part.isComplete)
                return false;
        }
        return true;
    }


    // анимация падения , как только диск заполнен.
    public void FallDownAnim()
    {
        // Spins a full turn in 0.7 s, then moves down 1500 units in 0.5 s.
        RunAction(Sequence.Create(
            RotateBy.Create(0.7f, 360),
            MoveBy.Create(0.5f, new Vector3(0,-1500,0))
            ));
    }
}
