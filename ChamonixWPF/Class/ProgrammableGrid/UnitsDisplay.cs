/*
 * Lays out a list of units on a grid of cells for drawing, giving each unit a row and a column and
 * then adding arrow cells that join them. CalculationPositions first places each unit one row step
 * below the last in a single column, moving one column step right where an If end is followed by
 * an else start. A second pass pulls each else branch up beside its If and realigns rows and
 * columns where an else block closes. Vertical, horizontal and For-loop arrow cells are then
 * derived from the final unit positions, so those passes rely on UnitDisplayPositions being
 * complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChamonixWPF.Class.ProgrammableGrid
{
    /// <summary>
    /// Describes one grid cell, either a unit or an arrow piece. ListNo is the unit's list index,
    /// or -1 for arrow pieces not tied to a unit. IsArrow is set on the last cell of each arrow run
    /// and on the For-loop start piece. ArrowHorizontalOffsetCount is set only for For-loop pieces.
    /// </summary>
    public class UnitDisplayPosition
    {
        public int UnitNo { get; set; }
        public UnitType UnitType { get; set; }

        public int ListNo { get; set; } = -1;
        public int Row { get; set; }
        public int Column { get; set; }
        public bool IsArrow { get; set; } = false;
        public int ArrowHorizontalOffsetCount { get; set; } = 0;
    }

    /// <summary>
    /// プログラマブルグリッドに描画する丸、四角、Arrowの表示位置をクラス
    /// </summary>
    public class UnitsDisplay
    {
        /// <summary>
        /// Rebuilds both position lists from the unit list. It throws on an empty list, and the
        /// getters it calls throw when a block unit lacks its start or end numbers.
        /// </summary>
        public void CalculationPositions(ProgrammableGridList programmableGridList)
        {
            if (programmableGridList.Count <= 0)
            {
                throw new Exception();
            }

            UnitDisplayPositions = new List<UnitDisplayPosition>();
            // Units sit on even rows and odd columns, leaving the cells between them free for
            // arrow pieces. Starting at column 1 lets a For-loop pipe drawn at Column - 1 land in
            // column 0 rather than -1.
            int firstColumn = 1;

            int unitRow = 0;

            int rowStep = 2;
            int columnStep = 2;

            int unitColumn = 0;
            // preUnit holds a copy of the previous unit, made through SetValue; before the first
            // unit it is a None unit, so no previous-unit rule fires at index 0.
            ProgrammableGridUnit preUnit = new ProgrammableGridUnit();
            for (int i = 0; i < programmableGridList.Count; i++)
            {
                UnitDisplayPositions.Add(new UnitDisplayPosition());
                if (i > 0)
                {
                    preUnit.SetValue(programmableGridList[i - 1]);
                }
                else
                {
                    preUnit = new ProgrammableGridUnit() { UnitType = UnitType.None };
                }

                // An else start right after any If end opens a new column one step to the right.
                // Example: [Start, IfStart, A, IfEnd, IfElseStart, B, IfElseEnd, End] gets rows 0,
                // 2, …, 14 and columns 1, 1, 1, 1, 3, 3, 3, 3 in this pass.
                if ((preUnit.UnitType == UnitType.IfEnd ||
                    preUnit.UnitType == UnitType.IfIOEnd ||
                    preUnit.UnitType == UnitType.IfElseEnd ||
                    preUnit.UnitType == UnitType.IfIOElseEnd) &&
                    (programmableGridList[i].UnitType == UnitType.IfElseStart ||
                    programmableGridList[i].UnitType == UnitType.IfIOElseStart))
                {
                    unitColumn++;
                }
                UnitDisplayPositions[UnitDisplayPositions.Count - 1].UnitNo = programmableGridList[i].UnitNo;
                UnitDisplayPositions[UnitDisplayPositions.Count - 1].UnitType = programmableGridList[i].UnitType;
                UnitDisplayPositions[UnitDisplayPositions.Count - 1].Row = unitRow * rowStep;
                UnitDisplayPositions[UnitDisplayPositions.Count - 1].Column = firstColumn + unitColumn * columnStep;
                UnitDisplayPositions[UnitDisplayPositions.Count - 1].ListNo = i;
                unitRow++;
            }



            // Adjusts the first-pass positions in list order; each step works on positions that
            // earlier iterations have already moved.
            for (int i = 0; i < programmableGridList.Count; i++)
            {
                if (i > 0)
                {
                    preUnit.SetValue(programmableGridList[i - 1]);
                }
                else
                {
                    preUnit = new ProgrammableGridUnit() { UnitType = UnitType.None };
                }

                #region IfElseStart / IfIOElseStart return
                // Moves an else start up to the row of its IfStart or IfIOStart. The walk begins
                // at the previous unit's start number. While the unit it finds is not an If start,
                // that unit is taken as an earlier else start, and the unit just before it gives
                // the next start number. An else start at index 0 throws, because the None
                // placeholder has no start number.
                if (programmableGridList[i].UnitType == UnitType.IfElseStart || programmableGridList[i].UnitType == UnitType.IfIOElseStart)
                {
                    int targetGridPos = preUnit.GetStartUnitNo();
                    int ifIdx = programmableGridList.GetListNo(targetGridPos);
                    while (true)
                    {
                        ifIdx = programmableGridList.GetListNo(targetGridPos);
                        if (programmableGridList[ifIdx].UnitType == UnitType.IfStart || programmableGridList[ifIdx].UnitType == UnitType.IfIOStart)
                        {
                            break;
                        }
                        targetGridPos = programmableGridList[ifIdx - 1].GetStartUnitNo();
                    }
                    // Later units move up by the same amount. In the example the else start at row
                    // 8 is matched to the IfStart at row 2, so deltaRow is 6 and B, IfElseEnd and
                    // End move to rows 4, 6 and 8.
                    int deltaRow = UnitDisplayPositions[i].Row - UnitDisplayPositions[ifIdx].Row;
                    for(int j = i + 1; j < UnitDisplayPositions.Count; j++)
                    {
                        UnitDisplayPositions[j].Row -= deltaRow; 
                    }

                    UnitDisplayPositions[i].Row = UnitDisplayPositions[ifIdx].Row;
                }
                #endregion

                #region IfEnd return
                // When an else start follows an If end, the new column moves further right by one
                // column step for each else start strictly between the previous branch's start and
                // its end, which leaves room for else columns nested in that branch.
                if (preUnit.UnitType == UnitType.IfEnd ||
                    preUnit.UnitType == UnitType.IfIOEnd ||
                    preUnit.UnitType == UnitType.IfElseEnd ||
                    preUnit.UnitType == UnitType.IfIOElseEnd)
                {
                    if (programmableGridList[i].UnitType == UnitType.IfElseStart ||
                        programmableGridList[i].UnitType == UnitType.IfIOElseStart)

                    {
                        int elseStartGridPos = preUnit.GetStartUnitNo();
                        int elseStartIdx = programmableGridList.GetListNo(elseStartGridPos);
                        int count = 0;
                        // maxCount only follows count upward, so it ends equal to the number of
                        // else starts found; when there are none, nothing moves.
                        int maxCount = count;
                        for (int s = elseStartIdx + 1; s < i - 1; s++)
                        {
                            if (programmableGridList[s].UnitType == UnitType.IfElseStart ||
                                programmableGridList[s].UnitType == UnitType.IfIOElseStart )
                            {
                                count++;
                            }
                            if (maxCount < count)
                            {
                                maxCount = count;
                            }
                        }

                        for (int j = i; j < UnitDisplayPositions.Count; j++)
                        {
                            UnitDisplayPositions[j].Column += columnStep * maxCount;
                        }
                    }
                }

                #endregion

                #region Else End
                // When an else end is followed by anything other than a new else start, the
                // If/else structure closes. The ends of all branches are placed on one merge row,
                // and everything after them moves back to the If column and is renumbered downward
                // from there.
                if (preUnit.UnitType == UnitType.IfElseEnd || preUnit.UnitType == UnitType.IfIOElseEnd)
                {
                    if (programmableGridList[i].UnitType != UnitType.IfElseStart &&
                        programmableGridList[i].UnitType != UnitType.IfIOElseStart)

                    {
                        // Starts at the row of the unit just before the else end, which is the
                        // last row of the final else body, and is raised to the lowest row of each
                        // earlier branch body the walk finds.
                        int targetRow = UnitDisplayPositions[i - 2].Row;

                        int gridPos = preUnit.GetStartUnitNo();
                        int ifIdx = programmableGridList.GetListNo(gridPos);

                        List<int> targetIdxs = new List<int>();
                        // Collects the end unit of each branch: the else end just passed, plus the
                        // unit before each else start met while walking back.
                        targetIdxs.Add(i - 1);
                        while (true)
                        {
                            ifIdx = programmableGridList.GetListNo(gridPos);
                            if (programmableGridList[ifIdx].UnitType == UnitType.IfStart || programmableGridList[ifIdx].UnitType == UnitType.IfIOStart)
                            {
                                break;
                            }

                            targetIdxs.Add(ifIdx - 1);
                            gridPos = programmableGridList[ifIdx - 1].GetStartUnitNo();

                            // Scans the branch from its start to the unit before its end and keeps
                            // the largest row found.
                            for (int s = programmableGridList.GetListNo(gridPos); s < ifIdx - 1; s++)
                            {
                                if (targetRow < UnitDisplayPositions[s].Row)
                                {
                                    targetRow = UnitDisplayPositions[s].Row;
                                }
                            }
                        }
                        

                        for(int j = 0; j < targetIdxs.Count;j++)
                        {
                            // All branch ends share the row one step below the deepest body. In
                            // the example targetRow is 4, so IfEnd and IfElseEnd both go to row 6.
                            UnitDisplayPositions[targetIdxs[j]].Row = targetRow + rowStep;
                        }

                        // deltaColumn is how far the unit after the else end sits to the right of
                        // the first branch's end. Later units move left by that amount and take
                        // consecutive rows after the merge row, so in the example End goes to
                        // column 1, row 8.
                        int deltaColumn = UnitDisplayPositions[targetIdxs[0] + 1].Column - UnitDisplayPositions[targetIdxs[targetIdxs.Count - 1]].Column;
                        for (int j = targetIdxs[0] + 1; j < UnitDisplayPositions.Count; j++)
                        {
                            UnitDisplayPositions[j].Column -= deltaColumn;
                            UnitDisplayPositions[j].Row = targetRow + rowStep * (1 + (j - targetIdxs[0]));
                        }

                    }
                }

                #endregion
            }


            #region Vertical Arrow
            // 垂直なので縦にArrowを表示する

            ArrowDisplayPositions = new List<UnitDisplayPosition>();
            // Max would throw on an empty list, but the empty-list check at the start of the
            // method rules that out.
            int maxRow = UnitDisplayPositions.Max(x => x.Row);
            int maxColumn = UnitDisplayPositions.Max(x => x.Column);
            for (int column = 0; column <= maxColumn; column++)
            {
                for (int row = 0; row <= maxRow; row++)
                {
                    foreach (UnitDisplayPosition disp in UnitDisplayPositions)
                    {
                        // Else ends are skipped, so no downward arrow starts below them.
                        if (disp.UnitType == UnitType.IfElseEnd || disp.UnitType == UnitType.IfIOElseEnd)
                        {
                            continue;
                        }
                        if ((disp.Row != row) || disp.Column != column)
                        {
                            continue;
                        }

                        // Searches down the same column for the next occupied cell; endRow is the
                        // cell just above it. If the column runs out first, endRow stays 0 and no
                        // arrow is added. Example: a unit at row 2 with the next one at row 4
                        // gives one DownArrow cell at row 3.
                        int arrowRow = 1;
                        int startRow = row + arrowRow;
                        int endRow = 0;

                        while (true)
                        {
                            bool isEnd = false;
                            if (row + arrowRow > maxRow)
                            {
                                break;
                            }

                            foreach (UnitDisplayPosition disp2 in UnitDisplayPositions)
                            {
                                if ((disp2.Row == row + arrowRow) && (disp2.Column == column))
                                {
                                    isEnd = true;
                                    break;
                                }
                            }
                            if (isEnd == true)
                            {
                                endRow = row + arrowRow - 1;
                                break;
                            }
                            arrowRow++;
                        }
                        
                        if (endRow != 0)
                        {
                            for (int s = startRow; s <= endRow; s++)
                            {
                                ArrowDisplayPositions.Add(new UnitDisplayPosition());
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Row = s;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Column = column;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].UnitType = UnitType.DownArrow;
                                // Each vertical piece records the unit it leaves from, and the
                                // last piece of the run gets IsArrow.
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ListNo = disp.ListNo;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].UnitNo = disp.UnitNo;
                                if (s == endRow)
                                {
                                     ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].IsArrow = true;

                                }
                            }
                        }
                    }
                }
            }
            #endregion

            #region Horizontal Arrow
            // 水平方向のArrowの表示位置を決める

            for (int row = 0; row <= maxRow; row++)
            {
                // Gathers this row's If and else starts and ends from left to right, because the
                // column loop is the outer one.
                List<UnitDisplayPosition> thisRowDispPosList = new List<UnitDisplayPosition>();
                for (int column = 0; column <= maxColumn; column++)
                {
                    foreach (UnitDisplayPosition disp in UnitDisplayPositions)
                    {
                        if ((disp.Row != row) || disp.Column != column)
                        {
                            continue;
                        }

                        if (disp.UnitType == UnitType.IfStart ||
                            disp.UnitType == UnitType.IfEnd ||
                            disp.UnitType == UnitType.IfIOStart ||
                            disp.UnitType == UnitType.IfIOEnd ||
                            disp.UnitType == UnitType.IfElseStart ||
                            disp.UnitType == UnitType.IfElseEnd ||
                            disp.UnitType == UnitType.IfIOElseStart ||
                            disp.UnitType == UnitType.IfIOElseEnd)
                        {
                            thisRowDispPosList.Add(disp);
                        }
                    }
                }
                if (thisRowDispPosList.Count == 0)
                {
                    continue;
                }

                // Each neighbouring pair is joined by a run of RightArrow cells over the columns
                // strictly between them, with IsArrow on the last cell. The right unit must be an
                // else start or end, and the left one any If or else start or end; a pair whose
                // right unit is an If type draws nothing. Example: IfStart at column 1 and
                // IfElseStart at column 3 give one piece at column 2.
                for (int disp = 0; disp < thisRowDispPosList.Count - 1; disp++)
                {
                    #region If to Else

                    // If文初め終わりからElse初め終わりまでの水平線を描く
                    if (thisRowDispPosList[disp].UnitType == UnitType.IfStart ||
                        thisRowDispPosList[disp].UnitType == UnitType.IfEnd ||
                        thisRowDispPosList[disp].UnitType == UnitType.IfIOStart ||
                        thisRowDispPosList[disp].UnitType == UnitType.IfIOEnd)
                    {
                        if (thisRowDispPosList[disp + 1].UnitType == UnitType.IfElseStart ||
                            thisRowDispPosList[disp + 1].UnitType == UnitType.IfElseEnd ||
                            thisRowDispPosList[disp + 1].UnitType == UnitType.IfIOElseStart ||
                            thisRowDispPosList[disp + 1].UnitType == UnitType.IfIOElseEnd)
                        {
                            int startColumn = thisRowDispPosList[disp].Column;
                            int endColumn = thisRowDispPosList[disp + 1].Column;
                            for (int s = startColumn + 1; s < endColumn; s++)
                            {
                                ArrowDisplayPositions.Add(new UnitDisplayPosition());
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Row = row;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Column = s;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].UnitType = UnitType.RightArrow;
                                // Horizontal pieces carry ListNo -1 because they are not tied to a
                                // unit.
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ListNo = -1;
                                if (s == endColumn - 1)
                                {
                                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].IsArrow = true;
                                }
                            }

                        }
                    }
                    #endregion

                    #region Else to If



                    // Else文初め終わりからIf初め終わりまでの水平線を描く
                    if (thisRowDispPosList[disp].UnitType == UnitType.IfElseStart ||
                        thisRowDispPosList[disp].UnitType == UnitType.IfElseEnd ||
                        thisRowDispPosList[disp].UnitType == UnitType.IfIOElseStart ||
                        thisRowDispPosList[disp].UnitType == UnitType.IfIOElseEnd)
                    {
                        if (thisRowDispPosList[disp + 1].UnitType == UnitType.IfElseStart ||
                            thisRowDispPosList[disp + 1].UnitType == UnitType.IfElseEnd ||
                            thisRowDispPosList[disp + 1].UnitType == UnitType.IfIOElseStart ||
                            thisRowDispPosList[disp + 1].UnitType == UnitType.IfIOElseEnd)
                        {
                            int startColumn = thisRowDispPosList[disp].Column;
                            int endColumn = thisRowDispPosList[disp + 1].Column;
                            for (int s = startColumn + 1; s < endColumn; s++)
                            {
                                ArrowDisplayPositions.Add(new UnitDisplayPosition());
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Row = row;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Column = s;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].UnitType = UnitType.RightArrow;
                                ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ListNo = -1;
                                if (s == endColumn - 1)
                                {
                                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].IsArrow = true;
                                }
                            }

                        }
                    }
                    #endregion

                }

            }
            #endregion


            #region For Loop
            // Each For loop gets a pipe one column left of its ForStart, running from the start
            // row to the ForEnd row. An LshapeLightArrow piece with IsArrow sits at the start row,
            // an LShapeUpArrow piece at the end row, and UpArrow pieces fill the rows between.
            // horizontalOffsetCount starts at -10, rises by one per ForStart, is capped at 10
            // before use, and falls by one only at units of type End, so the first loop gets -10
            // and the next -9.
            int maxHorizontalOffsetCount = 10;
            int horizontalOffsetCount = -10;

            for (int i = 0; i < programmableGridList.Count; i++)
            {
                if (programmableGridList[i].UnitType == UnitType.ForStart)
                {
                    if (horizontalOffsetCount > maxHorizontalOffsetCount)
                    {
                        horizontalOffsetCount = maxHorizontalOffsetCount;
                    }
                    // GetEndUnitNo needs the ForStart's slot 1, and GetListNo turns that number
                    // into a list index.
                    int endPos = programmableGridList[i].GetEndUnitNo();
                    int endIdx = programmableGridList.GetListNo(endPos);
                    int startIdx = i;
                    int startRow = UnitDisplayPositions[startIdx].Row;
                    int endRow = UnitDisplayPositions[endIdx].Row;
                    int pipeColumn = UnitDisplayPositions[startIdx].Column - 1;


                    ArrowDisplayPositions.Add(new UnitDisplayPosition());                    
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Row = startRow;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Column = pipeColumn;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].UnitType = UnitType.LshapeLightArrow;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].IsArrow = true;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ArrowHorizontalOffsetCount = horizontalOffsetCount;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ListNo = -1;

                    ArrowDisplayPositions.Add(new UnitDisplayPosition());
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Row = endRow;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Column = pipeColumn;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].UnitType = UnitType.LShapeUpArrow;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ArrowHorizontalOffsetCount = horizontalOffsetCount;
                    ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ListNo = -1;

                    // Example: a start row of 2 and an end row of 8 give UpArrow pieces on rows 3
                    // to 7.
                    for (int s = startRow + 1; s <= endRow - 1; s++)
                    {
                        ArrowDisplayPositions.Add(new UnitDisplayPosition());
                        ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Row = s;
                        ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].Column = pipeColumn;
                        ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].UnitType = UnitType.UpArrow;
                        ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ArrowHorizontalOffsetCount = horizontalOffsetCount;
                        ArrowDisplayPositions[ArrowDisplayPositions.Count - 1].ListNo = -1;
                    }
                    horizontalOffsetCount++;
                }

                if (programmableGridList[i].UnitType == UnitType.End)
                {
                    horizontalOffsetCount--;
                }
            }
            #endregion
        }

        /// <summary>
        /// CalculationPositions replaces both lists rather than clearing them, so a reference taken
        /// before a call keeps the old contents.
        /// </summary>
        public List<UnitDisplayPosition> UnitDisplayPositions { get; private set; } = new List<UnitDisplayPosition>();
        public List<UnitDisplayPosition> ArrowDisplayPositions { get; private set; } = new List<UnitDisplayPosition>();

        public UnitsDisplay()
        {

        }
    }
}
