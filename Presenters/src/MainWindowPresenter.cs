using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Configuration;
using Models;
using Services;
using Views;

namespace Presenters
{
    /// <summary>
    /// The presenter for a <see cref="IMainWindowView"/> view.
    /// </summary>
    public class MainWindowPresenter : PresenterBase<IMainWindowView>
    {
        /// <summary>
        /// Untitled database list
        /// </summary>
        public const string DEFAULT_DB_LIST_NAME = "Untitled.dbl";

        /// <summary>
        /// Untitled query file
        /// </summary>
        public const string DEFAULT_QUERY_NAME = "Untitled.sql";

        /// <summary>
        /// Instantiates a new instance of the <see cref="MainWindowPresenter"/> class
        /// </summary>
        /// <param name="view">The <see cref="IMainWindowView"/> to be used with this
        /// instance of the class</param>
        public MainWindowPresenter(IMainWindowView view) : base(view) {

            // Must be created before any tab is opened, since every query method adds to or reads
            // this list.
            View.Queries = new List<IQueryView>();

            UserConfigurationService ucService = new UserConfigurationService();

            string error;
            // A failed load is reported but not fatal; the view still gets whatever configuration
            // the service holds.
            if (!ucService.LoadUserConfiguration(out error)) {
                string userError = string.Format("Unable to load user specific settings due to the following reason:\n\r\n\r{0}", error);
                ViewManager.ViewFactory.DisplayError(userError, "User Config Error");
            }

            View.UserConfig = UserConfigurationService.UserConfig; 
        }
        
        #region Query Methods

        /// <summary>
        /// Opens a new <see cref="Query"/>. and load it on a <see cref="QueryTab"/>.
        /// </summary>
        public void OpenQuery() {
            //Prompt for a file
            string filename = ViewManager.ViewFactory.GetFileToOpen("Open Query File", ".sql", "SQL Query Files (*.sql;*.qry)|*.sql;*.qry|All Files (*.*)|*.*", View);

            if (!string.IsNullOrEmpty(filename)) {
                //load the file
                QueryService queryService = new QueryService();

                string error;
                Query theQuery = queryService.LoadQuery(filename, out error);

                // An error takes priority over any returned query, so a partly loaded query is
                // never shown.
                if (!string.IsNullOrEmpty(error)) {
                    //Display an error to the user with the details
                    ViewManager.ViewFactory.DisplayError(string.Format("The following error occured when opening \"{0}\"\n\n{1}", filename, error), "Error Opening Query");
                } else if (theQuery != null) {
                    //Make a new query tab
                    IQueryView newTab = View.NewQueryTab();
                    if (newTab != null) {
                        //add the tab loaded with the details of the query
                        View.Queries.Add(newTab);
                        NewDatabaseList(newTab);

                        //load the query details
                        newTab.LoadedQuery = theQuery;
                        newTab.QueryName = filename;
                        View.SelectedQueryTab = newTab;
                        // Cleared last because setting LoadedQuery and QueryName may mark the tab
                        // as changed.
                        newTab.IsDirty = false;
                    }
                }
            }
        }
        
        /// <summary>
        /// This will save the query if a file name has already been provided except if the user
        /// should specify a new name explicitly
        /// </summary>
        /// <param name="query">The <see cref="IQueryView"/> for which query to save</param>
        /// <param name="alwaysAskForName">Whether to always ask the user for a name. Basically Save As</param>
        /// <returns>True if the item has been saved, false if saving failed or null if the process is abandoned</returns>
        public bool? SaveQuery(IQueryView query, bool alwaysAskForName) {

            // Null means the user cancelled the file dialog or no tab was given, which callers
            // treat as an abandoned save.
            bool? retVal = null;

            if (query != null) {
                string filename;
                //Check whether we need to perform a new save or not
                if (query.QueryName == DEFAULT_QUERY_NAME || alwaysAskForName) {
                    //Ask the user to select a filename
                    filename = ViewManager.ViewFactory.GetFileToSave("Save Query File", ".sql",
                                                                      "SQL Query Files (*.sql;*.qry)|*.sql;*.qry|All Files (*.*)|*.*", query.QueryName, View);
                } else {
                    filename = query.QueryName;
                }

                if (!string.IsNullOrEmpty(filename)) {
                    //Save the query to the filename
                    QueryService qs = new QueryService();

                    string error;
                    qs.SaveQuery(filename, query.LoadedQuery, out error);

                    if (!string.IsNullOrEmpty(error)) {
                        //Display an error to the user with the details
                        ViewManager.ViewFactory.DisplayError(string.Format("The following error occured when saving \"{0}\"\n\n{1}", filename, error), "Error Saving Query");
                        retVal = false;
                    } else {
                        //Remove the flag that it requires saving
                        query.QueryName = filename;
                        query.IsDirty = false;
                        retVal = true;
                    }
                }
            }

            return retVal;
        }
        #endregion

