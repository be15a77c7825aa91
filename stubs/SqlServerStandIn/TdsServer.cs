using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// A stand-in for SQL Server, for machines that have none: not the real server. It speaks as
    /// much TDS 7.4 as Microsoft.Data.SqlClient needs for plain statements, sp_executesql,
    /// transactions and errors, and hands every statement to one SQLite database in memory,
    /// shared by all its connections, one request at a time.
    /// </summary>
    public sealed class TdsServer : IDisposable
    {
        private readonly TcpListener Listener;

        private readonly SqliteConnection Database = new SqliteConnection("Data Source=:memory:");

        /// <summary>
        /// The port it listens on; given 0, the free port that was picked.
        /// </summary>
        public int Port => ((IPEndPoint)Listener.LocalEndpoint).Port;

        public TdsServer(IPAddress Address, int Port)
        {
            Listener = new TcpListener(Address, Port);
            Database.Open();
        }

        public void Start()
        {
            Listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient Client;
                    try
                    {
                        Client = await Listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => new TdsSession(Client, Database).Run());
                }
            });
        }

        public void Dispose()
        {
            Listener.Stop();
            lock (Database)
            {
                Database.Dispose();
            }
        }
    }
}
