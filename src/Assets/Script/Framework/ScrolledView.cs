using UnityEngine;

// Keeps the x of the game element on its object between rightFrontier and leftFrontier
// (a scene wider than the view shows its left end at leftFrontier, its right end at rightFrontier).
public class ScrolledView : MonoBehaviourEx
{
    public float leftFrontier = 0;
    public float rightFrontier = 0;

    public void CorrectPos()
    {
        GameElement element = GetComponent<GameElement>();
        element.x = Mathf.Clamp(element.x, rightFrontier, leftFrontier);
    }
}
