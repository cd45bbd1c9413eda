using System;
using UnityEngine;

namespace MGFramework.Labyrinth
{
    // A token that the player drags along the open sides of labyrinth cells; it moves cell by cell towards the
    // mouse while the button is held and never into an occupied cell.
    public class Item : GameElement
    {
        [SerializeField]
        private Sprite m_layer;
        [SerializeField]
        private string m_userInfo;
        [SerializeField]
        private Point m_startPosition;

        private Cell m_cell;
        private bool m_enabled = true;
        private bool m_dragging = false;

        public Action<Item> onChangeCell;
        public new Action<Item> onMouseUp;

        public Sprite layer
        {
            get { return m_layer; }
        }

        public string UserInfo
        {
            get { return m_userInfo; }
        }

        // the cell in the item's own Grid where Reset puts it back: Array[x, y]
        public Point startPosition
        {
            get { return m_startPosition; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Cell Cell
        {
            get { return m_cell; }
            set
            {
                if (m_cell != null && m_cell.Item == this)
                {
                    m_cell.Item = null;
                }
                m_cell = value;
                if (m_cell != null)
                {
                    m_cell.Item = this;
                    transform.position = new Vector3(m_cell.position.x, m_cell.position.y, transform.position.z);
                }
            }
        }

        // takes the item off its cell
        public void Reset()
        {
            m_dragging = false;
            Cell = null;
        }

        public override void LeftMouseDown(Vector2 mp)
        {
            base.LeftMouseDown(mp);
            m_dragging = m_enabled && m_cell != null;
        }

        public override void LeftMouseUp(Vector2 mp)
        {
            base.LeftMouseUp(mp);
            EndDrag();
        }

        public override void DoUpdate(float timeDelta)
        {
            base.DoUpdate(timeDelta);
            if (!m_dragging)
            {
                return;
            }
            if (!UnityEngine.Input.GetMouseButton(0))
            {
                EndDrag();
                return;
            }
            Cell next;
            while ((next = NearestOpenCell(App.mousePosition2D)) != null)
            {
                Cell = next;
                if (onChangeCell != null)
                {
                    onChangeCell(this);
                }
            }
        }

        // the free neighbour through an open side that is nearer to the point than the item's cell, if any
        private Cell NearestOpenCell(Vector2 point)
        {
            Cell best = null;
            float bestDistance = Vector2.Distance(m_cell.position, point);
            for (int side = 0; side < 4; side++)
            {
                Cell cell = m_cell.near[side];
                if (m_cell.Beside[side] && cell != null && cell.Item == null && Vector2.Distance(cell.position, point) < bestDistance)
                {
                    best = cell;
                    bestDistance = Vector2.Distance(cell.position, point);
                }
            }
            return best;
        }

        private void EndDrag()
        {
            if (!m_dragging)
            {
                return;
            }
            m_dragging = false;
            if (onMouseUp != null)
            {
                onMouseUp(this);
            }
        }
    }
}
