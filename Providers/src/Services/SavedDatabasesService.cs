/*
 * Passes list loads and saves straight to a saved-databases provider, which ProviderFactory
 * creates anew for each call. When no provider can be created, the call returns null or false,
 * with a message naming the SavedDatabasesProvider setting. Otherwise it returns the provider's
 * own result and error.
 */
using System.Collections.Generic;
using Models;
using Providers;

namespace Services
{
    /// <summary>
    /// Loads and saves database lists through the provider named by the SavedDatabasesProvider
    /// setting.
    /// </summary>
    public class SavedDatabasesService
    {
        public List<Database> LoadList(string listName, out string errorMsg)
        {
            var provider = ProviderFactory.CreateSavedDatabasesProvider();
            if (provider == null)
            {
                errorMsg = ProviderError.Format("SavedDatabasesProvider");
                return null;
            }
            return provider.LoadList(listName, out errorMsg);
        }

        public bool SaveList(string listName, List<Database> databases, out string errorMsg)
        {
            var provider = ProviderFactory.CreateSavedDatabasesProvider();
            if (provider == null)
            {
                errorMsg = ProviderError.Format("SavedDatabasesProvider");
                return false;
            }
            return provider.SaveList(listName, databases, out errorMsg);
        }
    }
}
