/*
 * Declares listing a Server's databases, running a Query on a Database and validating a Database;
 * RunQuery alone returns no errorMsg.
 */
using System;
using System.Collections.Generic;
using Models;

namespace Providers
{
    public interface IServer
    {
        List<Database> GetDatabases(Server server, out String errorMsg);

        QueryResult RunQuery(Database database, Query query);

        bool ValidateDatabase(Database database, out String errorMsg);
    }
}
