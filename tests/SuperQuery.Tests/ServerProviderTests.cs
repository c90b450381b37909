/*
 * Calls ServerProvider directly against the server started by StandInFixture, covering how it
 * lists a server's databases, runs SELECT and OTHER queries, and validates databases and server
 * details. Run builds each query with a timeout of 30 against a database on the fixture's server.
 * The fixture is shared through the App collection, so tables created here persist on that server
 * for the rest of the session.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Models;
using SQLProviders;
using Xunit;

namespace SuperQuery.Tests
{
    /// <summary>
    /// The SQL Server plug-in against the SQL Server stand-in.
    /// </summary>
    public class ServerProviderTests : AppTest
    {
        private readonly ServerProvider m_Provider = new ServerProvider();

        public ServerProviderTests(StandInFixture standIn) : base(standIn) { }

        /// <summary>
        /// Builds the database with the fixture's password, so only the SQL and its type vary
        /// between calls.
        /// </summary>
        private QueryResult Run(string database, string sql, Query.QueryType type)
        {
            return m_Provider.RunQuery(StandIn.Db(database), new Query(sql, type, 30));
        }

        [Fact]
        public void ListsTheServersDatabases_OrRefusesAWrongPassword()
        {
            string error;
            var databases = m_Provider.GetDatabases(StandIn.SqlServer(), out error);

            // Success leaves error as an empty string, not null.
            Assert.Equal("", error);
            // The list holds master as well as the two databases the fixture created, and each
            // entry carries the given server's name.
            Assert.Equal(new[] { "master", "Sales", "Stock" }, databases.Select(db => db.DatabaseName));
            Assert.All(databases, db => Assert.Equal(StandIn.SqlServer().ServerName, db.DatabaseServer.ServerName));

            // A refused login returns null rather than an empty list, and puts the server's
            // message in error.
            Assert.Null(m_Provider.GetDatabases(StandIn.SqlServer("wrong"), out error));
            Assert.Contains("Login failed for user 'sa'", error);
        }

        [Fact]
        public void ASelectGivesItsRows_AnEmptyOneNoRows_ABadOneFailsWithTheServersMessage()
        {
            // An OTHER query creates and fills the table. Its second row has NULLs in two columns.
            Assert.True(Run("Stock", "CREATE TABLE Items (Id INTEGER, Name TEXT, Price REAL); INSERT INTO Items VALUES (1, 'Bolt', 0.25), (2, NULL, NULL)", Query.QueryType.OTHER).QuerySucceeded);

            var result = Run("Stock", "SELECT Id, Name, Price FROM Items ORDER BY Id", Query.QueryType.SELECT);
            var table = Assert.IsType<DataTable>(result.Result);
            Assert.True(result.QuerySucceeded);
            // INTEGER comes back as long and REAL as double, while NULLs come back as
            // DBNull.Value.
            Assert.Equal(new object[] { 1L, "Bolt", 0.25 }, table.Rows[0].ItemArray);
            Assert.Equal(new object[] { 2L, System.DBNull.Value, System.DBNull.Value }, table.Rows[1].ItemArray);

            var empty = Run("Stock", "SELECT * FROM Items WHERE Id > 5", Query.QueryType.SELECT);
            Assert.True(empty.QuerySucceeded);
            Assert.Empty(Assert.IsType<DataTable>(empty.Result).Rows);

            // A failed SELECT keeps the server's own text in ErrorMessage.
            var bad = Run("Stock", "SELECT * FROM Nowhere", Query.QueryType.SELECT);
            Assert.False(bad.QuerySucceeded);
            Assert.Contains("no such table: Nowhere", bad.ErrorMessage);
        }

        [Fact]
        public void OtherStatementsSplitAtGoRunInOneTransaction_AFailingBatchRollsAllBack()
        {
            // The GO separators are lower case or padded with spaces, and they still split the
            // batches.
            var done = Run("Sales", "CREATE TABLE Orders (Id INTEGER)\ngo\nINSERT INTO Orders VALUES (1)\n  GO  \nINSERT INTO Orders VALUES (2)", Query.QueryType.OTHER);
            Assert.True(done.QuerySucceeded, done.ErrorMessage);
            // A successful OTHER query gives the text "Query succeeded" as its Result, not a
            // table.
            Assert.Equal("Query succeeded", done.Result);

            // The second of three batches fails. The later read of Orders shows that row 3, from
            // the first batch, was not kept either.
            var failed = Run("Sales", "INSERT INTO Orders VALUES (3)\nGO\nINSERT INTO Missing VALUES (4)\nGO\nINSERT INTO Orders VALUES (5)", Query.QueryType.OTHER);
            Assert.False(failed.QuerySucceeded);
            Assert.Contains("no such table: Missing", failed.ErrorMessage);

            var refused = m_Provider.RunQuery(StandIn.Db("Sales", "wrong"), new Query("SELECT 1\nGO\nSELECT 2", Query.QueryType.OTHER, 30));
            Assert.False(refused.QuerySucceeded);
            Assert.Contains("Login failed for user 'sa'", refused.ErrorMessage);

            var ids = (DataTable)Run("Sales", "SELECT Id FROM Orders ORDER BY Id", Query.QueryType.SELECT).Result;
            Assert.Equal(new object[] { 1L, 2L }, ids.Rows.Cast<DataRow>().Select(row => row[0]));

            // A COMMIT in a batch of its own fails the whole query with a "cannot commit" message.
            var commitFailed = Run("Sales", "CREATE TABLE Lines (Id INTEGER)\nGO\nCOMMIT", Query.QueryType.OTHER);
            Assert.False(commitFailed.QuerySucceeded);
            Assert.Contains("cannot commit", commitFailed.ErrorMessage);
        }

        [Fact]
        public void ValidatesADatabase_RefusingAMissingOneAndAWrongPassword()
        {
            string error;
            Assert.True(m_Provider.ValidateDatabase(StandIn.Db("Sales"), out error), error);
            // A missing database and a wrong password are both refused, each with its own message
            // in error.
            Assert.False(m_Provider.ValidateDatabase(StandIn.Db("Nowhere"), out error));
            Assert.Contains("Cannot open database \"Nowhere\"", error);
            Assert.False(m_Provider.ValidateDatabase(StandIn.Db("Sales", "wrong"), out error));
            Assert.Contains("Login failed", error);
        }

        [Fact]
        public void ValidatesAServersDetails()
        {
            Server Details(string name, Dictionary<string, string> connection) { return new Server(name, ServerProvider.ServerID, connection); }
            // Windows authentication, with the UserName and Password keys present but null.
            var windows = new Dictionary<string, string> { { "UserName", null }, { "Password", null }, { "WindowsAuthentication", "True" } };

            Assert.True(m_Provider.ValidateServer(StandIn.SqlServer()));
            Assert.True(m_Provider.ValidateServer(Details("srv", windows)));
            Assert.False(m_Provider.ValidateServer(null));
            // A blank server name is refused.
            Assert.False(m_Provider.ValidateServer(Details(" ", windows)));
            // Windows authentication alone, without UserName and Password keys, is refused.
            Assert.False(m_Provider.ValidateServer(Details("srv", new Dictionary<string, string> { { "WindowsAuthentication", "True" } })));
            // A SQL login with an empty password is refused.
            Assert.False(m_Provider.ValidateServer(Details("srv", new Dictionary<string, string> { { "UserName", "sa" }, { "Password", "" }, { "WindowsAuthentication", "False" } })));
        }
    }
}
