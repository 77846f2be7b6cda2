namespace ChamonixWPF.Class.ProgrammableGrid
{
    /// <summary>
    /// ユニット生成クラス
    /// </summary>
    public class CreateUnit
    {
        /// <summary>
        /// 処理の始点ユニットを生成する
        /// </summary>
        /// <param name="unitNo">ユニット番号</param>
        /// <returns>Startユニット</returns>
        public static ProgrammableGridUnit CreateStart(int unitNo)
        {
            // Start and End units carry only their number and type; every other setting keeps the
            // default of ProgrammableGridUnit.
            return new ProgrammableGridUnit() { UnitNo = unitNo, UnitType = UnitType.Start };
        }

        /// <summary>
        /// 処理の終点ユニットを生成する
        /// </summary>
        /// <param name="unitNo">ユニット番号</param>
        /// <returns>Endユニット</returns>
        public static ProgrammableGridUnit CreateEnd(int unitNo)
        {
            return new ProgrammableGridUnit() { UnitNo = unitNo, UnitType = UnitType.End };
        }
    }
}
