/*
 * Exposes SQL Server as a plug-in through the MEF-exported ISQPlugin contract, identified by a
 * fixed GUID. It supplies the UI objects for editing a database and server details, checks that a
 * Server's settings are complete, and lists a server's databases by calling sp_Databases against
 * master. Queries are classified as SELECT or OTHER and passed to MSSQL_Driver, which opens a
 * fresh connection per call; each outcome is wrapped in a QueryResult tagged with the database's
 * id.
 */
namespace SQLProviders
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Data;
    using System.Linq;

    using Models;
    using Models.Extensions;

    using SQLProviders.UI;


    using SQPlugin;

    #endregion Usings

    [Export(typeof(ISQPlugin))]
    public class ServerProvider : ISQPlugin
    {
        /// <summary>
        /// Built from the same literal on each read, so every call returns an equal value, which
        /// PlugInID reports as the plug-in's identity.
        /// </summary>
        public static Guid ServerID
        {
            get
            {
                return new Guid("3AE2E579-E986-456D-B28A-9B470500ACB2");
            }
        }

        #region Properties

        public Guid PlugInID
        {
            get { return ServerID; }
        }

        public string PluginName
        {
            get
            {
                return "SQL Server Provider (2000 onwards all editions)";
            }
        }

        #endregion Properties

        #region Methods

        public IEditDatabase GetEditDatabaseUI()
        {
            return new EditDatabase();
        }

        public IServerDetails GetServerDetailsUI()
        {
            return new SQLProviders.UI.ServerDetails();
        }

        /// <summary>
        /// Connects to master with the server's settings and a 30-second timeout, then makes one
        /// Database per row from the first column of the sp_Databases result, each on a new Server
        /// made from the given one. Returns null, not an empty list, when server is null, the query
        /// fails or no rows come back; errorMsg holds the driver's message when the query fails.
        /// </summary>
        public List<Database> GetDatabases(Server server, out string errorMsg)
        {
            List<Database> databaseList = null;

            errorMsg = string.Empty;

            if (server != null)
            {
                var conDb = new Database(server, "master");
                MSSQL_Driver mssqlDriver = new MSSQL_Driver(conDb);
                DataSet dsDbs = mssqlDriver.ExecuteQuery("sp_Databases", out errorMsg, 30);

                if (MSSQL_Driver.CheckDataset(dsDbs))
                {
                    var enumDataBaseList = from db in dsDbs.Tables[0].AsEnumerable()
                                           select new Database(new Server(server), db[0].ToString());

                    databaseList = new List<Database>(enumDataBaseList);
                }
            }
            return databaseList;
        }

        public QueryResult RunQuery(Database database, Query query)
        {
            QueryResult queryResult = null;

            if ((database != null) && (query != null))
            {
                // GetTypeOfQuery only yields SELECT or OTHER, so every non-null database and query
                // pair gets a result.
                Query.QueryType typeOfQuery = GetTypeOfQuery(query);

                MSSQL_Driver driver = new MSSQL_Driver(database);

                string errorMsg;

                // SELECT text runs as a single command with no GO splitting, while OTHER goes
                // through ExecuteSqlWithGo, so GO lines are only split there.
                if (typeOfQuery == Query.QueryType.SELECT)
                {
                    DataSet ds = driver.ExecuteQuery(query.QueryText, out errorMsg, query.TimeOut);
                     
                    // A select that returns no rows still succeeds, with an empty table.
                    if ((ds != null) && (ds.Tables.Count > 0))
                    {
                        queryResult = new QueryResult(ds.Tables[0], database.DatabaseId);
                    }
                    else
                    {
                        queryResult = new QueryResult(null, errorMsg, database.DatabaseId);
                    }
                }
                else if (typeOfQuery == Query.QueryType.OTHER)
                {
                    if (driver.ExecuteSqlWithGo(query.QueryText, out errorMsg, query.TimeOut))
                    {
                        queryResult = new QueryResult("Query succeeded", database.DatabaseId);
                    }
                    else
                    {
                        queryResult = new QueryResult("Query Failed", errorMsg, database.DatabaseId);
                    }
                }
            }
            return queryResult;
        }

        public bool ValidateDatabase(Database database, out string errorMsg)
        {
            // True only when a connection opens with the database's settings; otherwise errorMsg
            // carries the open error.
            MSSQL_Driver driver = new MSSQL_Driver(database);
            return driver.CheckConnection(out errorMsg);
        }

        /// <summary>
        /// Requires a non-null server, a non-blank name and all three connection keys; when
        /// WindowsAuthentication reads false, user name and password must also be non-blank. For
        /// example, WindowsAuthentication false with UserName set and Password blank gives false,
        /// while WindowsAuthentication true accepts blank credentials.
        /// </summary>
        public bool ValidateServer(Server server)
        {
            bool isValid = true;

            if (server != null)
            {
                if (String.IsNullOrWhiteSpace(server.ServerName))
                {
                    isValid = false;
                }

                isValid = isValid && server.ServerConnection.ContainsKey("WindowsAuthentication");
                isValid = isValid && server.ServerConnection.ContainsKey("UserName");
                isValid = isValid && server.ServerConnection.ContainsKey("Password");

                if (isValid)
                {
                    bool isNTAuth = server.ServerConnection.GetBool("WindowsAuthentication", true);

                    if (!isNTAuth)
                    {
                        if (String.IsNullOrWhiteSpace(server.ServerConnection.GetString("UserName", String.Empty))
                            || string.IsNullOrWhiteSpace(server.ServerConnection.GetString("Password", String.Empty)))
                        {
                            isValid = false;
                        }
                    }
                }
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// An explicit SELECT or OTHER is kept; any other value is decided by the text's prefix,
        /// ignoring case. For example, "select * from t" becomes SELECT, but " SELECT 1" with a
        /// leading space or "WITH c AS (...) SELECT ..." becomes OTHER, since the text is not
        /// trimmed.
        /// </summary>
        private Query.QueryType GetTypeOfQuery(Query query)
        {
            Query.QueryType queryType;

            switch (query.TypeOfQuery)
            {
                case Query.QueryType.SELECT:
                case Query.QueryType.OTHER:
                    queryType = query.TypeOfQuery;
                    break;
                default:
                    if (query.QueryText.StartsWith("SELECT", StringComparison.OrdinalIgnoreCase))
                    {
                        queryType = Query.QueryType.SELECT;
                    }
                    else
                    {
                        queryType = Query.QueryType.OTHER;
                    }
                    break;
            }

            return queryType;
        }
        #endregion Methods
    }
}
