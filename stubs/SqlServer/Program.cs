// Stand-in for Microsoft SQL Server, for this project's tests and local runs only (not part of the product).
// It listens for TDS 7.4 on 127.0.0.1 and runs what SqlClient sends on SQLite (Microsoft.Data.Sqlite),
// translating only the T-SQL that this project uses (see TSql.cs).
// Arguments: --port N (default 14330), --db FILE (default galtatix.db), --schema FILE (SQL Server schema;
// a database file that does not exist yet is created from it).
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var settings = new Dictionary<string, string> { ["port"] = "14330", ["db"] = "galtatix.db", ["schema"] = "schema.sql" };
            for (int i = 0; i + 1 < args.Length; i += 2)
                settings[args[i].TrimStart('-')] = args[i + 1];

            var engine = new Engine(settings["db"], settings["schema"]);
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(settings["port"]));
            listener.Start();
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{settings["port"]}, database {settings["db"]}");
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => new TdsSession(client, engine).Run()) { IsBackground = true }.Start();
            }
        }
    }
}
