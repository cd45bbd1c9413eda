/*
 * Runs a hex-grid water puzzle: plugins dragged onto cells decide which sides of each cell water
 * may enter, and water spreads from m_startPos one wave per second until every external cell has
 * been reached. StartMoving seeds the start cell and calls NextMove, which expands each cell in
 * candidatesList through MakeStep into newCandidateList and reschedules itself until IsWin holds.
 * Picking a plugin up drains its cell through KillAnim_new. HasAlternateWay then runs a
 * depth-first search (MovingBackR, AppropreateChekingPart, ChekingPartByPlug) and also drains each
 * checking cell that no longer has a path back to external_cell1. DropPlug then snaps the plugin
 * into an empty cell, or swaps it with the occupant via SwichPlugs and restarts the flow; the
 * three cell lists and each cell's enterFrom are the state these steps share.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class minigame_num_24_watergate : MinigameScene
{
    /// <summary>
    /// Inner cells that plugins can be dropped into; DropPlug hit-tests only these, and
    /// FindeCellByIndex searches them before m_externalCells.
    /// </summary>
    [SerializeField]
     num_mg24_cell[] m_cells;

    /// <summary>
    /// All draggable plugins; Start places each one with DropPlug, and FindePluginByIndex matches
    /// them by index.
    /// </summary>
    [SerializeField]
     num_mg24_cell_plugin[] m_plugins;

    /// <summary>
    /// Board-edge cells; IsWin needs every one of them in m_capturedCell, and Start gives each one
    /// except m_startPos a grass sound.
    /// </summary>
    [SerializeField]
     num_mg24_external_cell[] m_externalCells;

    /// <summary>
    /// Source of the water. StartMoving gives it a TopLeft entry, so its flowToOnTLeft list drives
    /// the first wave, and it is appended to candidatesList after every wave and every KillAnimAt
    /// so it keeps feeding water.
    /// </summary>
    [SerializeField]
     num_mg24_external_cell m_startPos;

    [SerializeField]
     num_mg24_connector[] m_connectors;

    /// <summary>
    /// Shown while plugins slide during a swap and during a skip; the swap callbacks hide it again
    /// only when m_isSkiped is false.
    /// </summary>
    [SerializeField]
     ActiveZone m_zoneBlocker;

    /// <summary>
    /// Cells re-tested by KillAnim_new after a pickup; any that hold water but have no path back to
    /// external_cell1 are drained.
    /// </summary>
    [SerializeField]
     List<num_mg24_cell> m_checkingCells;
    /// <summary>
    /// Guards StartMoving so a flow is seeded once; DropPlug, SkipAnim and KillAllAnim set it false
    /// before restarting.
    /// </summary>
    bool m_isWaterMoving;
    /// <summary>
    /// Set once by OnSkip; keeps the blocker up after swap animations end.
    /// </summary>
    bool m_isSkiped;
    /// <summary>
    /// Counts MovingBackR calls for one HasAlternateWay check; it is only reset and incremented
    /// here.
    /// </summary>
    int m_counter;

    /// <summary>
    /// Cells treated as removed while searching for alternate paths; MovingBackR fails when it
    /// steps onto any of them.
    /// </summary>
    List<num_mg24_cell> m_pickedCell = new List<num_mg24_cell>();


    /// <summary>
    /// Cells reached during the current wave; NextMove replaces it with a fresh list before
    /// expanding, so MakeStep never adds to the list being iterated.
    /// </summary>
    List<num_mg24_cell> newCandidateList = new List<num_mg24_cell>();
    /// <summary>
    /// Every cell water has reached since the flow was last reset; non-split cells in it are not
    /// entered again by MakeStep.
    /// </summary>
    List<num_mg24_cell> m_capturedCell = new List<num_mg24_cell>();
    /// <summary>
    /// Cells to expand in the next NextMove call; after each wave it becomes that wave's
    /// newCandidateList plus m_startPos.
    /// </summary>
    List<num_mg24_cell> candidatesList = new List<num_mg24_cell>();
    
    
    /// <summary>
    /// Drains water after cells are taken out of the circuit: every picked cell loses both halves,
    /// then each wet checking cell keeps its water only if a path back to external_cell1 avoids the
    /// picked cells. The tCell argument is not read; the work is driven by m_pickedCell, which
    /// callers fill first. Connectors are then shown or hidden by whether they still carry water.
    /// </summary>
    public void KillAnim_new( num_mg24_cell tCell )
    {

            foreach ( num_mg24_cell x in m_pickedCell)
            {
                KillAnimAt( x, 2 );
            }


        // The result of HasAlternateWay is not used here; it drains the cell itself when no path
        // is found.
        foreach (num_mg24_cell x in m_checkingCells)
        {
            if (x.isHasWater1 || x.isHasWater2)
                HasAlternateWay(m_pickedCell, x);
        }



            RefreshConnectorAnim();


    }



    /// <summary>
    /// Syncs each connector's visibility with ConnectorHasWater, so connectors next to cells
    /// drained by KillAnim_new disappear.
    /// </summary>
    public void RefreshConnectorAnim()
    {
        foreach (num_mg24_connector c in m_connectors)
        {
            if (c.ConnectorHasWater())
                c.Show();
            else
                c.Hide();
        }

    }


    

    /// <summary>
    /// Starts a fresh depth-first search from the wet part of tCheckingPart and drains that part
    /// when the search fails. A split cell is tested on half 0 when isHasWater1 is set, otherwise
    /// on half 1 when isHasWater2 is set, so with both halves wet only half 0 is tested. Any other
    /// cell is tested as part 0. The visited list is created here, so earlier checks do not affect
    /// this one.
    /// </summary>
    public bool HasAlternateWay( List<num_mg24_cell> tPickedPart, num_mg24_cell tCheckingPart )
    {
        m_counter = 0;

        List<CheckingPart> tAlreadyChecked = new List<CheckingPart>();


        if (tCheckingPart.cellType == num_mg24_cell.CellType.splitedCell)
        {

            if (tCheckingPart.isHasWater1)
            {

                if (!MovingBackR(tPickedPart, new CheckingPart(tCheckingPart, 0), tAlreadyChecked))
                {
                   
                    KillAnimAt(tCheckingPart, 0);
                    return false;

                }
                else
                {
                    return true;
                }
            }
            else
               if (tCheckingPart.isHasWater2)
            {


                if (!MovingBackR(tPickedPart, new CheckingPart(tCheckingPart, 1), tAlreadyChecked))
                {
                    KillAnimAt(tCheckingPart, 1);
                    return false;

                }
                else
                {
                    return true;
                }
            }
        }
        else
        {

            if (tCheckingPart.isHasWater1 || tCheckingPart.isHasWater2)
            {
                if (!MovingBackR(tPickedPart, new CheckingPart(tCheckingPart, 0), tAlreadyChecked))
                {

                    KillAnimAt(tCheckingPart, 0);
                    return false;

                }
                else
                {

                    return true;
                }
            }






        }





        // Reached only when the cell holds no water; the picked set is then emptied and false
        // returned.
        m_pickedCell.Clear();
        return false;

    }

    /// <summary>
    /// Depth-first search over cell halves. It returns true on reaching the cell named
    /// external_cell1, and false on stepping onto a picked cell or running out of unvisited
    /// neighbours. tCheckedParts is shared across the whole search and, through
    /// CheckingPart.Equals, holds both parts of a non-split cell as one entry. The goal test comes
    /// before the picked test, so external_cell1 counts as reached even when it is picked.
    /// </summary>
    public bool MovingBackR( List<num_mg24_cell> tPickedPart, CheckingPart tCheckingPart, List<CheckingPart> tCheckedParts )
    {

        m_counter++;

        if (tCheckingPart.cell.name == "external_cell1")
        {
            return true;
        }

        if (tPickedPart.Contains( tCheckingPart.cell ) )
        {
            return false;
        }

        // Marking before expanding keeps AppropreateChekingPart from offering this part again, so
        // a ring of connected cells cannot recurse forever.
        if (!tCheckedParts.Contains(tCheckingPart))
            tCheckedParts.Add(tCheckingPart);



        // Neighbours are collected once, before recursing; one visited deeper inside an earlier
        // sibling's search can still be tried again from this list.
        List<CheckingPart> tChekedParts = AppropreateChekingPart(tCheckingPart, tCheckedParts);


        if (tChekedParts.Count > 0)
        {
            foreach ( CheckingPart x in tChekedParts)
            {


                // Stops at the first branch that reaches the goal; later neighbours are left
                // unsearched.
                if (MovingBackR(tPickedPart, x, tCheckedParts))
                {
                    return true;
                }
                    
            }
            return false;
        }
        else
            return false;

    }


    /// <summary>
    /// Turns one connection of tCurr into the neighbouring part it leads to, and appends that part
    /// to checkinList unless tAlreadyChecked holds an equal one. For a split current part only
    /// connections whose other side uses the matching pair of directions count: part 1 needs
    /// TopLeft or TopRight, part 0 needs ButtomLeft or ButtomRight. AppropreateChekingPart ignores
    /// the return value and reads checkinList, so the list is the real output.
    /// </summary>
    public CheckingPart ChekingPartByPlug(CheckingPart tCurr, num_mg24_cell.Plug tPlug, List<CheckingPart> checkinList, List<CheckingPart> tAlreadyChecked)
    {

        if (tPlug == null)
        {
            return null;
        }

        if (tPlug.cell == null)
        {
            return null;
        }


        CheckingPart tmp = null;

        // Example: current part 1 and a plug whose other side is TopRight. A split neighbour
        // entered on ButtomLeft becomes (neighbour, 0), one entered on TopLeft is skipped, and a
        // non-split neighbour becomes (neighbour, 0).
        if (tCurr.isSplitedCell)
        {

            if (tCurr.checkPart == 1)
            {
                
                if (tPlug.OtherSide().dir == num_mg24_cell.HexDirections.TopLeft || tPlug.OtherSide().dir == num_mg24_cell.HexDirections.TopRight)
                {
                    if (tPlug.OtherSide().cell.cellType != num_mg24_cell.CellType.externalCell)
                    {
                        if (tPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                        {
                            if (tPlug.dir == num_mg24_cell.HexDirections.ButtomLeft || tPlug.dir == num_mg24_cell.HexDirections.ButtomRight)
                            {
                                tmp = new CheckingPart(tPlug.cell, 0);

                                if (!tAlreadyChecked.Contains(tmp))
                                {
                                    checkinList.Add(tmp);
                                    return new CheckingPart(tPlug.cell, 0);
                                }
                            }
                        }
                        else
                        {
                            tmp = new CheckingPart(tPlug.cell, 0);

                            if (!tAlreadyChecked.Contains(tmp))
                            {
                                checkinList.Add(tmp);
                                return new CheckingPart(tPlug.cell, 0);
                            }

                        }
                    }

                }

                // Second check on the same directions, for when the other side's cell is external:
                // the neighbour is then taken as part 0 whatever its type.
                if (tPlug.OtherSide().dir == num_mg24_cell.HexDirections.TopLeft || tPlug.OtherSide().dir == num_mg24_cell.HexDirections.TopRight)
                {
                    if (tPlug.OtherSide().cell.cellType == num_mg24_cell.CellType.externalCell)
                    {

                            tmp = new CheckingPart(tPlug.cell, 0);
                            if (!tAlreadyChecked.Contains(tmp))
                            {
                                checkinList.Add(tmp);
                                return new CheckingPart(tPlug.cell, 0);
                            }
                        

                    }

                }
            }
            else
                if (tCurr.checkPart == 0)
            {

                // Mirror of the part 1 case: bottom directions on the other side, and a split
                // neighbour counts only when entered on TopLeft or TopRight, which gives its part
                // 1.
                if (tPlug.OtherSide().dir == num_mg24_cell.HexDirections.ButtomLeft || tPlug.OtherSide().dir == num_mg24_cell.HexDirections.ButtomRight)
                {
                    if (tPlug.OtherSide().cell.cellType != num_mg24_cell.CellType.externalCell)
                    {
                        if (tPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                        {
                            if (tPlug.dir == num_mg24_cell.HexDirections.TopLeft || tPlug.dir == num_mg24_cell.HexDirections.TopRight)
                            {
                                tmp = new CheckingPart(tPlug.cell, 1);

                                if (!tAlreadyChecked.Contains(tmp))
                                {
                                    checkinList.Add(tmp);
                                    return new CheckingPart(tPlug.cell, 1);
                                }
                            }
                        }
                        else
                        {
                            tmp = new CheckingPart(tPlug.cell, 0);

                            if (!tAlreadyChecked.Contains(tmp))
                            {
                                checkinList.Add(tmp);
                                return new CheckingPart(tPlug.cell, 0);
                            }

                        }
                    }

                }

                if (tPlug.OtherSide().dir == num_mg24_cell.HexDirections.ButtomLeft || tPlug.OtherSide().dir == num_mg24_cell.HexDirections.ButtomRight)
                {
                    if (tPlug.OtherSide().cell.cellType == num_mg24_cell.CellType.externalCell)
                    {
                        tmp = new CheckingPart(tPlug.cell, 0);
                        if (!tAlreadyChecked.Contains(tmp))
                        {
                            checkinList.Add(tmp);
                            return new CheckingPart(tPlug.cell, 0);
                        }
                    }
                    
                }
            }

        }
        else
        if (tPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
        {
            // From a non-split part every usable connection counts; the half of a split neighbour
            // is chosen by the side it is entered on, top giving part 1 and bottom giving part 0.
            if (tPlug.dir == num_mg24_cell.HexDirections.TopLeft || tPlug.dir == num_mg24_cell.HexDirections.TopRight)
            {

                // Unlike the split branch, the part is returned even when it was already checked;
                // only the list append is guarded.
                tmp = new CheckingPart(tPlug.cell, 1);
                if (!tAlreadyChecked.Contains(tmp))
                {
                    checkinList.Add(tmp);
                }
                return new CheckingPart(tPlug.cell, 1);
            }
            else
                if (tPlug.dir == num_mg24_cell.HexDirections.ButtomLeft || tPlug.dir == num_mg24_cell.HexDirections.ButtomRight)
            {

                tmp = new CheckingPart(tPlug.cell, 0);
                if (!tAlreadyChecked.Contains(tmp))
                {
                    checkinList.Add(tmp);
                }

                return new CheckingPart(tPlug.cell, 0);
            }
        }
        else
        {
            tmp = new CheckingPart(tPlug.cell, 0);
            if (!tAlreadyChecked.Contains(tmp))
            {
                checkinList.Add(tmp);
            }

            return new CheckingPart(tPlug.cell, 0);
        }



        // Null when no rule matched; after the split-cell branches it can also be a part that was
        // already checked.
        return tmp;
    }


    /// <summary>
    /// A connection is usable only when both of its ends allow entry from their own direction, as
    /// decided by each end cell's AllowEnterDir.
    /// </summary>
    public bool IsGoodPlug( num_mg24_cell.Plug tPlug )
    {
        if (tPlug.cell.AllowEnterDir( tPlug.dir ) && tPlug.OtherSide().cell.AllowEnterDir( tPlug.OtherSide().dir ) )
        {
            return true;
        }


        return false;
    }

    /// <summary>
    /// Collects the unvisited neighbouring parts of tCurr by testing its four diagonal connections
    /// in a fixed order: bottom-left, bottom-right, top-left, top-right. This is also the order in
    /// which MovingBackR tries branches. Missing plugs and plugs failing IsGoodPlug are skipped,
    /// and an empty result makes that search branch fail.
    /// </summary>
    public List<CheckingPart> AppropreateChekingPart( CheckingPart tCurr, List<CheckingPart> tAlreadyChecked )
    {
        List<CheckingPart> tChecked = new List<CheckingPart>();



        num_mg24_cell.Plug tLeftBot  = tCurr.cell.FindePlugByDir(num_mg24_cell.HexDirections.ButtomLeft);
        num_mg24_cell.Plug tRightBot = tCurr.cell.FindePlugByDir(num_mg24_cell.HexDirections.ButtomRight);

        num_mg24_cell.Plug tLeftUp = tCurr.cell.FindePlugByDir(num_mg24_cell.HexDirections.TopLeft);
        num_mg24_cell.Plug tRightUp = tCurr.cell.FindePlugByDir(num_mg24_cell.HexDirections.TopRight);


        if (tLeftBot != null && IsGoodPlug( tLeftBot ) )
        {
            ChekingPartByPlug( tCurr, tLeftBot, tChecked, tAlreadyChecked );
        }
        if (tRightBot != null && IsGoodPlug( tRightBot ) )
        {
            ChekingPartByPlug(tCurr, tRightBot, tChecked, tAlreadyChecked);
        }
        if (tLeftUp != null && IsGoodPlug( tLeftUp ) )
        {
            ChekingPartByPlug(tCurr, tLeftUp, tChecked, tAlreadyChecked);
        }
        if (tRightUp != null && IsGoodPlug( tRightUp ) )
        {
            ChekingPartByPlug(tCurr, tRightUp, tChecked, tAlreadyChecked);
        }


        return tChecked;
    }

    /// <summary>
    /// Drains one part of a cell: the cell is removed from all three flow lists, then animation and
    /// entry directions are cleared for the chosen sector. For a split cell, sector 0 clears the
    /// ButtomLeft and ButtomRight entries, 1 clears the top entries and 2 clears both; any other
    /// value clears nothing there. A non-split cell is reset whole whatever the sector.
    /// </summary>
    private void KillAnimAt( num_mg24_cell tPart, int tClearingSector )
    {
        if (tPart.cellType == num_mg24_cell.CellType.externalCell && tPart.name == "external_cell3")
            Debug.Log( "TryClearExternal" );

        // Removing the cell from candidatesList means a drained cell is not expanded on the next
        // wave.
        newCandidateList.Remove( tPart );
        m_capturedCell.Remove( tPart );
        candidatesList.Remove( tPart );


        // Appended on every call, so the source is among the next cells expanded.
        candidatesList.Add( m_startPos );

        if (tPart.cellType == num_mg24_cell.CellType.splitedCell)
        {
            if (tClearingSector == 0)
            {
                tPart.StopAllAnim(0);
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.ButtomLeft );
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.ButtomRight );
            }else
                if (tClearingSector == 1)
            {
                tPart.StopAllAnim(1);
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.TopLeft);
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.TopRight );
            } else
                if (tClearingSector == 2)
            {
                tPart.StopAllAnim( 0 );
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.ButtomLeft );
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.ButtomRight );

                tPart.StopAllAnim(1);
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.TopLeft);
                tPart.enterFrom.Remove( num_mg24_cell.HexDirections.TopRight );
            }
        }
        else
        {

            // Reset to a one-element list because MakeStep writes enterFrom[0] on non-split cells
            // and needs that slot present.
            tPart.enterFrom = new List<num_mg24_cell.HexDirections>();
            tPart.enterFrom.Add( num_mg24_cell.HexDirections.none);
            tPart.StopAllAnim(2);
        }
    }


    /// <summary>
    /// Linear search with Equals; it returns on the first match and gives false for an empty array.
    /// </summary>
    public bool ExistInArray<T>( T[] t_list, T t_obj )
    {
        for ( int i = 0; i < t_list.Length; i++ )
        {
            if (t_list[i].Equals( t_obj ) )
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when every external cell is in m_capturedCell; with no external cells it is true at
    /// once.
    /// </summary>
    public bool IsWin()
    {

        foreach ( num_mg24_external_cell x in m_externalCells)
        {
           

            if (!m_capturedCell.Contains( x ) )
                return false;
        }
       

        return true;
    }


    /// <summary>
    /// Returns the first plugin whose index matches, or null; DropPlug uses it to find the plugin
    /// already sitting in a cell.
    /// </summary>
    public num_mg24_cell_plugin FindePluginByIndex( int tIndex )
    {


        for ( int i = 0; i < m_plugins.Length; i++ )
        {
            if (m_plugins[i].index == tIndex )
            {
                return m_plugins[i];
            }
        }


        return null;
    }


    /// <summary>
    /// Searches m_cells and then m_externalCells, so on a shared index an inner cell wins; null
    /// when none matches.
    /// </summary>
    public num_mg24_cell FindeCellByIndex( int tIndex )
    {

        for ( int i = 0; i < m_cells.Length; i++ )
        {
            if (m_cells[i].index == tIndex )
            {
                return m_cells[i];
            }
        }
        
        for ( int i = 0; i < m_externalCells.Length; i++ )
        {
            if (m_externalCells[i].index == tIndex )
            {
                return m_externalCells[i];

            }

        }



        return null;
    }


    /// <summary>
    /// Places a released plugin by hit-testing tPos against each inner cell's mesh with MeshCast,
    /// using only the first cell hit. On an occupied cell the two plugins swap and the flow
    /// restarts. On an empty cell the plugin snaps to the cell centre and the cell takes its type
    /// and allowed ways, with no restart. With no hit the plugin returns to prevPos and the flow
    /// restarts.
    /// </summary>
    public void DropPlug( num_mg24_cell_plugin tPlug, Vector3 tPos)
    {

        for ( int i = 0; i < m_cells.Length; i++ )
        {
            if (MG_Tools.MG_Tool_Functions.MeshCast( m_cells[i].gameObject, tPos ))
            {

                // pluginIndex -1 marks an empty cell; SkipAnim sets every cell to it so each
                // plugin lands in the empty branch.
                if (m_cells[i].pluginIndex != -1)
                {
              
                    num_mg24_cell_plugin replacedPlug = FindePluginByIndex( m_cells[i].pluginIndex );
                    // KillAnim_new works on m_pickedCell as the last pickup left it, not on this
                    // argument.
                    KillAnim_new( replacedPlug.applayedCell );

                    // Captured cells go back into candidatesList so the next wave expands them
                    // again.
                    candidatesList.AddRange( m_capturedCell );
                   
                    SwichPlugs( tPlug, replacedPlug );
                    m_isWaterMoving = false;
                    StartMoving();

                
                }
                else
                {
                    // Keeps the z of tPos; the drag callback passes the plugin's original z,
                    // replacing the -300 it was dragged at.
                    Vector3 tPlugCoord = new Vector3( m_cells[i].transform.position.x, m_cells[i].transform.position.y, tPos.z );
                    tPlug.transform.position = tPlugCoord;
                    // prevPos is where a drop outside every cell, or a swap, sends this plugin.
                    tPlug.prevPos = tPlugCoord;
                    m_cells[i].pluginIndex = tPlug.index;

                    tPlug.cellIndex = m_cells[i].index;

                    m_cells[i].AllowingWaysByPlugin( tPlug );
                    m_cells[i].cellPlugin = tPlug;
                    m_cells[i].cellType = tPlug.cellType;
                    tPlug.applayedCell = m_cells[i];
                }

                return;
            }

        }

        // A drop outside every cell returns the plugin and restarts the flow, since the pickup has
        // already drained its old cell.
        tPlug.transform.position = tPlug.prevPos;
        m_isWaterMoving = false;
        StartMoving();

    }


    /// <summary>
    /// Exchanges two plugins between their cells: tPlug1 is the plugin being dropped and tPlug2 the
    /// one already in the target cell. Indices, allowed ways, cell types and applayedCell links are
    /// swapped first, then both cells are drained, and finally each plugin slides for 0.3 seconds
    /// to the other's prevPos. Both plugins ignore the mouse, and the zone blocker stays up, until
    /// their slides end.
    /// </summary>
    public void SwichPlugs( num_mg24_cell_plugin tPlug1, num_mg24_cell_plugin tPlug2 )
    {

        
        num_mg24_cell tCell1 = FindeCellByIndex(tPlug1.cellIndex);
        num_mg24_cell tCell2 = FindeCellByIndex(tPlug2.cellIndex);

        tPlug1.cellIndex = tCell2.index;
        tPlug2.cellIndex = tCell1.index;

        tCell1.pluginIndex = tPlug2.index;
        tCell2.pluginIndex = tPlug1.index;

        tCell1.AllowingWaysByPlugin( tPlug2 );
        tCell2.AllowingWaysByPlugin( tPlug1 );

        tCell1.cellPlugin = tPlug2;
        tCell2.cellPlugin = tPlug1;

        tPlug1.applayedCell = tCell2;
        tPlug2.applayedCell = tCell1;

        tCell2.cellType = tPlug1.cellType;
        tCell1.cellType = tPlug2.cellType;


        // Both slide targets are read before either slide starts, so tPlug2 heads to tPlug1's old
        // spot and tPlug1 to tPlug2's.
        Vector3 tOldPosPlug2 = tPlug2.prevPos;

        tPlug1.ignoreMouse = true;
        tPlug2.ignoreMouse = true;

        m_zoneBlocker.Show();

        m_pickedCell.Clear();


        // The first KillAnim_new runs with only tCell2 picked, since tPlug1 now sits there; the
        // second runs with both cells picked.
        m_pickedCell.Add( tPlug1.applayedCell );
        KillAnim_new( tPlug1.applayedCell );
        m_pickedCell.Add( tPlug2.applayedCell );
        KillAnim_new(  tPlug2.applayedCell );



        // Each cell is then fully drained, whatever the path checks above decided.
        KillAnimAt( tCell1, 2 );
        KillAnimAt( tCell2, 2  );


       
        // Each callback stores the plugin's new resting position as prevPos and re-enables
        // dragging.
        tPlug2.RunAction( Actions.Sequence.Create( Actions.MoveTo.Create(0.3f, tPlug1.prevPos), Actions.CallFunc.Create( () =>
        {
            
            tPlug2.prevPos = tPlug2.transform.position;
            tPlug2.ignoreMouse = false;
            if (!m_isSkiped)
                m_zoneBlocker.Hide();
        } ) ) );

        tPlug1.RunAction( Actions.Sequence.Create( Actions.MoveTo.Create(0.3f, tOldPosPlug2), Actions.CallFunc.Create( () =>
        {
            
            tPlug1.prevPos = tPlug1.transform.position;
            tPlug1.ignoreMouse = false;
            if (!m_isSkiped)
                m_zoneBlocker.Hide();
        } ) ) );
    }

    /// <summary>
    /// Tries to push water from tCell through its connection in direction tDir into the
    /// neighbouring cell. The step needs all of these: the connection exists, the neighbour allows
    /// entry from its side, the neighbour is not yet captured (split cells are exempt so their
    /// second half can fill), it has not already been entered from that side, and the connector has
    /// not carried water yet. On success the neighbour records the entry, its connector animates
    /// and is marked used, and the neighbour joins newCandidateList.
    /// </summary>
    public void MakeStep( num_mg24_cell tCell, num_mg24_cell.HexDirections tDir )
    {
        num_mg24_cell.Plug tmpPlug = null;


            switch (tDir)
            {
                case num_mg24_cell.HexDirections.ButtomLeft:

                    tmpPlug = tCell.FindePlugByDir(num_mg24_cell.HexDirections.ButtomLeft);

                    if (tmpPlug != null)
                    if ( tmpPlug.cell.AllowEnterDir( tmpPlug.dir ) )
                    if ( (!m_capturedCell.Contains( tmpPlug.cell )) || tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell ) 
                    if ( (!tmpPlug.cell.enterFrom.Contains(tmpPlug.dir)) && (!tmpPlug.connector.alreadyUsed) )
                                {

                                    // Entry on a bottom side plays animation 0 and entry on a top
                                    // side plays animation 1, the same halves that KillAnimAt
                                    // sectors 0 and 1 clear.
                                    if (tmpPlug.dir == num_mg24_cell.HexDirections.ButtomLeft || tmpPlug.dir == num_mg24_cell.HexDirections.ButtomRight)
                                        tmpPlug.cell.PlayAnim(0);
                                    else
                                        tmpPlug.cell.PlayAnim(1);

                                    // A split cell keeps every entry side so both halves can flow
                                    // on; any other cell keeps only the latest one, in slot 0.
                                    if (tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                                        tmpPlug.cell.enterFrom.Add( tmpPlug.dir );
                                    else
                                        tmpPlug.cell.enterFrom[0]= tmpPlug.dir;

                                    


                                    tmpPlug.connector.ShowAnim();
                                    newCandidateList.Add( tmpPlug.cell );
                                    // Marking the connector used stops any later wave from pushing
                                    // water through it again until KillAllAnim resets it.
                                    tmpPlug.connector.alreadyUsed = true;

                                }

                    break;

                case num_mg24_cell.HexDirections.ButtomRight:

                    // Same checks and effects as the ButtomLeft case, for the bottom-right
                    // connection.
                    tmpPlug = tCell.FindePlugByDir(num_mg24_cell.HexDirections.ButtomRight);

                if (tmpPlug != null)
                    if (tmpPlug.cell.AllowEnterDir(tmpPlug.dir))
                    if ( (!m_capturedCell.Contains(tmpPlug.cell)) || tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell )
                        if ((!tmpPlug.cell.enterFrom.Contains(tmpPlug.dir)) && (!tmpPlug.connector.alreadyUsed))
                            {

                                 if (tmpPlug.dir == num_mg24_cell.HexDirections.ButtomLeft ||  tmpPlug.dir == num_mg24_cell.HexDirections.ButtomRight)
                                        tmpPlug.cell.PlayAnim(0);
                                    else
                                        tmpPlug.cell.PlayAnim(1);

                                    if (tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                                        tmpPlug.cell.enterFrom.Add( tmpPlug.dir );
                                    else
                                        tmpPlug.cell.enterFrom[0]= tmpPlug.dir;

                                    


                                    tmpPlug.connector.ShowAnim();
                                    newCandidateList.Add( tmpPlug.cell );
                                    tmpPlug.connector.alreadyUsed = true;

                            }

                    break;

                case num_mg24_cell.HexDirections.TopLeft:

                    // Same checks and effects, for the top-left connection.
                    tmpPlug = tCell.FindePlugByDir(num_mg24_cell.HexDirections.TopLeft);

                if (tmpPlug != null)
                    if (tmpPlug.cell.AllowEnterDir(tmpPlug.dir))
                    if ((!m_capturedCell.Contains(tmpPlug.cell)) || tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                        if ((!tmpPlug.cell.enterFrom.Contains(tmpPlug.dir)) && (!tmpPlug.connector.alreadyUsed))
                            {

                                  if (tmpPlug.dir == num_mg24_cell.HexDirections.ButtomLeft ||  tmpPlug.dir == num_mg24_cell.HexDirections.ButtomRight)
                                        tmpPlug.cell.PlayAnim(0);
                                    else
                                        tmpPlug.cell.PlayAnim(1);

                                    if (tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                                        tmpPlug.cell.enterFrom.Add( tmpPlug.dir );
                                    else
                                        tmpPlug.cell.enterFrom[0]= tmpPlug.dir;

                                    

                                    tmpPlug.connector.ShowAnim();
                                    newCandidateList.Add( tmpPlug.cell );
                                    tmpPlug.connector.alreadyUsed = true;

                            }

                    break;

                case num_mg24_cell.HexDirections.TopRight:

                    // Same checks and effects, for the top-right connection.
                    tmpPlug = tCell.FindePlugByDir(num_mg24_cell.HexDirections.TopRight);

                if (tmpPlug != null)
                    if (tmpPlug.cell.AllowEnterDir(tmpPlug.dir))
                    if ((!m_capturedCell.Contains(tmpPlug.cell)) || tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                        if ((!tmpPlug.cell.enterFrom.Contains(tmpPlug.dir)) && (!tmpPlug.connector.alreadyUsed))
                            {

                                    if (tmpPlug.dir == num_mg24_cell.HexDirections.ButtomLeft ||  tmpPlug.dir == num_mg24_cell.HexDirections.ButtomRight)
                                        tmpPlug.cell.PlayAnim(0);
                                    else
                                        tmpPlug.cell.PlayAnim(1);

                                    if (tmpPlug.cell.cellType == num_mg24_cell.CellType.splitedCell)
                                        tmpPlug.cell.enterFrom.Add( tmpPlug.dir );
                                    else
                                        tmpPlug.cell.enterFrom[0]= tmpPlug.dir;

                                    

                                    tmpPlug.connector.ShowAnim();
                                    newCandidateList.Add( tmpPlug.cell );
                                    tmpPlug.connector.alreadyUsed = true;

                            }

                    break;



                // Any other direction, such as none, makes no step.
                default:
                    break;
            }
        
       
    }

    /// <summary>
    /// Advances the water by one wave. Each cell in candidatesList is marked captured, and for
    /// every side it was entered from, the matching flowTo list gives the directions that MakeStep
    /// tries. Example: the start cell entered on TopLeft tries each direction in its flowToOnTLeft,
    /// and every neighbour reached joins the next wave. The call then reschedules itself until
    /// IsWin holds.
    /// </summary>
    public void NextMove()
    {

        newCandidateList = new List<num_mg24_cell>();

     
        foreach ( num_mg24_cell cell in candidatesList)
        {
         

            if (!m_capturedCell.Contains( cell ))
                m_capturedCell.Add( cell );

         

            // A cell whose only entry is none matches no branch and spreads nothing, though it is
            // still captured.
            foreach ( num_mg24_cell.HexDirections d in cell.enterFrom)
            {
                if (d == num_mg24_cell.HexDirections.ButtomLeft)
                foreach (num_mg24_cell.HexDirections tDir in cell.flowToOnBLeft)
                {
                    MakeStep( cell, tDir );
                }

                if (d == num_mg24_cell.HexDirections.ButtomRight)
                foreach (num_mg24_cell.HexDirections tDir in cell.flowToOnBRight)
                {
                    MakeStep( cell, tDir );
                }

                if (d == num_mg24_cell.HexDirections.TopLeft)
                foreach (num_mg24_cell.HexDirections tDir in cell.flowToOnTLeft)
                {
                    MakeStep( cell, tDir );
                }

                if (d == num_mg24_cell.HexDirections.TopRight)
                foreach (num_mg24_cell.HexDirections tDir in cell.flowToOnTRight)
                {
                    MakeStep( cell, tDir );
                }

            }
        }



        // Clear empties the wave just processed; the fresh newCandidateList made at the top
        // becomes the next wave, and the source is added back.
        candidatesList.Clear();
        candidatesList = newCandidateList;
        candidatesList.Add( m_startPos);

        if (IsWin() == false)
        {
            // The next wave runs one second later through the scene's RunAction.
            RunAction( Actions.Sequence.Create( Actions.Nop.Create( 1f ), Actions.CallFunc.Create( () =>
            {NextMove();} ) ) );
        } 
        else
        {
            Debug.Log("Win!!!");
            // On a win OnComplete is scheduled for one second later, and the check below also
            // calls it at once.
            Invoke("OnComplete", 1f);

        }
        if (IsWin())
        {
            this.OnComplete();
        }
    }


    /// <summary>
    /// Seeds a new flow only when none is running. Captured cells are forgotten, the source gets a
    /// TopLeft entry and its animation 0, and the first wave runs at once.
    /// </summary>
    public void StartMoving()
    {
        if (m_isWaterMoving == false)
        {
            m_isWaterMoving = true;
            m_capturedCell.Clear();
            // Writes slot 0, which KillAnimAt and KillAllAnim keep present by resetting enterFrom
            // to a one-element list.
            m_startPos.enterFrom[0] = num_mg24_cell.HexDirections.TopLeft;
            m_startPos.PlayAnim( 0 );
            candidatesList.Add(m_startPos);
            NextMove();
        }
    }

    /// <summary>
    /// The return location is set here and again in Start, before base.Start runs.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
		m_returnLocationID = "24_heart_tree";
    }


    /// <summary>
    /// Builds the board: connectors start hidden and the water loop sound plays cyclically. Each
    /// plugin is dropped at its scene position, binding it to the cell under it, and is given a
    /// drag handler; the flow starts half a second later.
    /// </summary>
    public override void Start()
    {
		m_returnLocationID = "24_heart_tree";

        base.Start();



        foreach ( num_mg24_connector n in m_connectors)
        {
            n.HideAnim();
        }



        PlaySound( "24/24_mg_watergate/water_loop" ).cyclic = true;
        
        foreach (num_mg24_external_cell tmpPlug in m_externalCells)
        {
            if (tmpPlug != m_startPos)
                tmpPlug.onGrassStartGrow = ()=>
            {

                PlaySound( "24/24_mg_watergate/gras_grow" );

            };
        }


        foreach ( num_mg24_cell_plugin pl in m_plugins)
        {
            // Snaps each plugin into the cell beneath it; a plugin placed over no cell goes back
            // to prevPos and starts the flow early.
            DropPlug( pl, pl.transform.position );


            // On pickup the plugin's cell becomes the only picked cell and is drained, along with
            // any cell that loses its path; captured cells are queued again and actionManager is
            // destroyed before the drag is tracked.
            pl.onMouseDown = ( tmr ) =>
            {
                PlaySound( "24/24_mg_watergate/input_cap" );
                num_mg24_cell_plugin tmpPLug = tmr.GetComponent<num_mg24_cell_plugin>();
                Vector3 tOldPosPlug = tmpPLug.transform.position;

                m_pickedCell.Clear();
                
                m_pickedCell.Add( tmpPLug.applayedCell );
                KillAnim_new( tmpPLug.applayedCell );

                candidatesList.AddRange( m_capturedCell );

                Destroy( actionManager );

                App.TrackMouse( ( vec ) =>
                {
                    // While dragging, the plugin follows the pointer at z -300; on release
                    // DropPlug receives the plugin's original z.
                    tmpPLug.transform.position = new Vector3( vec.x, vec.y, -300 );
                }, ( vec2 ) =>
                {
                    DropPlug( tmpPLug, new Vector3( vec2.x, vec2.y, tOldPosPlug.z ) );
                } );


            };
        }


        AddTimer( 0.5f, ( tmer ) =>
        {

            StartMoving();
        } );
        
    }






    /// <summary>
    /// Logs on every frame where actionManager is null, as after a pickup or KillAllAnim destroys
    /// it.
    /// </summary>
    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);

        if (actionManager == null)
        {
            Debug.Log("errore!!!");
        }
    }


    /// <summary>
    /// Runs once. It blocks input with the zone blocker, records the completion flag under this
    /// object's name, and lets SkipAnim play the solved board; m_isSkiped keeps the swap callbacks
    /// from hiding the blocker.
    /// </summary>
    public override void OnSkip ()
	{
        if (m_isSkiped == false)
        {
            m_zoneBlocker.Show();
            m_zoneBlocker.ignoreMouse = false;

            GameState.SetIfNot( this.name + "_complete", true );
            SkipAnim();
            m_isSkiped = true;
        }
	}

    /// <summary>
    /// Resets all water, empties every cell's plugin slot and drops each plugin at its skipPos, so
    /// drops land in empty cells rather than swapping with the old layout. The flow restarts after
    /// half a second.
    /// </summary>
    public void SkipAnim()
    {
        KillAllAnim();
        foreach ( num_mg24_cell cell in m_cells)
        {
            cell.pluginIndex = -1;
        }



        foreach ( num_mg24_cell_plugin plug in m_plugins)
        {

            DropPlug( plug, plug.skipPos );
        }
        
        m_zoneBlocker.Show();
        m_isWaterMoving = false;
        AddTimer( 0.5f, ( tmer ) =>
        {
            StartMoving();

        });


    }


    /// <summary>
    /// Returns the board to its dry state. Captured and candidate cells get a single none entry,
    /// plugin and external-cell animations stop (the source's is left running), and connectors hide
    /// and become usable again. The lists are emptied, leaving only m_startPos as a candidate;
    /// actionManager is also destroyed.
    /// </summary>
    public void KillAllAnim()
    {
        foreach ( num_mg24_cell tCell in m_capturedCell)
        {
            tCell.enterFrom = new List<num_mg24_cell.HexDirections>();
            tCell.enterFrom.Add(num_mg24_cell.HexDirections.none);

        }

                foreach ( num_mg24_cell tCell in candidatesList )
                {
                    tCell.enterFrom = new List<num_mg24_cell.HexDirections>();
                    tCell.enterFrom.Add(num_mg24_cell.HexDirections.none);
                }

        foreach ( num_mg24_cell_plugin x in m_plugins )
        {
            x.StopAllAnim( 2 );
            Destroy( actionManager );
        }

        foreach ( num_mg24_external_cell x in m_externalCells )
        {
            if (x != m_startPos)
                x.StopAllAnim( 2 );

        }
                foreach ( num_mg24_connector x in m_connectors )
                {
                    x.HideAnim();
                    x.alreadyUsed = false;
                }
        
        newCandidateList.Clear();
        m_capturedCell.Clear();
        candidatesList.Clear();
        m_isWaterMoving = false;
        candidatesList.Add( m_startPos );


    }


	/// <summary>
	/// A cell plus the half of it a search is at: 0 for the half entered from bottom sides, 1 for
	/// the half entered from top sides of a split cell; non-split cells use 0.
	/// </summary>
	public class CheckingPart
	{
        num_mg24_cell m_checkedCell;
        int m_checkPart = -1;


        public CheckingPart( num_mg24_cell tCheckingCell, int tCheckedPart )
        {
            m_checkedCell = tCheckingCell;
            m_checkPart = tCheckedPart;

        }

        public int checkPart
        {
            get
            {
                return m_checkPart;
            }

        }

        /// <summary>
        /// Read from the cell's current type, so a swap that changes the cell's type also changes
        /// how parts of it compare.
        /// </summary>
        public bool isSplitedCell
        {
            get
            {
                if (m_checkedCell.cellType == num_mg24_cell.CellType.splitedCell)
                    return true;
                else
                    return false;
            }

        }

	    public num_mg24_cell cell
	    {
		    get
		    {
			    return m_checkedCell;
		    }
	    }

	    /// <summary>
	    /// Two parts are equal when they share a cell and, if that cell is split, the same half;
	    /// for a non-split cell the half is ignored, so (cell, 0) equals (cell, 1). List.Contains
	    /// in the search relies on this.
	    /// </summary>
	    public override bool Equals (object obj)
	    {
		    CheckingPart tmp = (CheckingPart)obj;
            if (this.cell == tmp.cell && ( (checkPart == tmp.checkPart && isSplitedCell) ||  !isSplitedCell ) )
            {
                return true;
            }
            else
                return false;
		



	    }

        public static bool operator ==(CheckingPart part1, CheckingPart part2)
        {
            return part1.Equals( part2 );
        }

        /// <summary>
        /// Gives false when either side is null, otherwise the negation of Equals.
        /// </summary>
        public static bool operator !=(CheckingPart part1, CheckingPart part2)
        { 

            if (object.ReferenceEquals(part1, null) || object.ReferenceEquals(part2, null) )
            {
                return false;
            }
            return !part1.Equals( part2 );
        }




	}
    
}
