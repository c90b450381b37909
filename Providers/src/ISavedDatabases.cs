/*
 * Declares saving and loading a named list of Database objects, with error text returned through
 * errorMsg.
 */
using System;
using System.Collections.Generic;
using Models;


namespace Providers
{
    public interface ISavedDatabases
    {
        bool SaveList(String listName, List<Database> databases, out String errorMsg);
        List<Database> LoadList(String listName, out String errorMsg);
    }
}
