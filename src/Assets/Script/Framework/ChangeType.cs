// How a changer or a sprite's frames run: once, over and over, there and back (once or over and over).
public enum ChangeType
{
    None,
    StartToEnd,
    StartToEndCycled,
    PingPong,
    PingPongCycled,
}
