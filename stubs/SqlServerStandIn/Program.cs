// A stand-in for SQL Server (not the real one): listens on the loopback address and port given,
// e.g. `dotnet run --project stubs/SqlServerStandIn -- 127.0.0.1 14330`, until it is stopped.
using System.Net;
using SqlServerStandIn;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: SqlServerStandIn ADDRESS PORT");
    return 2;
}

using TdsServer Server = new TdsServer(IPAddress.Parse(args[0]), int.Parse(args[1]));
Server.Start();
Console.WriteLine("SQL Server stand-in listening on " + args[0] + "," + Server.Port);
Thread.Sleep(Timeout.Infinite);
return 0;
