// Stands in for an OGC catalog server (CSW 2.0.2): the console entry that serves a data file on
// 127.0.0.1 until the process is ended.  Usage: mono CswServer.exe <datafile> <port>
using System;
using System.Threading;

namespace CswServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length != 2 || !int.TryParse(args[1], out port))
            {
                Console.Error.WriteLine("usage: CswServer.exe <datafile> <port>   (port 0 takes a free one)");
                return 2;
            }

            CatalogServer server = new CatalogServer(args[0]);
            server.Start(port);
            Console.WriteLine("Catalog server at {0} serving {1}", server.BaseUrl, args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
