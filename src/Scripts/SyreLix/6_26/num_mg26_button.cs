/*
 * Scene button that, unless ignoreMouse is set, polls the left mouse button each update and
 * mesh-casts at the mouse position. It calls onMouseButtonPress on every frame the button is held
 * over it, and onMouseDown only on the frame of the press.
 */
using MG_Tools;
using UnityEngine;

public class num_mg26_button : GameElement
{
    #region Members variables
    #region inspector variables
    [SerializeField] Vector2 m_vecMove;
    #endregion
    #region public variables
    public System.Action<num_mg26_button> onMouseButtonPress;
    public System.Action<MouseResponder> onMouseDown;
    #endregion
    #endregion
    #region Properties
    public Vector2 vecMove { get { return m_vecMove; } }
    /// <summary>
    /// Looks the component up again on each access.
    /// </summary>
    public Button selfButton { get { return GetComponent<Button>(); } }
    #endregion
    #region Methods
    public override void Awake()
    {
        base.Awake();
    }
    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (Input.GetMouseButton(0) && MG_Tool_Functions.MeshCast(gameObject, App.mousePosition) && !ignoreMouse && onMouseButtonPress != null)
        {
            onMouseButtonPress(this);
        }

        if (Input.GetMouseButtonDown(0) && MG_Tool_Functions.MeshCast(gameObject, App.mousePosition) && !ignoreMouse && onMouseDown != null)
        {
            onMouseDown(this);
        }
    }
    #endregion
}
