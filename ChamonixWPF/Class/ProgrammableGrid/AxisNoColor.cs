using System.Windows.Media;

namespace ChamonixWPF.Class.ProgrammableGrid
{
    /// <summary>
    /// 軸番号ごとの表示色
    /// </summary>
    public class AxisNoColor
    {
        /// <summary>
        /// 軸番号
        /// </summary>
        public int AxisNumber { get; set; }

        /// <summary>
        /// 表示色
        /// </summary>
        public Color Color { get; set; }
    }
}
