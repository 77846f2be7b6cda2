/*
 * Exposes one request-reply channel to a remote device over either a serial port or TCP/IP, chosen
 * once in the constructor. Both transports are always created and the public settings forward to
 * them whichever type was chosen, but only the one held in _communication is opened, written and
 * read. The constructor also sets up the RALNEZOMessage framing: a 0x02 header for serial, no
 * header for TCP/IP, and CRLF with ASCII for both. SendAndReceive frames a string, writes it, then
 * keeps reading and decoding chunks until the reply holds CRLF or the timeout passes; DummyRead
 * discards the first TCP/IP reply after connecting.
 */
using System.Text;
using ObviTia.Communications;

namespace ObviTia
{

    /// <summary>
    /// 通信方式
    /// </summary>
    public enum CommunicationType
    {
        /// <summary>
        /// Values start at 1, so default(CommunicationType) is 0, matches neither name and is taken
        /// by the constructor's default branch as serial.
        /// </summary>
        SerialPort = 1,
        TCPIP = 2
    }

    /// <summary>
    /// KOSMOSリモートコントロールクラス
    /// </summary>
    public class ObviTia
    {

        /// <summary>
        /// シリアルポート通信
        /// </summary>
        private SerialPortCommunication _serialPortCommunication;


        /// <summary>
        /// TCP/IP通信
        /// </summary>
        private TCPIPCommunication _tCPIPCommunication;

        /// <summary>
        /// 通信クラスのベースクラス
        /// </summary>
        private IBaseCommunication _communication;

        /// <summary>
        /// ポート名
        /// UI用の為、シリアル通信のポート名を返却する
        /// </summary>
        public string PortName
        {
            get
            {
                // Forwards to the serial transport whichever type was chosen.
                return this._serialPortCommunication.PortName;
            }
            set
            {
                this._serialPortCommunication.PortName = value;
            }
        }

        /// <summary>
        /// ボーレート
        /// UI用の為、シリアル通信のボーレートを返却する
        /// </summary>
        public int BaudRate
        {
            get
            {
                return this._serialPortCommunication.BaudRate;
            }
            set
            {
                this._serialPortCommunication.BaudRate = value;
            }
        }

        /// <summary>
        /// IPアドレス
        /// UI用の為、TCP/IP通信のIPアドレスを返却する
        /// </summary>
        public string IPAddress
        {
            get
            {
                // Forwards to the TCP/IP transport whichever type was chosen; the string is parsed
                // only when Open runs.
                return this._tCPIPCommunication.IPAddress;
            }
            set
            {
                this._tCPIPCommunication.IPAddress = value;
            }
        }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int PortNo
        {
            get
            {
                return this._tCPIPCommunication.PortNo;
            }
            set
            {
                this._tCPIPCommunication.PortNo = value;
            }
        }

