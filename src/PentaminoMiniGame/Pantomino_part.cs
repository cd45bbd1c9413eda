/*
 * Drives one draggable pentomino piece on a grid field. Its shape is a small int matrix where 9
 * marks the control cell and 1 marks the other filled cells, and field checks use offsets from
 * that control cell. On drop, DropdownPart snaps the piece to the top row, shifts it one column
 * inward if an edge sticks out, and then either lets DownOnCell animate it down cell by cell or
 * returns it to its start position. CanGoDown, GetOffFromMap and SetToMap read the field through
 * the world positions of the child pieces, and SetForm must run before any shape query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Actions;
    public class num_mg12_part : Sprite
    {
        /// <summary>
        /// Callbacks set by the owner. RefreshPartOnMap receives this piece while it is being
        /// placed and null once it has settled.
        /// </summary>
        public System.Action<num_mg12_part> RefreshPartOnMap;
        public System.Action OnWinCheck;
        public System.Action RefreshOthers;
        public System.Action OnDrop;

        /// <summary>
        /// Shape matrix indexed [y, x]: 9 is the control cell, 1 is a filled cell, and any other
        /// value is empty. It is filled by SetForm.
        /// </summary>
        private int[,] m_partForm;

        public Point currPosOnField = new Point(-1, -1);

        bool m_isOnMap;
        public bool isOnMap
        {
            get { return m_isOnMap; }
            private set { m_isOnMap = value; }
        }

        public System.Action onStopFalling;
        public System.Action onNeedHideBlocker;
        /// <summary>
        /// Builds a new list on every read, holding the current world positions of the child pieces
        /// in m_parts order.
        /// </summary>
        public List<Vector3> partsPoses
        {
            get
            {
                List<Vector3> result = new List<Vector3>();
                foreach (var part in m_parts)
                {
                    result.Add(part.transform.position);
                }
                return result;
            }
        }

        public bool isMoving { get; private set; }

        [HideInInspector]
        public bool m_isDrag;

        [SerializeField]
        GameObject[] m_parts;
        public GameObject[] parts
        {
            get { return m_parts; }
        }
        /// <summary>
        /// World position that SkipAnim moves the piece to.
        /// </summary>
        [SerializeField]
        Vector3 m_skipingPos = Vector3.zero;
        public int formWidth { get; private set; }
        public int formHeight { get; private set; }
        /// <summary>
        /// Column offset from the control cell to the form's left edge, paired with the control
        /// cell's row. Example: width 3 with the control cell at x = 1 gives x = -1.
        /// </summary>
        public Point LeftRelativeBorder
        {
            get
            {
                var tmpControlPos = FindeControlPoint();
                Point LeftRelativeBorder = new Point(0 - tmpControlPos.x, tmpControlPos.y);
                return LeftRelativeBorder;
            }
        }
        /// <summary>
        /// Column offset to the right edge: width 3 with the control cell at x = 1 gives 3 - 1 - 1
        /// = 1.
        /// </summary>
        public Point RightRelativeBorder
        {
            get
            {
                var tmpControlPos = FindeControlPoint();
                Point rightRelativeBorder = new Point(formWidth - tmpControlPos.x - 1, tmpControlPos.y);
                return rightRelativeBorder;
            }
        }
        public Vector3 startPos { get; private set; }


        /// <summary>
        /// Scans row by row, left to right, and returns the first cell holding 9. If there is none
        /// it logs and returns (-1, -1), and every offset computed from it shifts by that amount.
        /// </summary>
        public Point FindeControlPoint()
        {
            for (int y = 0; y < formHeight; y++)
            {
                for (int x = 0; x < formWidth; x++)
                {
                    if (m_partForm[y, x] == 9)
                    {
                        return new Point(x, y);
                    }
                }
            }
            Debug.Log("ERRORE: Cant finde control point !!!");
            return new Point(-1, -1);
        }

        /// <summary>
        /// Sends the piece back to the position recorded in Start and asks the owner to re-check
        /// the win condition.
        /// </summary>
        public void ResetPos()
        {
            isOnMap = false;
            Debug.Log("ResetPart!!! " + name);
            transform.position = startPos;
            OnWinCheck();
        }

        /// <summary>
        /// Handles a release at pos. The piece is placed on the top row of the column under pos. It
        /// is kept only if its footprint at row 2 is free and its projected landing cells avoid
        /// rows 0 and 1; otherwise it goes back to startPos.
        /// </summary>
        public void DropdownPart(minigame_num_12_pentamino.PentField m_usedField, Vector2 pos)
        {
            isOnMap = true;
            isMoving = true;
            // Input stays off until the piece either settles or is sent back.
            ignoreMouse = true;
            var tmpPoint = m_usedField.GetCoordByCenter(pos);
            var tmpNewPos = m_usedField.GetNearestPos(tmpPoint);
            // Keeps the column but takes the height of row 0, so every drop starts from the top
            // row.
            tmpNewPos = new Vector3(tmpNewPos.x, m_usedField.GetNearestPos(new Point(0, 0)).y, -140f);
            transform.position = tmpNewPos;
            // Snaps to the exact centre of the cell now under the piece.
            var tmpNearestPos = m_usedField.GetNearestPos(m_usedField.GetCoordByCenter(transform.position));
            transform.position = new Vector3(tmpNearestPos.x, tmpNearestPos.y, -140f);
            Point tmpPointCorrector = m_usedField.GetCoordByCenter(transform.position);
            // Field cells of the form's left and right edges on the piece's row, used to find out
            // whether the piece sticks out of the field.
            var leftOutOfField = new Point(tmpPointCorrector.x + LeftRelativeBorder.x, tmpPointCorrector.y);
            var rightOutOfField = new Point(tmpPointCorrector.x + RightRelativeBorder.x, tmpPointCorrector.y);

            // Only one column of correction is made, and the left edge is checked first. The z
            // becomes startPos.z here.
            if (!m_usedField.IsInBounds(leftOutOfField))
            {
                transform.position = new Vector3(transform.position.x + m_usedField.cellWidth, transform.position.y, startPos.z);
            }
            else if (!m_usedField.IsInBounds(rightOutOfField))
            {
                transform.position = new Vector3(transform.position.x - m_usedField.cellWidth, transform.position.y, startPos.z);
            }

            Point newPoint = m_usedField.GetCoordByCenter(transform.position);
            // The placement test uses row 2 whatever row the piece is on.
            newPoint.y = 2;

            RefreshPartOnMap(this);
            var dropPoses = CalculationFinalPoints(m_usedField);
            // At this point a landing cell in row 0 or 1 only logs a warning. The same test below
            // is what rejects the drop.
            var invalidPoint = dropPoses.FindIndex(pnt => (pnt.y == 0 || pnt.y == 1));

            if(invalidPoint >= 0)
                Debug.LogWarning(dropPoses[invalidPoint]);

            if (isAllowPosForFigure(m_usedField, newPoint))
            {
                if (CalculationFinalPoints(m_usedField).FindIndex(pnt => pnt.y == 0 || pnt.y == 1) < 0)
                {
                    RefreshPartOnMap(this);
                    DownOnCell(m_usedField);
                    OnDrop?.Invoke();
                    return;
                }
            }

            // Rejection path: the piece's cells are cleared, it returns to startPos, and its flags
            // are reset so it can be dragged again.
            Debug.LogWarning("GetBack!!!");
            GetOffFromMap(m_usedField);
            ResetPos();
            onNeedHideBlocker?.Invoke();
            RefreshOthers?.Invoke();
            isOnMap = false;
            isMoving = false;
            ignoreMouse = false;
        }

        /// <summary>
        /// True when t_pos and every filled cell offset from it lie inside the field and hold 0.
        /// FindeRelativeUsedPoses leaves out the control cell, so t_pos itself is checked first.
        /// </summary>
        public bool isAllowPosForFigure(minigame_num_12_pentamino.PentField m_usedField, Point t_pos)
        {
            List<Point> tmpRelUsedPoses = FindeRelativeUsedPoses();

            //check main point. Main point in all forms usually ControlPoint
            if (!m_usedField.IsInBounds(t_pos) || m_usedField[t_pos] != 0)
            {
                return false;
            }

            //check all parts
            foreach (var usedPose in tmpRelUsedPoses)
            {
                var tmpPos = new Point(t_pos.x + usedPose.x, t_pos.y + usedPose.y);
                if (!m_usedField.IsInBounds(tmpPos) || m_usedField[tmpPos] != 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Projects where the piece would land. A copy of its position steps down one cell at a
        /// time while CanGoDown accepts the copy and it is above the bottom row. The filled-cell
        /// offsets are then mapped onto the cell reached.
        /// </summary>
        public List<Point> CalculationFinalPoints(minigame_num_12_pentamino.PentField m_usedField)
        {
            List<Point> result = new List<Point>();
            var tmpVec = transform.position;
            int loopCounter = 0;

            while (CanGoDown(m_usedField, new Vector3(tmpVec.x, tmpVec.y, tmpVec.z)) && m_usedField.GetCoordByCenter(tmpVec).y < m_usedField.height - 1)
            {
                tmpVec = new Vector3(tmpVec.x, tmpVec.y - m_usedField.cellHeight, 0);

                // Caps the simulation: the loop breaks on its 22nd step.
                if (loopCounter > 20)
                {
                    Debug.Log("Errore Loopnig!!!");
                    break;
                }

                loopCounter++;
            }

            result = FindeRelativeUsedPoses();

            var mPoint = m_usedField.GetCoordByCenter(tmpVec);
            for (int i = 0; i < result.Count; i++)
            {
                // Each offset is added to the reached cell minus one on both axes. Example: offset
                // (1, 0) with reached cell (4, 6) gives (4, 5).
                result[i] = new Point(result[i].x + mPoint.x - 1, result[i].y + mPoint.y - 1);
            }

            return result;
        }

        /// <summary>
        /// Moves the piece down one cell over 0.3, then either calls itself again or settles the
        /// piece.
        /// </summary>
        public void DownOnCell(minigame_num_12_pentamino.PentField m_usedField)
        {
            isOnMap = true;
            isMoving = true;
            ignoreMouse = true;

            // The field stops marking the cells the piece is leaving.
            GetOffFromMap(m_usedField);

            RunAction(Sequence.Create(
                MoveBy.Create(0.3f, new Vector3(0, -m_usedField.cellHeight, 0)),
                CallFunc.Create(() =>
                {
                    RefreshOthers();
                    // Probes a position 10 units short of a full cell lower, and also stops at the
                    // field's last row.
                    if (CanGoDown(m_usedField, new Vector3(transform.position.x, transform.position.y - (m_usedField.cellHeight - 10), transform.position.z))
                    && m_usedField.GetCoordByCenter(transform.position).y < m_usedField.height - 1)
                    {
                        DownOnCell(m_usedField);
                    }
                    else
                    {
                        onStopFalling?.Invoke();
                        isMoving = false;
                        RefreshPartOnMap(null);
                        isOnMap = true;
                        ignoreMouse = false;
                        // Snaps the final position to the centre of its cell at z -140 before the
                        // win check.
                        var tmpNearestPos = m_usedField.GetNearestPos(m_usedField.GetCoordByCenter(transform.position));
                        transform.position = new Vector3(tmpNearestPos.x, tmpNearestPos.y, -140f);
                        OnWinCheck();
                    }
                })
            )
            );

        }

        /// <summary>
        /// Moves the piece to newPos for the test, maps each child piece to a field cell, and
        /// returns false if any cell is outside the field or non-zero. The transform is restored on
        /// every path. The cells under the current position are cleared first, so the piece's own
        /// marks never block it, and they stay cleared afterwards.
        /// </summary>
        public bool CanGoDown(minigame_num_12_pentamino.PentField m_usedField, Vector3 newPos)
        {
            Vector3 tmpStartPos = transform.position;
            GetOffFromMap(m_usedField);

            transform.position = newPos;
            foreach (var part in m_parts)
            {
                var tmpPoint = m_usedField.GetCoordByCenter(part.transform.position);
                if (m_usedField.IsInBounds(tmpPoint))
                {

                    if (m_usedField[tmpPoint] != 0)
                    {
                        transform.position = tmpStartPos;
                        return false;
                    }
                }
                else
                {
                    transform.position = tmpStartPos;
                    return false;
                }
            }

            transform.position = tmpStartPos;
            return true;
        }

        /// <summary>
        /// Writes 0 into every in-bounds cell under a child piece. Pieces outside the field are
        /// only logged.
        /// </summary>
        public void GetOffFromMap(minigame_num_12_pentamino.PentField m_usedField)
        {

            foreach (var part in m_parts)
            {
                var tmpPoint = m_usedField.GetCoordByCenter(part.transform.position);
                if (m_usedField.IsInBounds(tmpPoint))
                {
                    m_usedField[tmpPoint] = 0;
                }
                else
                {
                    Debug.Log("Errore!!");
                }
            }
        }

        /// <summary>
        /// Counterpart of GetOffFromMap: writes 1 into each in-bounds cell under a child piece.
        /// </summary>
        public void SetToMap(minigame_num_12_pentamino.PentField m_usedField)
        {
            foreach (var part in m_parts)
            {
                var tmpPoint = m_usedField.GetCoordByCenter(part.transform.position);
                if (m_usedField.IsInBounds(tmpPoint))
                {
                    m_usedField[tmpPoint] = 1;
                }
                else
                {
                    Debug.Log("Errore!!");
                }
            }
        }


        public override void Awake()
        {
            base.Awake();
        }

        public override void Start()
        {
            base.Start();
            // Recorded once, from the scene placement. ResetPos returns the piece here.
            startPos = transform.position;
        }

        /// <summary>
        /// Copies the first t_formHeight rows and t_formWidth columns of form into a new array, so
        /// later edits to the caller's array do not reach the piece. form must be at least that
        /// large.
        /// </summary>
        public void SetForm(int[,] form, int t_formWidth, int t_formHeight)
        {
            m_partForm = new int[t_formHeight, t_formWidth];
            for (int y = 0; y < t_formHeight; y++)
            {
                for (int x = 0; x < t_formWidth; x++)
                {
                    m_partForm[y, x] = form[y, x];
                }
            }

            formHeight = t_formHeight;
            formWidth = t_formWidth;
        }

        /// <summary>
        /// Offsets from the control cell of every cell holding 1; the control cell itself is not
        /// included. Example: control cell at (1, 0) and a 1 at (1, 2) gives (0, 2).
        /// </summary>
        public List<Point> FindeRelativeUsedPoses()
        {
            var result = new List<Point>();
            var tmpControlPose = FindeControlPoint();
            for (int y = 0; y < formHeight; y++)
            {
                for (int x = 0; x < formWidth; x++)
                {
                    if (m_partForm[y, x] == 1)
                    {
                        result.Add(new Point(x - tmpControlPose.x, y - tmpControlPose.y));
                    }
                }
            }
            return result;
        }

        public override void DoUpdate(float timeDelta)
        {
            base.DoUpdate(timeDelta);

        }

        /// <summary>
        /// Moves the piece to m_skipingPos over 0.3 with mouse input off. The flag is not turned
        /// back on here.
        /// </summary>
        public void SkipAnim()
        {
            ignoreMouse = true;
            RunAction(MoveTo.Create(0.3f, m_skipingPos));
        }
    }
