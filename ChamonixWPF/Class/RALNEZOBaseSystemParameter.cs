namespace ChamonixWPF.Class
{
    /// <summary>
    /// システムが持つ設定パラメータ
    /// </summary>
    public class RALNEZOBaseSystemParameter
    {
        /// <summary>
        /// パラメータNo 
        /// </summary>
        public  int No { set; get; }
        /// <summary>
        /// パラメータ名
        /// </summary>
        public  string Name { set; get; } = string.Empty;
        /// <summary>
        /// 設定値
        /// </summary>
        public  int Value { set; get; }
    }
}
