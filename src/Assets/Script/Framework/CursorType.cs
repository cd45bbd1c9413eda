// Short names of cursor types.
public static class CursorType
{
    public const Cursor.Type None = Cursor.Type.None;
}
