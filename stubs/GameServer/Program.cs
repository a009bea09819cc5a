// Stand-in for the game's server: `dotnet run --project stubs/GameServer -- <port>` listens on 127.0.0.1:<port> (default 8080).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
			using (Server.Start(port))
			{
				Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + " (Ctrl+C stops it)");
				stop.WaitOne();
			}
		}
	}
}
