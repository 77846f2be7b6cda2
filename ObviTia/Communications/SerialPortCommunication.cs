/*
 * Drives a System.IO.Ports serial port through the shared open, close, write and read contract.
 * Settings are held in plain int and string properties and copied onto the port only inside Open,
 * so changes made while the port is open take effect only after a Close and a new Open. Write and
 * Read close the port when the underlying call throws and then rethrow, which leaves IsOpen false
 * for the caller to see.
 */
using System.IO.Ports;

namespace ObviTia.Communications
{
    /// <summary>
    /// シリアルポート通信
    /// </summary>
    public class SerialPortCommunication : IBaseCommunication
    {
        /// <summary>
        /// シリアルポート
        /// </summary>
        private SerialPort _serialPort;

        /// <summary>
        /// ポート名
        /// </summary>
        public string PortName { get; set; } = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SerialPortCommunication()
        {
            // シリアルポート初期化
            this._serialPort = new SerialPort();
        }

        /// <summary>
        /// オープンステータス
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this._serialPort.IsOpen;
            }
        }

        /// <summary>
        /// ボーレート
        /// </summary>
        public int BaudRate { get; set; }

        /// <summary>
        /// データビット
        /// </summary>
        public int DataBits { get; set; }

        /// <summary>
        /// パリティ
        /// </summary>
        public int Parity { get; set; }

        /// <summary>
        /// ストップビット
        /// </summary>
        public int StopBits { get; set; }

        /// <summary>
        /// ハンドシェイク
        /// </summary>
        public int HandShake { get; set; }

        /// <summary>
        /// オープン
        /// </summary>
        public void Open()
        {
            // Precondition: BaudRate must be set to a positive value before Open, because it
            // starts at 0 here and SerialPort rejects a rate of zero or less, which lands in the
            // catch below.
            try
            {
                if (this.IsOpen)
                {
                    return;
                }

                // オープンするポート名の設定
                this._serialPort.PortName = this.PortName;

                // 通信設定
                this._serialPort.BaudRate = this.BaudRate;
                this._serialPort.DataBits = this.DataBits;
                // The int settings are cast straight to the System.IO.Ports enums, so 0 means
                // Parity.None and Handshake.None and 1 means StopBits.One; a number the port
                // setter does not accept throws and ends in the catch.
                this._serialPort.Parity = (Parity)Parity;
                this._serialPort.StopBits = (StopBits)this.StopBits;
                this._serialPort.Handshake = (Handshake)this.HandShake;

                // オープン
                this._serialPort.Open();
            }
            catch
            {
                // Releases the port if Open failed partway, before the original exception is
                // rethrown unchanged.
                this._serialPort.Close();
                throw;
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        public void Close()
        {
            try
            {
                // 接続済み判定
                if (!this.IsOpen)
                {
                    return;
                }

                // クローズ
                this._serialPort.Close();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="buffer">送信データ</param>
        public void Write(byte[] buffer)
        {
            // A null buffer fails on its Length and, like a port error, goes through the catch
            // that closes the port.
            try
            {
                // 送信
                this._serialPort.Write(buffer, 0, buffer.Length);
            }
            catch
            {
                // 送信が失敗した場合はポートを閉じる
                this._serialPort.Close();
                throw;
            }
        }

        /// <summary>
        /// 読み取り
        /// </summary>
        /// <returns>受信データ</returns>
        public byte[] Read()
        {
            // Takes only what is already buffered: the array is sized from BytesToRead, so with
            // nothing pending the result is an empty array.
            try
            {
                // 受信バッファ
                byte[] buffer = new byte[this._serialPort.BytesToRead];

                // 受信
                this._serialPort.Read(buffer, 0, buffer.Length);

                // 戻り値
                return buffer;
            }
            catch
            {
                // 失敗した場合はポートを閉じる
                this._serialPort.Close();
                throw;
            }
        }

        /// <summary>
        /// 接続可能なシリアルポート名一覧を取得する
        /// </summary>
        /// <returns>シリアルポート名一覧</returns>
        public static string[] GetPortNames()
        {
            try
            {
                // Queried from the system on each call; nothing is cached.
                return SerialPort.GetPortNames();
            }
            catch
            {
                throw;
            }
        }
    }
}
