using System.Net;
using System.Net.Sockets;
using ChamonixWPF.Class;
using ObviTia;
using Xunit;
using static Chamonix.Tests.ControllerConnection;

namespace Chamonix.Tests
{
    [Collection("Controller")]
    public class CommunicationTests
    {
        [Theory]
        [InlineData(CommunicationType.TCPIP)]
        [InlineData(CommunicationType.SerialPort)]
        public void ObviTia_SendsCommandsAndReadsReplies(CommunicationType type)
        {
            ObviTia.ObviTia obviTia = Connect(type);
            // Replies come back as tab-separated fields ending in CRLF. An accepted command starts
            // with C and an error reply with E, as XYZ1 shows.
            Assert.Equal("C\tIDN\tARIES\t1\t.00\t.0\r\n", obviTia.SendAndReceive("IDN"));
            Assert.Equal("E\tXYZ1\t1\r\n", obviTia.SendAndReceive("XYZ1"));
            obviTia.Close();
        }

        [Fact]
        public void ObviTia_SendWhenNotOpenThrows()
        {
            // Open was never called, so the send must fail. Any exception type passes.
            Assert.ThrowsAny<Exception>(() => new ObviTia.ObviTia(CommunicationType.TCPIP).SendAndReceive("IDN"));
        }

        [Fact]
        public void ObviTia_OpenOfARefusedConnectionThrows()
        {
            // Port 0 lets the OS pick a free port. Stopping the listener at once leaves a port
            // that nobody accepts on, so Open meets a refused connection.
            TcpListener listener = new(IPAddress.Loopback, 0);
            listener.Start();
            int portNo = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ObviTia.ObviTia obviTia = new(CommunicationType.TCPIP) { IPAddress = "127.0.0.1", PortNo = portNo };
            Assert.Throws<SocketException>(obviTia.Open);
            // After the failed Open, the object must not report itself as open.
            Assert.False(obviTia.IsOpen);
        }

        [Fact]
        public void ObviTia_TwoTCPIPConnectionsAtOnceEachReadTheirOwnReplies()
        {
            ObviTia.ObviTia first = Connect(CommunicationType.TCPIP);
            ObviTia.ObviTia second = Connect(CommunicationType.TCPIP);
            // Each task sends 200 commands that expect different replies on its own connection. A
            // reply crossing over from the other connection would make All return false.
            Task<bool> firstTask = Task.Run(() => Enumerable.Range(0, 200).All(_ => first.SendAndReceive("IDN") == "C\tIDN\tARIES\t1\t.00\t.0\r\n"));
            Task<bool> secondTask = Task.Run(() => Enumerable.Range(0, 200).All(_ => second.SendAndReceive("WOT1/1") == "C\tWOT1/1\r\n"));
            Assert.True(firstTask.Result);
            Assert.True(secondTask.Result);
            first.Close();
            second.Close();
        }

        [Theory]
        [InlineData(CommunicationType.TCPIP)]
        [InlineData(CommunicationType.SerialPort)]
        public async Task CommunicationLoop_MovesAxisSetsOutputAndLogs(CommunicationType type)
        {
            // CreateSettingFolder makes sure the folder exists before the old log is deleted, so
            // the final check only sees entries from this run.
            ChamonixDirectory directory = new();
            directory.CreateSettingFolder();
            File.Delete(directory.GetCommunicationLogFilePath);
            ObviTia.ObviTia obviTia = Connect(type);
            AxisStatus[] axes = { new() { AxisNo = 1 }, new() { AxisNo = 2 } };
            IOStatus io = new();
            CancellationTokenSource source = new();
            CommunicationLoop loop = new(obviTia, new List<bool> { true, false }, axes, io)
            {
                IOCommanFlag = true,
                CancellationToken = source.Token,
            };
            Task<bool> task = loop.MainProcessAsync();
            // MainProcessAsync runs in the background. Commands are only sent once it reports
            // IsRunning.
            Assert.True(WaitFor(() => loop.IsRunning));

            // ReceiveCommand is checked straight after this call, so SetOptionalCommand returns
            // only once the loop has stored the reply.
            CommunicationLoop.SetOptionalCommand(loop, "APS1/0/1000/1");
            Assert.Equal("C\tAPS1/0/1000/1\r\n", loop.ReceiveCommand);
            // 移動中の BUSY は待たない (負荷の高いマシンでは次の STR が移動の終わりより遅れる。STR の BUSY は StatusTests で確認)
            Assert.True(WaitFor(() => !axes[0].BUSY && axes[0].MotorPulse == 1000));

            CommunicationLoop.SetOptionalCommand(loop, "WOT7/1");
            // After WOT7/1, the loop's later reads must show both output 7 and input 7 set.
            Assert.True(WaitFor(() => io.Output7 && io.Input7));

            source.Cancel();
            // Cancelling the token makes MainProcessAsync finish with false.
            Assert.False(await task);
            // 通信処理が止まった後のコマンドは待たずに戻る
            Assert.True(Task.Run(() => CommunicationLoop.SetOptionalCommand(loop, "IDN")).Wait(5000));
            // A command sent after the loop stopped leaves ReceiveCommand empty.
            Assert.Equal(string.Empty, loop.ReceiveCommand);
            obviTia.Close();
            // The log is written in the background, so the test polls until both commands appear
            // in the file.
            Assert.True(WaitFor(() => File.Exists(directory.GetCommunicationLogFilePath)
                && File.ReadAllText(directory.GetCommunicationLogFilePath).Contains("APS1/0/1000/1")
                && File.ReadAllText(directory.GetCommunicationLogFilePath).Contains("WOT7/1")));
        }

        [Fact]
        public void CommunicationLogger_WritesOnAfterTheFileCouldNotBeWritten()
        {
            string fileName = Path.GetTempFileName();
            CommunicationLogger logger = new(fileName);
            // FileShare.None blocks the logger while it tries to write "while locked". The 200 ms
            // sleep gives that attempt time to fail before the lock is released.
            using (new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                logger.Log("while locked");
                Thread.Sleep(200);
            }
            logger.Log("after unlocked");
            // The later line must still reach the file, which shows a failed write does not stop
            // the logger.
            Assert.True(WaitFor(() => File.ReadAllText(fileName).Contains("after unlocked")));
            logger.Stop();
            File.Delete(fileName);
        }
    }
}
