// Test doubles of the WPF windows and the plug-in's WPF controls, which can't run here, and the
// shared set-up: the SQL Server stand-in, a temp folder for the user's settings, a view factory.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using Models;
using Services;
using SQLProviders;
using SQPlugin;
using SqlServerStandIn;
using Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SuperQuery.Tests
{
    /// <summary>
    /// The real SQL Server plug-in, found by MEF in the PluginPath folder; only its two WPF
    /// controls are swapped for doubles.
    /// </summary>
    [Export(typeof(ISQPlugin))]
    public class StandInPlugin : ServerProvider, ISQPlugin
    {
        /// <summary>
        /// These two methods return the doubles below, so tests can cast a presenter's
        /// UserInterface to EditDatabaseUI or ServerDetailsUI and set what was entered.
        /// </summary>
        IEditDatabase ISQPlugin.GetEditDatabaseUI() { return new EditDatabaseUI(); }
        IServerDetails ISQPlugin.GetServerDetailsUI() { return new ServerDetailsUI(); }
    }

    /// <summary>Like SQLProviders.UI.EditDatabase: the entered values replace the connection settings.</summary>
    public class EditDatabaseUI : IEditDatabase
    {
        /// <summary>
        /// The Database passed to SetDatabase. GetUpdatedDatabase writes to it and returns this
        /// same object.
        /// </summary>
        public Database DatabaseToEdit;
        public Dictionary<string, string> Entered = new Dictionary<string, string>();
        /// <summary>
        /// Copies the connection settings into a new dictionary, so a test can change Entered
        /// without touching the live database until GetUpdatedDatabase runs.
        /// </summary>
        public void SetDatabase(Database database) { DatabaseToEdit = database; Entered = new Dictionary<string, string>(database.DatabaseServer.ServerConnection); }
        /// <summary>
        /// Clears and refills the database's own connection dictionary rather than replacing it, so
        /// every holder of that Database sees the new values.
        /// </summary>
        public Database GetUpdatedDatabase()
        {
            DatabaseToEdit.DatabaseServer.ServerConnection.Clear();
            foreach (var entry in Entered) DatabaseToEdit.DatabaseServer.ServerConnection.Add(entry.Key, entry.Value);
            return DatabaseToEdit;
        }
    }

    /// <summary>Like SQLProviders.UI.ServerDetails: a new server from the entered values.</summary>
    public class ServerDetailsUI : IServerDetails
    {
        /// <summary>
        /// Set by the test. GetServerDetails returns it as it is, including null.
        /// </summary>
        public Server Entered;
        public Server GetServerDetails() { return Entered; }
    }

    /// <summary>
    /// A plain property bag that presenters write to and tests read back. EditorEnabled starts true
    /// because the tests take false to mean a run is in progress.
    /// </summary>
    public class QueryView : IQueryView
    {
        public Query LoadedQuery { get; set; }
        public bool IsDirty { get; set; }
        public bool SelectedForSaving { get; set; }
        public string QueryName { get; set; }
        public QueryResult SelectedResult { get; set; }
        public Database SelectedDatabase { get; set; }
        public List<Database> DisplayedDatabases { get; set; }
        public List<Database> DatabaseList { get; set; }
        public string DatabaseListName { get; set; }
        public bool IsListDirty { get; set; }
        public bool EditorEnabled { get; set; } = true;
        public string Status { get; set; }
        public int Progress { get; set; }
        public Dictionary<Guid, string> AvailablePlugins { get; set; }
        public Guid SelectedPluginID { get; set; }
        public string DatabaseNameFilter { get; set; }
        public bool SuccessfullQueryFilter { get; set; }
        public bool FilterApplied { get; set; }
        public void RefreshDataGrid() { }
    }

    /// <summary>
    /// NewQueryTab returns a new QueryView on each call, and CloseQueryTab only records the tab in
    /// ClosedTabs.
    /// </summary>
    public class MainWindowView : IMainWindowView
    {
        public List<IQueryView> Queries { get; set; }
        public IQueryView SelectedQueryTab { get; set; }
        public UserConfiguration UserConfig { get; set; }
        public List<IQueryView> ClosedTabs = new List<IQueryView>();
        public IQueryView NewQueryTab() { return new QueryView(); }
        public void CloseQueryTab(IQueryView queryTab) { ClosedTabs.Add(queryTab); }
    }

    /// <summary>
    /// One class for every dialog and wizard page, so a test can hand the same kind of object to
    /// any dialog presenter. Its members only store what presenters and tests set.
    /// </summary>
    public class DialogView : IAddDatabasesView, IEditDatabaseView, IRemoveDatabasesView, ISelectDatabasesView, ISelectServerPluginView, IServerDetailsView, IDBListUpgradeView, IExportResultsView, ISaveItemsView
    {
        public List<Database> ExistingDatabases;
        /// <summary>
        /// Stores the list it is given without copying it.
        /// </summary>
        public void SetupWizard(List<Database> existingDatabases) { ExistingDatabases = existingDatabases; }
        public List<Database> LoadedDatabases { get; set; }
        public List<Database> AvailableDatabases { get; set; }
        public Dictionary<Guid, string> AvailableServerPlugins { get; set; }
        public Guid SelectedServerPluginID { get; set; }
        public Guid ServerPluginID { get; set; }
        public string ExportFile { get; set; }
        public QueryExportStyle ExportStyle { get; set; }
        public QueryExportType ExportType { get; set; }
        public List<IQueryView> QueryViewsToSave { get; set; }
        public List<IQueryView> QueriesSelectedToSave { get; set; }
    }

    /// <summary>
    /// Stands in for WPFViewFactory: records what is shown, answers with what a test sets, and
    /// runs a test's own steps for each dialog.
    /// </summary>
    public class ViewFactory : IViewFactory
    {
        /// <summary>
        /// Each list records, in order, what would have been shown, so tests read Errors by index
        /// to check which message came when.
        /// </summary>
        public List<string> Errors = new List<string>(), Messages = new List<string>(), Questions = new List<string>(), FileDialogs = new List<string>();
        public string FileToOpen, FileToSave;
        /// <summary>
        /// Returned by AskQuestion for every question, and null unless a test sets it.
        /// </summary>
        public bool? Answer;
        public IView AboutOwner;
        /// <summary>
        /// Each dialog delegate does nothing by default, so a command that opens a dialog the test
        /// didn't set up just returns.
        /// </summary>
        public Action<Database> EditDialog = database => { };
        public Action<IQueryView> AddDialog = tab => { }, RemoveDialog = tab => { };
        public Action<List<Database>> UpgradeDialog = list => { }, ExportDialog = list => { };
        /// <summary>
        /// By default no queries are chosen for saving.
        /// </summary>
        public Func<List<IQueryView>, List<IQueryView>> SaveItemsDialog = queries => new List<IQueryView>();

        public void EditDatabase(Database dataBaseToEdit, IView parentView) { EditDialog(dataBaseToEdit); }
        public void AddDatabase(IQueryView parentQueryTab, IView parentView) { AddDialog(parentQueryTab); }
        public void RemoveDatabases(IQueryView parentQueryTab, IView parentView) { RemoveDialog(parentQueryTab); }
        public void DBListUpgrade(List<Database> dbListToUpgrade, IView parentView) { UpgradeDialog(dbListToUpgrade); }
        public void ExportResults(List<Database> dbListToExport, IView parentView) { ExportDialog(dbListToExport); }
        public List<IQueryView> SaveItems(List<IQueryView> queryViewsToSave, IView parentView) { return SaveItemsDialog(queryViewsToSave); }
        public void About(IView parentView) { AboutOwner = parentView; }
        /// <summary>
        /// Records the message and returns Answer, whatever the question is.
        /// </summary>
        public bool? AskQuestion(string message, string title, bool showCancel) { Questions.Add(message); return Answer; }
        public void DisplayError(string message, string title) { Errors.Add(message); }
        public void DisplayMessage(string message, string title) { Messages.Add(message); }
        /// <summary>
        /// Both file dialogs record the title and return the path the test set, or null if none was
        /// set.
        /// </summary>
        public string GetFileToOpen(string title, string defaultExt, string filters, IView parentView) { FileDialogs.Add(title); return FileToOpen; }
        public string GetFileToSave(string title, string defaultExt, string filters, string defaultFileName, IView parentView) { FileDialogs.Add(title); return FileToSave; }
    }

    /// <summary>
    /// One SQL Server stand-in for all tests, with the databases Sales and Stock, and the user's
    /// settings kept in a temp folder.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// Used both for the server's sa login and as the default password in SqlServer and Db, so
        /// any other value makes a login fail.
        /// </summary>
        public const string Password = "Stand-in 1";
        /// <summary>
        /// A new folder for each fixture under the system temp path, holding the home folder and
        /// the server's data. Dispose deletes it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "superquery-tests-" + Guid.NewGuid().ToString("N"));
        public readonly StandInServer Server;

        public StandInFixture()
        {
            // XDG_DATA_HOME is pointed at a folder inside Folder before the server is created.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Folder, "home")).FullName);
            Server = new StandInServer(Path.Combine(Folder, "data"), "sa", Password);
            Server.CreateDatabase("Sales");
            Server.CreateDatabase("Stock");
            // The port passed is 0. SqlServer builds its address from Server.Port instead of a
            // fixed number.
            Server.Start(0);
        }

        public Server SqlServer(string password = Password)
        {
            return new Server("127.0.0.1," + Server.Port, ServerProvider.ServerID, new Dictionary<string, string>
            {
                { "UserName", "sa" }, { "Password", password }, { "WindowsAuthentication", "False" }
            });
        }

        public Database Db(string name, string password = Password)
        {
            return new Database(SqlServer(password), name);
        }

        /// <summary>
        /// Disposes of the server before deleting the folder that holds its data.
        /// </summary>
        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Ties StandInFixture to the App collection, so one instance is shared by every AppTest class.
    /// </summary>
    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<StandInFixture> { }

    /// <summary>
    /// Each test gets a fresh view factory and a temp folder for its files.
    /// </summary>
    [Collection("App")]
    public abstract class AppTest : IDisposable
    {
        protected readonly StandInFixture StandIn;
        /// <summary>
        /// Each test gets a new Factory, because xUnit builds a new test class instance for each
        /// test.
        /// </summary>
        protected readonly ViewFactory Factory = new ViewFactory();
        /// <summary>
        /// A separate temp folder for each test, created in the constructor and deleted with its
        /// contents in Dispose.
        /// </summary>
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "superquery-test-" + Guid.NewGuid().ToString("N"));

        protected AppTest(StandInFixture standIn)
        {
            StandIn = standIn;
            Directory.CreateDirectory(Dir);
            // Stopping and then starting puts this test's Factory in place of the previous test's.
            // Since the assembly attribute turns off parallel tests, one test's factory is never
            // swapped out while another test is running.
            ViewManager.StopFactory();
            ViewManager.StartFactory(Factory);
        }

        /// <summary>
        /// Gives a path inside this test's own folder.
        /// </summary>
        protected string PathOf(string fileName) { return Path.Combine(Dir, fileName); }

        public void Dispose() { Directory.Delete(Dir, true); }
    }
}
