/*
 * Runs a grid puzzle in which the player drags from a numbered block to another block with the
 * same digit, drawing one line segment per cell step. The level is won when every block whose
 * digit is not 9 appears in some line's connected blocks. A DigitalField mirrors the board as
 * integers: 0 for an empty cell, a block's digit on its cell, and 10 plus the digit on each cell a
 * segment leaves. DoUpdate drives all input: mouse-down selects a block, dragging calls CreateLine
 * once per orthogonal step and links the new LineContainer nodes through prev/next, and mouse-up
 * discards any unfinished chain before calling IsWin. Clearing walks those links in
 * ClearCurrentLineByWay, then SwichOutBlocks unswitches blocks no longer under a line and writes
 * block digits back into the map. Start must run before any input, because it builds the
 * DigitalField and InitMap records each block's posOnMap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MG_Tools;
using Debug = UnityEngine.Debug;

public class minigame_num_35_grand_finale : MinigameScene {

    //_______ индексация цвета в sprites[] ______
    private const int indBlue = 0;
    private const int indGreen = 1;
    private const int indOrange = 2;
    private const int indRed = 3;
    private const int indViolet = 4;
    private const int indYellow = 5;
    //___________________________________________
    #region Serialize Fields
    // область активации, для провижена крастала
    [SerializeField]
    private ActiveZone m_zoneApplyCrystal;
    // игровое поле
    [SerializeField]
    private Field_component m_field;
    // список блоков(цифр) на поле
    [SerializeField]
    private List<num_mg35_digit_block> blocks;
    // спрайты линий для каждого цвета
    [SerializeField]
    private Sprite[] m_colorLines;
    // композиция для раскрытия окна с игрой
    [SerializeField]
    private CompositionSequence m_animOpening;
    /// <summary>
    /// Bend sprites indexed by a container's color; SetingBends clones one when two consecutive
    /// segments of a line change direction.
    /// </summary>
    [SerializeField]
    private Sprite[] m_bendeSprites;
    #endregion
    /// <summary>
    /// Block the current drag started from; CreateLine takes the digit and color for new segments
    /// from it and only records a container while it is set.
    /// </summary>
    private num_mg35_digit_block m_selectedBlock;

    /// <summary>
    /// Every segment placed so far, in creation order, so the last one or two entries belong to the
    /// line being dragged and DoUpdate reaches them by Count - 1 and Count - 2.
    /// </summary>
    private List<LineContainer> m_lineContainers = new List<LineContainer>();
    /// <summary>
    /// Number of segments in the current drag, counted from the origin block; it is checked against
    /// the target block's digit when the line ends.
    /// </summary>
    private int m_currentLineLength;
    /// <summary>
    /// Cell the cursor last stepped into, or (-1,-1) when no drag is active; each new segment is
    /// drawn from this cell toward the cursor cell.
    /// </summary>
    private Point m_startPos = new Point(-1,-1);
    /// <summary>
    /// Set after a backtrack so the next cursor step only re-syncs m_startPos instead of drawing a
    /// segment.
    /// </summary>
    private bool m_dontCreateLine;
    /// <summary>
    /// Newest segment of the unfinished line; set to null once a line completes, so the mouse-up
    /// clear only removes an unfinished chain.
    /// </summary>
    private LineContainer m_lastUse;
    /// <summary>
    /// m_isDrag is true while segments may be drawn; m_isBlock ignores further mouse-downs from a
    /// successful connection until the button is released.
    /// </summary>
    private bool m_isDrag;
    private bool m_isBlock;
    /// <summary>
    /// Integer map of the board, built in Start; holds 0 for an empty cell, a block's digit, or 10
    /// + digit for a cell under a line.
    /// </summary>
    private DigitalField m_usingField;

    /// <summary>
    /// Поиск блока по заданной позиции и его возврат, или возврат Null
    /// </summary>
    /// <param name="tPos"></param>
    /// <returns></returns>
    public num_mg35_digit_block FindeBlockByPos (Point tPos) {
        for (int i = 0; i < blocks.Count; i++) {
            if (blocks[i].posOnMap == tPos) {
                return blocks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Поиск линии по заданной позиции и её возврат
    /// </summary>
    /// <param name="tPos"></param>
    /// <returns></returns>
    public LineContainer FindeLineContainerByPos (Point tPos) {
        foreach (LineContainer line in m_lineContainers) {
            if (line.posOnField == tPos) {
                return line;
            }
        }
        return null;
    }
    /// <summary>
    /// Returns the first segment whose connected blocks include the given block, or null. Only the
    /// first segment and the final segment of a line list blocks, so these are the only segments
    /// that can be found this way.
    /// </summary>
    public LineContainer FindeLineContainerByDigitBlock (num_mg35_digit_block tDigitBlock) {
        foreach (LineContainer line in m_lineContainers) {
            if (line.connectedBlocks.Contains(tDigitBlock)) {
                return line;
            }
        }
        return null;
    }

    /// <summary>
    /// Является ли близлежайшей точка по отношению к другой
    /// </summary>
    /// <param name="tPos1"></param>
    /// <param name="tPos2"></param>
    /// <returns></returns>
    public bool IsNearPos (Point tPos1, Point tPos2) {
        if (Mathf.Abs(tPos1.x - tPos2.x) > 1 || Mathf.Abs(tPos1.y - tPos2.y) > 1) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sets the bend's Z rotation from an ordered pair of directions. For example, Left then Up
    /// gives 90 degrees. Pairs not listed here, such as equal or opposite directions, leave the
    /// rotation unchanged.
    /// </summary>
    public void RotateBend (Direction tDir1,Direction tDir2, Sprite tBend) {
        if (tDir1 == Direction.Left && tDir2 == Direction.Up || tDir1 == Direction.Down && tDir2 == Direction.Right) {
            tBend.transform.eulerAngles = new Vector3(0,0,90);
        }
        if (tDir1 == Direction.Left && tDir2 == Direction.Down || tDir1 == Direction.Up && tDir2 == Direction.Right) {
            tBend.transform.eulerAngles = new Vector3(0,0,180);
        }
        if (tDir1 == Direction.Right && tDir2 == Direction.Down || tDir1 == Direction.Up && tDir2 == Direction.Left) {
            tBend.transform.eulerAngles = new Vector3(0,0,270);
        }
        if (tDir1 == Direction.Right && tDir2 == Direction.Up || tDir1 == Direction.Down && tDir2 == Direction.Left) {
            tBend.transform.eulerAngles = new Vector3(0,0,0);
        }
    }

    /// <summary>
    /// cont1 is the newest segment and cont2 the one before it. t stays true when every block
    /// connected to cont1 is also in cont2, which is always the case while cont1 has no connected
    /// blocks.
    /// </summary>
    public void SetingBends (LineContainer cont1, LineContainer cont2) {
        bool t = true;
        foreach (num_mg35_digit_block digit in cont1.connectedBlocks) {
            if (!cont2.connectedBlocks.Contains(digit)) {
                t = false;
            }
        }

        // A bend is placed only for adjacent segments of the same digit whose stored directions
        // differ, which happens when the line turns a corner.
        if (IsNearPos(cont1.posOnField, cont2.posOnField) && (cont1.digit == cont2.digit)&& t && cont1.direction != cont2.direction) {
            Sprite bend = m_bendeSprites[cont1.color].Clone();
            Vector3 bendPos = m_usingField.GetNearestPos(cont1.posOnField);
            // Keeps the z of the cloned bend so the corner stays on its own depth layer and only
            // moves in x and y.
            bendPos.z = bend.z;
            bend.transform.position = bendPos;
            cont1.SetBend(bend);
            RotateBend(cont2.direction,cont1.direction,bend);
        }
    }

    /// <summary>
    /// Starts from every block whose digit is not 9 and strikes out each block found in any
    /// container. It returns true once nothing is left, which includes the case where there are no
    /// such blocks at all.
    /// </summary>
    public bool IsWin () {
        List<num_mg35_digit_block> requiredDigits = new List<num_mg35_digit_block>();
        foreach (num_mg35_digit_block digit in blocks) {
            if (digit.digit != 9) {
                requiredDigits.Add(digit);
            }
        }

        List<num_mg35_digit_block> completedDigits = new List<num_mg35_digit_block>();
        foreach (LineContainer line in m_lineContainers) {
            if (line.connectedBlocks.Count > 0) {
                foreach (num_mg35_digit_block bck in line.connectedBlocks) {
                    completedDigits.Add(bck);
                }
            }
        }
        foreach (num_mg35_digit_block m_digit in completedDigits) {
            // List.Remove deletes one occurrence, so a block listed several times across
            // containers is simply removed once and further attempts do nothing.
            requiredDigits.Remove(m_digit);
        }
        if (requiredDigits.Count == 0) {
            return true;
        } else
            return false;
    }
    /// <summary>
    /// Возвращение не использованных в построении цифр в исходное положение
    /// </summary>
    public void SwichOutBlocks () {
        // Switched blocks whose digit is not 9 are candidates to be reset. Blocks still found
        // under a line, compared by cell position, are then excluded.
        List<num_mg35_digit_block> switchedBlocks = new List<num_mg35_digit_block>();

        //________Помещаем все переключенные блоки в специальный лист_______
        switchedBlocks.AddRange(blocks.FindAll((num_mg35_digit_block blc) => blc.digit != 9 && blc.swiched));
        //___________________________________________________________________

        //________Создание списка всех блоков, соединённых линиями________
        List<num_mg35_digit_block> blocksUnderLines = new List<num_mg35_digit_block>();
        foreach (LineContainer line in m_lineContainers.FindAll((LineContainer lc) => lc.connectedBlocks.Count > 0)) {
            // Blocks with digit 0 or 9 are not protected here. A switched 0 block therefore stays
            // switched only if it is absent from the candidates, and 9 blocks are never
            // candidates.
            foreach (num_mg35_digit_block block in line.connectedBlocks.FindAll((num_mg35_digit_block cb) => cb.digit != 0 && cb.digit != 9)) {
                blocksUnderLines.Add(block);
            }
        }
        //___________________________________________________________________

        foreach (num_mg35_digit_block conBlock in blocksUnderLines) {
            switchedBlocks.RemoveAll((num_mg35_digit_block block) => block.posOnMap == conBlock.posOnMap);
        }
        foreach (num_mg35_digit_block block in switchedBlocks) {
            block.swiched = false;
        }

        // Writes every block's digit back to its cell, so a block cell overwritten with 10 + digit
        // when a line started from it shows its digit again.
        ReinitMapByBlocks();


    }
    /// <summary>
    /// Реиинит поля по блокам
    /// </summary>
    public void ReinitMapByBlocks () {
        foreach (num_mg35_digit_block digit in blocks) {
            // Uses m_field to map the block position to a cell, while InitMap uses m_usingField
            // for the same conversion.
            m_usingField[m_field.GetCoordByCenter(digit.transform.position)] = digit.digit;
        }
    }
    /// <summary>
    /// Очитска ВСЕХ созданных линий.
    /// </summary>
    public void ClearLines () {
        // Destroys every segment and bend sprite before the list is emptied; after that the map is
        // zeroed and rebuilt from the blocks.
        for (int i = 0; i < m_lineContainers.Count; i++) {
            m_lineContainers[i].KillLine();
        }

        m_lineContainers.Clear();
        ReinitMap();
        // With no containers left, every switched block whose digit is not 9 is unswitched.
        SwichOutBlocks();

    }

    /// <summary>
    /// Угол между двумя отрезками с общей центральной точкой
    /// </summary>
    public float AngleBy3Points (Point tFirst, Point tCentral, Point tSecond) {
        // Returns the unsigned angle at tCentral, from 0 to 180. For example, (0,0), (1,0), (1,1)
        // gives vectors (-1,0) and (0,1), which is 90 degrees.
        Vector2 first = new Vector2(tFirst.x, tFirst.y);
        Vector2 central = new Vector2(tCentral.x, tCentral.y);
        Vector2 second = new Vector2(tSecond.x, tSecond.y);
        first -= central;
        second -= central;
        return Vector2.Angle(first, second);
    }

    /// <summary>
    /// Угол разности двух векторов относительно вертикали
    /// </summary>
    public float AngleByTwoVecs (Vector2 tVec1, Vector2 tVec2) {
        // Vector2.Angle is unsigned. A horizontal step gives diff (±d,0), which is 90 degrees; a
        // vertical step gives 0 or 180, so a segment sprite is turned only between those angles.
        Vector2 diff = tVec1 - tVec2;
        return Vector2.Angle(diff, new Vector2(0, 10));
    }

    /// <summary>
    /// Установка направления линии по двум точкам
    /// </summary>
    public void SetDirForLineContainer (Point tCurrDot, Point tPrevDot, LineContainer tLine) {
        // Stores the direction from tPrevDot to tCurrDot. CreateLine passes the cell being left as
        // tCurrDot and the cursor cell as tPrevDot, so a drag from (1,1) to (2,1) is stored as
        // Left. Diagonal or equal points leave the direction unchanged, which is None for a new
        // container.
        if (tPrevDot.y == tCurrDot.y) {
            if (tPrevDot.x > tCurrDot.x) {
                tLine.SetDirections(Direction.Left);
            }
            if (tPrevDot.x < tCurrDot.x) {
                tLine.SetDirections(Direction.Right);
            }
        } else if (tPrevDot.x == tCurrDot.x) {
            if (tPrevDot.y > tCurrDot.y) {
                tLine.SetDirections(Direction.Down);
            }
            if (tPrevDot.y < tCurrDot.y) {
                tLine.SetDirections(Direction.Up);
            }
        }
    }

    /// <summary>
    /// Создание линии по заданным координатам
    /// </summary>
    public void CreateLine (int tColor, Point tCurrDot, Point tPrevDot) {
        Sprite m_line = null;
        
        PlaySound("35/35_mg_grand_finale/make_line", false);

        // Clones the line sprite for this color. The position is then set from the two cell
        // centres, with half their distance passed to CalculateContainedPoint.
        m_line = m_colorLines[tColor].Clone();
        Vector3 centerPos = m_usingField.GetNearestPos(tCurrDot);
        Vector3 prevPos = m_usingField.GetNearestPos(tPrevDot);
        Vector3 containedPoint = (Vector3)MG_Tools.MG_Tool_Functions.CalculateContainedPoint(centerPos,prevPos,Vector2.Distance(centerPos,prevPos)/2);
        containedPoint.z = m_line.transform.position.z;
        m_line.transform.position = containedPoint;
        // The rotation is taken from the two world centres, so horizontal segments get 90 and
        // vertical segments get 0 or 180.
        m_line.angle = AngleByTwoVecs(centerPos, prevPos);

        // With no selected block the sprite is still placed, but no container is recorded and the
        // map is not changed.
        if (m_selectedBlock != null) {
            m_lineContainers.Add(new LineContainer(m_line,null,null,m_selectedBlock.blockColor,m_selectedBlock.digit,tCurrDot));
            SetDirForLineContainer(tCurrDot, tPrevDot, m_lineContainers[m_lineContainers.Count - 1]);
            m_lastUse = m_lineContainers[m_lineContainers.Count - 1];
            // Marks the cell being left as 10 + digit. On the first step this cell is the origin
            // block's own cell, until ReinitMapByBlocks writes the digit back.
            m_usingField[tCurrDot] = 10 + m_selectedBlock.digit;
        } else {
            Debug.Log("Errore!!! Not Selected Block!!!");
        }
    }
    /// <summary>
    /// Инициализация начального состояния карты цифр по расстоновке блоков на поле
    /// </summary>
    public void InitMap () {
        // Fills the map cells under the blocks and records each block's cell in posOnMap, which
        // FindeBlockByPos and SwichOutBlocks compare against. The other cells are left as they
        // are, so ReinitMap zeroes the map before calling this.
        for (int i = 0; i < blocks.Count; i++) {
            Point blockPos = m_usingField.GetCoordByCenter(blocks[i].transform.position);
            m_usingField[blockPos] = blocks[i].digit;
            blocks[i].posOnMap = blockPos;
        }
    }
    /// <summary>
    /// Очищать только линии переход для блока, и заодно линию его для которую он создал для себя
    /// </summary>
    /// <param name="tLineContainer"></param>
    /// <param name="tForward"></param>
    public void ClearCurrentLineByWay (LineContainer tLineContainer, bool tForward) {
        // tForward follows prev links back toward the line's start, and false follows next links
        // toward its end. Each visited node loses its blocks, sprites, map marker and list entry,
        // and recursion stops at null, so the depth equals the chain length.
        if (tForward) {
            if (tLineContainer!= null) {
                LineContainer prev = tLineContainer.prev;
                tLineContainer.connectedBlocks.Clear();
                tLineContainer.KillLine();
                m_usingField[tLineContainer.posOnField] = 0;
                bool b = m_lineContainers.Remove(tLineContainer);
                // Remove returns false when the node is already gone, for example the start node
                // on the second pass of ClearCurrentLine_new. In that case any container on the
                // same cell is dropped instead.
                if (!b) {
                    m_lineContainers.RemoveAll((LineContainer line) => line.posOnField == tLineContainer.posOnField);
                }
                ClearCurrentLineByWay(prev,tForward);
            }
        } else {
            if (tLineContainer != null) {
                LineContainer next = tLineContainer.next;
                tLineContainer.connectedBlocks.Clear();
                tLineContainer.KillLine();
                m_usingField[tLineContainer.posOnField] = 0;
                bool b = m_lineContainers.Remove(tLineContainer);
                if (!b) {
                    m_lineContainers.RemoveAll((LineContainer line) => line.posOnField == tLineContainer.posOnField);
                }
                ClearCurrentLineByWay(next, tForward);
            }
        }
    }
    /// <summary>
    /// Очищает строку тогда, когда не смогли создать  список соединенных блоков или правильную линию. Или по нажати на правую клавишу мыши.
    /// </summary>
    /// <param name="tLineContainer"></param>
    public void ClearCurrentLine_new (LineContainer tLineContainer) {
        // Both passes begin at the same node, whose prev and next links remain set, so the walk
        // removes the whole chain on either side. A null argument removes nothing and only runs
        // SwichOutBlocks.
        ClearCurrentLineByWay(tLineContainer,true);
        ClearCurrentLineByWay(tLineContainer,false);
        SwichOutBlocks();
    }
    /// <summary>
    /// Проверяет, отвечает ли ПЕРЕХОДИМАЯ клетка определённым требованиям
    /// </summary>
    /// <param name="t_selectedBlock"></param>
    /// <param name="t_nextPos"></param>
    /// <returns></returns>
    public bool AppropriateCell (num_mg35_digit_block t_selectedBlock, Point t_nextPos) {
        // True when the cell is empty or holds the selected block's digit. DoUpdate passes the
        // cell being left, which is the origin block's cell on the first step and an empty cell
        // afterwards.
        if (m_usingField[t_nextPos] == 0 || m_usingField[t_nextPos] == t_selectedBlock.digit) {
            return true;
        } else
            return false;
    }
    /// <summary>
    /// Проверяет, отвечает ли НЕПОРЕХОДИМАЯ клетка определённым требованиям
    /// </summary>
    /// <param name="prevPos"></param>
    /// <param name="currentPos"></param>
    /// <returns></returns>
    public bool AppropriatePos (Point prevPos, Point currentPos) {
        // True only for orthogonal neighbours. A diagonal offset has magnitude of about 1.41,
        // which passes the 1.5 bound but fails the explicit four-neighbour test, so lines never
        // move diagonally.
        Point markB = prevPos - currentPos;
        Vector2 markV = new Vector2(markB.x,markB.y);
        if (markV.magnitude < 1.5f) {
            if (new Point(prevPos.x + 1, prevPos.y) == currentPos || new Point(prevPos.x - 1, prevPos.y) == currentPos || new Point(prevPos.x,prevPos.y + 1) == currentPos || new Point(prevPos.x,prevPos.y - 1) == currentPos) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Инициализация начального положения рабочего интерфейса игры
    /// </summary>
    public override void Awake () {

        // Sets the location to return to and holds the opening animation until the crystal is
        // applied.
        base.Awake();
        m_returnLocationID = "35_laboratory";
        m_animOpening.Stop();
    }

    /// <summary>
    /// Реинит карты цифр согласно расположению цифр
    /// </summary>
    public void ReinitMap () {
        // Zeroes every cell through the [y, x] indexer before InitMap writes the block digits
        // back, so all line markers are lost.
        for (int y = 0; y < m_usingField.height; y++) {
            for (int x = 0; x < m_usingField.width; x++) {
                m_usingField[y, x] = 0;
            }
        }

        InitMap();
    }

    /// <summary>
    /// Функция составляет карту состояния плоскости ряда DigitalField
    /// </summary>
    public override void Start () {
        base.Start();

        // Only the inventory is shown until the crystal is applied; the callback then swaps the
        // panels.
        GenericPanel<MinigamePanel>.Hide();
        GenericPanel<InventoryPanel>.Show();
        AddApplyToolTask("34_crystal",m_zoneApplyCrystal,(Task task) => {
            GenericPanel<MinigamePanel>.Show();
            GenericPanel<InventoryPanel>.Hide();
            // When the task is not yet complete, the opening animation plays and the zone hides
            // when it finishes. Otherwise the zone is hidden at once and the animation object is
            // destroyed.
            if (!task.complete) {
                PlaySoundAt("35/apply_crystal", 0.7f);
                PlaySoundAt("35/open_panel", 1);
                m_animOpening.onFinish += (CompositionSequence anim) => {
                    m_zoneApplyCrystal.Hide();
                };
                m_animOpening.Play();
            } else {
                m_zoneApplyCrystal.Hide();
                if (m_animOpening != null) {
                    m_animOpening.Destroy();
                }
            }
            
        },"35_apply_crystal", false);

        // The DigitalField copies its shape from m_field after ReInit, and InitMap needs it, so
        // this order has to be kept.
        m_usingField = new DigitalField();
        m_field.ReInit();
        m_usingField.InitByOtherField(m_field);

        InitMap();
        foreach (num_mg35_digit_block block in blocks) {
            // Clicking a switched block clears the whole line that lists it and ends any drag; a
            // block not found in any line only logs.
            block.onSwichedClick = (MouseResponder mr) => {
                LineContainer m_line = FindeLineContainerByDigitBlock(mr as num_mg35_digit_block);
                if (m_line != null) {
                    m_isDrag = false;
                    m_currentLineLength = 0;
                    ClearCurrentLine_new(m_line);
                }
                else {
                    Debug.Log("LineNull");
                }

            };
            block.InitClick();
        }
    }

    /// <summary>
    /// Обработчик основной логики игры
    /// </summary>
    /// <param name="timeDelta"></param>
    public override void DoUpdate (float timeDelta) {


        base.DoUpdate(timeDelta);
        if (Input.GetKeyDown(KeyCode.Space)) {
            // Debug aid that prints the current integer map.
            m_usingField.ShowMap();
        }

        // m_isBlock ignores presses until the button has been released after a successful
        // connection.
        if (Input.GetMouseButtonDown(0) && !m_isBlock) {

            PlaySound("35/35_mg_grand_finale/click_on_digit", false);

            m_startPos = m_usingField.GetCoordByCenter(App.mousePosition);

            num_mg35_digit_block digit = null;

            digit = FindeBlockByPos(m_startPos);

            if (digit != null && !digit.swiched) {
                // Blocks with digit 9 or color -1 cannot start a line. The return exits DoUpdate,
                // so the rest of this frame's input handling is skipped as well.
                if (digit.digit == 9 || digit.blockColor == -1) {
                    return;
                }
                digit.swiched = true;
                m_isDrag = true;
                m_selectedBlock = digit;
                m_dontCreateLine = false;
            } else {
                // A press on an empty cell or an already switched block leaves no start cell,
                // although no drag begins either.
                m_startPos = new Point(-1,-1);
            }
        }

        if (Input.GetMouseButton(0) && m_isDrag) {
            Point m_currentPos = m_usingField.GetCoordByCenter(App.mousePosition);
            bool m_stepDone = false;
            if (m_startPos != m_currentPos) {
                // The cursor cell must be empty, or hold the selected digit while the cell being
                // left does not. This stops a line from jumping straight from the origin block
                // onto a neighbouring block with the same digit.
                if (m_usingField[m_currentPos] == 0 || (m_usingField[m_currentPos] == m_selectedBlock.digit && m_usingField[m_startPos] != m_selectedBlock.digit)) {
                    if (AppropriatePos(m_startPos,m_currentPos) && AppropriateCell(m_selectedBlock,m_startPos)) {
                        if (!m_dontCreateLine) {
                            CreateLine(m_selectedBlock.blockColor,m_startPos,m_currentPos);
                            m_currentLineLength++;
                            // The first segment records the origin block. Each later segment is
                            // linked to the one before it and may receive a corner bend.
                            if (m_currentLineLength == 1) {
                                m_lineContainers[m_lineContainers.Count - 1].connectedBlocks.Add(m_selectedBlock);

                            }
                            if (m_currentLineLength > 1) {
                                m_lineContainers[m_lineContainers.Count - 2].next = m_lineContainers[m_lineContainers.Count - 1];
                                m_lineContainers[m_lineContainers.Count - 1].prev = m_lineContainers[m_lineContainers.Count - 2];
                                SetingBends(m_lineContainers[m_lineContainers.Count - 1], m_lineContainers[m_lineContainers.Count - 2]);
                            }

                            // Entering a cell with the selected digit ends the line there;
                            // m_isBlock then ignores new presses until release.
                            if (m_usingField[m_currentPos] == m_selectedBlock.digit) {

                                m_isDrag = false;
                                m_isBlock = true;
                                num_mg35_digit_block m_block = FindeBlockByPos(m_currentPos);
                                if (m_block != null) {
                                    m_lineContainers[m_lineContainers.Count - 1].connectedBlocks.Add(m_block);
                                    if (m_currentLineLength > 1) {
                                        m_lineContainers[m_lineContainers.Count - 2].next = m_lineContainers[m_lineContainers.Count - 1];
                                        m_lineContainers[m_lineContainers.Count - 1].prev = m_lineContainers[m_lineContainers.Count - 2];
                                    }
                                    //уточнение соответствия длинны линии цифре 
                                    if (m_currentLineLength - 1 != m_block.digit && m_lineContainers.Count > 1) {
                                        m_isDrag = false;
                                        m_currentLineLength = 0;
                                        ClearCurrentLine_new(m_lineContainers[m_lineContainers.Count - 1]);
                                    }
                                    // On success m_lastUse is nulled so the mouse-up clear keeps
                                    // this line, and the target block is recorded and switched.
                                    if (m_currentLineLength > 0) {
                                        m_lastUse = null;
                                        m_lineContainers[m_lineContainers.Count - 1].connectedBlocks.Add(m_block);
                                        m_block.swiched = true;
                                        m_currentLineLength = 0;
                                        return;
                                    }
                                }
                            }
                        } else if (m_usingField[m_startPos] == 0) {
                            m_dontCreateLine = false;
                        } else {
                            if (m_currentLineLength > 0) {
                                m_isDrag = false;
                                m_lastUse = null;
                                m_currentLineLength = 0;
                            }
                        }
                        // The cursor cell becomes the next start cell whether or not a segment was
                        // drawn.
                        m_startPos = m_currentPos;

                        m_stepDone = true;
                    }
                }
            }
            if (!m_stepDone) {
                // Moving back onto the cell the newest segment left removes that segment. For
                // example, with a path A to B, the cursor on B and then back on A: A is zeroed,
                // the segment is destroyed, and the flag makes the next step set m_startPos to A.
                if (m_usingField[m_currentPos] == m_selectedBlock.digit + 10 && m_lastUse != null && m_currentPos == m_lastUse.posOnField) {
                    m_usingField[m_lastUse.posOnField] = 0;
                    m_lastUse.KillLine();

                    LineContainer m_linePrevContainer = null;
                    if (m_lastUse.prev != null) {
                        m_linePrevContainer = m_lastUse.prev;
                    }
                    m_currentLineLength--;
                    m_lineContainers.Remove(m_lastUse);
                    m_lastUse = m_linePrevContainer;
                    m_dontCreateLine = true;
                } else if (m_usingField[m_currentPos] > 10) {

                    LineContainer m_prevPosLine = FindeLineContainerByPos(m_currentPos);

                    if (m_prevPosLine != null) {
                        m_isDrag = false;
                        m_currentLineLength = 0;
                        ClearCurrentLine_new(m_prevPosLine);
                    }
                }
            }
        }
        if (Input.GetMouseButtonUp(0)) {
            m_isBlock = false;
            m_isDrag = false;
            m_currentLineLength = 0;
            m_startPos = new Point(-1, -1);
            // Any unfinished chain is discarded; completed lines are safe because m_lastUse is
            // null after a successful connection.
            ClearCurrentLine_new(m_lastUse);
            m_lastUse = null;
            // The win check runs only on release, after the unfinished chain has been removed.
            if (IsWin()) {
                Debug.Log("WIN!!!");
                OnComplete();
            }
        }

        //возможность очистить линии нажатием на правую клавишу мыши
        if (Input.GetMouseButtonDown(1)) {
            ClearLines();
        }
    }
    /// <summary>
    /// Аннуляра для миниигры, конструирования заранее собранной линии
    /// </summary>
    public override void OnSkip () {

        // Marks completion in GameState, then draws a fixed set of segments, each call giving a
        // color index, the cell being left and the next cell.
        GameState.SetIfNot(name + "_complete",true);

        // Each call places a sprite, but containers and map markers are recorded only while
        // m_selectedBlock is set.
        CreateLine(5, new Point(0, 0), new Point(1, 0));
        CreateLine(5, new Point(1, 0), new Point(1, 1));
        CreateLine(5, new Point(1, 1), new Point(2, 1));
        CreateLine(5, new Point(2, 1), new Point(3, 1));

        CreateLine(4, new Point(3, 0), new Point(4, 0));
        CreateLine(4, new Point(4, 0), new Point(4, 1));
        CreateLine(4, new Point(4, 1), new Point(4, 2));
        CreateLine(4, new Point(4, 2), new Point(5, 2));
        CreateLine(4, new Point(5, 2), new Point(5, 3));
        CreateLine(4, new Point(5, 3), new Point(6, 3));
        CreateLine(4, new Point(6, 3), new Point(6, 4));
        CreateLine(4, new Point(6, 4), new Point(6, 5));

        CreateLine(0, new Point(5, 0), new Point(6, 0));
        CreateLine(0, new Point(6, 0), new Point(6, 1));
        CreateLine(0, new Point(6, 1), new Point(5, 1));

        CreateLine(0, new Point(9, 2), new Point(9, 1));
        CreateLine(0, new Point(9, 1), new Point(10, 1));
        CreateLine(0, new Point(10, 1), new Point(10, 0));
        CreateLine(0, new Point(10, 0), new Point(11, 0));
        CreateLine(0, new Point(11, 0), new Point(12, 0));

        CreateLine(1, new Point(0, 2), new Point(1, 2));
        CreateLine(1, new Point(1, 2), new Point(1, 3));
        CreateLine(1, new Point(1, 3), new Point(2, 3));
        CreateLine(1, new Point(2, 3), new Point(2, 4));

        CreateLine(2, new Point(2, 2), new Point(3, 2));
        CreateLine(2, new Point(3, 2), new Point(3, 3));
        CreateLine(2, new Point(3, 3), new Point(4, 3));

        CreateLine(2, new Point(8, 2), new Point(7, 2));
        CreateLine(2, new Point(7, 2), new Point(7, 3));
        CreateLine(2, new Point(7, 3), new Point(7, 4));

        CreateLine(1, new Point(11, 2), new Point(10, 2));
        CreateLine(1, new Point(10, 2), new Point(10, 3));
        CreateLine(1, new Point(10, 3), new Point(9, 3));
        CreateLine(1, new Point(9, 3), new Point(9, 4));

        CreateLine(0, new Point(12, 1), new Point(12, 2));
        CreateLine(0, new Point(12, 2), new Point(12, 3));
        CreateLine(0, new Point(12, 3), new Point(12, 4));
        CreateLine(0, new Point(12, 4), new Point(12, 5));
        CreateLine(0, new Point(11, 5), new Point(12, 5));

        CreateLine(5, new Point(0, 3), new Point(0, 4));
        CreateLine(5, new Point(0, 4), new Point(1, 4));
        CreateLine(5, new Point(1, 4), new Point(1, 5));
        CreateLine(5, new Point(1, 5), new Point(2, 5));

        CreateLine(5, new Point(11, 3), new Point(11, 4));
        CreateLine(5, new Point(11, 4), new Point(10, 4));
        CreateLine(5, new Point(10, 4), new Point(10, 5));
        CreateLine(5, new Point(10, 5), new Point(9, 5));

        CreateLine(1, new Point(3, 4), new Point(3, 5));
        CreateLine(1, new Point(3, 5), new Point(4, 5));
        CreateLine(1, new Point(4, 5), new Point(4, 6));
        CreateLine(1, new Point(4, 6), new Point(4, 7));
        CreateLine(1, new Point(4, 7), new Point(4, 8));
        CreateLine(1, new Point(4, 8), new Point(5, 8));

        CreateLine(3, new Point(4, 4), new Point(5, 4));
        CreateLine(3, new Point(5, 4), new Point(5, 5));

        CreateLine(1, new Point(8, 4), new Point(8, 5));
        CreateLine(1, new Point(8, 5), new Point(7, 5));
        CreateLine(1, new Point(7, 5), new Point(7, 6));
        CreateLine(1, new Point(7, 6), new Point(6, 6));
        CreateLine(1, new Point(6, 6), new Point(6, 7));
        CreateLine(1, new Point(6, 7), new Point(6, 8));

        CreateLine(3, new Point(0, 5), new Point(0, 6));
        CreateLine(3, new Point(0, 6), new Point(0, 7));

        CreateLine(3, new Point(1, 6), new Point(2, 6));
        CreateLine(3, new Point(2, 6), new Point(3, 6));

        CreateLine(1, new Point(8, 6), new Point(9, 6));
        CreateLine(1, new Point(9, 6), new Point(10, 6));
        CreateLine(1, new Point(10, 6), new Point(11, 6));
        CreateLine(1, new Point(11, 6), new Point(12, 6));
        CreateLine(1, new Point(12, 6), new Point(12, 7));


        CreateLine(1, new Point(1, 7), new Point(2, 7));
        CreateLine(1, new Point(2, 7), new Point(3, 7));

        CreateLine(2, new Point(7, 7), new Point(8, 7));
        CreateLine(2, new Point(8, 7), new Point(8, 8));
        CreateLine(2, new Point(8, 8), new Point(7, 8));

        CreateLine(1, new Point(11, 7), new Point(11, 8));
        CreateLine(1, new Point(11, 8), new Point(12, 8));
        CreateLine(1, new Point(12, 8), new Point(12, 9));
        CreateLine(1, new Point(12, 9), new Point(12, 10));
        CreateLine(1, new Point(12, 10), new Point(11, 10));
        CreateLine(1, new Point(11, 10), new Point(10, 10));
        CreateLine(1, new Point(10, 10), new Point(9, 10));

        CreateLine(5, new Point(1, 8), new Point(0, 8));
        CreateLine(5, new Point(0, 8), new Point(0, 9));
        CreateLine(5, new Point(0, 9), new Point(0, 10));
        CreateLine(5, new Point(0, 10), new Point(1, 10));

        CreateLine(5, new Point(2, 9), new Point(2, 10));
        CreateLine(5, new Point(2, 10), new Point(3, 10));
        CreateLine(5, new Point(3, 10), new Point(4, 10));
        CreateLine(5, new Point(4, 10), new Point(5, 10));

        CreateLine(2, new Point(6, 10), new Point(6, 9));
        CreateLine(2, new Point(6, 9), new Point(7, 9));
        CreateLine(2, new Point(7, 9), new Point(7, 10));

        CreateLine(5, new Point(8, 10), new Point(8, 9));
        CreateLine(5, new Point(8, 9), new Point(9, 9));
        CreateLine(5, new Point(9, 9), new Point(10, 9));
        CreateLine(5, new Point(10, 9), new Point(11, 9));

        // Every block is switched so the board shows as solved.
        foreach(num_mg35_digit_block block in blocks) {
            block.swiched = true;
        }

        GameState.SetIfNot(name + "_complete",true);

        // base.OnSkip is called from a timer of 1, after the segments have been placed.
        AddTimer(1,(Timer timer) => {
            base.OnSkip();
        });
    }

    /// <summary>
    /// One segment of a line: its sprite and optional bend, its neighbours in the chain, its color,
    /// digit and start cell, its stored direction and the blocks it connects. A new instance starts
    /// with color and digit -1, cell (-1,-1), direction None and no blocks.
    /// </summary>
    public class LineContainer {

        private Sprite m_line;
        private LineContainer m_prev;
        private LineContainer m_next;
        private Sprite m_bend;
        private int m_color = -1;
        private int m_digit = -1;
        private Point m_posOnField = new Point(-1,-1);
        private List<num_mg35_digit_block> m_connectedBlocks = new List<num_mg35_digit_block>();
        private Direction m_direction = Direction.None;
        public LineContainer () { }
        public LineContainer (Sprite t_sprite, LineContainer t_prev, LineContainer t_next, int t_color, int t_digit, Point t_posOnField) {
            SetParams(t_sprite, t_prev, t_next, t_color, t_digit, t_posOnField);
        }
        public Sprite line {
            get {
                return m_line;
            }
            private set {
                m_line = value;
            }
        }
        /// <summary>
        /// prev and next form the doubly linked chain that ClearCurrentLineByWay walks, and
        /// DoUpdate sets them as segments are added.
        /// </summary>
        public LineContainer next {
            get {
                return m_next;
            }
            set {
                m_next = value;
            }
        }
        public LineContainer prev {
            get {
                return m_prev;
            }
            set {
                m_prev = value;
            }
        }
        public int color {
            get {
                return m_color;
            }
            private set {
                m_color = value;
            }
        }
        public int digit {
            get {
                return m_digit;
            }
            private set {
                m_digit = value;
            }
        }
        public Point posOnField {
            get {
                return m_posOnField;
            }
            set {
                m_posOnField = value;
            }
        }
        /// <summary>
        /// Returns the live list, so callers add, remove and clear blocks on it directly.
        /// </summary>
        public List<num_mg35_digit_block> connectedBlocks {
            get {
                return m_connectedBlocks;
            }

        }
        public Direction direction {
            get {
                return m_direction;
            }
        }
        /// <summary>
        /// Destroys the GameObjects of the line sprite and of the bend if one was set; the
        /// container itself stays in any list that holds it.
        /// </summary>
        public void KillLine () {
            if (m_line != null) {
                Destroy(m_line.gameObject);
            }
            if (m_bend != null) {
                Destroy(m_bend.gameObject);
            }
        }
        /// <summary>
        /// Used by the full constructor; the line, color and digit setters are private, so these
        /// values are only set here.
        /// </summary>
        public void SetParams (Sprite t_sprite, LineContainer t_prev, LineContainer t_next, int t_color, int t_digit, Point t_posOnField) {
            line = t_sprite;
            prev = t_prev;
            next = t_next;
            color = t_color;
            digit = t_digit;
            posOnField = t_posOnField;
        }
        public void AddConnectedBlock (num_mg35_digit_block t_block) {
            m_connectedBlocks.Add(t_block);
        }
        public void SetBend (Sprite tBend) {
            m_bend = tBend;
        }
        public void SetDirections (Direction tDirections) {
            m_direction = tDirections;
        }
    }

    /// <summary>
    /// Integer grid over Field_matrix, indexed as [y, x] or by Point, with bounds checking on every
    /// access.
    /// </summary>
    public class DigitalField : Field_matrix {
        public DigitalField () : base() { }
        public int this[int t_y, int t_x] {
            get {
                // Reading outside the board logs and returns -10, which is neither 0 nor above 10,
                // so the DoUpdate checks do not treat off-board cells as empty or as line cells.
                if (IsInBounds(new Point(t_x,t_y))) {
                    return map[t_y,t_x];
                }
                Debug.Log("ERRORE!!!: Out Of Bounds!!!");
                return -10;
            }
            set {
                if (IsInBounds(new Point(t_x,t_y))) {
                    // Writes outside the board are logged and ignored.
                    map[t_y,t_x] = value;
                } else {
                    Debug.Log("ERRORE!!!: Out Of Bounds!!!");
                }
            }
        }
        public int this[Point t_point] {
            get {
                // Point access swaps to (y, x) order, so a Point's x is the column and its y is
                // the row.
                return this[t_point.y,t_point.x];
            }
            set {
                this[t_point.y,t_point.x] = value;
            }
        }
    }
}
