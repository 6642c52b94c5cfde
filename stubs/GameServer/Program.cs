// Stand-in for the game's server: the console entry. Usage: GameServer [port] [httpPort]
using System;
using System.Threading;

namespace GameServer
{
	static class Program
	{
		static void Main(string[] args)
		{
			var server = new Server();
			server.Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? int.Parse(args[1]) : 0);
			Console.WriteLine("Game server on 127.0.0.1:" + server.Port + ", content at " + server.ContentURL);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
