/*
 * Works out which grid rows belong together when one row of a programmable grid is selected, and
 * converts and checks such selections. Rows are reached either by unit number, which GetListNo
 * maps to a list position, or by list position, which indexes the list. For and If blocks are
 * start and end rows linked through GetStartUnitNo and GetEndUnitNo, and an else branch starts on
 * the row right after the previous branch's end. GetSelectList and GetIfList call SearchIfStart to
 * find the opening If row, then walk the else chain forward.
 */
using System.Collections.Generic;

namespace ChamonixWPF.Class.ProgrammableGrid
{
    public class MultiSelect
    {
        /// <summary>
        /// Returns the unit numbers to select with the given unit, in list order. A For start or
        /// end selects its whole block, any If-family row selects the whole If chain with every
        /// else branch, and any other row selects only itself.
        /// </summary>
        public static List<int> GetSelectList(int unit_no, ProgrammableGridList programmableGridList)
        {
            int start_list_no = programmableGridList.GetListNo(unit_no);
            List<int> list = new();

            switch (programmableGridList[start_list_no].UnitType)
            {
                case UnitType.ForStart:
                case UnitType.ForEnd:
                    // Both boundary rows resolve to the same start and end positions, so picking
                    // either one yields the same range, with both ends included.
                    var start = programmableGridList.GetListNo(programmableGridList[start_list_no].GetStartUnitNo());
                    var end = programmableGridList.GetListNo(programmableGridList[start_list_no].GetEndUnitNo());
                    for (int i = start; i <= end; i++)
                    {
                        list.Add(programmableGridList[i].UnitNo);
                    }
                    break;

                case UnitType.IfStart:
                case UnitType.IfEnd:
                case UnitType.IfIOStart:
                case UnitType.IfIOEnd:
                case UnitType.IfElseStart:
                case UnitType.IfElseEnd:
                case UnitType.IfIOElseStart:
                case UnitType.IfIOElseEnd:
                    // Whichever row of the chain was picked, the walk begins at the opening If
                    // row, and else_list_no first holds the end position of that If branch.
                    var if_list_no = SearchIfStart(start_list_no, programmableGridList);
                    var else_list_no = programmableGridList.GetListNo(programmableGridList[if_list_no].GetEndUnitNo());

                    // While the row right after the current end opens an else branch, jump to that
                    // branch's end. Example: an If at 2 ending at 5 and an else at 6 ending at 9,
                    // with row 10 not an else start, gives else_list_no 9 and selects positions 2
                    // to 9.
                    while (true)
                    {
                        if (programmableGridList[else_list_no + 1].UnitType != UnitType.IfElseStart &&
                        programmableGridList[else_list_no + 1].UnitType != UnitType.IfIOElseStart)
                        {
                            break;
                        }
                        else_list_no = programmableGridList.GetListNo(programmableGridList[else_list_no + 1].GetEndUnitNo());
                    }

                    for (int i = if_list_no; i <= else_list_no; i++)
                    {
                        list.Add(programmableGridList[i].UnitNo);
                    }
                    break;

                default:
                    list.Add(programmableGridList[start_list_no].UnitNo);
                    break;
            }

            return list;
        }



        /// <summary>
        /// Returns the position of the IfStart or IfIOStart row opening the chain that contains the
        /// row at list_no, or -1 for a row outside the If types handled here.
        /// </summary>
        private static int SearchIfStart(int list_no, ProgrammableGridList programmableGridList)
        {
            int return_no = list_no;
            switch (programmableGridList[return_no].UnitType)
            {
                case UnitType.IfEnd:
                case UnitType.IfIOEnd:
                    return_no = programmableGridList.GetListNo(programmableGridList[return_no].GetStartUnitNo());
                    break;
                case UnitType.IfElseStart:
                case UnitType.IfIOElseStart:
                    do
                    {
                        // The row above an else start ends the previous branch. Its start is
                        // either another else start, so the loop steps back again, or the opening
                        // If row, which ends the search.
                        return_no = programmableGridList.GetListNo(programmableGridList[return_no - 1].GetStartUnitNo());

                        if (programmableGridList[return_no].UnitType == UnitType.IfStart ||
                            programmableGridList[return_no].UnitType == UnitType.IfIOStart)
                        {
                            break;
                        }
                    } while (true);
                    break;
                case UnitType.IfElseEnd:
                case UnitType.IfIOElseEnd:
                    // An else end first moves to its own else start, then walks back the same way
                    // as the else start case.
                    return_no = programmableGridList.GetListNo(programmableGridList[return_no].GetStartUnitNo());

                    do
                    {
                        return_no = programmableGridList.GetListNo(programmableGridList[return_no - 1].GetStartUnitNo());

                        if (programmableGridList[return_no].UnitType == UnitType.IfStart ||
                            programmableGridList[return_no].UnitType == UnitType.IfIOStart)
                        {
                            break;
                        }
                    } while (true);
                    break;
                case UnitType.IfStart:
                case UnitType.IfIOStart:
                    break;
                default:
                    return_no = -1;
                    break;
            }

            return return_no;
        }

