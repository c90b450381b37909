using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;

using Views;
using Models;
using Services;

namespace Presenters
{
    /// <summary>
    /// Presenter for the main window: owns the list of query tabs and the file, help and close
    /// actions, and keeps at least one query tab open.
    /// </summary>
    public class MainWindow
        : PresenterBase<IMainWindowView>
    {
        public const string DEFAULT_DB_LIST_NAME = "Untitled";
        public const string DEFAULT_QUERY_NAME = "Untitled";


        // PUBLIC METHODS =========================================================================
        #region PUBLIC METHODS

        public MainWindow(IMainWindowView view)
            : base(view)
        {
            // The list must exist before NewQuery adds the first tab to it.
            View.Queries = new System.Collections.Generic.List<IQueryView>();

            // Make sure we always have at least one query in SuperQuery
            NewQuery();
        }

        // FILE MENU ==============================================================================
        public void OpenQuery()
        {
            string filePath = View.GetFileToOpen("Open Query File", ".qry", "SQL Query Files (*.qry)|*.qry|All Files (*.*)|*.*");
            if (!string.IsNullOrEmpty(filePath))
            {
                // Load query from service
                Services.Query queryService = new Services.Query();
                string errorMsg;
                // An error message, not a null result, is what signals failure; a null query with
                // no message is ignored without any prompt.
                Models.Query loadedQuery = queryService.LoadQuery(filePath, out errorMsg);

                // Check if an error occured while reading the query file
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    View.DisplayError(string.Format("The following error occured when opening \"{0}\"\n\n{1}", filePath, errorMsg), "Error Opening Query");
                }
                else if (loadedQuery != null)
                {
                    // Create new query tab
                    IQueryView query = View.NewQueryTab();
                    if (query != null)
                    {
                        // Update query display information
                        View.Queries.Add(query);
                        // IsDirty is cleared before the query is loaded, so a freshly opened file
                        // starts out as saved.
                        query.IsDirty         = false;
                        query.LoadedQuery     = loadedQuery;
                        // The query name holds the full file path, which SaveQuery reuses as the
                        // save target.
                        query.QueryName       = filePath;
                        View.SelectedQueryTab = query;
                    }
                }
            }
        }


        /// <summary>
        /// Save the query to the location provided by Path
        /// </summary>
        /// <param name="query">The query view to save</param>
        /// <param name="alwaysAskForName">Force this save to pop a new file dialog</param>
        public void SaveQuery(IQueryView query, bool alwaysAskForName)
        {
            if (query != null)
            {
                string filePath;
                // A query still named "Untitled" has never been saved, so it always gets a file
                // dialog.
                if (query.QueryName == DEFAULT_QUERY_NAME || alwaysAskForName)
                {
                    filePath = View.GetFileToSave("Save Query File", ".qry", "SQL Query Files (*.qry)|*.qry|All Files (*.*)|*.*", query.QueryName);
                }
                else
                {
                    filePath = query.QueryName;
                }

                // An empty path means the user cancelled the dialog, and nothing is written.
                if (!string.IsNullOrEmpty(filePath))
                {
                    // Save query through service
                    Services.Query queryService = new Services.Query();
                    string errorMsg;
                    queryService.SaveQuery(filePath, query.LoadedQuery, out errorMsg);

                    // Check if an error occured while writing the query file
                    if (!string.IsNullOrEmpty(errorMsg))
                    {
                        View.DisplayError(string.Format("The following error occured when saving \"{0}\"\n\n{1}", filePath, errorMsg), "Error Saving Query");
                    }
                    else
                    {
                        // Name and dirty flag change only after a save succeeds, so a failed save
                        // leaves the query marked unsaved.
                        query.QueryName = filePath;
                        query.IsDirty   = false;
                    }
                }
            }
        }

