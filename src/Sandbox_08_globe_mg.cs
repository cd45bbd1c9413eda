/*
 * The globe object in the minigame. It bobs up and down endlessly, turns its container about the
 * vertical axis on request, and reports presses that hit its sphere collider. The scene subscribes
 * to OnMeshCast and onRotationGlobe to react to clicks and to every turn.
 */
using UnityEngine;

public class mg08_globe : GameElement
{
    [SerializeField]
    Sprite m_book_layer;

    [SerializeField]
    GameElement m_globe_container;

    public System.Action<mg08_globe> OnMeshCast;
    public System.Action onRotationGlobe;

    public override void Awake()
    {
        base.Awake();

		// The opening animation is started later by the scene, not on load.
		animation.playAutomatically = false;

        // Endless eased bob: 0.7 s down 7 units, then 0.7 s back up. The book layer runs the same
        // loop so both stay in step.
        m_globe_container.RunAction(Actions.Cyclic.Create(Actions.Sequence.Create(
                     Actions.ActionEase.Create(Actions.MoveBy.Create(0.7f, new Vector3(0, -7, 0))),
                     Actions.ActionEase.Create(Actions.MoveBy.Create(0.7f, new Vector3(0, 7, 0))))));


        m_book_layer.RunAction(Actions.Cyclic.Create(Actions.Sequence.Create(
                     Actions.ActionEase.Create(Actions.MoveBy.Create(0.7f, new Vector3(0, -7, 0))),
                     Actions.ActionEase.Create(Actions.MoveBy.Create(0.7f, new Vector3(0, 7, 0))))));
    }


    public bool MeshCast()
    {
        SphereCollider collider = this.GetComponent<SphereCollider>();
        if (collider != null)
        {
            RaycastHit hit; 
            // The ray starts far in front at the cursor's x and y and points along +z. With length
            // 11000 it reaches up to z = 1000.
            Ray ray = new Ray(new Vector3(App.mousePosition.x, App.mousePosition.y, -10000), new Vector3(0, 0, 1)); 
            if (collider.Raycast(ray, out hit, 11000))
            {
                return true;
            }
        }
        return false;
    }

    public void RotateBy(float t_angle)
    {
        // Multiplying on the right turns the container about its own up axis, not the world's.
        m_globe_container.transform.rotation = m_globe_container.transform.rotation * Quaternion.AngleAxis(t_angle, Vector3.up);

        // This fires on every call, including each coasting frame driven by the scene.
        if(onRotationGlobe != null)
            onRotationGlobe();
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
        if (Input.GetMouseButtonDown(0) && MeshCast())
        {
            if (OnMeshCast != null)
                OnMeshCast(this);
        }
    }
}
