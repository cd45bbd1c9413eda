using UnityEngine;

// With cheats on, App puts here what the mouse ray hit last (to be looked at in the editor).
public class DebugInformer : MonoBehaviour
{
    public RaycastHit[] rayHits = new RaycastHit[0];
}