        /// <summary>
        /// Opens a dbl file and stores the data in the passed query's database list
        /// </summary>
        /// <param name="query">Query view to store the new database list</param>
        public void OpenDatabaseList(IQueryView query)
        {
            string filePath = View.GetFileToOpen("Open Database List File", ".dbl", "Database List Files (*.dbl)|*.dbl|All Files (*.*)|*.*");
            if (!string.IsNullOrEmpty(filePath))
            {
                // Load saved database list from service
                SavedDatabases dbListService = new SavedDatabases();
                string errorMsg;
                // Same contract as loading a query: a non-empty error message means failure,
                // whatever the returned list is.
                List<Database> loadedDBList = dbListService.LoadList(filePath, out errorMsg);

                // Check if an error occured while reading the database list file
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    View.DisplayError(string.Format("The following error occured when opening \"{0}\"\n\n{1}", filePath, errorMsg), "Error Opening Database List");
                }
                else if (loadedDBList != null)
                {
                    // Update query display information
                    query.DatabaseList     = loadedDBList;
                    query.DatabaseListName = filePath;
                    query.IsListDirty      = false;
                }
            }
        }


        /// <summary>
        /// Save the query's database list to the loaction provided by DatabaseListName
        /// </summary>
        /// <param name="query">The query view whose database list to save</param>
        /// <param name="alwaysAskForName">Force this save to pop a new file dialog</param>
        public void SaveDatabaseList(IQueryView query, bool alwaysAskForName)
        {
            string filePath;
            // Unlike SaveQuery, there is no null check here, so the caller must pass a query.
            if (query.DatabaseListName == DEFAULT_DB_LIST_NAME || alwaysAskForName)
            {
                filePath = View.GetFileToSave("Save Database List File", ".dbl", "Database List Files (*.dbl)|*.dbl|All Files (*.*)|*.*", query.DatabaseListName);
            }
            else
            {
                filePath = query.DatabaseListName;
            }

            if (!string.IsNullOrEmpty(filePath))
            {
                // Save database list through service
                SavedDatabases dbListService = new SavedDatabases();
                string errorMsg;
                dbListService.SaveList(filePath, query.DatabaseList, out errorMsg);

                // Check if an error occured while saving the database list file
                if (!string.IsNullOrEmpty(errorMsg))
                {
                    View.DisplayError(string.Format("The following error occured when saving \"{0}\"\n\n{1}", filePath, errorMsg), "Error Saving Database List");
                }
                else
                {
                    // Update query display information
                    query.DatabaseListName = filePath;
                    query.IsListDirty      = false;
                }
            }
        }

        #endregion PUBLIC METHODS

        // PRIVATE METHODS ========================================================================
        #region PRIVATE METHODS

        // FILE MENU ==============================================================================
        #region FILE MENU

        public void NewQuery()
        {
            IQueryView query = View.NewQueryTab();
            if (query != null)
            {
                View.Queries.Add(query);
                // A new query starts with empty text, the User query type and 30 as its third
                // argument; it is marked dirty so that closing it prompts for a save.
                query.LoadedQuery     = new Models.Query(string.Empty, Models.Query.QueryType.User, 30);
                query.QueryName       = DEFAULT_QUERY_NAME;
                query.IsDirty         = true;
                View.SelectedQueryTab = query;
            }
        }

        /// <summary>
        /// Closes the passed QueryView's query tab in SuperQuery. Checks to see if
        /// query has been saved. If dirty it prompts the user to save then closes.
        /// </summary>
        /// <param name="query">Query tab to close</param>
        public void CloseQuery(IQueryView query)
        {
            if (query != null && View.Queries.Contains(query))
            {
                // Stays true unless the user cancels the save prompt or the save, or the save
                // fails, in which case the tab remains open.
                bool closeTab = true;

                if (query.IsDirty)
                {
                    bool? choice = View.AskQuestion(string.Format("\"{0}\" is not saved.\n\nSave now?", query.QueryName), "Query not saved", true);
                    // The prompt returns true for save, false to discard and null for cancel; a
                    // null result blocks the close.
                    if (choice != null && (bool)choice)
                    {
                        // A failed or cancelled save leaves the query dirty, so the tab stays open.
                        SaveQuery(query, false);
                        closeTab = !query.IsDirty;
                    }
                    else if (choice == null)
                    {
                        closeTab = false;
                    }
                }

                if (closeTab)
                {
                    View.CloseQueryTab(query);
                    View.Queries.Remove(query);

                    // Keeps at least one query tab open, as the constructor does.
                    if (View.Queries.Count <= 0)
                    {
                        // Automatically create a new query if this was the only one
                        NewQuery();
                    }
                }
            }
        }


        public void NewDatabaseList(IQueryView query)
        {
            // Replaces the list instead of clearing it, so any other holder of the old list is
            // left unchanged.
            query.DatabaseList     = new System.Collections.Generic.List<Database>();
            query.DatabaseListName = DEFAULT_DB_LIST_NAME;
            query.IsListDirty      = true;
        }

        #endregion FILE MENU

        // HELP MENU ==============================================================================
        #region HELP MENU

        /// <summary>
        /// Display SuperQuery help as per the application's config file
        /// </summary>
        public void ShowHelp()
        {
            // The help location comes from the "Help" app setting and is passed to Process.Start,
            // so it can be a file, a URL or anything else the shell can open.
            string helpPath = ConfigurationManager.AppSettings["Help"];
            if (!string.IsNullOrEmpty(helpPath))
            {
                try
                {
                    Process.Start(helpPath);
                }
                catch (Exception ex)
                {
                    // Any failure from Process.Start is shown to the user instead of being thrown.
                    View.DisplayError(string.Format("Unable to load help due to the following error:\n\n{0}", ex.Message), "SuperQuery Help Error");
                }
            }
            else
            {
                View.DisplayError("No help location has been configured", "SuperQuery Help Error");
            }
        }

        #endregion HELP MENU

        /// <summary>
        /// Closes SuperQuery
        /// </summary>
        public bool CloseApplication()
        {
            // Returns whether the window may close; the caller is expected to stop the close when
            // this is false.
            bool okToClose = true;

            // Stop if any queries are still running
            if (View.Queries.Count(q => !q.EditorEnabled) > 0)
            {
                View.DisplayError("Cannot close the application while queries are running. Make sure all queries are cancelled and try again", "Close SuperQuery");
                okToClose = false;
            }

            if (okToClose)
            {
                foreach (IQueryView query in View.Queries)
                {
                    if (query.IsDirty)
                    {
                        bool? choice = View.AskQuestion(string.Format("Query \"{0}\" not saved, save now?", query.QueryName), "Save Query", true);

                        // Stop if the user cancels saving a query
                        if (choice == null)
                        {
                            okToClose = false;
                            // Queries already saved earlier in this loop stay saved even when a
                            // later prompt is cancelled.
                            break;
                        }
                        // Save this query if the user requests it
                        else if ((bool)choice)
                        {
                            SaveQuery(query, false);
                            // A failed or cancelled save leaves the query dirty and stops the close
                            // as a cancel does.
                            if (query.IsDirty)
                            {
                                okToClose = false;
                                break;
                            }
                        }
                    }
                }
            }

            // Close the application
            return okToClose;
        }

        #endregion PRIVATE METHODS
    }
}
