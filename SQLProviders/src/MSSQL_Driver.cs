/*
 * Wraps ADO.NET access to one SQL Server database behind a stored connection string, built either
 * from a ready string or from a Database's server name, catalog and connection settings. Each
 * public call opens its own SqlConnection, does its work, closes the connection again, and reports
 * failure through an out error message instead of throwing. ExecuteSqlWithGo splits a script on GO
 * lines and hands single-batch text to ExecuteSql, while multi-batch text runs in one transaction;
 * CheckDataset tests a query's result for rows.
 */
namespace SQLProviders
{
    #region Usings

    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Text.RegularExpressions;

    using Models;
    using Models.Extensions;

    #endregion Usings

    internal class MSSQL_Driver
    {
        #region Fields

        /// <summary>
        /// Set once in a constructor and reused by every call; it stays null when the Database
        /// constructor is given null.
        /// </summary>
        private readonly string m_ConnectionString;

        #endregion Fields

        #region Constructors

        public MSSQL_Driver(string connString)
        {
            m_ConnectionString = connString;
        }

        public MSSQL_Driver(Database database)
        {
            if (database != null)
            {
                SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
                connectionString.DataSource = database.DatabaseServer.ServerName;

                // Settings are read by key from the server's connection dictionary, passing true
                // and empty strings as the second arguments; user ID and password are written even
                // when integrated security is on.
                connectionString.IntegratedSecurity = database.DatabaseServer.ServerConnection.GetBool("WindowsAuthentication", true);
                connectionString.InitialCatalog = database.DatabaseName;
                connectionString.UserID = database.DatabaseServer.ServerConnection.GetString("UserName", string.Empty);
                connectionString.Password = database.DatabaseServer.ServerConnection.GetString("Password", string.Empty);

                m_ConnectionString = connectionString.ConnectionString;
            }
        }

        #endregion Constructors

        #region Methods

        #region Public Methods

        public bool CheckConnection(out string errorMsg)
        {
            bool success = true;

            errorMsg = string.Empty;

            SqlConnection conn = new SqlConnection(m_ConnectionString);

            try
            {
                conn.Open();
            }
            catch (Exception ex)
            {
                success = false;
                errorMsg = ex.Message;
            }
            finally
            {
                conn.Close();
            }
            return success;
        }

        /// <summary>
        /// Fills a DataSet named Results with the command's result sets, using timeout in seconds.
        /// The return is null when opening or building the command fails, but if Fill itself
        /// throws, the already created DataSet comes back with a non-empty errorMsg, so a non-null
        /// return alone does not mean success.
        /// </summary>
        public DataSet ExecuteQuery(string sql, out string errorMsg, int timeout)
        {
            DataSet queryResult = null;
            errorMsg = string.Empty;

            SqlConnection conn = new SqlConnection(m_ConnectionString);

            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                command.CommandTimeout = timeout;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                queryResult = new DataSet("Results");
                adapter.Fill(queryResult);
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                {
                    conn.Close();
                }
            }
            return queryResult;
        }

        /// <summary>
        /// Runs the text as one non-query command with no transaction; false carries the exception
        /// message.
        /// </summary>
        public bool ExecuteSql(string sql, out string errorMsg, int timeout)
        {
            SqlConnection conn = new SqlConnection(m_ConnectionString);

            errorMsg = string.Empty;

            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand(sql, conn);
                command.CommandTimeout = timeout;
                command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
                return false;
            }
            finally
            {
                if (conn.State != ConnectionState.Closed)
                    conn.Close();
            }
        }

        public bool ExecuteSqlWithGo(string sql, out string errorMsg, int timeout)
        {
            bool success = true;
            errorMsg = string.Empty;

            // Matches a line holding only GO, in any case, with optional surrounding whitespace;
            // Multiline lets ^ and $ match at each line. For example, CREATE TABLE t(a int), a GO
            // line, then INSERT ... splits into two batches, and a trailing GO line leaves a final
            // empty string.
            Regex regex = new Regex(@"^\s*GO\s*$",
                RegexOptions.Multiline |
                RegexOptions.IgnoreCase);

            string[] splitSql = regex.Split(sql);

            // One element means no GO line was found, so the text goes to ExecuteSql unchanged and
            // without a transaction.
            if (splitSql.GetUpperBound(0) == 0)
            {
                success = ExecuteSql(sql, out errorMsg, timeout);
            }
            else
            {
                // The batches share this connection so they can run in one transaction; if Open
                // fails, its message is returned and nothing is executed.
                SqlConnection conn = new SqlConnection(m_ConnectionString);
                bool connOpenOk;

                try
                {
                    conn.Open();
                    connOpenOk = true;
                }
                catch (Exception ex)
                {
                    errorMsg = ex.Message;
                    connOpenOk = false;
                    success = false;
                }

                if (connOpenOk)
                {
                    SqlTransaction trans = conn.BeginTransaction();
                    SqlCommand command = new SqlCommand
                    { Connection = conn, CommandTimeout = timeout, Transaction = trans };

                    // Batches run in order; the first failure records its message, rolls back
                    // everything done so far and stops the loop, so no commit is attempted.
                    foreach (string batch in splitSql)
                    {
                        // Skips empty pieces such as the one left after a trailing GO; pieces
                        // holding only whitespace are still sent.
                        if (batch.Length > 0)
                        {
                            try
                            {
                                command.CommandText = batch;
                                command.ExecuteNonQuery();
                            }
                            catch (Exception ex)
                            {
                                errorMsg = ex.Message;
                                try
                                {
                                    trans.Rollback();
                                }
                                catch (Exception)
                                {
                                    // The server may already have ended the transaction; the
                                    // batch's error is the one reported.
                                }
                                success = false;
                                break;
                            }
                        }
                    }
                    if (success)
                    {
                        try
                        {
                            trans.Commit();
                        }
                        catch (Exception ex)
                        {
                            errorMsg = ex.Message;
                            success = false;
                        }
                    }
                }
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return success;
        }

        /// <summary>
        /// True only for a non-null DataSet whose first table has at least one row; an empty table
        /// or no tables gives false.
        /// </summary>
        public static bool CheckDataset(DataSet dsToCheck)
        {
            bool result = false;

            if ((dsToCheck != null) && (dsToCheck.Tables.Count > 0) && (dsToCheck.Tables[0].Rows.Count > 0))
            {
                result = true;
            }
            return result;
        }

        #endregion Public Methods

        #endregion Methods
    }
}
