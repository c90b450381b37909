// Stand-in for SQL Server, for trying SuperQuery's SQL Server plug-in where no SQL Server can be had.
// Usage: dotnet run --project stubs/SqlServerStandIn -- --password SECRET [--user sa] [--port 0] [--data DIR]
using System;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string user = "sa", password = null, data = "standin-data";
            // Port 0 lets the system pick a free port, which is printed, unlike SQL Server's fixed
            // default of 1433.
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--user": user = args[i + 1]; break;
                    case "--password": password = args[i + 1]; break;
                    case "--data": data = args[i + 1]; break;
                    case "--port": port = int.Parse(args[i + 1]); break;
                }
            }
            if (string.IsNullOrEmpty(password))
            {
                Console.Error.WriteLine("Usage: SqlServerStandIn --password SECRET [--user sa] [--port 0] [--data DIR]");
                return 2;
            }

            using (var server = new StandInServer(data, user, password))
            {
                server.Start(port);
                Console.WriteLine("SQL Server stand-in listening on 127.0.0.1,{0} (data in {1}); Ctrl+C stops it.", server.Port, server.DataFolder);
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
