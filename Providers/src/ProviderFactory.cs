/*
 * Creates providers from configuration. Server plugins come from a MEF scan of the PluginPath
 * directory. The saved-databases, query and user-configuration providers are each loaded by
 * reflection from an assembly path taken from appSettings. All state is static: the plugin
 * sequence is loaded on first use and kept, and each setting is read lazily. Loading failures
 * reach callers as null or false rather than as exceptions.
 */
using Models;
using SQPlugin;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace Providers
{
    public class ProviderFactory
    {
        /// <summary>
        /// Stays null until a plugin load returns a non-null sequence, so a load that found no
        /// directory is attempted again on the next call.
        /// </summary>
        private static IEnumerable<ISQPlugin> m_ServerProviders;
        private static string m_SavedDatabasesProviderAssembly;
        private static string m_UserConfigurationProviderAssembly;
        private static string m_QueryProviderAssembly;
        private static string m_PluginPath;

        public static ISQPlugin CreateServerProvider(Guid serverID)
        {
            ISQPlugin serverProvider = null;

            if (LoadPlugins())
            {
                // Yields null when no plugin has the given ID; if several share an ID, the first
                // in enumeration order is used.
                serverProvider = m_ServerProviders.Where(x => x.PlugInID == serverID).FirstOrDefault();
            }

            return serverProvider;
        }

        public static Dictionary<Guid, string> GetPlugInList()
        {
            Dictionary<Guid, string>  pluginInfo = new Dictionary<Guid, string>();
            
            if (LoadPlugins())
            {
                foreach (ISQPlugin plugIn in m_ServerProviders)
                {
                    // A repeated plugin ID keeps the first plugin's name instead of making
                    // Dictionary.Add throw.
                    if (!pluginInfo.Keys.Contains(plugIn.PlugInID))
                    {
                        pluginInfo.Add(plugIn.PlugInID, plugIn.PluginName);
                    }
                }
            }

            return pluginInfo;
        }

        public static ISavedDatabasesProvider CreateSavedDatabasesProvider()
        {
            // LoadProviderAssembly returns null on any failure, and casting null succeeds, so
            // callers get null rather than an exception.
            return (ISavedDatabasesProvider)LoadProviderAssembly(SavedDatabasesProviderAssembly, typeof(ISavedDatabasesProvider));
        }

        public static IQueryProvider CreateQueryProvider()
        {
            return (IQueryProvider)LoadProviderAssembly(QueryProviderAssembly, typeof(IQueryProvider));
        }
        
        public static IUserConfigurationProvider CreateUserConfigurationProvider()
        {
            return (IUserConfigurationProvider)LoadProviderAssembly(UserConfigurationProviderAssembly, typeof(IUserConfigurationProvider));
        }

        private static string UserConfigurationProviderAssembly
        {
            get
            {
                // Only a non-empty value stays cached; a missing or empty setting is looked up
                // again on every access.
                if (string.IsNullOrEmpty(m_UserConfigurationProviderAssembly))
                {
                    m_UserConfigurationProviderAssembly = ConfigurationManager.AppSettings["UserConfigurationProvider"];
                }

                return m_UserConfigurationProviderAssembly;
            }
        }

        private static string SavedDatabasesProviderAssembly
        {
            get
            {
                if (string.IsNullOrEmpty(m_SavedDatabasesProviderAssembly))
                {
                    m_SavedDatabasesProviderAssembly = ConfigurationManager.AppSettings["SavedDatabasesProvider"];
                }

                return m_SavedDatabasesProviderAssembly;
            }
        }

        private static string QueryProviderAssembly
        {
            get
            {
                if (string.IsNullOrEmpty(m_QueryProviderAssembly))
                {
                    m_QueryProviderAssembly = ConfigurationManager.AppSettings["QueryProvider"];
                }

                return m_QueryProviderAssembly;
            }
        }

        public static string PluginPath
        {
            get
            {
                if (string.IsNullOrEmpty(m_PluginPath))
                {
                    m_PluginPath = ConfigurationManager.AppSettings["PluginPath"];
                }

                return m_PluginPath;
            }
        }

        /// <summary>
        /// Loads the assembly at the given path and creates the first type that implements the
        /// requested interface and has a public parameterless constructor. It returns null when no
        /// type matches.
        /// </summary>
        private static object LoadProviderAssembly(string assemblyPath, Type providerType)
        {
            object objectProvider = null;

            // Any exception is swallowed and turned into null, for example a null or invalid path,
            // an assembly that fails to load, or GetTypes failing to load a type.
            try
            {
                Assembly providerAssembly = Assembly.LoadFrom(assemblyPath);

                if (providerAssembly != null)
                {
                    var providerTypes = providerAssembly.GetTypes().Where(t => t.GetInterfaces().Contains(providerType) && t.GetConstructor(Type.EmptyTypes) != null);

                    Type type = providerTypes.FirstOrDefault();
                    if (type != null)
                    {
                        objectProvider = providerAssembly.CreateInstance(type.FullName); 
                    }
                }
            }
            catch (Exception)
            {
                objectProvider = null;
            }

            return objectProvider;
        }

        private static bool LoadPlugins()
        {
            // The scan runs only while the cache is null. A missing plugin directory leaves it
            // null, which makes this return false and lets callers fall back to null or an empty
            // dictionary.
            if (m_ServerProviders == null)
            {
                PluginLoader pluginLoader = new PluginLoader();
                m_ServerProviders = pluginLoader.LoadServerPlugins(PluginPath);
            }

            return m_ServerProviders != null;
        }
    }
}
