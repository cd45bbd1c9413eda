// A mouse event passed along handlers (the handlers that take one are the game's older kind; nothing raises it now):
// author is the responder clicked, a handler that deals with it sets processed, and clears shouldDropTool to keep the tool in hand.
public class GameEvent
{
    public MouseResponder author;
    public bool processed = false;
    public bool shouldDropTool = true;
}
