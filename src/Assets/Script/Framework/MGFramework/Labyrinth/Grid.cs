/*
 * Lays a list of cells onto a two-dimensional array and links each cell to its neighbours in the
 * grid. ClearItemsInCells later empties the items but keeps positions and links.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MGFramework.Labyrinth
{
    // width x height cells, Array[x, y]; row 0 is the top one.
    public class Grid
    {
        private Cell[,] m_cells;

        public Grid(int width, int height)
        {
            m_cells = new Cell[width, height];
        }

        public Cell[,] Array
        {
            get { return m_cells; }
        }

        // cells row by row from the top left one, whose centre is at origin; step is the distance between centres
        public void FillGrid(List<Cell> cells, Vector2 origin, Vector2 step)
        {
            int width = m_cells.GetLength(0);
            int height = m_cells.GetLength(1);
            // Cells beyond width*height are ignored, and a shorter list leaves the remaining slots
            // null.
            for (int i = 0; i < cells.Count && i < width * height; i++)
            {
                Cell cell = cells[i];
                // Example: width 3, i = 4 gives column 1, row 1, so the position is origin +
                // (step.x, -step.y); rows go downwards.
                cell.position = origin + new Vector2((i % width) * step.x, -(i / width) * step.y);
                m_cells[i % width, i / width] = cell;
            }
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Cell cell = m_cells[x, y];
                    if (cell != null)
                    {
                        // Edge cells get null neighbours and every link is overwritten, so links
                        // joining two grids must be set after FillGrid.
                        cell.near[Cell.LEFT] = x > 0 ? m_cells[x - 1, y] : null;
                        cell.near[Cell.UP] = y > 0 ? m_cells[x, y - 1] : null;
                        cell.near[Cell.RIGHT] = x < width - 1 ? m_cells[x + 1, y] : null;
                        cell.near[Cell.DOWN] = y < height - 1 ? m_cells[x, y + 1] : null;
                    }
                }
            }
        }

        public void ClearItemsInCells()
        {
            foreach (Cell cell in m_cells)
            {
                if (cell != null)
                {
                    cell.Item = null;
                }
            }
        }
    }
}
