namespace ChamonixWPF.Class
{
    /// <summary>
    /// システムが持つ軸速度パラメータ
    /// </summary>
    public class RALNEZOBaseSpeedParameter
    {
        /// <summary>
        /// テーブル番号
        /// </summary>
        public int SpeedTableNo { set; get; }
        /// <summary>
        /// 開始速度
        /// </summary>
        public int StartSpeed { set; get; }
        /// <summary>
        /// 最高速度
        /// </summary>
        public int TopSpeed { set; get; }
        /// <summary>
        /// 加速度
        /// </summary>
        public int ACCTime { set; get; }
        /// <summary>
        /// 減速度
        /// </summary>
        public int DECTime { set; get; }
        /// <summary>
        /// 移動タイプ
        /// </summary>
        public int ACCDECType { set; get; }

    }
}
