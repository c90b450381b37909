/*
 * Drives MainWindowPresenter against a MainWindowView test double, while Factory supplies the
 * answers to dialogs (files to open or save, yes/no/cancel, save-items and upgrade choices) and
 * records the errors, questions and dialogs shown. The constructor opens one untitled tab, so
 * every test starts with exactly one selected tab, reached through Tab. Settings are written under
 * the fixture folder's home/SuperQuery, which several tests delete and check again to see whether
 * an action saved them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Models;
using Presenters;
using SQLProviders;
using Views;
using Xunit;

namespace SuperQuery.Tests
{
    /// <summary>
    /// The main window's menus, through MainWindowPresenter as MainWindow joins it.
    /// </summary>
    public class MainWindowPresenterTests : AppTest
    {
        private readonly MainWindowView m_View = new MainWindowView();
        private readonly MainWindowPresenter m_Presenter;

        public MainWindowPresenterTests(StandInFixture standIn) : base(standIn)
        {
            m_Presenter = new MainWindowPresenter(m_View);
            // This first tab is the state that StartLoadsTheSettingsAndOpensOneUntitledTab checks;
            // later tests add to it.
            m_Presenter.NewQuery();
        }

        /// <summary>
        /// It always reads the currently selected tab, so after NewQuery or a close it refers to a
        /// different tab.
        /// </summary>
        private QueryView Tab { get { return (QueryView)m_View.SelectedQueryTab; } }

        [Fact]
        public void StartLoadsTheSettingsAndOpensOneUntitledTab()
        {
            Assert.Empty(Factory.Errors);
            Assert.NotNull(m_View.UserConfig);
            Assert.True(File.Exists(Path.Combine(StandIn.Folder, "home", "SuperQuery", "userConfig.xml")));
            Assert.Equal(new IQueryView[] { Tab }, m_View.Queries);
            Assert.Equal("Untitled.sql", Tab.QueryName);
            // A new untitled tab counts as dirty, which is why closing it asks a question.
            Assert.True(Tab.IsDirty);
            Assert.Equal("", Tab.LoadedQuery.QueryText);
        }

        [Fact]
        public void NewQueryOpensAnotherTabAndSelectsIt()
        {
            var first = Tab;
            m_Presenter.NewQuery();
            Assert.Equal(2, m_View.Queries.Count);
            Assert.NotSame(first, Tab);
        }

        [Fact]
        public void OpenQueryLoadsTheFileIntoANewTab_OrShowsWhyNot()
        {
            File.WriteAllText(PathOf("totals.sql"), "SELECT 1");
            Factory.FileToOpen = PathOf("totals.sql");
            m_Presenter.OpenQuery();

            // The tab name is the full path of the opened file, and the opened query starts clean.
            Assert.Equal(PathOf("totals.sql"), Tab.QueryName);
            Assert.Equal("SELECT 1", Tab.LoadedQuery.QueryText);
            Assert.False(Tab.IsDirty);

            Factory.FileToOpen = PathOf("missing.sql");
            m_Presenter.OpenQuery();
            // The count stays at 2, the first tab plus the loaded one: a file that fails to open
            // adds no tab.
            Assert.Equal(2, m_View.Queries.Count);
            Assert.StartsWith("The following error occured when opening", Assert.Single(Factory.Errors));
        }

        [Fact]
        public void SaveAsksForANameOnlyForAnUntitledQuery_SaveAsAlwaysAsks()
        {
            Tab.LoadedQuery.QueryText = "SELECT 2";
            Factory.FileToSave = PathOf("two.sql");
            // The first save of an untitled query asks for a name; the second reuses that path
            // without a dialog, as the FileDialogs count of one shows.
            Assert.True(m_Presenter.SaveQuery(Tab, false));
            Assert.Equal("SELECT 2", File.ReadAllText(PathOf("two.sql")));
            Assert.Equal(PathOf("two.sql"), Tab.QueryName);
            Assert.False(Tab.IsDirty);

            Tab.LoadedQuery.QueryText = "SELECT 3";
            Assert.True(m_Presenter.SaveQuery(Tab, false));
            Assert.Equal("SELECT 3", File.ReadAllText(PathOf("two.sql")));
            Assert.Single(Factory.FileDialogs);

            Factory.FileToSave = null;
            // A null FileToSave stands for a cancelled save-as dialog, which makes SaveQuery
            // return null rather than true or false.
            Assert.Null(m_Presenter.SaveQuery(Tab, true));
            Assert.Equal(2, Factory.FileDialogs.Count);
        }

        [Fact]
        public void ClosingAnUnsavedTabAsks_CancelKeepsIt_NoClosesIt_TheLastTabIsReplaced()
        {
            var first = Tab;
            // Answer null is cancel and keeps the tab; false is "don't save" and closes it without
            // saving; each close attempt asks once, giving two questions.
            Factory.Answer = null;
            m_Presenter.CloseQuery(first);
            Assert.Contains(first, m_View.Queries);

            Factory.Answer = false;
            m_Presenter.CloseQuery(first);
            Assert.Equal(new IQueryView[] { first }, m_View.ClosedTabs);
            Assert.DoesNotContain(first, m_View.Queries);
            // Closing the last tab leaves one open tab, a new one replacing it.
            Assert.Single(m_View.Queries);
            Assert.Equal(2, Factory.Questions.Count);

            Factory.Answer = true;
            // Saying yes but then cancelling the file dialog leaves the tab open, so ClosedTabs
            // stays at one.
            Factory.FileToSave = null;
            m_Presenter.CloseQuery(Tab);
            Assert.Single(m_View.ClosedTabs);

            Factory.FileToSave = PathOf("kept.sql");
            m_Presenter.CloseQuery(Tab);
            Assert.True(File.Exists(PathOf("kept.sql")));
            Assert.Equal(2, m_View.ClosedTabs.Count);
        }

        [Fact]
        public void QuitIsRefusedWhileAQueryRuns_OtherwiseSavesTheTicksAndTheSettings()
        {
            // A disabled editor marks a running query, so quitting is refused.
            Tab.EditorEnabled = false;
            Assert.False(m_Presenter.CloseApplication());
            Assert.StartsWith("Cannot close the application while queries are running", Assert.Single(Factory.Errors));

            Tab.EditorEnabled = true;
            // A save-items dialog that returns null is a cancel, which also stops the quit.
            Factory.SaveItemsDialog = queries => null;
            Assert.False(m_Presenter.CloseApplication());

            var settings = Path.Combine(StandIn.Folder, "home", "SuperQuery", "userConfig.xml");
            File.Delete(settings);
            Factory.SaveItemsDialog = queries =>
            {
                var dialog = new DialogView();
                var saveItems = new SaveItemsPresenter(dialog, queries);
                saveItems.SaveItems();
                return dialog.QueriesSelectedToSave;
            };
            // The saving fails because the folder does not exist, so this error follows the
            // earlier running-query error at index 1, and the deleted settings file is not
            // rewritten: settings are saved only after the queries are.
            Factory.FileToSave = PathOf(Path.Combine("missing", "quit.sql"));
            Assert.False(m_Presenter.CloseApplication());
            Assert.StartsWith("The following error occured when saving", Factory.Errors[1]);
            Assert.False(File.Exists(settings));

            Factory.FileToSave = PathOf("quit.sql");
            Assert.True(m_Presenter.CloseApplication());
            Assert.True(File.Exists(PathOf("quit.sql")));
            Assert.True(File.Exists(settings));
        }

        [Fact]
        public void ClearingTheDatabaseListStartsAnEmptyUntitledOne()
        {
            Tab.FilterApplied = true;
            // Clearing the list also drops the filter, and the displayed list becomes the same
            // instance as the new empty list.
            m_Presenter.NewDatabaseList(Tab);
            Assert.Empty(Tab.DatabaseList);
            Assert.Same(Tab.DatabaseList, Tab.DisplayedDatabases);
            Assert.Equal("Untitled.dbl", Tab.DatabaseListName);
            Assert.True(Tab.IsListDirty);
            Assert.False(Tab.FilterApplied);
        }

        [Fact]
        public void ASavedDatabaseListOpensAgain_SaveAsAlwaysAsks()
        {
            Tab.DatabaseList.Add(StandIn.Db("Sales"));
            Factory.FileToSave = PathOf("servers.dbl");
            // As with queries, only the first save of an untitled list asks for a file, while
            // save-as asks again.
            m_Presenter.SaveDatabaseList(Tab, false);
            m_Presenter.SaveDatabaseList(Tab, false);
            Assert.Single(Factory.FileDialogs);
            Assert.False(Tab.IsListDirty);
            m_Presenter.SaveDatabaseList(Tab, true);
            Assert.Equal(2, Factory.FileDialogs.Count);

            // A fresh tab proves that the list comes from the file and not from the tab's state.
            m_Presenter.NewQuery();
            Factory.FileToOpen = PathOf("servers.dbl");
            m_Presenter.OpenDatabaseList(Tab);

            var database = Assert.Single(Tab.DatabaseList);
            Assert.Equal("Sales", database.DatabaseName);
            Assert.Equal(ServerProvider.ServerID, database.DatabaseServer.ServerID);
            Assert.Equal(StandIn.SqlServer().ServerConnection, database.DatabaseServer.ServerConnection);
            Assert.Equal(PathOf("servers.dbl"), Tab.DatabaseListName);
            Assert.Empty(Factory.Errors);
        }

        [Fact]
        public void AnOldDatabaseListIsOfferedForUpgradeToThePickedPlugIn()
        {
            // The list is in the old format, with loose connection fields and no plug-in ID; the
            // upgrade dialog is answered by picking the only plug-in available.
            File.WriteAllText(PathOf("old.dbl"), "<ArrayOfDatabase><Database><ServerName>srv</ServerName><DBUser>sa</DBUser><DBPassword>pw</DBPassword>" +
                                                 "<WindowsAuthentication>false</WindowsAuthentication><DBName>Sales</DBName></Database></ArrayOfDatabase>");
            Factory.UpgradeDialog = list =>
            {
                var dialog = new DialogView();
                var upgrade = new DBListUpgradePresenter(dialog, list);
                dialog.SelectedServerPluginID = dialog.AvailableServerPlugins.Keys.Single();
                upgrade.UpgradeDBList();
            };
            Factory.FileToOpen = PathOf("old.dbl");
            m_Presenter.OpenDatabaseList(Tab);

            var server = Assert.Single(Tab.DatabaseList).DatabaseServer;
            Assert.Equal(ServerProvider.ServerID, server.ServerID);
            Assert.Equal("pw", server.ServerConnection["Password"]);
            // The boolean comes back as the string "False" in the converted connection settings.
            Assert.Equal("False", server.ServerConnection["WindowsAuthentication"]);
        }

        [Fact]
        public void ExportOpensTheDialogWithTheTabsDatabases_OrSaysNoQueryIsOpen()
        {
            List<Database> offered = null;
            // The test captures the list given to the export dialog, to check that it is the tab's
            // own instance.
            Factory.ExportDialog = list => offered = list;
            m_Presenter.NewDatabaseList(Tab);
            m_Presenter.ExportResultSets(Tab);
            Assert.Same(Tab.DatabaseList, offered);

            // A null tab stands for no open query and gives an error instead of a dialog.
            m_Presenter.ExportResultSets(null);
            Assert.Equal("No Query is currently open so results cannot be exported", Assert.Single(Factory.Errors));
        }

        [Fact]
        public void SaveSettingsNowWritesTheSettingsFile()
        {
            var settings = Path.Combine(StandIn.Folder, "home", "SuperQuery", "userConfig.xml");
            File.Delete(settings);
            m_Presenter.SaveUserConfiguration();
            Assert.Contains("<configFileVersion>2</configFileVersion>", File.ReadAllText(settings));
        }

        [Fact]
        public void HelpWithNoHelpSettingSaysSo_AboutOpensTheAboutBox()
        {
            // No help location is set in a fresh configuration, so help reports that instead of
            // opening anything.
            m_Presenter.ShowHelp();
            Assert.Equal("No help location has been configured", Assert.Single(Factory.Errors));

            m_Presenter.ShowAbout();
            Assert.Same(m_View, Factory.AboutOwner);
        }

        [Fact]
        public void AProviderThatCannotBeLoadedIsReported()
        {
            var programFolder = Environment.CurrentDirectory;
            // With the working directory moved to the test folder, the provider named by the
            // SavedDatabasesProvider setting cannot be loaded, as the assertions expect; finally
            // puts the directory back so later tests still find the providers.
            Environment.CurrentDirectory = Dir;
            try
            {
                Factory.FileToSave = PathOf("list.dbl");
                m_Presenter.NewDatabaseList(Tab);
                m_Presenter.SaveDatabaseList(Tab, true);
            }
            finally
            {
                Environment.CurrentDirectory = programFolder;
            }
            Assert.Contains("\"SavedDatabasesProvider\" setting", Assert.Single(Factory.Errors));
            // The failed provider load means no list file is written.
            Assert.False(File.Exists(PathOf("list.dbl")));
        }
    }
}
