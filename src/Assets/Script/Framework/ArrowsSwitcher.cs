/*
 * Turns clicks on two arrow buttons into steps of -1 or +1, bounded by itemsCount or wrapping when
 * cycledScroll, and reports each real change through onToggle.
 */
using System;
using UnityEngine;

// Two arrows that step currIndex through itemsCount items (wrapping round when cycledScroll)
// and tell onToggle(oldIndex, newIndex).
public class ArrowsSwitcher : GameElement
{
    [SerializeField]
    private Button m_arrowLeft = null;
    [SerializeField]
    private Button m_arrowRight = null;

    public Action<int, int> onToggle;
    public bool cycledScroll = false;
    public int itemsCount = 0;

    private int m_currIndex = 0;

    public int currIndex
    {
        get { return m_currIndex; }
        // The setter neither calls onToggle nor checks the range.
        set { m_currIndex = value; }
    }

    public virtual void Start()
    {
        m_arrowLeft.onMouseClick += (button) => Step(-1);
        m_arrowRight.onMouseClick += (button) => Step(1);
    }

    private void Step(int delta)
    {
        int index = m_currIndex + delta;
        if (cycledScroll && itemsCount > 0)
        {
            // With 5 items, left from 0 gives 4 and right from 4 gives 0.
            index = (index + itemsCount) % itemsCount;
        }
        // Blocks steps past either end when not cycling, and no-op steps such as any step in a
        // one-item cycle.
        if (index < 0 || index >= itemsCount || index == m_currIndex)
        {
            return;
        }
        int old = m_currIndex;
        m_currIndex = index;
        if (onToggle != null)
        {
            onToggle(old, index);
        }
    }
}
