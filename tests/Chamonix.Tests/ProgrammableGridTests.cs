/*
 * Tests the programmable grid: editing a ProgrammableGridList, MultiSelect's block and If-chain
 * selection, UnitsDisplay's layout of units and arrows, and the typed getters of
 * ProgrammableGridUnit. CreateProgram builds a sample program with a For block, an If block and
 * two Else-if blocks, which several tests share. Units are addressed either by UnitNo or by list
 * position (ListNo), and the two differ. Each block start and end unit carries the UnitNos of its
 * pair as its first two parameters.
 */
using ChamonixWPF.Class.ProgrammableGrid;
using Xunit;

namespace Chamonix.Tests
{
    public class ProgrammableGridTests
    {
        private static ProgrammableGridUnit Unit(int unitNo, UnitType type, params string[] parameters)
        {
            // Parameters are stored as a list of strings for every unit type.
            return new ProgrammableGridUnit() { UnitNo = unitNo, UnitType = type, Parameters = parameters.ToList() };
        }

        /// <summary>
        /// Start, For (APS) ForEnd, If (WOT) IfEnd, Else-if (WOT) Else-if End, Else (WOT) Else End, End
        /// </summary>
        private static ProgrammableGridList CreateProgram()
        {
            ProgrammableGridList list = new();
            // UnitNos start at 3 because a new list already holds Start (1) and End (2). Inside
            // each If block the end has a lower UnitNo than the body (7 before 8), so list order
            // and UnitNo order differ.
            ProgrammableGridUnit[] units =
            {
                Unit(3, UnitType.ForStart, "3", "5", "2"),
                Unit(4, UnitType.APS, "1", "0", "100", "1"),
                Unit(5, UnitType.ForEnd, "3", "5"),
                Unit(6, UnitType.IfStart, "6", "7", "1", "0"),
                Unit(8, UnitType.WOT, "7", "1"),
                Unit(7, UnitType.IfEnd, "6", "7"),
                Unit(9, UnitType.IfElseStart, "9", "10", "1", "1"),
                Unit(11, UnitType.WOT, "6", "1"),
                Unit(10, UnitType.IfElseEnd, "9", "10"),
                Unit(12, UnitType.IfElseStart, "12", "13", "1", "2"),
                Unit(14, UnitType.WOT, "5", "1"),
                Unit(13, UnitType.IfElseEnd, "12", "13"),
            };
            for (int i = 0; i < units.Length; i++)
            {
                // Inserting at i + 1 places the units after Start and before End, in array order.
                list.Insert(i + 1, units[i]);
            }
            return list;
        }

        [Fact]
        public void ProgrammableGridList_StartsWithStartAndEndAndEditsByListNo()
        {
            ProgrammableGridList list = new();
            Assert.Equal(2, list.Count);
            Assert.Equal((1, UnitType.Start), (list[0].UnitNo, list[0].UnitType));
            Assert.Equal((2, UnitType.End), (list[1].UnitNo, list[1].UnitType));

            // Both inserts go to index 1, so WOT (UnitNo 4) ends up ahead of APS (UnitNo 3). That
            // is why GetListNo(4) is 1 and GetListNo(3) is 2, and an unknown UnitNo gives -1.
            list.Insert(1, Unit(list.MaxUnitNo + 1, UnitType.APS, "1", "0", "100", "1"));
            list.Insert(1, Unit(list.MaxUnitNo + 1, UnitType.WOT, "7", "1"));
            Assert.Equal(4, list.MaxUnitNo);
            Assert.Equal(1, list.GetListNo(4));
            Assert.Equal(2, list.GetListNo(3));
            Assert.Equal(-1, list.GetListNo(99));

            // Remove takes a list index. Removing index 1 drops UnitNo 4, and APS moves up to
            // index 1.
            list.Remove(1);
            Assert.Equal(-1, list.GetListNo(4));
            Assert.Equal(UnitType.APS, list[1].UnitType);

            // Clear goes back to only Start and End, and MaxUnitNo drops back to 2.
            list.Clear();
            Assert.Equal(2, list.Count);
            Assert.Equal(2, list.MaxUnitNo);
        }

        [Fact]
        public void MultiSelect_SelectsTheWholeForBlockOrIfChain()
        {
            ProgrammableGridList list = CreateProgram();
            // Selecting the ForEnd (5) returns the whole For block, 3, 4, 5, in list order.
            Assert.Equal(new List<int> { 3, 4, 5 }, MultiSelect.GetSelectList(5, list));
            // Selecting 10, an Else-if end, returns the entire chain from 6 through 13 in list
            // order, bodies included. A plain unit (4) returns only itself.
            Assert.Equal(new List<int> { 6, 8, 7, 9, 11, 10, 12, 14, 13 }, MultiSelect.GetSelectList(10, list));
            Assert.Equal(new List<int> { 4 }, MultiSelect.GetSelectList(4, list));
        }

