/*
 * A hex cell whose six side-connection flags and four flow-direction lists come from inspector
 * fields rather than code. Start hides the leaf and water animations and chains each "grow" or
 * "flow" sequence into its idle loop. PlayAnim marks the cell as holding water, notifies
 * onGrassStartGrow listeners and starts the grow and flow sequences. StopAllAnim clears the same
 * state and hides every sequence.
 */
using System;
using UnityEngine;

public class num_mg24_external_cell : num_mg24_cell
{
    [SerializeField]
    bool m_allowTop;
    [SerializeField]
    bool m_allowTopLeft;
    [SerializeField]
    bool m_allowButtomLeft;
    [SerializeField]
    bool m_allowButtom;
    [SerializeField]
    bool m_allowButtomRigh;
    [SerializeField]
    bool m_allowTopRight;

    /// <summary>
    /// Each array is returned unchanged by the matching flowToOn property override below, so an
    /// empty or null entry here is exposed as it is.
    /// </summary>
    [SerializeField]
    num_mg24_cell.HexDirections[] m_flowOnTLeft;
    [SerializeField]
    num_mg24_cell.HexDirections[] m_flowOnTRight;
    [SerializeField]
    num_mg24_cell.HexDirections[] m_flowOnBLeft;
    [SerializeField]
    num_mg24_cell.HexDirections[] m_flowOnBRight;

    /// <summary>
    /// Grow and idle form a pair: when grow finishes, the handler set in Start hides it and shows
    /// the idle loop.
    /// </summary>
    [SerializeField]
    CompositionSequence m_animationLeavesGrow;
    [SerializeField]
    CompositionSequence m_animationLeavesIdle;

    [SerializeField]
    CompositionSequence m_animationWaterFlow;
    [SerializeField]
    CompositionSequence m_animationWaterIdle;

    public Action onGrassStartGrow;

    public bool showWater;

    public override HexDirections[] flowToOnTLeft { get { return m_flowOnTLeft; } }
    public override HexDirections[] flowToOnTRight { get { return m_flowOnTRight; } }
    public override HexDirections[] flowToOnBLeft { get { return m_flowOnBLeft; } }
    public override HexDirections[] flowToOnBRight { get { return m_flowOnBRight; } }

    public override bool allowTop { get { return m_allowTop; } }
    public override bool allowTopLeft { get { return m_allowTopLeft; } }
    public override bool allowButtomLeft { get { return m_allowButtomLeft; } }
    public override bool allowButtom { get { return m_allowButtom; } }
    public override bool allowButtomRight { get { return m_allowButtomRigh; } }
    public override bool allowTopRight { get { return m_allowTopRight; } }


    public override void Awake()
    {
        base.Awake();
      
    }

    public void Start()
    {
        // Leaf animations are optional; only the grow sequence is null-checked, and the idle
        // sequence is used together with it.
        if(m_animationLeavesGrow != null)
        {
            m_animationLeavesGrow.StopAndHide();
            m_animationLeavesIdle.StopAndHide();
            m_animationLeavesGrow.onFinish = (CompositionSequence tCom) =>
            {
                m_animationLeavesGrow.StopAndHide();
                m_animationLeavesIdle.ShowAndPlay();
            };
        }
        

        m_animationWaterFlow.StopAndHide();
        m_animationWaterIdle.StopAndHide();

        // Flow plays once, then hands over to the idle water loop, as the leaves do.
        m_animationWaterFlow.onFinish = (CompositionSequence tCom) =>
        {
            m_animationWaterFlow.StopAndHide();
            m_animationWaterIdle.ShowAndPlay();
        };
    }

    public override void PlayAnim(int indexAnim = 0)
    {
        // Both water flags are set before the callback runs, so a listener already sees the cell
        // as watered.
        isHasWater1 = true;
        isHasWater2 = true;
        if (onGrassStartGrow != null)
        {
            onGrassStartGrow();
        }
        if(m_animationLeavesGrow != null)
        {
            m_animationLeavesGrow.ShowAndPlay();
        }
        if(m_animationWaterFlow != null)
        {
            m_animationWaterFlow.ShowAndPlay();
        }

        showWater = true;
    }
    /// <summary>
    /// Reverses PlayAnim: it clears the water flags and showWater, then hides all four sequences;
    /// tAnimIndex is not read.
    /// </summary>
    public override void StopAllAnim(int tAnimIndex = 2)
    {
        isHasWater1 = false;
        isHasWater2 = false;
        showWater = false;


        if (m_animationLeavesGrow != null)
        {
            m_animationLeavesGrow.StopAndHide();
            m_animationLeavesIdle.StopAndHide();
        }

        m_animationWaterFlow.StopAndHide();
        m_animationWaterIdle.StopAndHide();
    }
}
