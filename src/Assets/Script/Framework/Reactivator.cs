using UnityEngine;

// Plays the object's animation from the start again each time the object is shown again.
public class Reactivator : MonoBehaviourEx
{
    private void Start()
    {
        GameElement element = GetComponent<GameElement>();
        if (element != null)
        {
            element.onToggleVisible += Reactivate;
        }
    }

    private void Reactivate(GameElement element)
    {
        CompositionSequence sequence = element as CompositionSequence;
        if (element.visible && sequence != null)
        {
            sequence.Rewind(false);
            sequence.Play();
        }
    }
}
