// ObviTia の例: コントローラーへ接続し、コマンドを送って応答を表示する。
//   dotnet run --project ObviTia.Example -- tcp 127.0.0.1 12321 IDN STR1
//   dotnet run --project ObviTia.Example -- serial /dev/pts/3 115200 IDN STR1
using ObviTia;

if (args.Length < 3)
{
    Console.WriteLine("usage: tcp IPADDRESS PORTNO COMMAND... | serial PORTNAME BAUDRATE COMMAND...");
    return;
}

ObviTia.ObviTia obviTia;
// Any first argument other than "tcp" selects the serial port.
if (args[0] == "tcp")
{
    obviTia = new ObviTia.ObviTia(CommunicationType.TCPIP) { IPAddress = args[1], PortNo = int.Parse(args[2]) };
}
else
{
    obviTia = new ObviTia.ObviTia(CommunicationType.SerialPort) { PortName = args[1], BaudRate = int.Parse(args[2]) };
}

obviTia.Open();
// TCP/IP では接続時に送られる ID を読み捨てる
obviTia.DummyRead();
// Arguments after the third are sent one at a time, and tabs in each reply print as spaces.
foreach (string command in args.Skip(3))
{
    Console.Write(command + " -> " + obviTia.SendAndReceive(command).Replace("\t", " "));
}
obviTia.Close();
