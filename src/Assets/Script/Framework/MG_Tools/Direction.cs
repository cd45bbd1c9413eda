namespace MG_Tools
{
// a step on a minigame field: Up is the row above (y - 1), Down the row below (y + 1);
// Left first, as in the game's own copy (minigame_10_snake.Direction): an unset direction is Left
public enum Direction
{
    Left,
    Right,
    Up,
    Down,
    None
}
}
