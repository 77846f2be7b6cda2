/*
 * Runs TCP client exchanges with the Begin/End socket pattern but makes each one synchronous:
 * Open, Write and Read start an operation, block on a ManualResetEvent for up to timeoutmSec, then
 * rethrow any exception the completion callback stored in _callbackException. Each callback sets
 * its event on both the success and the failure path, so the waiting call returns as soon as the
 * operation ends. The three calls share the socket, the exception field and the receive count. A
 * failure or timeout in any of them closes the socket before the exception propagates.
 */
using System.Net;
using System.Net.Sockets;

namespace ObviTia.Communications
{
    /// <summary>
    /// TCP/IP通信
    /// </summary>
    public class TCPIPCommunication : IBaseCommunication
    {
        /// <summary>
        /// ソケットオブジェクト
        /// </summary>
        private Socket? _socket;

        /// <summary>
        /// TCP接続用IPエンドポイント
        /// </summary>
        private IPEndPoint? _tcpEndPoint;

        /// <summary>
        /// タイムアウト時間 (ミリ秒)
        /// </summary>
        private int timeoutmSec { get; set; } = 5000;

        /// <summary>
        /// 1回の受信で受け取るデータサイズ (固定)
        /// </summary>
        private const int responseBufferSize = 1024;

        /// <summary>
        /// 接続処理が終了したことを通知する
        /// </summary>
        private readonly ManualResetEvent _connectDone = new ManualResetEvent(false);

        /// <summary>
        /// 送信処理が終了したことを通知する
        /// </summary>
        private readonly ManualResetEvent _sendDone = new ManualResetEvent(false);

        /// <summary>
        /// 受信処理が終了したことを通知する
        /// </summary>
        private readonly ManualResetEvent _receiveDone = new ManualResetEvent(false);

        /// <summary>
        /// 受信データ長
        /// </summary>
        private int _receiveCount;

        /// <summary>
        /// コールバック処理で発生した例外 (Open, Write, Read で投げ直す)
        /// </summary>
        private Exception? _callbackException;

        /// <summary>
        /// IPアドレス
        /// </summary>
        public string IPAddress { get; set; } = string.Empty;

        /// <summary>
        /// ポート番号
        /// </summary>
        public int PortNo { get; set; }

        /// <summary>
        /// オープンステータス
        /// </summary>
        public bool IsOpen
        {
            get
            {
                // Null before the first Open; after that, Socket.Connected reflects the state as
                // of the last completed operation, so a dropped peer shows only after a send or
                // receive.
                if (this._socket == null)
                {
                    return false;
                }

                return this._socket.Connected;
            }
        }

        /// <summary>
        /// オープン
        /// </summary>
        public void Open()
        {
            // An IPAddress string that does not parse throws FormatException from the parse below
            // before a new socket is made, and goes through the catch.
            try
            {
                if (this.IsOpen)
                {
                    return;
                }

                // 接続イベント初期化
                _connectDone.Reset();
                // Cleared so an error left from an earlier call is not taken as this connect's
                // result.
                this._callbackException = null;

                // 送信イベント初期化
                _sendDone.Reset();

                // 受信イベント初期化
                _receiveDone.Reset();

                // 接続先のIPアドレスとポート番号を指定
                this._tcpEndPoint = new IPEndPoint(System.Net.IPAddress.Parse(this.IPAddress), this.PortNo);

                // ソケットを生成
                this._socket = new Socket(System.Net.IPAddress.Parse(this.IPAddress).AddressFamily, SocketType.Stream, ProtocolType.Tcp);

                // 非同期で相手に接続要求を行う
                this._socket.BeginConnect(this._tcpEndPoint, new AsyncCallback(ConnectCallback), this._socket);

                // 接続イベント完了待機
                if (!_connectDone.WaitOne(this.timeoutmSec))
                {
                    // Thrown when the callback has not signalled within timeoutmSec (5000 ms by
                    // default); the pending connect is dropped when the catch closes the socket.
                    throw new TimeoutException("Connection timed out.");
                }

                // 接続に失敗した場合は例外
                if (this._callbackException != null)
                {
                    // Throwing the stored object again resets its stack trace to this point, on
                    // the caller's thread.
                    throw this._callbackException;
                }
            }
            catch
            {
                // 失敗した場合はソケットを閉じる
                this._socket?.Close();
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

                // 通信を閉じる
                this._socket?.Shutdown(SocketShutdown.Both);
                // Shutdown runs before Close so both directions stop first; the closed socket
                // stays in the field, IsOpen then reports false, and a later Open builds a new
                // one.
                this._socket?.Close();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 書き込み
        /// </summary>
        /// <param name="byteData">送信データ</param>
        public void Write(byte[] byteData)
        {
            try
            {
                // 送信イベント初期化
                _sendDone.Reset();
                // Same reset as in Open, scoped to this send.
                this._callbackException = null;

                // データの送信
                this._socket?.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendCallback), this._socket);

                // 送信イベント待機
                if (!_sendDone.WaitOne(this.timeoutmSec))
                {
                    // Also reached when _socket is null, because then no send is started and
                    // nothing sets the event.
                    throw new TimeoutException("Write timed out.");
                }

                // 送信に失敗した場合は例外
                if (this._callbackException != null)
                {
                    throw this._callbackException;
                }
            }
            catch
            {
                // 失敗した場合はソケットを閉じる
                this._socket?.Close();
                throw;
            }
        }

