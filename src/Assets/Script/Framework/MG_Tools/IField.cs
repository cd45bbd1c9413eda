using UnityEngine;

namespace MG_Tools
{
// a grid of width x height cells over a rectangle of the view; row 0 is the top row;
// a cell holds a number, 0 = free
public interface IField
{
    int width { get; }
    int height { get; }
    Rect bounds { get; }
    float depth { get; }
    int this[int y, int x] { get; }
}
}
