/*
 * Frames outgoing text as header bytes, encoded body and delimiter bytes, and decodes incoming
 * bytes back to text. The static overloads do the work from explicit arguments, while the instance
 * overloads fill in MessageHeader, MessageDelimiter and MessageEncoding, which ObviTia sets per
 * transport. For example, with header 0x02, ASCII and CRLF, "ABC" becomes the six bytes 02 41 42
 * 43 0D 0A.
 */
using System.Text;

namespace ObviTia
{
    // メッセージ基本クラス
    internal class RALNEZOMessage
    {
        /// <summary>
        /// 規定の送信メッセージを作成する
        /// </summary>
        /// <param name="messageHeader">ヘッダー</param>
        /// <param name="message">メッセージ本文</param>
        /// <param name="messageDelimiter">区切り文字</param>
        /// <returns>規定の送信メッセージ</returns>
        public static byte[] CreateSendMessage(byte[] messageHeader, byte[] message, byte[] messageDelimiter)
        {
            // The header is copied into a new list, so the stored MessageHeader array is not
            // altered by the appends; a null header, body or delimiter throws
            // ArgumentNullException from ToList or AddRange.
            try
            {
                // ヘッダー部追加
                var list = messageHeader.ToList();

                // 本文追加
                list.AddRange(message);

                // 区切り文字
                list.AddRange(messageDelimiter);

                return list.ToArray();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 規定の送信メッセージを作成する
        /// </summary>
        /// <param name="message">送信メッセージ</param>
        /// <returns>規定の送信メッセージ</returns>
        public byte[] CreateSendMessage(byte[] message)
        {
            try
            {
                // Takes bytes that are already encoded, so MessageEncoding plays no part on this
                // path.
                return CreateSendMessage(this.MessageHeader, message, this.MessageDelimiter);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 規定の送信メッセージを作成する
        /// </summary>
        /// <param name="message">送信メッセージ</param>
        /// <param name="encoding">文字エンコード</param>
        /// <returns>規定の送信メッセージ</returns>
        public byte[] CreateSendMessage(string message, Encoding encoding)
        {
            try
            {
                // 送信メッセージの文字エンコーディング
                var msg = encoding.GetBytes(message);

                return CreateSendMessage(this.MessageHeader, msg, this.MessageDelimiter);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 規定の送信メッセージを作成する
        /// </summary>
        /// <param name="message">送信メッセージ</param>
        /// <returns>規定の送信メッセージ</returns>
        public byte[] CreateSendMessage(string message)
        {
            // Chains through the encoding overload with MessageEncoding, which is ASCII unless
            // changed.
            try
            {
                // 送信メッセージを文字エンコーディして返却
                return this.CreateSendMessage(message, this.MessageEncoding);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 規定の受信メッセージを作成する
        /// </summary>
        /// <param name="message">受信メッセージ</param>
        /// <returns>文字列に変換された受信メッセージ</returns>
        public static string CreateReceiveMessage(byte[] message, Encoding encoding)
        {
            try
            {
                // Decodes the whole array; with Encoding.ASCII any byte above 0x7F turns into '?',
                // and an empty array gives an empty string.
                return encoding.GetString(message, 0, message.Length);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 規定の受信メッセージを作成する
        /// </summary>
        /// <param name="message">受信メッセージ</param>
        /// <returns>文字列に変換された受信メッセージ</returns>
        public string CreateReceiveMessage(byte[] message)
        {
            try
            {
                return CreateReceiveMessage(message, this.MessageEncoding);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// メッセージ文字エンコーディング
        /// </summary>
        public Encoding MessageEncoding { get; set; } = Encoding.ASCII;

        /// <summary>
        /// メッセージヘッダー
        /// </summary>
        public byte[] MessageHeader { get; set; } = Array.Empty<byte>();

        /// <summary>
        /// メッセージデリミタ
        /// </summary>
        public byte[] MessageDelimiter { get; set; } = new byte[] { 0x0D, 0x0A };  // CRLF
    }
}
