using UnityEngine;

// Kept out of GameElement itself: a member named MoveTo would hide the type Actions.MoveTo
// in the game elements that write MoveTo.Create(...).
public static class GameElementExtensions
{
    // moves pos to the given point
    public static void MoveTo(this GameElement element, Vector2 to, float duration)
    {
        MoveTo(element, to, 0, duration);
    }

    public static void MoveTo(this GameElement element, Vector2 to, float delay, float duration)
    {
        element.gameObject.AddComponent<LocalPositionChanger>().Change(new Vector3(to.x, to.y, element.z), delay, duration, ChangeType.StartToEnd);
    }
}
