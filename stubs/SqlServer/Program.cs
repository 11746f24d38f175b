// Stand-in for SQL Server (TDS front end, PostgreSQL behind), used because SQL Server can't be had on this machine.
// It listens on 127.0.0.1:PORT, speaks enough TDS 7.4 for Microsoft.Data.SqlClient, and hands every statement,
// rewritten from T-SQL, to PostgreSQL: one PostgreSQL database per SQL Server database, schema dbo.
//
// Start (see start.sh, which also creates and starts a private PostgreSQL cluster):
//   dotnet run --project stubs/SqlServer -- PORT [postgres-connection-string]
// The connection string may also come from TDS_PG (default Host=127.0.0.1;Port=5433;Username=postgres;Password=postgres).
// Its Pooling setting is kept: Pooling=false closes each PostgreSQL connection as soon as it is released.
// TDS_PG_USER / TDS_PG_PASSWORD override the PostgreSQL superuser used to install the catalog views;
// TDS_PG_DEFAULT_USER / TDS_PG_DEFAULT_PASSWORD are used for integrated-security (Windows) logins.
// SQL logins are checked by PostgreSQL itself: the client's user name and password open the PostgreSQL connection.
using System.Net;
using System.Net.Sockets;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : int.Parse(Environment.GetEnvironmentVariable("TDS_PORT") ?? "14330");
        string pg = args.Length > 1 ? args[1]
            : Environment.GetEnvironmentVariable("TDS_PG") ?? "Host=127.0.0.1;Port=5433;Username=postgres;Password=postgres";
        var cfg = new Config(pg);
        Catalog.InstallAll(cfg);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + port);
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, cfg).Run()) { IsBackground = true }.Start();
        }
    }
}
