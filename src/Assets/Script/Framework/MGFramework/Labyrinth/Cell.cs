using UnityEngine;

namespace MGFramework.Labyrinth
{
    // A cell of a labyrinth Grid. Beside tells which sides are open: left, up, right, down.
    public class Cell
    {
        public const int LEFT = 0;
        public const int UP = 1;
        public const int RIGHT = 2;
        public const int DOWN = 3;

        public bool[] Beside = new bool[4];
        public string m_userInfo;

        // the neighbour cells (Grid.FillGrid links those of one grid; Left/Right may also join two grids)
        public Cell[] near = new Cell[4];
        public Vector2 position;
        public Item Item;

        public Cell Left
        {
            get { return near[LEFT]; }
            set { near[LEFT] = value; }
        }

        public Cell Right
        {
            get { return near[RIGHT]; }
            set { near[RIGHT] = value; }
        }
    }
}