        #region Database List Methods

        /// <summary>
        /// This opens a database list file that contains a list of databases
        /// </summary>
        public void OpenDatabaseList(IQueryView query) {
            //Prompt for a file to open
            string filename = ViewManager.ViewFactory.GetFileToOpen("Open Database List File", ".dbl",
                                                                    "Database List Files (*.dbl)|*.dbl|All Files (*.*)|*.*", View);

            if (!string.IsNullOrEmpty(filename)) {
                //Lad the list of databases
                SavedDatabasesService sdService = new SavedDatabasesService();

                string error;
                List<Database> dbList = sdService.LoadList(filename, out error);

                // Runs before the error check, so an upgrade may be offered even when an error is
                // reported afterwards.
                UpgradeDBList(dbList);

                if (!string.IsNullOrEmpty(error)) {
                    //Display an error to the user with the details
                    ViewManager.ViewFactory.DisplayError(string.Format("The following error occured when opening \"{0}\"\n\n{1}", filename, error), "Error Opening Database List");
                } else if (dbList != null) {
                    //Set the query databases and the display databases
                    query.DatabaseList = dbList;
                    // Both lists point to the same instance until a filter replaces the displayed
                    // list.
                    query.DisplayedDatabases = dbList;
                    query.DatabaseListName = filename;
                    query.IsListDirty = false;

                    //remove any filters on the query that might be set
                    ResetDBListFilter(query);
                }
            }
        }

        /// <summary>
        /// This will save the query if a file name has already been provided except if the user
        /// should specify a new name explicitly
        /// </summary>
        /// <param name="query">The <see cref="IQueryView"/> for which query to save</param>
        /// <param name="alwaysAskForName">Whether to always ask the user for a name. Basically Save As</param>
        public void SaveDatabaseList(IQueryView query, bool alwaysAskForName) {
            string filename;
            //Check whether we need to perform a new save or not
            if (query.DatabaseListName == DEFAULT_DB_LIST_NAME || alwaysAskForName) {
                //Ask the user to select a filename
                filename = ViewManager.ViewFactory.GetFileToSave("Save Database List File", ".dbl",
                                                                  "Database List Files (*.dbl)|*.dbl|All Files (*.*)|*.*", query.DatabaseListName, View);
            } else {
                filename = query.DatabaseListName;
            }

            if (!string.IsNullOrEmpty(filename)) {
                //Save the list to the filename
                SavedDatabasesService sdService = new SavedDatabasesService();

                string error;
                sdService.SaveList(filename, query.DatabaseList, out error);

                if (!string.IsNullOrEmpty(error)) {
                    //Display an error to the user with the details
                    ViewManager.ViewFactory.DisplayError(string.Format("The following error occured when saving \"{0}\"\n\n{1}", filename, error), "Error Saving Database List");
                } else {
                    //Remove the flag that it requires saving
                    query.DatabaseListName = filename;
                    query.IsListDirty = false;
                }
            }
        }
        #endregion

        #region Sundry Methods

        /// <summary>
        /// Creates a new tab in which a query and its results can be viewed
        /// </summary>
        public void NewQuery() {
            //Make a new query tab
            IQueryView newTab = View.NewQueryTab();
            if (newTab != null) {
                //add the tab loaded with a defaary query
                View.Queries.Add(newTab);
                NewDatabaseList(newTab);

                //load the query details
                newTab.LoadedQuery = new Query(string.Empty, Query.QueryType.SELECT, 30);
                // The default name makes the first save behave like Save As.
                newTab.QueryName = DEFAULT_QUERY_NAME;

                //This is a new so it needs saving
                newTab.IsDirty = true;
                View.SelectedQueryTab = newTab;                
            }
        }

