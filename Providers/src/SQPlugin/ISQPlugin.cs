using System;
using Models;
using Providers;

namespace SQPlugin
{
    /// <summary>
    /// A server plug-in, exported through MEF from an assembly in the PluginPath folder.
    /// </summary>
    public interface ISQPlugin : IServer
    {
        Guid PlugInID { get; }
        string PluginName { get; }

        /// <summary>
        /// The plug-in's own editor for a database's connection settings.
        /// </summary>
        IEditDatabase GetEditDatabaseUI();

        /// <summary>
        /// The plug-in's own form for a new server's details.
        /// </summary>
        IServerDetails GetServerDetailsUI();

        bool ValidateServer(Server server);
    }
}