        /// <summary>
        /// For an If-family end row, returns the unit number of the last end in its else chain. For
        /// any other row, start rows included, and for a unit GetListNo cannot place, it returns
        /// the unit's own number.
        /// </summary>
        public static int SearchIfEnd(int unit_no, ProgrammableGridList programmableGridList)
        {
            //startからendを探す
            var list_no = programmableGridList.GetListNo(unit_no);
            if (list_no < 0)
            {
                return unit_no;
            }

            switch (programmableGridList[list_no].UnitType)
            {
                case UnitType.IfEnd:
                case UnitType.IfElseEnd:
                case UnitType.IfIOEnd:
                case UnitType.IfIOElseEnd:

                    do
                    {
                        // Stop once the next row does not open an else branch; otherwise move to
                        // that branch's end and check again.
                        if (!(programmableGridList[list_no + 1].UnitType == UnitType.IfElseStart | programmableGridList[list_no + 1].UnitType == UnitType.IfIOElseStart))
                        {
                            break;
                        }
                        var elsif_end_unit_no = programmableGridList[list_no + 1].GetEndUnitNo();
                        list_no = programmableGridList.GetListNo(elsif_end_unit_no);
                    } while (true);
                    break;
            }
            return programmableGridList[list_no].UnitNo;
        }


        /// <summary>
        /// True when each element is exactly one more than the one before: 3, 4, 5 is true, while
        /// 3, 5 or 5, 4 is false. Empty or one-element lists are true because the loop body never
        /// runs.
        /// </summary>
        public static bool AreNumbersConsecutive(List<int> list_numbers)
        {
            for (int i = 0; i < list_numbers.Count - 1; i++)
            {
                if (list_numbers[i] + 1 != list_numbers[i + 1])
                {
                    return false;
                }
            }

            return true;
        }

        public static List<int> CreateSortedListNo(List<int> unit_numbers, ProgrammableGridList programmableGridList)
        {
            List<int> sorted_list_no = new();

            // Null input and lists of fewer than two units give an empty list, not a one-element
            // one.
            if (unit_numbers == null || unit_numbers.Count <= 1)
            {
                return sorted_list_no;
            }

            foreach (int unit_no in unit_numbers)
            {
                sorted_list_no.Add(programmableGridList.GetListNo(unit_no));
            }

            // Positions end up in ascending order regardless of input order, and duplicates are
            // kept.
            sorted_list_no.Sort();

            return sorted_list_no;
        }

        public static List<int> ConvertSortedUnitNo(List<int> list_numbers, ProgrammableGridList programmableGridList)
        {
            List<int> sorted_unit_numbers = new();

            // Same cut-off as CreateSortedListNo: fewer than two positions give an empty list.
            if (list_numbers == null || list_numbers.Count <= 1)
            {
                return sorted_unit_numbers;
            }

            foreach (int list_no in list_numbers)
            {
                // Output keeps the input order, so it is sorted only if the positions passed in
                // were, as CreateSortedListNo returns them.
                sorted_unit_numbers.Add(programmableGridList[list_no].UnitNo);
            }

            return sorted_unit_numbers;
        }

        /// <summary>
        /// Returns the unit numbers of the If chain's boundary rows: the opening If, its end, then
        /// each else start and end in turn. A row that is not an If type gives an empty list.
        /// </summary>
        public static List<int> GetIfList(int unit_no, ProgrammableGridList programmableGridList)
        {
            int start_list_no = programmableGridList.GetListNo(unit_no);
            List<int> unit_no_list = new();
            List<int> list = new();

            switch (programmableGridList[start_list_no].UnitType)
            {
                case UnitType.IfStart:
                case UnitType.IfEnd:
                case UnitType.IfIOStart:
                case UnitType.IfIOEnd:
                case UnitType.IfElseStart:
                case UnitType.IfElseEnd:
                case UnitType.IfIOElseStart:
                case UnitType.IfIOElseEnd:
                    var if_list_no = SearchIfStart(start_list_no, programmableGridList);
                    var else_list_no = programmableGridList.GetListNo(programmableGridList[if_list_no].GetEndUnitNo());
                    // unit_no_list holds list positions, which are converted to unit numbers after
                    // the walk. An If at 2 ending at 5, with an else from 6 to 9, gives positions
                    // 2, 5, 6, 9.
                    unit_no_list.Add(if_list_no);
                    unit_no_list.Add(else_list_no);

                    while (true)
                    {
                        if (programmableGridList[else_list_no + 1].UnitType != UnitType.IfElseStart &&
                        programmableGridList[else_list_no + 1].UnitType != UnitType.IfIOElseStart)
                        {
                            break;
                        }
                        unit_no_list.Add(else_list_no + 1);
                        else_list_no = programmableGridList.GetListNo(programmableGridList[else_list_no + 1].GetEndUnitNo());
                        unit_no_list.Add(else_list_no);
                    }

                    foreach (var i in unit_no_list)
                    {
                        list.Add(programmableGridList[i].UnitNo);
                    }
                    break;

            }

            return list;
        }

    }
}
