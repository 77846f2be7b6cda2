namespace ObviTia.Communications
{
    /// <summary>
    /// 通信インターフェス
    /// </summary>
    public interface IBaseCommunication
    {
        /// <summary>
        /// オープンステータス
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// オープン
        /// </summary>
        void Open();

        /// <summary>
        /// クローズ
        /// </summary>
        void Close();

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="data">送信データ</param>
        void Write(byte[] data);

        /// <summary>
        /// 読み取り
        /// </summary>
        byte[] Read();
    }
}
