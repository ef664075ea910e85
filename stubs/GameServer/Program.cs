// Entry point of the game server stand-in: serves on 127.0.0.1 at the port from the arguments, GAME_SERVER_PORT, or 8011.
using System;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port;
            if (!int.TryParse(setting, out port)) port = 8011;
            Server server = new Server { Verbose = true };
            server.Start(port);
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + server.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
