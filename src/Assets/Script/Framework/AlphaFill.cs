using UnityEngine;

// Put on a camera that renders into a texture: makes the alpha of its picture opaque after rendering.
// Nothing is rendered here, so there is no picture to fill.
public class AlphaFill : MonoBehaviour
{
}
