/*
 * Contract for saving and loading a named list of Database entries, with failures described
 * through an out message.
 */
using Models;
using System.Collections.Generic;

namespace Providers
{
    public interface ISavedDatabasesProvider
    {
        bool SaveList(string listName, List<Database> databases, out string errorMsg);
        List<Database> LoadList(string listName, out string errorMsg);
    }
}
