// Stand-in for the game's server, run as a program: `dotnet run --project stubs/GameServer --
// --port 5001` serves the gateway and the socket on 127.0.0.1 (port 0 picks a free one), prints
// the gateway URL and a line per request, and stops on Ctrl+C.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 5001;
			int i = Array.IndexOf(args, "--port");
			if (i >= 0 && (i + 1 >= args.Length || !int.TryParse(args[i + 1], out port)))
			{
				Console.Error.WriteLine("usage: GameServer [--port N]");
				return 2;
			}

			var server = new Server { Log = Console.WriteLine };
			server.Start(port);
			Console.WriteLine("Game server stand-in: gateway " + server.GatewayUrl + ", socket ws://127.0.0.1:" + server.Port + "/");

			var stop = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.Wait();
			server.Stop();
			return 0;
		}
	}
}
