using UnityEngine;

// An invisible clickable area of a scene; the collider on its object (box or mesh) gives its shape.
public class ActiveZone : GameElement
{
    protected virtual void Start()
    {
    }
}
