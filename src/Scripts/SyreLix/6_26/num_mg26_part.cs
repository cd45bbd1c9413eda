/*
 * Minigame part whose swich flag mirrors a highlight sprite. Its colliders and layer value give
 * the minigame hit-testing and stacking order, and the minigame sets picked when the part is
 * lifted.
 */
using MG_Tools;
using UnityEngine;

public class num_mg26_part : Sprite
{
    #region Members variables
    #region inspector variables
    [SerializeField] Sprite m_light;
    [SerializeField] Collider[] m_colliders;
    /// <summary>
    /// Smaller values count as higher in the stack; -1 unless set in the inspector.
    /// </summary>
    [SerializeField] int m_layer = -1;
    #endregion
    #region private variables
    bool m_swich;
    #endregion
    #region public variables
    public bool picked;
    #endregion
    #endregion

    #region Properties
    public bool swich
    {
        get
        {
            return m_swich;
        }

        set
        {
            m_swich = value;
            if (value) m_light.Show();
            else m_light.Hide();
        }
    }

    public int layer { get { return m_layer; } }
    public Collider[] colliders { get { return m_colliders; } }

    #endregion

    #region Methods

    public override void Awake()
    {
        base.Awake();
    }
    public override void Start()
    {
        base.Start();
        // Every part starts unhighlighted.
        swich = false;
    }
    #endregion
}
