// ARIES / CRUX-D コントローラーのスタンドイン (stand-in) を起動する。
//   dotnet run --project stubs/KosmosController -- --tcp 12321 --serial
using KosmosController;

Controller controller = new();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--tcp" && i + 1 < args.Length)
    {
        Console.WriteLine("TCP/IP: 127.0.0.1:" + controller.StartTcp(int.Parse(args[++i])));
    }
    else if (args[i] == "--serial")
    {
        Console.WriteLine("RS-232C: " + controller.StartSerial());
    }
}
if (args.Length == 0)
{
    Console.WriteLine("usage: KosmosController [--tcp PORT] [--serial]");
    return;
}
Console.WriteLine("Ctrl+C to stop");
Thread.Sleep(Timeout.Infinite);
