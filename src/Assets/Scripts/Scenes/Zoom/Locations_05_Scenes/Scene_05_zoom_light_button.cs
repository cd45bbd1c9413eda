/*
 * Shows which colours meet where two stars touch and reports whether they match. Every frame it
 * reads star 0's second light and star 1's first light and shows the matching sprite in each of
 * its two rows. It sets win when both colours are equal. The minigame counts wins across buttons.
 */
using UnityEngine;
using GarveNor;
using GarveNor.Actions;

//zoom_light_button
public class mg05_light_button : Sprite
{
    [SerializeField] Sprite[] m_lights1;
    [SerializeField] Sprite[] m_lights2;
    [SerializeField] mg05_light_star[] m_stars;

    bool local_win;
    public bool win
    {
        get { return local_win; }
        private set { local_win = value; }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Hides the whole row, then shows the one entry indexed by the colour's enum value (Blue 0 to
    /// yellow 3), so each row needs at least four sprites.
    /// </summary>
    public void ShowColorFirst(int color)
    {
        foreach(var l in m_lights1)
            l.Hide();
        m_lights1[color].Show();
    }

    public void ShowColorSecond(int color)
    {
        foreach (var l in m_lights2)
            l.Hide();
        m_lights2[color].Show();
    }

    /// <summary>
    /// m_stars needs at least two entries; win is recomputed every frame, so it turns false again
    /// if a star moves away from a match.
    /// </summary>
    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        ShowColorFirst((int)m_stars[0].secondLight);
        ShowColorSecond((int)m_stars[1].firstLight);

        if (m_stars[1].firstLight == m_stars[0].secondLight)
            win = true;
        else
            win = false;

    }
}