        /// <summary>
        /// Closes the query. If the query is not saved it asks whether the user
        /// wishes to save the query before it is closed
        /// </summary>
        public void CloseQuery(IQueryView query) {
            if (query != null && View.Queries.Contains(query)) {

                bool success = true;
                if (query.IsDirty) {
                    //ask whether the user wants to save
                    bool? save = ViewManager.ViewFactory.AskQuestion(string.Format("\"{0}\" is not saved.\n\nSave now?", query.QueryName), "Query not saved", true);
                    // Answering no closes without saving; a cancelled question keeps the tab open.
                    if (save.HasValue && save.Value) {
                        // A failed or cancelled save keeps the tab open too.
                        success = SaveQuery(query, false) == true;
                    } else {
                        //User cancelled
                        if (!save.HasValue) {
                            success = false;
                        }
                    }
                }

                if (success) {
                    //Remove the tab for the query
                    View.CloseQueryTab(query);
                    View.Queries.Remove(query);

                    // At least one tab is always kept open by creating a new empty query when the
                    // last one closes.
                    if (!(View.Queries.Count > 0)) {
                        NewQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new empty list of databases
        /// </summary>
        public void NewDatabaseList(IQueryView query) {
            query.DatabaseList = new List<Database>();
            // The displayed list starts as the same instance as the full list, matching the
            // unfiltered state.
            query.DisplayedDatabases = query.DatabaseList;
            query.DatabaseListName = DEFAULT_DB_LIST_NAME;

            //This is a new so it needs saving
            query.IsListDirty = true;

            ResetDBListFilter(query);
        }

        /// <summary>
        /// Shows the help file / chm for this application
        /// </summary>
        public void ShowHelp() {
            string help = ConfigurationManager.AppSettings["Help"];

            if (!string.IsNullOrEmpty(help)) {
                try {
                    // The configured value is passed to the shell, so it may be a file, a help
                    // file or anything else it can open.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(help) { UseShellExecute = true });
                } catch (Exception ex) {
                    ViewManager.ViewFactory.DisplayError(string.Format("Unable to load help due to the following error:\n\n{0}", ex.Message), "SuperQuery Help Error");
                }
            } else {
                ViewManager.ViewFactory.DisplayError("No help location has been configured", "SuperQuery Help Error");
            }
        }

        /// <summary>
        /// Try and close the application. 
        /// </summary>
        /// <remarks>
        /// This will check whether all queries can be closed down
        /// </remarks>
        /// <returns>True if application can be closed, otherwise false</returns>
        public bool CloseApplication() {
            bool canClose = true;

            //check whether we can close or not
            int runningQueries = View.Queries.Count(q => q.EditorEnabled == false);

            if (runningQueries > 0) {
                //Notify the user and do not allow to close
                ViewManager.ViewFactory.DisplayError("Cannot close the application while queries are running. Make sure all queries are cancelled and try again", "Close SuperQuery");
                canClose = false;
            } else {
                //query whether the user wants to save open query tabs first

                List<IQueryView> dirtyItems = ViewManager.ViewFactory.SaveItems(View.Queries, View);

                // A null list means the user cancelled the save prompt, which keeps the
                // application open.
                if (dirtyItems != null) {
                    foreach (IQueryView queryTab in dirtyItems) {
                        bool? save = SaveQuery(queryTab, false);
                        // A cancelled save dialog or a failed save stops closing.
                        if (save != true) {
                            canClose = false;
                        }
                    }
                } else {
                    canClose = false;
                }
            }

            //2. check whether we need to save the user config
            if (canClose) {
                // User settings are saved only when closing goes ahead.
                SaveUserConfiguration();
            }

            return canClose;
        }

        /// <summary>
        /// Exports result sets for all configured databases
        /// </summary>
        public void ExportResultSets(IQueryView queryTab) {
            if (queryTab != null) {
                ViewManager.ViewFactory.ExportResults(queryTab.DatabaseList, View);
            } else {
                ViewManager.ViewFactory.DisplayError("No Query is currently open so results cannot be exported", "Export Results Error");
            }
        }
        #endregion

        #region Help Methods

        /// <summary>
        /// Show the about screen for super query
        /// </summary>
        public void ShowAbout() {
            ViewManager.ViewFactory.About(View);
        }
        #endregion

        #region Config Methods


        /// <summary>
        /// Saves the current user configuration for this app
        /// </summary>
        public void SaveUserConfiguration() {
            UserConfigurationService ucService = new UserConfigurationService();

            string error;
            if (!ucService.SaveUserConfiguration(out error)) {
                string userError = string.Format("Unable to save user configuration due to the following error:\n\r\n\r{0}", error);
                ViewManager.ViewFactory.DisplayError(userError, "Save User Confiruation Error");
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// This method determines whether any of the databases in the given list require upgrading
        /// to this version and offers the user the option to do so
        /// </summary>
        /// <param name="dbList">The list of databases to check</param>

        private void UpgradeDBList(List<Database> dbList) {
            if (dbList != null) {
                //validate whether it contains any old databases
                int cnt = dbList.Count(db => db.DatabaseServer.ServerID == Guid.Empty);

                //if there are any old databases then ask for an upgrade
                if (cnt > 0) {
                    //we need to upgrade
                    ViewManager.ViewFactory.DBListUpgrade(dbList, View);
                }
            }

        }

        /// <summary>
        /// Resets all database list filter parameters to their defaults on the given query tab
        /// </summary>
        /// <param name="queryTab">The <see cref="IQueryView"/> on which to reset the filters</param>
        private void ResetDBListFilter(IQueryView queryTab) {
            // Guid.Empty matches the "All database types" entry, the same defaults used by
            // RemoveDBListFilter.
            queryTab.SelectedPluginID = Guid.Empty;
            queryTab.DatabaseNameFilter = string.Empty;
            queryTab.SuccessfullQueryFilter = false;
            queryTab.FilterApplied = false;
        }

        #endregion

    }
}