        /// <summary>
        /// オープンステータス
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // Reports the chosen transport only.
                return this._communication.IsOpen;
            }
        }

        /// <summary>
        /// 通信方式
        /// </summary>
        private CommunicationType _communicationType;

        /// <summary>
        /// 通信方式
        /// </summary>
        public CommunicationType CommunicationType
        {
            get
            {
                return this._communicationType;
            }
            private set
            {
                this._communicationType = value;
            }
        }



        /// <summary>
        /// メッセージ
        /// </summary>
        private RALNEZOMessage _message = new RALNEZOMessage();

        /// <summary>
        /// 受信時のタイムアウト時間 (ミリ秒)
        /// </summary>
        private int _timeoutmSec { get; set; } = 5000;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObviTia(CommunicationType type)
        {
            // 通信初期化
            this._serialPortCommunication = new SerialPortCommunication();
            this._tCPIPCommunication = new TCPIPCommunication();

            // 通信方式
            this._communicationType = type;

            // 通信タイプ別に初期化する
            switch (type)
            {
                // シリアル通信
                case CommunicationType.SerialPort:

                    // メッセージ設定
                    this._message.MessageHeader = new byte[] { 0x02 }; // ヘッダー

                    // 通信設定の初期化(※必須)
                    this._serialPortCommunication.DataBits = 8;
                    // These ints are cast later to the System.IO.Ports enums in
                    // SerialPortCommunication.Open: Parity 0 is None, StopBits 1 is One and
                    // HandShake 0 is None, giving 8-N-1 with no flow control; BaudRate is not set
                    // here and must come from the caller.
                    this._serialPortCommunication.Parity = 0;
                    this._serialPortCommunication.StopBits = 1;
                    this._serialPortCommunication.HandShake = 0;
                    this._communication = this._serialPortCommunication;
                    this._communicationType = CommunicationType.SerialPort;
                    break;

                // TCP/IP通信
                case CommunicationType.TCPIP:

                    // メッセージ設定
                    this._message.MessageHeader = Array.Empty<byte>();  // ヘッダーなし
                    this._communication = this._tCPIPCommunication;
                    this._communicationType = CommunicationType.TCPIP;
                    break;

                // Any value other than the two names, such as a cast 0 or 3, falls back to serial
                // framing and transport, and _communicationType is rewritten so the property
                // reports SerialPort.
                default:
                    // メッセージ設定
                    this._message.MessageHeader = new byte[] { 0x02 };  // ヘッダー
                    this._communication = this._serialPortCommunication;
                    this._communicationType = CommunicationType.SerialPort;
                    break;
            }

            // メッセージ設定
            this._message.MessageDelimiter = new byte[] { 0x0D, 0x0A };  // CRLF
            this._message.MessageEncoding = Encoding.ASCII;              // ASCII
        }

        /// <summary>
        /// オープン
        /// </summary>
        public void Open()
        {

            // Checked here as well as inside the transport, so opening an open channel does
            // nothing.
            if (this._communication.IsOpen)
            {
                return;
            }

            try
            {
                this._communication.Open();
            }
            catch
            {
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
                if (this._communication.IsOpen)
                {
                    this._communication.Close();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 送信と受信
        /// </summary>
        /// <param name="message">送信データ</param>
        /// <returns>受信データ</returns>
        public string SendAndReceive(string message)
        {
            try
            {
                // Fails with a bare Exception before anything is framed or written.
                if (!this._communication.IsOpen)
                {
                    // 未接続の場合はエラー
                    throw new Exception();
                }

                // 戻り値
                StringBuilder valueList = new StringBuilder();
                // The end marker is the delimiter decoded with the message encoding, so CRLF
                // becomes "\r\n"; value holds the whole decoded text accumulated across reads.
                string value;


                // 受信メッセージがこの文字となったら受信完了
                var receiveEndMessage = this._message.CreateReceiveMessage(this._message.MessageDelimiter);

                // 送信データ作成
                byte[] writedata = this._message.CreateSendMessage(message);

                // 送信(KOSMOSへデータを送信する)
                this._communication.Write(writedata);

                // タイムアウト用時間
                DateTime endTime = DateTime.Now;

                // リモートサーバーからのデータ受信待機
                while (true)
                {
                    // KOSMOSからのレスポンスを受信
                    byte[] readData = this._communication.Read();

                    // 受信データ格納
                    valueList.Append(this._message.CreateReceiveMessage(readData));
                    // Each chunk is decoded on its own and appended; with single-byte ASCII a
                    // reply split across chunks decodes the same as in one piece. The 5000 ms
                    // limit counts from just after the write and is checked only after each Read
                    // returns.
                    value = valueList.ToString();

                    // 終了文字かどうか判定
                    if (value.LastIndexOf(receiveEndMessage) > 0)
                    {
                        // Reached only when CRLF appears after position 0, so at least one
                        // character must precede it; any text after that CRLF in the same chunk
                        // stays in the returned string.
                        break;
                    }

                    // 接続済み判定
                    if (!this._communication.IsOpen)
                    {
                        // Stops with a bare Exception once the transport reports closed, instead
                        // of reading again.
                        throw new Exception();
                    }

                    // タイムアウト判定
                    if (DateTime.Now >= endTime.AddMilliseconds(this._timeoutmSec))
                    {
                        // タイムアウトエラー
                        throw new Exception();
                    }
                }

                // 戻り値
                return value;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// TCP/IP接続専用
        /// KOSMOSと接続した際に返却されるIDを読み捨てるメソッド
        /// </summary>
        public void DummyRead()
        {
            // For TCP/IP, reads once and discards up to 1024 bytes, waiting up to the transport
            // timeout; for serial it does nothing. It has to run after Open and before the first
            // SendAndReceive to keep that reply out of the next answer.
            if (this.CommunicationType == CommunicationType.TCPIP)
            {
                // TCP/IP通信の場合、
                // 接続時にIDが返却されるが、次の送信時に読まれるためダミーで読み捨てる
                this._communication.Read();
            }
        }
    }
}
