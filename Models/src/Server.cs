using System;
using System.Collections.Generic;

namespace Models
{
    /// <summary>
    /// A database server: its name, the ID of the server plug-in that reaches it and the plug-in's
    /// own connection settings (for example UserName, Password and WindowsAuthentication).
    /// </summary>
    public class Server : ModelBase
    {
        public Server(string serverName, Guid serverID, Dictionary<string, string> serverConnection)
        {
            ServerName = serverName;
            ServerID = serverID;
            ServerConnection = serverConnection;
        }

        /// <summary>
        /// Copies the server with a connection dictionary of its own, so editing the copy leaves
        /// the original untouched.
        /// </summary>
        public Server(Server server)
            : this(server.ServerName, server.ServerID, new Dictionary<string, string>(server.ServerConnection))
        {
        }

        public string ServerName { get; set; }

        /// <summary>
        /// The ID of the server plug-in; Guid.Empty for servers read from an old list.
        /// </summary>
        public Guid ServerID { get; set; }

        public Dictionary<string, string> ServerConnection { get; set; }

        /// <summary>
        /// Lists and grids that show a database show its server by name.
        /// </summary>
        public override string ToString()
        {
            return ServerName;
        }
    }
}
