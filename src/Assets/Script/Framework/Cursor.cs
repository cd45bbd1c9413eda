using System;

// The picture of the mouse cursor (App moves it to the mouse); never picked by the mouse itself.
public class Cursor : Sprite
{
    public enum Type
    {
        Default,
        Zoom,
        MoveLeft,
        MoveRight,
        MoveUp,
        MoveDown,
        MoveLeftUp,
        MoveRightUp,
        MoveLeftDown,
        MoveRightDown,
        Hand,
        HandAnimated,
        PunishIn,
        PunishOut,
        Slingshot,
        None,
    }

    // the system cursor shown instead when App.useSystemCursor is set
    public IntPtr systemRepresentation = IntPtr.Zero;

    public override void Awake()
    {
        base.Awake();
        omitColliderAutoCreation = true;
        ignoreMouse = true;
    }
}
