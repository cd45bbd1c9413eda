namespace MG_Tools
{
// a step on a minigame field: Up is the row above (y - 1), Down the row below (y + 1)
public enum Direction
{
    None,
    Left,
    Right,
    Up,
    Down
}
}
