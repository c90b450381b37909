// Stand-in for SQL Server: listens on loopback and serves each connection with a TdsSession.
// Each database is a SQLite file <name>.db in the data folder; master is always there.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class StandInServer : IDisposable
    {
        private readonly ConcurrentDictionary<TcpClient, bool> m_Clients = new ConcurrentDictionary<TcpClient, bool>();
        private TcpListener m_Listener;

        public StandInServer(string dataFolder, string userName, string password)
        {
            DataFolder = Path.GetFullPath(dataFolder);
            UserName = userName;
            Password = password;
            CreateDatabase("master");
        }

        public string DataFolder { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public int Port { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1 at the port, or at a free one when it is 0.
        /// </summary>
        public void Start(int port)
        {
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            Task.Run(AcceptClients);
        }

        public string[] DatabaseNames()
        {
            // Databases are simply the .db files on disk, so a file copied into the folder is a
            // database at once; SQL Server would need it attached.
            return Directory.GetFiles(DataFolder, "*.db").Select(Path.GetFileNameWithoutExtension).OrderBy(name => name, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// Null when no database has that name.
        /// </summary>
        public SqliteConnection OpenDatabase(string name)
        {
            var match = DatabaseNames().FirstOrDefault(existing => string.Equals(existing, name, StringComparison.OrdinalIgnoreCase));
            if (match == null)
            {
                return null;
            }
            var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DatabasePath(match), Mode = SqliteOpenMode.ReadWrite, Pooling = false }.ToString());
            connection.Open();
            return connection;
        }

        public void CreateDatabase(string name)
        {
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.Contains('\\'))
            {
                throw new ArgumentException(string.Format("\"{0}\" is not a valid database name.", name));
            }
            Directory.CreateDirectory(DataFolder);
            // For a name that already exists, this just opens the existing file and succeeds,
            // whereas SQL Server's CREATE DATABASE fails on an existing name.
            using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DatabasePath(name), Pooling = false }.ToString()))
            {
                connection.Open();
            }
        }

        public void Dispose()
        {
            m_Listener?.Stop();
            foreach (var client in m_Clients.Keys)
            {
                client.Close();
            }
        }

        private string DatabasePath(string name)
        {
            return Path.Combine(DataFolder, name + ".db");
        }

        private async Task AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await m_Listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                m_Clients[client] = true;
                _ = Task.Run(() =>
                {
                    using (client)
                    {
                        new TdsSession(this, client.GetStream()).Run();
                    }
                    m_Clients.TryRemove(client, out _);
                });
            }
        }
    }
}
