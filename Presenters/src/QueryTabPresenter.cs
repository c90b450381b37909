using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Models;
using Models.Extensions;
using Services;
using Views;

namespace Presenters
{
    /// <summary>
    /// The presenter for a <see cref="IQueryView"/>
    /// </summary>
    public class QueryTabPresenter : PresenterBase<IQueryView>
    {
        #region Fields

        private readonly MainWindowPresenter m_MainWindowPresenter;
        /// <summary>
        /// Replaced on every run and never cleared afterwards, so it can still point at a finished
        /// worker.
        /// </summary>
        private BackgroundWorker m_RunQuery;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new instance of the presenter.
        /// </summary>
        /// <param name="view">A <see cref="IQueryView"/> to be loaded on this this presenter</param>
        /// <param name="mainWindowPresenter">The <see cref="MainWindowPresenter"/> to be used as parent</param>
        public QueryTabPresenter(IQueryView view, MainWindowPresenter mainWindowPresenter)
            : base(view) {
            m_MainWindowPresenter = mainWindowPresenter;
            //Set the initial values
            View.Status = "Ready";
            // Progress is a percentage from 0 to 100 and starts empty until a query is run.
            View.Progress = 0;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs the currently loaded <see cref="Query"/> on all the <see cref="Database"/> on the view
        /// </summary>
        public void RunQueryAll() {
            RunQuery(View.DisplayedDatabases);
        }

        /// <summary>
        /// Runs the currently loaded <see cref="Query"/> on only the selected <see cref="Database"/> on the view
        /// </summary>
        public void RunQuerySelected() {
            if (View.DisplayedDatabases != null) {
                // Only databases currently displayed are considered, so hidden databases stay
                // untouched even if selected.
                List<Database> databaseList = View.DisplayedDatabases.Where(db => db.Selected == true).ToList();

                RunQuery(databaseList);
            }
        }


        /// <summary>
        /// Stops the current query from running if it is currently running
        /// </summary>
        public void StopQuery() {
            // Does nothing unless a query is running on this tab.
            if (m_RunQuery != null && m_RunQuery.IsBusy) {
                //Cancel the thread
                m_RunQuery.CancelAsync();
                // Cancellation is only checked between databases, so the current database finishes
                // before the worker stops.
                View.Status = "Stopping. Please wait...";
            }
        }


        /// <summary>
        /// Toggle the selection of the currently selected <see cref="Database"/>
        /// </summary>
        public void ToggleSelectedDatabase() {
            Database selectedDatabase = View.SelectedDatabase;

            if (selectedDatabase != null) {
                selectedDatabase.Selected = !selectedDatabase.Selected;
            }
        }

        /// <summary>
        /// Selects all of the databases being displayed on the view
        /// </summary>
        public void SelectAll() {
            if (View.DisplayedDatabases != null) {
                foreach (Database database in View.DisplayedDatabases) {
                    database.Selected = true;
                }
            }
        }

        /// <summary>
        /// Select only the databases for which the last query has succeeded
        /// </summary>
        public void SelectSuccess() {
            if (View.DisplayedDatabases != null) {
                foreach (Database database in View.DisplayedDatabases) {
                    // Databases with no result always end up unselected.
                    database.Selected = database.Result != null && database.Result.QuerySucceeded;
                }
            }
        }

        /// <summary>
        /// Select only the databases for which the last query has failed
        /// </summary>
        public void SelectFailure() {
            if (View.DisplayedDatabases != null) {
                foreach (Database database in View.DisplayedDatabases) {
                    // Same pattern as SelectSuccess, so a database with no result is never
                    // selected as a failure.
                    database.Selected = database.Result != null && !database.Result.QuerySucceeded;
                }
            }
        }

        /// <summary>
        /// Invert all of the current <see cref="Database"/> selections
        /// </summary>
        public void InvertSelection() {
            if (View.DisplayedDatabases != null) {
                foreach (Database database in View.DisplayedDatabases) {
                    database.Selected = !database.Selected;
                }
            }
        }

        /// <summary>
        /// Edit the currently selected <see cref="Database"/>
        /// </summary>
        public void EditSelectedDatabase() {
            Database selectedDatabase = View.SelectedDatabase;
            if (selectedDatabase != null) {
                ViewManager.ViewFactory.EditDatabase(selectedDatabase, m_MainWindowPresenter.View);

                //Force a refresh of the grid
                View.RefreshDataGrid();
            }
        }

        /// <summary>
        /// Add one or more databases to the list of databases
        /// </summary>
        public void AddDatabases() {
            ViewManager.ViewFactory.AddDatabase(View, m_MainWindowPresenter.View);

            // Re-applying the filter keeps any newly added databases subject to the same name,
            // status and plugin rules.
            if (View.FilterApplied) {
                //There is a filter so check whether new total should be applied to the filter
                //otherwise set the list of displayed databases to the entire list for this view
                ApplyDBListFilter();
            } else {
                View.DisplayedDatabases = View.DatabaseList;
                View.RefreshDataGrid();
            }
        }

        /// <summary>
        /// Remove one or more dataases to the list of databases
        /// </summary>
        public void RemoveDatabases() {
            ViewManager.ViewFactory.RemoveDatabases(View, m_MainWindowPresenter.View);

            if (View.FilterApplied) {
                //There is a filter so check whether new total should be applied to the filter
                //otherwise set the list of displayed databases to the entire list for this view
                ApplyDBListFilter();
            } else {
                View.DisplayedDatabases = View.DatabaseList;
                View.RefreshDataGrid();
            }
        }

        /// <summary>
        /// Applies the filters currently set on the view to the database list
        /// </summary>
        public void ApplyDBListFilter() {
            string dbName = View.DatabaseNameFilter;
            bool onlySuccessfull = View.SuccessfullQueryFilter;
            Guid pluginID = View.SelectedPluginID;
            List<Database> theList = View.DatabaseList;

            // A null list leaves the displayed list and FilterApplied unchanged.
            if (theList != null) {
                if (!string.IsNullOrEmpty(dbName)) {
                    //Filter based on the database name and server (names) containg the given parameter
                    theList = theList.Where(db => ((db.DatabaseName.Contains(dbName)) || (db.DatabaseServer.ServerName.Contains(dbName)))).ToList();
                }

                if (onlySuccessfull) {
                    //Filter out any database that didn't succeed
                    theList = theList.Where(db => db.Result != null && db.Result.QuerySucceeded).ToList();
                }

                // Guid.Empty is the "All database types" entry added in PopulateAvailablePlugins,
                // so it applies no plugin filter.
                if (pluginID != Guid.Empty) {
                    //filter the list
                    theList = theList.Where(db => db.DatabaseServer.ServerID == pluginID).ToList();
                }

                //Now apply the list
                View.DisplayedDatabases = theList;

                //Update the view
                View.RefreshDataGrid();
                // Set only after the displayed list is replaced, so AddDatabases and
                // RemoveDatabases re-filter from now on.
                View.FilterApplied = true;
            }
        }
        /// <summary>
        /// Removes all filters currently applied to the database list
        /// </summary>
        public void RemoveDBListFilter() {
            //Set the new datasource
            View.DisplayedDatabases = View.DatabaseList;
            View.RefreshDataGrid();

            //Clear all filters
            View.DatabaseNameFilter = string.Empty;
            View.SelectedPluginID = Guid.Empty;
            View.SuccessfullQueryFilter = false;
            View.FilterApplied = false;
        }


        /// <summary>
        /// Populates the <see cref="IQueryView.AvailablePlugins"/> to be used in the select database plugin
        /// for filtering purposes
        /// </summary>
        public void PopulateAvailablePlugins() {
            Dictionary<Guid, string> plugins = new Dictionary<Guid, string>();
            // Guid.Empty stands for no plugin filter and must stay first so it is the default
            // choice.
            plugins.Add(Guid.Empty, "All database types");
            plugins.AddRange(ServersService.GetServerPluginList());

            View.AvailablePlugins = plugins;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Runs a query for a list of databases
        /// </summary>
        /// <param name="dbList">The list of <see cref="Models.Database"/> to run the query on</param>
        private void RunQuery(List<Database> dbList) {
            Query query = View.LoadedQuery;

            // A query needs at least one database and some query text; otherwise nothing starts
            // and the editor stays enabled.
            if (dbList != null && dbList.Count > 0 && query != null && !string.IsNullOrEmpty(query.QueryText)) {
                //Disable the editor
                View.EditorEnabled = false;

                //Reset all result sets
                foreach (Database database in dbList) {
                    // Old results are cleared first so that a cancelled run does not leave stale
                    // results on unprocessed databases.
                    database.Result = null;
                }

                //Instantiate a worker so that the app is still reactive on screen
                m_RunQuery = new BackgroundWorker();

                m_RunQuery.WorkerReportsProgress = true;
                m_RunQuery.WorkerSupportsCancellation = true;
                // Handlers are attached before RunWorkerAsync so no completion or progress event
                // is missed.
                m_RunQuery.RunWorkerCompleted += new RunWorkerCompletedEventHandler(runQuery_RunWorkerCompleted);
                m_RunQuery.ProgressChanged += new ProgressChangedEventHandler(runQuery_ProgressChanged);
                m_RunQuery.DoWork += new DoWorkEventHandler(runQuery_DoWork);

                //Create the parameters
                dynamic parms = new System.Dynamic.ExpandoObject();
                parms.Query = query;
                parms.DatabaseList = dbList;

                //Start running the query
                m_RunQuery.RunWorkerAsync(parms);
            }
        }

        #region Run Query Worker Methods

        private void runQuery_DoWork(object sender, DoWorkEventArgs e) {
            //Get the parameters from the worker
            dynamic parms = e.Argument;

            //get the list of databases and the query to run on them
            List<Database> dbList = parms.DatabaseList;
            Models.Query theQuery = parms.Query;

            // Fractional steps, rounded when reported, so any number of databases moves the
            // progress.
            double step = 100.0 / dbList.Count;
            double perc = 0;

            foreach (Models.Database db in dbList) {

                // A new service is created per database because each database may use a different
                // server plugin.
                ServersService serviceProvider = new ServersService(db.DatabaseServer.ServerID);

                if (serviceProvider.IsConnected) {
                    //Get the level of progress for the query
                    perc += step;
                    // Progress is reported before the query runs, so the status names the database
                    // now being queried.
                    m_RunQuery.ReportProgress((int)Math.Round(perc), db);

                    //find the result
                    db.Result = serviceProvider.RunQuery(db, theQuery);

                } else {
                    string error = string.Format("No plug in with ID \"{0}\" can be loaded for this database. Query aborted", db.DatabaseServer.ServerID);
                    // A failed plugin load is stored as a result for the database so it shows as a
                    // failure rather than being skipped.
                    db.Result = new QueryResult(null, error, db.DatabaseId);
                }
                
                //Check if the thread was cancelled
                if (m_RunQuery.CancellationPending) {
                    break;
                }
            }
        }

        private void runQuery_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Runs on the thread that started the worker, so the view can be updated directly.
            View.Progress = e.ProgressPercentage;

            if (e.UserState is Database) {
                Database db = (Database)e.UserState;
                View.Status = string.Format("Running Query on {0}", db.DatabaseName);
            }
        }

        /// <summary>
        /// Runs on completion, on cancellation and on an error alike, re-enabling the editor in
        /// each case; an error that stopped the run is shown.
        /// </summary>
        private void runQuery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            if (e.Error != null) {
                ViewManager.ViewFactory.DisplayError(string.Format("The query stopped due to the following error:\n\n{0}", e.Error.Message), "Run Query Error");
            }
            View.EditorEnabled = true;
            View.Status = "Ready";
            View.Progress = 0;
        }
        #endregion
        #endregion
    }
}
