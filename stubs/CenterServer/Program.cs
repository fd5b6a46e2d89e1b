// Stand-in for the central data-exchange web interface: the console program that serves it.
using System;
using System.Threading;

namespace CenterServer
{
    public static class Program
    {
        /// <summary>
        /// Arguments: port, data folder, and the download's page size (100 when not given).
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: mono CenterServer.exe PORT DATA_FOLDER [PAGE_SIZE]");
                Environment.Exit(2);
            }
            Server server = new Server(int.Parse(args[0]), args[1], args.Length > 2 ? int.Parse(args[2]) : 100);
            server.Start();
            Console.WriteLine("center stand-in on http://127.0.0.1:" + args[0] + " over " + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