        [Fact]
        public void MultiSelect_FindsTheEndAndTheStartsAndEndsOfAnIfChain()
        {
            ProgrammableGridList list = CreateProgram();
            // From the IfEnd 7, SearchIfEnd follows the chain to the last Else-if end, 13. From
            // the IfStart 6 it returns 6 itself.
            Assert.Equal(13, MultiSelect.SearchIfEnd(7, list));
            Assert.Equal(6, MultiSelect.SearchIfEnd(6, list));
            // GetIfList returns only the start and end units of each link in the chain, leaving
            // out the bodies 8, 11 and 14.
            Assert.Equal(new List<int> { 6, 7, 9, 10, 12, 13 }, MultiSelect.GetIfList(12, list));
        }

        [Fact]
        public void UnitsDisplay_PlacesElseBranchesBesideTheIfAndArrowsTheLoop()
        {
            UnitsDisplay display = new();
            // CalculationPositions fills both UnitDisplayPositions and ArrowDisplayPositions.
            display.CalculationPositions(CreateProgram());
            UnitDisplayPosition Position(int unitNo) => display.UnitDisplayPositions.Single(x => x.UnitNo == unitNo);

            // 上から順に 2 行おき
            Assert.Equal((2, 1), (Position(3).Row, Position(3).Column));
            // ForStart sits on row 2 and ForEnd on row 6, with APS between them, so each unit
            // takes two rows.
            Assert.Equal((6, 1), (Position(5).Row, Position(5).Column));
            // Else は If と同じ行で右の列、End は If の列に戻って最後の行
            Assert.Equal((8, 1), (Position(6).Row, Position(6).Column));
            // The first Else-if start sits on IfStart's row 8, two columns to the right. The next
            // link moves two more columns right, so its end, 13, lands at column 5 on row 12.
            Assert.Equal((8, 3), (Position(9).Row, Position(9).Column));
            Assert.Equal((12, 5), (Position(13).Row, Position(13).Column));
            // End goes back to column 1 on row 14, below the deepest branch.
            Assert.Equal((14, 1), (Position(2).Row, Position(2).Column));

            // If から Else への右矢印
            Assert.Contains(display.ArrowDisplayPositions, x => x.UnitType == UnitType.RightArrow && x.Row == 8 && x.Column == 2 && x.IsArrow);
            // For ループの戻り: ForEnd の行から左の列を上り、ForStart の行で右へ
            List<UnitDisplayPosition> loop = display.ArrowDisplayPositions.Where(x => x.Column == 0).OrderBy(x => x.Row).ToList();
            Assert.Equal(new[] { UnitType.LshapeLightArrow, UnitType.UpArrow, UnitType.UpArrow, UnitType.UpArrow, UnitType.LShapeUpArrow }, loop.Select(x => x.UnitType));
            // The path runs from ForStart's row 2 down to ForEnd's row 6. The L-shape on row 6
            // turns upward, up arrows fill rows 3 to 5, and the row 2 piece points right into
            // ForStart and has IsArrow set.
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, loop.Select(x => x.Row));
            Assert.True(loop[0].IsArrow);
        }

        [Fact]
        public void UnitsDisplay_KeepsTheUnitAfterAnIfWithoutElseBelowIt()
        {
            ProgrammableGridList list = new();
            list.Insert(1, Unit(3, UnitType.IfStart, "3", "4", "1", "0"));
            list.Insert(2, Unit(5, UnitType.WOT, "7", "1"));
            list.Insert(3, Unit(4, UnitType.IfEnd, "3", "4"));
            UnitsDisplay display = new();
            display.CalculationPositions(list);

            UnitDisplayPosition end = display.UnitDisplayPositions.Single(x => x.UnitNo == 2);
            // Without an Else, End stays in the If column on row 8, with a down arrow on row 7
            // leading into it.
            Assert.Equal((8, 1), (end.Row, end.Column));
            Assert.Contains(display.ArrowDisplayPositions, x => x.UnitType == UnitType.DownArrow && x.Row == 7 && x.Column == 1);
        }

        [Fact]
        public void ProgrammableGridUnit_GetterOfAnotherUnitTypeThrows()
        {
            ProgrammableGridUnit aps = Unit(3, UnitType.APS, "1", "0", "100", "1");
            // For APS the third parameter is the position, so GetPosition parses "100" to 100.
            Assert.Equal(100, aps.GetPosition());
            // Getters for a different unit type throw a plain Exception. Assert.Throws needs that
            // exact type, not a subclass.
            Assert.Throws<Exception>(() => aps.GetTimes());
            Assert.Throws<Exception>(() => aps.GetOutIONo());
            Assert.Throws<Exception>(() => Unit(4, UnitType.STP, "1", "0").GetSpeedTableNo());
        }
    }
}
