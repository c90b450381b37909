/*
 * Wraps one server plug-in, found by ID when the service is built, and forwards database listing,
 * query runs, validation and the plug-in's forms to it. The plug-in is looked up once in the
 * constructor and kept in a readonly field, so a plug-in that appears later is not seen by this
 * instance. Each instance call that reaches the plug-in first checks IsConnected. Without a
 * plug-in, it answers with null, false or a failed QueryResult carrying the same message, which
 * names the ID and the plug-in folder.
 */
using System;
using System.Collections.Generic;
using Models;
using Providers;
using SQPlugin;

namespace Services
{
    /// <summary>
    /// Reaches the server plug-in with the given ID. When no such plug-in is found, IsConnected
    /// is false and every call fails with an error saying so.
    /// </summary>
    public class ServersService
    {
        private readonly Guid m_PluginID;
        private readonly ISQPlugin m_ServerProvider;

        public ServersService(Guid pluginID)
        {
            m_PluginID = pluginID;
            m_ServerProvider = ProviderFactory.CreateServerProvider(pluginID);
        }

        public bool IsConnected
        {
            get { return m_ServerProvider != null; }
        }

        public static Dictionary<Guid, string> GetServerPluginList()
        {
            return ProviderFactory.GetPlugInList();
        }

        public List<Database> GetDatabases(Server server, out string errorMsg)
        {
            if (!IsConnected)
            {
                errorMsg = NoPluginError;
                return null;
            }
            return m_ServerProvider.GetDatabases(server, out errorMsg);
        }

        public QueryResult RunQuery(Database database, Query query)
        {
            // Without a plug-in this still returns a failed QueryResult tagged with the database's
            // ID rather than null, so callers can handle it like any other failure.
            return IsConnected ? m_ServerProvider.RunQuery(database, query) : new QueryResult(null, NoPluginError, database.DatabaseId);
        }

        public bool ValidateDatabase(Database database, out string errorMsg)
        {
            if (!IsConnected)
            {
                errorMsg = NoPluginError;
                return false;
            }
            return m_ServerProvider.ValidateDatabase(database, out errorMsg);
        }

        public bool ValidateServer(Server server)
        {
            // This call has no error text, so a missing plug-in simply gives false.
            return IsConnected && m_ServerProvider.ValidateServer(server);
        }

        /// <summary>
        /// Null when the plug-in is missing.
        /// </summary>
        public IEditDatabase GetEditDatabaseUI()
        {
            return IsConnected ? m_ServerProvider.GetEditDatabaseUI() : null;
        }

        /// <summary>
        /// Null when the plug-in is missing.
        /// </summary>
        public IServerDetails GetServerDetailsUI()
        {
            return IsConnected ? m_ServerProvider.GetServerDetailsUI() : null;
        }

        private string NoPluginError
        {
            get { return string.Format("No plug in with ID \"{0}\" can be loaded from \"{1}\"", m_PluginID, ProviderFactory.PluginPath); }
        }
    }
}
