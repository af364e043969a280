// Stand-in for the game's server and the plant licence service, run on its own:
// `dotnet run --project stubs/Server -- [PORT] [SEED]` serves on 127.0.0.1 until killed.
using System;
using System.Threading;

namespace StickmenServer {
    public static class Program {
        public static void Main(string[] args) {
            FakeServer server = FakeServer.Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? args[1] : null);
            server.Log = Console.Out;
            Console.WriteLine("Server stand-in: " + server.BaseUrl);
            Console.WriteLine("Plant licence stand-in: " + server.PlantUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
