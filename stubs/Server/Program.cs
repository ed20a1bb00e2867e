// The stand-in game and management server. Usage: dotnet run --project stubs/Server [port] [data file]
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? Int32.Parse(args[0]) : StandInServer.DefaultPort;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data.json");
            using (var server = new StandInServer(port, data))
            {
                server.Start();
                Console.WriteLine("listening on http://localhost:{0}/ with {1}", port, data);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                stop.Wait();
            }
        }
    }
}