        /// <summary>
        /// 読み取り
        /// </summary>
        /// <returns>受信データ</returns>
        public byte[] Read()
        {
            // Returns at most responseBufferSize (1024) bytes per call: if 5 bytes arrive,
            // _receiveCount is 5 and the range below copies them into a new 5-byte array; a longer
            // reply needs further calls, as the loop in ObviTia.SendAndReceive makes.
            try
            {
                // 受信バッファ
                byte[] responseResults = new byte[responseBufferSize];

                // 受信イベント初期化
                _receiveDone.Reset();
                this._callbackException = null;

                // リモートサーバーからのデータ受信
                this._socket?.BeginReceive(responseResults, 0, responseBufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), this._socket);

                // 受信イベント待機
                if (!_receiveDone.WaitOne(this.timeoutmSec))
                {
                    // When the peer sends nothing, Read waits here for the full timeoutmSec before
                    // giving up.
                    throw new TimeoutException("Read timed out.");
                }

                // 受信に失敗した場合は例外
                if (this._callbackException != null)
                {
                    throw this._callbackException;
                }

                // 戻り値 (受信したバイト数分)
                return responseResults[.._receiveCount];
            }
            catch
            {
                // 失敗した場合はソケットを閉じる
                this._socket?.Close();
                throw;
            }
        }

        /// <summary>
        /// Connect用コールバック処理
        /// </summary>
        /// <param name="result">非同期オブジェクト</param>
        private void ConnectCallback(IAsyncResult result)
        {
            // Runs on a thread-pool thread when the connect finishes; EndConnect completes it and
            // throws on failure, and both paths end by signalling Open.
            try
            {
                // AsyncState is the socket that Open passed to BeginConnect.
                Socket? socket = (Socket?)result.AsyncState;

                // ソケットが有効判定
                if (socket != null)
                {
                    // 接続 (失敗した場合は例外)
                    socket.EndConnect(result);
                }

                // 接続シグナルセット( Openの処理を抜けさせる)
                _connectDone.Set();
            }
            catch (Exception ex)
            {
                // 例外はOpenで投げ直す (スレッドプールで投げるとプロセスが終了する)
                this._callbackException = ex;
                // 接続シグナルセット( Openの処理を抜けさせる)
                _connectDone.Set();
            }
        }

        /// <summary>
        /// Send用コールバック処理
        /// </summary>
        /// <param name="result">非同期オブジェクト</param>
        private void SendCallback(IAsyncResult result)
        {
            try
            {
                // When the socket already reports not connected, EndSend is skipped and the event
                // is set with no stored exception, so Write returns as if the send had gone
                // through.
                Socket? socket = (Socket?)result.AsyncState;

                // ソケットが有効判定
                if (socket != null && socket.Connected)
                {
                    // 送信完了
                    socket?.EndSend(result);
                }

                // 送信完了シグナルセット(Writeの処理を抜けさせる)
                _sendDone.Set();
            }
            catch (Exception ex)
            {
                // 例外はWriteで投げ直す (スレッドプールで投げるとプロセスが終了する)
                this._callbackException = ex;
                // 送信完了シグナルセット(Writeの処理を抜けさせる)
                _sendDone.Set();
            }
        }

        /// <summary>
        /// Receive用コールバック処理
        /// </summary>
        /// <param name="result">非同期オブジェクト</param>
        private void ReceiveCallback(IAsyncResult result)
        {
            try
            {
                // _receiveCount is cleared first so a disconnected socket or a failed EndReceive
                // leaves a length of 0; EndReceive also returns 0 when the peer has closed its
                // side, and Read then returns an empty array.
                Socket? socket = (Socket?)result.AsyncState;

                // 受信データ長
                _receiveCount = 0;

                // ソケットが有効判定
                if (socket != null && socket.Connected)
                {
                    // 終了ハンドリングによって，受信したバイト数が返却される
                    _receiveCount = socket.EndReceive(result);
                }

                // 受信完了シグナルセット(Readの処理を抜けさせる)
                _receiveDone.Set();
            }
            catch (Exception ex)
            {
                // 例外はReadで投げ直す (スレッドプールで投げるとプロセスが終了する)
                this._callbackException = ex;
                // 受信完了シグナルセット(Readの処理を抜けさせる)
                _receiveDone.Set();
            }
        }
    }
}
