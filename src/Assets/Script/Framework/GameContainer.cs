// A game element that only holds others (shown and hidden together).
public class GameContainer : GameElement
{
}
