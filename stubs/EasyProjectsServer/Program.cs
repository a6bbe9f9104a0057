// Stands in for the Easy Projects web service: starts EasyProjectsServer on http://127.0.0.1:{port}/.
using System;
using System.IO;

namespace EasyProjectsStandIn
{
    public static class Program
    {
        /// <summary>Arguments: port [seed file]; the seed file defaults to sample-data.xml beside the program.</summary>
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: EasyProjectsServer.exe <port> [seed file]");
                return 2;
            }
            var seedFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample-data.xml");
            using (var server = new EasyProjectsServer(port, seedFile))
            {
                server.Start();
                Console.WriteLine("Easy Projects stand-in at {0} (seed {1}). Press Enter to stop.", server.Root, seedFile);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
