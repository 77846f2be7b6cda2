// ARIES / CRUX-D コントローラーのスタンドイン (stand-in)。
// 実機のないマシンで ObviTia と CommunicationLoop を動かすため、KOSMOS コマンドに答える。
// 軸ごとのパルス位置と BUSY (移動中)、ORG、8 点の出力 (入力は同じ番号の出力に結線) を保持する。非常停止は常にオフ。
// TCP/IP は 127.0.0.1 で 1 クライアントずつ、RS-232C は擬似端末 (/dev/pts/N) で待ち受ける。
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace KosmosController
{
    /// <summary>
    /// コントローラーのスタンドイン
    /// </summary>
    public class Controller
    {
        /// <summary>
        /// 軸の状態
        /// </summary>
        private class Axis
        {
            public long From;
            public long To;
            public long StartMs;
            public long DurationMs;
            public bool ToOrigin;
        }

        private readonly object _lock = new();
        private readonly Dictionary<int, Axis> _axes = new();
        private readonly bool[] _outputs = new bool[8];
        private readonly Stopwatch _clock = Stopwatch.StartNew();

        /// <summary>
        /// コマンド 1 行に応答する (区切り文字なし)
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns>応答</returns>
        public string Reply(string command)
        {
            lock (_lock)
            {
                string? fields = Execute(command);
                return fields == null ? "E\t" + command + "\t1" : "C\t" + command + fields;
            }
        }

        /// <summary>
        /// コマンドを実行し、応答のフィールド (先頭にタブ) を返す。解釈できなければ null
        /// </summary>
        private string? Execute(string command)
        {
            switch (command)
            {
                case "IDN":
                    return "\tARIES\t1\t.00\t.0";
                case "RIN":
                case "ROT":
                    // 入力は同じ番号の出力に結線されている
                    return string.Concat(_outputs.Select(x => x ? "\t1" : "\t0"));
            }
            if (command.Length < 4)
            {
                return null;
            }
            long[]? args = ParseArguments(command.Substring(3));
            if (args == null)
            {
                return null;
            }
            long now = _clock.ElapsedMilliseconds;
            switch (command.Substring(0, 3))
            {
                case "STR" when args.Length == 1 && args[0] == 0:
                    // 非常停止なし
                    return "\t0\t0";
                case "STR" when args.Length == 1 && args[0] > 0:
                    // BUSY, 非常停止, ORG (原点復帰の後 2), リミット
                    Axis axis = GetAxis(args[0]);
                    bool busy = IsBusy(axis, now);
                    return "\t" + (busy ? 1 : 0) + "\t0\t" + (!busy && axis.ToOrigin ? 2 : 0) + "\t0\t0\t0";
                case "RDP" when args.Length == 1 && args[0] > 0:
                case "RDE" when args.Length == 1 && args[0] > 0:
                    return "\t" + Position(GetAxis(args[0]), now);
                case "APS" when args.Length == 4 && args[0] > 0:
                    Move(GetAxis(args[0]), args[2], false, now);
                    return string.Empty;
                case "RPS" when args.Length == 4 && args[0] > 0:
                    Move(GetAxis(args[0]), Position(GetAxis(args[0]), now) + args[2], false, now);
                    return string.Empty;
                case "ORG" when args.Length == 3 && args[0] > 0:
                    Move(GetAxis(args[0]), 0, true, now);
                    return string.Empty;
                case "STP" when args.Length == 2 && args[0] >= 0:
                    foreach (Axis stop in args[0] == 0 ? _axes.Values.ToList() : new List<Axis> { GetAxis(args[0]) })
                    {
                        if (IsBusy(stop, now))
                        {
                            Move(stop, Position(stop, now), false, now);
                        }
                    }
                    return string.Empty;
                case "WOT" when args.Length == 2 && args[0] >= 0 && args[0] < 8 && args[1] >= 0 && args[1] <= 1:
                    _outputs[args[0]] = args[1] == 1;
                    return string.Empty;
                case "TFR" when args.Length == 2:
                    return string.Empty;
            }
            return null;
        }

        /// <summary>
        /// "/" で区切られた数値の引数を読む
        /// </summary>
        private static long[]? ParseArguments(string text)
        {
            string[] texts = text.Split('/');
            long[] args = new long[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                if (!long.TryParse(texts[i], out args[i]))
                {
                    return null;
                }
            }
            return args;
        }

        private Axis GetAxis(long axisNo)
        {
            if (!_axes.TryGetValue((int)axisNo, out Axis? axis))
            {
                axis = new Axis();
                _axes[(int)axisNo] = axis;
            }
            return axis;
        }

        private static bool IsBusy(Axis axis, long now)
        {
            return now < axis.StartMs + axis.DurationMs;
        }

        /// <summary>
        /// 現在のパルス位置 (移動中は経過時間で補間する)
        /// </summary>
        private static long Position(Axis axis, long now)
        {
            if (!IsBusy(axis, now))
            {
                return axis.To;
            }
            return axis.From + (axis.To - axis.From) * (now - axis.StartMs) / axis.DurationMs;
        }

        /// <summary>
        /// 移動を開始する (距離に応じて 0.1 秒から 0.8 秒 BUSY になる)
        /// </summary>
        private static void Move(Axis axis, long to, bool toOrigin, long now)
        {
            axis.From = Position(axis, now);
            axis.To = to;
            axis.StartMs = now;
            axis.DurationMs = axis.From == to ? 0 : Math.Min(800, 100 + Math.Abs(to - axis.From) / 10);
            axis.ToOrigin = toOrigin;
        }

        /// <summary>
        /// TCP/IP で待ち受けを開始する (1 クライアントずつ)
        /// </summary>
        /// <param name="port">ポート番号 (0 は空きポート)</param>
        /// <returns>待ち受けるポート番号</returns>
        public int StartTcp(int port)
        {
            TcpListener listener = new(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    using TcpClient client = listener.AcceptTcpClient();
                    NetworkStream stream = client.GetStream();
                    // 接続時に ID を送る
                    try
                    {
                        stream.Write(Encoding.ASCII.GetBytes(Reply("IDN") + "\r\n"));
                        Serve(stream);
                    }
                    catch (IOException)
                    {
                        // クライアントが接続をリセットした
                    }
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// 擬似端末を開き、RS-232C として待ち受けを開始する
        /// </summary>
        /// <returns>クライアントが開く端末のパス</returns>
        public string StartSerial()
        {
            const int O_RDWR = 2;
            const int O_NOCTTY = 0x100;
            int fd = posix_openpt(O_RDWR | O_NOCTTY);
            if (fd < 0 || grantpt(fd) != 0 || unlockpt(fd) != 0)
            {
                throw new IOException("pseudo-terminal: errno " + Marshal.GetLastPInvokeError());
            }
            string path = Marshal.PtrToStringAnsi(ptsname(fd))!;
            FileStream master = new(new SafeFileHandle(fd, true), FileAccess.ReadWrite, 0);
            new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        Serve(master);
                    }
                    catch (IOException)
                    {
                        // クライアントが端末を閉じている間は読めない
                        Thread.Sleep(50);
                    }
                }
            }) { IsBackground = true }.Start();
            return path;
        }

        /// <summary>
        /// CR LF で終わるコマンドを読み、応答を返す (シリアル通信の STX は読み捨てる)
        /// </summary>
        private void Serve(Stream stream)
        {
            StringBuilder line = new();
            byte[] buffer = new byte[256];
            int count;
            while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                line.Append(Encoding.ASCII.GetString(buffer, 0, count));
                string text = line.ToString();
                int end;
                while ((end = text.IndexOf("\r\n")) >= 0)
                {
                    string command = text.Substring(0, end).TrimStart('\x02');
                    text = text.Substring(end + 2);
                    stream.Write(Encoding.ASCII.GetBytes(Reply(command) + "\r\n"));
                }
                line.Clear().Append(text);
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int posix_openpt(int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc")]
        private static extern IntPtr ptsname(int fd);
    }
}
