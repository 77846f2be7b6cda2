using KosmosController;
using ObviTia;
using Xunit;

namespace Chamonix.Tests
{
    /// <summary>
    /// コントローラーのスタンドインに接続するテストは 1 つずつ実行する (通信ログのファイルは共通)
    /// </summary>
    [CollectionDefinition("Controller", DisableParallelization = true)]
    public class ControllerCollection
    {
    }

    internal static class ControllerConnection
    {
        /// <summary>
        /// 新しいスタンドインを起動し、ObviTia で接続する
        /// </summary>
        public static ObviTia.ObviTia Connect(CommunicationType type)
        {
            Controller controller = new();
            ObviTia.ObviTia obviTia = new(type);
            if (type == CommunicationType.TCPIP)
            {
                obviTia.IPAddress = "127.0.0.1";
                // Passing 0 lets StartTcp choose the port, and it returns the port number to
                // connect to.
                obviTia.PortNo = controller.StartTcp(0);
            }
            else
            {
                obviTia.PortName = controller.StartSerial();
                obviTia.BaudRate = 115200;
            }
            obviTia.Open();
            // DummyRead is called right after Open, before any test command goes out.
            obviTia.DummyRead();
            return obviTia;
        }

        /// <summary>
        /// 条件が成り立つまで待つ (最大 5 秒)
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            // Checks every 5 ms against the wall-clock DateTime.Now. It returns false if the
            // condition is still false after the deadline.
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Thread.Sleep(5);
            }
            return true;
        }
    }
}
