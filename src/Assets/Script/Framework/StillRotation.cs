using UnityEngine;

// Keeps the object upright in the world while its parents turn.
public class StillRotation : MonoBehaviourEx
{
    public override void DoUpdate(float timeDelta)
    {
        transform.rotation = Quaternion.identity;
    }
}
