/*
 * Drives QueryTabPresenter through a QueryView double and the ViewFactory from AppTest, checking
 * each toolbar command and dialog by reading back the view's properties and the factory's recorded
 * errors. Each test first fills the tab with List, then calls presenter methods and asserts on the
 * Result and Selected values of the same Database objects. A run is not finished when RunQueryAll
 * returns, since EditorEnabled is still false, so tests that start one wait with WaitForTheRun.
 * Dialog commands reach the wizard and dialog presenters only through the Factory delegates, which
 * each test sets before calling the command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Models;
using Presenters;
using SQLProviders;
using Xunit;

namespace SuperQuery.Tests
{
    /// <summary>
    /// A query tab's toolbars and dialogs, through QueryTabPresenter as QueryTab joins it.
    /// </summary>
    public class QueryTabPresenterTests : AppTest
    {
        /// <summary>
        /// The one view that the presenter writes to and the asserts read from, so its properties
        /// are how a test sees what the presenter did.
        /// </summary>
        private readonly QueryView m_Tab = new QueryView();
        private readonly QueryTabPresenter m_Presenter;

        /// <summary>
        /// PopulateAvailablePlugins fills m_Tab.AvailablePlugins, whose keys the add-databases test
        /// checks. The default query is a SELECT with a timeout of 30, whose single column One the
        /// run test reads back.
        /// </summary>
        public QueryTabPresenterTests(StandInFixture standIn) : base(standIn)
        {
            m_Presenter = new QueryTabPresenter(m_Tab, new MainWindowPresenter(new MainWindowView()));
            m_Presenter.PopulateAvailablePlugins();
            m_Tab.LoadedQuery = new Query("SELECT 1 AS One", Query.QueryType.SELECT, 30);
        }

        /// <summary>
        /// Sets DatabaseList and DisplayedDatabases to the same new list, so the filter test can
        /// check with Assert.Same that removing filters restores that exact object. It returns the
        /// list so tests can index the Database objects that the presenter updates.
        /// </summary>
        private List<Database> List(params Database[] databases)
        {
            m_Tab.DatabaseList = m_Tab.DisplayedDatabases = databases.ToList();
            return m_Tab.DatabaseList;
        }

        /// <summary>
        /// A database on a server whose ID is a fresh Guid that matches no loaded plug-in, so runs
        /// and listings against it fail with the "No plug in with ID" message.
        /// </summary>
        private static Database Lost()
        {
            return new Database(new Server("elsewhere", Guid.NewGuid(), new Dictionary<string, string>()), "Lost");
        }

        /// <summary>
        /// Gives a finished result without running anything. Success holds an empty DataTable,
        /// while failure holds no table and the text failed.
        /// </summary>
        private static QueryResult Result(bool succeeded)
        {
            return succeeded ? new QueryResult(new DataTable(), Guid.Empty) : new QueryResult(null, "failed", Guid.Empty);
        }

        /// <summary>
        /// Treats the presenter turning the editor back on as the end of a run, and fails the test
        /// rather than hanging if that takes over 60 seconds.
        /// </summary>
        private void WaitForTheRun()
        {
            Assert.True(SpinWait.SpinUntil(() => m_Tab.EditorEnabled, TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void RunAllRunsTheQueryOnEveryDisplayedDatabase()
        {
            // Three cases in one run: a good login, a wrong password, and a database whose plug-in
            // can't be found. Each one gets its own Result.
            var list = List(StandIn.Db("Sales"), StandIn.Db("Stock", "wrong"), Lost());
            m_Presenter.RunQueryAll();
            // RunQueryAll has returned but the run is still going, so the editor is off.
            Assert.False(m_Tab.EditorEnabled);
            WaitForTheRun();

            // The column value comes back as a long (1L), not an int.
            Assert.Equal(1L, ((DataTable)list[0].Result.Result).Rows[0]["One"]);
            Assert.False(list[1].Result.QuerySucceeded);
            Assert.Contains("Login failed", list[1].Result.ErrorMessage);
            Assert.False(list[2].Result.QuerySucceeded);
            Assert.Equal(string.Format("No plug in with ID \"{0}\" can be loaded for this database. Query aborted", list[2].DatabaseServer.ServerID), list[2].Result.ErrorMessage);

            // An OTHER query with a timeout of -1. The run still ends, shows exactly one error
            // containing CommandTimeout, and leaves the status at Ready.
            m_Tab.LoadedQuery = new Query("SELECT 1\nGO\nSELECT 2", Query.QueryType.OTHER, -1);
            m_Presenter.RunQueryAll();
            WaitForTheRun();
            Assert.Contains("CommandTimeout", Assert.Single(Factory.Errors));
            Assert.Equal("Ready", m_Tab.Status);
        }

        [Fact]
        public void RunSelectedRunsOnlyOnTheTickedDatabases_AndNothingRunsWithoutQueryText()
        {
            var list = List(StandIn.Db("Sales"), StandIn.Db("Stock"));
            // Only the ticked database runs, and the unticked one keeps a null Result.
            list[1].Selected = true;
            m_Presenter.RunQuerySelected();
            WaitForTheRun();
            Assert.Null(list[0].Result);
            Assert.True(list[1].Result.QuerySucceeded);

            // With empty query text, RunQueryAll returns with the editor still enabled and no
            // database run, so there is nothing to wait for.
            m_Tab.LoadedQuery.QueryText = "";
            m_Presenter.RunQueryAll();
            Assert.True(m_Tab.EditorEnabled);
            Assert.Null(list[0].Result);
        }

        [Fact]
        public void StopEndsTheRunAfterTheCurrentDatabase()
        {
            var list = List(StandIn.Db("Sales"), StandIn.Db("Stock"));
            // StopQuery straight after RunQueryAll lets the first database finish, while the
            // second is never started, as the Result checks show.
            m_Presenter.RunQueryAll();
            m_Presenter.StopQuery();
            WaitForTheRun();
            Assert.True(list[0].Result.QuerySucceeded);
            Assert.Null(list[1].Result);
        }

        [Fact]
        public void SelectAllSuccessesFailuresInvertAndToggle()
        {
            // Sales succeeded, Stock failed and Lost never ran (its Result is null). That third
            // case shows how each command treats a database with no result.
            var list = List(StandIn.Db("Sales"), StandIn.Db("Stock"), Lost());
            list[0].Result = Result(true);
            list[1].Result = Result(false);
            bool[] Ticks() { return list.Select(db => db.Selected).ToArray(); }

            m_Presenter.SelectAll();
            Assert.Equal(new[] { true, true, true }, Ticks());
            // SelectSuccess ticks only successes and unticks the rest, including the database that
            // never ran.
            m_Presenter.SelectSuccess();
            Assert.Equal(new[] { true, false, false }, Ticks());
            m_Presenter.SelectFailure();
            Assert.Equal(new[] { false, true, false }, Ticks());
            // InvertSelection flips every tick, so the database that never ran becomes ticked.
            m_Presenter.InvertSelection();
            Assert.Equal(new[] { true, false, true }, Ticks());
            m_Tab.SelectedDatabase = list[2];
            // Toggle acts on SelectedDatabase alone, so list[2] goes from ticked to unticked.
            m_Presenter.ToggleSelectedDatabase();
            Assert.Equal(new[] { true, false, false }, Ticks());
        }

        [Fact]
        public void FiltersCombineByNameServerSuccessAndPlugIn_RemovingThemShowsAll()
        {
            var list = List(StandIn.Db("Sales"), StandIn.Db("Stock"), Lost());
            list[0].Result = Result(true);
            list[1].Result = Result(false);
            string[] Shown() { return m_Tab.DisplayedDatabases.Select(db => db.DatabaseName).ToArray(); }

            // The name filter "S" keeps Sales and Stock. Next, "elsewhere" matches no database
            // name but does match Lost's server name, so the filter text is also tested against
            // server names.
            m_Tab.DatabaseNameFilter = "S";
            m_Presenter.ApplyDBListFilter();
            Assert.Equal(new[] { "Sales", "Stock" }, Shown());
            Assert.True(m_Tab.FilterApplied);

            m_Tab.DatabaseNameFilter = "elsewhere";
            m_Presenter.ApplyDBListFilter();
            Assert.Equal(new[] { "Lost" }, Shown());

            m_Tab.DatabaseNameFilter = "S";
            // Filters combine: "S" together with the success filter leaves only Sales, since Stock
            // failed.
            m_Tab.SuccessfullQueryFilter = true;
            m_Presenter.ApplyDBListFilter();
            Assert.Equal(new[] { "Sales" }, Shown());

            m_Tab.DatabaseNameFilter = "";
            m_Tab.SuccessfullQueryFilter = false;
            // With an empty name filter, the plug-in filter keeps only databases whose server ID
            // is ServerProvider.ServerID, which drops Lost and its random ID.
            m_Tab.SelectedPluginID = ServerProvider.ServerID;
            m_Presenter.ApplyDBListFilter();
            Assert.Equal(new[] { "Sales", "Stock" }, Shown());

            // Removing the filters puts back the list object from List, clears FilterApplied and
            // resets the plug-in choice to Guid.Empty.
            m_Presenter.RemoveDBListFilter();
            Assert.Same(list, m_Tab.DisplayedDatabases);
            Assert.False(m_Tab.FilterApplied);
            Assert.Equal(Guid.Empty, m_Tab.SelectedPluginID);
        }

        [Fact]
        public void TheAddDatabasesWizardAddsTheTickedDatabasesOfTheServerNotYetListed()
        {
            List(StandIn.Db("Sales"));
            // Guid.Empty comes first among the available plug-ins, ahead of the SQL Server
            // plug-in's ID.
            Assert.Equal(new[] { Guid.Empty, ServerProvider.ServerID }, m_Tab.AvailablePlugins.Keys);
            // AddDatabases hands control to this delegate, which plays the wizard's pages in
            // order: pick a plug-in, enter server details, tick databases, then push them into the
            // tab.
            Factory.AddDialog = tab =>
            {
                var wizard = new DialogView();
                var addDatabases = new AddDatabasesPresenter(wizard, tab);

                var pluginPage = new DialogView();
                var selectPlugin = new SelectServerPluginPresenter(pluginPage);
                selectPlugin.LoadPlugins();
                Assert.Equal(new ServerProvider().PluginName, pluginPage.AvailableServerPlugins[ServerProvider.ServerID]);
                // Validate fails while no plug-in is chosen, which adds the first message checked
                // in Factory.Errors at the end.
                Assert.False(selectPlugin.Validate());
                pluginPage.SelectedServerPluginID = ServerProvider.ServerID;
                Assert.True(selectPlugin.Validate());

                var detailsPage = new DialogView { ServerPluginID = pluginPage.SelectedServerPluginID };
                var serverDetails = new ServerDetailsPresenter(detailsPage);
                // The details control comes from StandInPlugin, so it casts to ServerDetailsUI. An
                // empty password fails validation and adds the second error.
                var form = (ServerDetailsUI)serverDetails.UserInterface;
                form.Entered = StandIn.SqlServer("");
                Assert.False(serverDetails.ValidateServer());
                form.Entered = StandIn.SqlServer();
                Assert.True(serverDetails.ValidateServer());

                var databasesPage = new DialogView();
                // wizard.ExistingDatabases is what SetupWizard stored on the wizard view. The
                // listing then shows master and Stock but not Sales, which the tab already holds.
                var selectDatabases = new SelectDatabasesPresenter(databasesPage, wizard.ExistingDatabases);
                selectDatabases.LoadAvailableDatabases(serverDetails.GetData());
                Assert.Equal(new[] { "master", "Stock" }, databasesPage.AvailableDatabases.Select(db => db.DatabaseName));
                // Ticks Stock, the second database listed.
                databasesPage.AvailableDatabases[1].Selected = true;
                addDatabases.UpdateQueryTabDatabaseList(selectDatabases.GetSelectedDatabases());
            };
            m_Presenter.AddDatabases();

            // Sales keeps its place and Stock is added after it.
            Assert.Equal(new[] { "Sales", "Stock" }, m_Tab.DisplayedDatabases.Select(db => db.DatabaseName));
            Assert.Equal(new[] { "Please select a server plugin to continue", "Please enter valid details for a Database Server connection and try again" }, Factory.Errors);
        }

        [Fact]
        public void TheWizardShowsWhyAServersDatabasesCannotBeListed()
        {
            // The page starts with an old entry, so the test can show that a failed listing clears
            // it.
            var page = new DialogView { AvailableDatabases = new List<Database> { StandIn.Db("Old") } };
            var selectDatabases = new SelectDatabasesPresenter(page, null);
            // A wrong password empties the list and shows the login error exactly once.
            selectDatabases.LoadAvailableDatabases(StandIn.SqlServer("wrong"));
            Assert.Empty(page.AvailableDatabases);
            Assert.Contains("Login failed", Assert.Single(Factory.Errors));

            var lost = Lost().DatabaseServer;
            // A server whose plug-in ID matches nothing gives the "No plug in" message as the
            // second error.
            selectDatabases.LoadAvailableDatabases(lost);
            Assert.StartsWith(string.Format("No plug in with ID \"{0}\"", lost.ServerID), Factory.Errors[1]);

            // Server details for a plug-in that can't be loaded fail to validate, giving the third
            // error.
            Assert.False(new ServerDetailsPresenter(new DialogView { ServerPluginID = lost.ServerID }).ValidateServer());
            Assert.Equal("Please enter valid details for a Database Server connection and try again", Factory.Errors[2]);
        }

        [Fact]
        public void RemoveDatabasesRemovesOnlyTheTickedOnesOnOK()
        {
            var list = List(StandIn.Db("Sales"), StandIn.Db("Stock"));
            Factory.RemoveDialog = tab =>
            {
                var dialog = new DialogView();
                var remove = new RemoveDatabasesPresenter(dialog, tab);
                // The dialog's SelectAll and SelectNone leave the tab's own Database objects
                // unticked.
                remove.SelectAll();
                Assert.All(list, db => Assert.False(db.Selected));
                remove.SelectNone();
                // Ticks Sales in the dialog's LoadedDatabases, so RemoveDatabasesFromList takes
                // only Sales out of the tab.
                dialog.LoadedDatabases[0].Selected = true;
                remove.RemoveDatabasesFromList();
            };
            m_Presenter.RemoveDatabases();
            Assert.Equal(new[] { "Stock" }, m_Tab.DisplayedDatabases.Select(db => db.DatabaseName));

            // The tab here has no DatabaseList set. SelectAll and SelectNone are called on it only
            // to show that they return without throwing.
            var noList = new RemoveDatabases(new DialogView(), new QueryView());
            noList.SelectAll();
            noList.SelectNone();
        }

        [Fact]
        public void EditingADatabaseChangesItOnlyOnceTheNewSettingsValidate()
        {
            // The database starts with the wrong password, so its login fails until it is edited.
            var database = List(StandIn.Db("Sales", "wrong"))[0];
            m_Tab.SelectedDatabase = database;
            Factory.EditDialog = liveDatabase =>
            {
                var edit = new EditDatabasePresenter(new DialogView(), liveDatabase);
                edit.LoadData();
                var form = (EditDatabaseUI)edit.UserInterface;
                // Another wrong password fails validation with a login error. The live database
                // still holds its old password, so an edit reaches it only after validating.
                form.Entered["Password"] = "still wrong";
                Assert.False(edit.ValidateDatabase());
                Assert.Contains("Login failed", Assert.Single(Factory.Errors));
                Assert.Equal("wrong", liveDatabase.DatabaseServer.ServerConnection["Password"]);

                form.Entered["Password"] = StandInFixture.Password;
                Assert.True(edit.ValidateDatabase());
                // The entered values are written to the live database only after validation has
                // passed.
                edit.UpdateLiveDatabase();
            };
            m_Presenter.EditSelectedDatabase();

            // The change shows on the tab's own Database object, and the provider can now log in
            // with it.
            Assert.Equal(StandInFixture.Password, database.DatabaseServer.ServerConnection["Password"]);
            string error;
            Assert.True(new ServerProvider().ValidateDatabase(database, out error), error);
        }
    }
}
