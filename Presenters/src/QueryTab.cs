using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Models;
using ServerService = Services.Servers;
using Views;

namespace Presenters
{
    /// <summary>
    /// Query tab user control Presenter
    /// </summary>
    public class QueryTab : PresenterBase<IQueryView>
    {
        private readonly MainWindow     m_MainWindowPresenter;
        private          BackgroundWorker m_RunQuery;


        /// <summary>
        /// Query tab user control Presenter Constructor
        /// </summary>
        /// <param name="view">View interface for this presenter to use</param>
        /// <param name="mainWindowPresenter">MainWindow Presenter containing this Presenter</param>
        public QueryTab(IQueryView view, MainWindow mainWindowPresenter)
            : base(view)
        {
            m_MainWindowPresenter = mainWindowPresenter;
        }


        /// <summary>
        /// Runs the query in the textbox against all of the databases in the Database List
        /// </summary>
        public void RunQueryAll()
        {
            // Run the query against ALL databases in the list
            RunQuery(View.DatabaseList);
        }


        /// <summary>
        /// Runs the query in the textbox against only the Databases highlighted (selected) in the Database
        /// List
        /// </summary>
        public void RunQuerySelected()
        {
            if (View.DatabaseList != null)
            {
                // Get all the selected databases in the list
                List<Database> selectedDatabases = View.DatabaseList.Where(db => db.Selected).ToList();

                RunQuery(selectedDatabases);
            }
        }


        /// <summary>
        /// Stop the query cancels the background worker thread
        /// </summary>
        public void StopQuery()
        {
            if (m_RunQuery != null)
            {
                m_RunQuery.CancelAsync();
            }
        }


        /// <summary>
        /// Toggles the selected item in the database list
        /// </summary>
        public void ToggleSelectedDatabase()
        {
            Database selectedDb = View.SelectedDatabase;
            if (selectedDb != null)
            {
                selectedDb.Selected = !selectedDb.Selected;
            }
        }

        public void SelectAll()
        {
            if (View.DatabaseList != null)
            {
                foreach (Database db in View.DatabaseList)
                {
                    db.Selected = true;
                }
            }
        }

        public void SelectSuccess()
        {
            if (View.DatabaseList != null)
            {
                foreach (Database db in View.DatabaseList)
                {
                    // Databases that have no result yet, because they never ran or were skipped by
                    // a cancel, are deselected by both SelectSuccess and SelectFailure.
                    db.Selected = db.Result != null && db.Result.QuerySucceeded;
                }
            }
        }

        public void SelectFailure()
        {
            if (View.DatabaseList != null)
            {
                foreach (Database db in View.DatabaseList)
                {
                    db.Selected = db.Result != null && !db.Result.QuerySucceeded;
                }
            }
        }

        public void InvertSelection()
        {
            if (View.DatabaseList != null)
            {
                foreach (Database db in View.DatabaseList)
                {
                    db.Selected = !db.Selected;
                }
            }
        }


        /// <summary>
        /// Common method for both Run Query methods. Runs the query in the textbox against
        /// provided list of databases
        /// </summary>
        /// <param name="dbList">List of database to run the query against</param>
        private void RunQuery(List<Database> dbList)
        {
            Query mainQuery = View.LoadedQuery;
            // Nothing runs, and the editor stays enabled, when the list is empty or the query text
            // is empty.
            if (dbList != null && dbList.Count > 0 && mainQuery != null && !string.IsNullOrEmpty(mainQuery.QueryText))
            {
                // Disable the editor pane while query is running
                View.EditorEnabled = false;

                // Reset all results
                foreach (Database db in dbList)
                {
                    // Clearing old results first means that, after a cancelled run, only the
                    // databases actually queried hold a result.
                    db.Result = null;
                }

                // Setup background worker to run the query(ies) in a separate thread
                m_RunQuery = new BackgroundWorker();
                m_RunQuery.WorkerReportsProgress      = true;
                m_RunQuery.WorkerSupportsCancellation = true;
                m_RunQuery.RunWorkerCompleted        += new RunWorkerCompletedEventHandler(runQuery_RunWorkerCompleted);
                m_RunQuery.ProgressChanged           += new ProgressChangedEventHandler(runQuery_ProgressChanged);
                m_RunQuery.DoWork                    += new DoWorkEventHandler(runQuery_DoWork);
                // An anonymous object carries both arguments to the worker; DoWork reads it back
                // through dynamic, so the property names must match.
                m_RunQuery.RunWorkerAsync(new { Query = mainQuery, DatabaseList = dbList });
            }
        }


        private void runQuery_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the query and databases to run against
            dynamic args     = e.Argument;
            List<Database> dbList = args.DatabaseList;
            Query    qry    = args.Query;


            // Setup for progress reporting
            Services.Servers server = new Services.Servers();
            // Integer division: 3 databases give a step of 33, so progress ends at 99, and more
            // than 100 databases give a step of 0. An empty list would divide by zero, but
            // RunQuery never starts the worker with one.
            int step = 100 / dbList.Count;
            int progress = 0;

            // Run the query agains all databases in the list
            foreach (Database db in dbList)
            {
                // Runs on the worker thread and writes each result straight onto the shared
                // Database object.
                db.Result = server.RunQuery(db, qry);

                // Update progress and notify our background worker
                progress += step;
                // The current database is passed as the user state along with the progress value.
                m_RunQuery.ReportProgress(progress, db);

                // Check if the backgroud worker was cancelled. If so, stop running this query
                if (m_RunQuery.CancellationPending)
                {
                    break;
                }
            }
        }


        private void runQuery_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }


        private void runQuery_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An error that stopped the run is shown
            if (e.Error != null)
            {
                m_MainWindowPresenter.View.DisplayError(string.Format("The query stopped due to the following error:\n\n{0}", e.Error.Message), "Run Query Error");
            }

            // Re-enable the editor form so the user can run more queries
            View.EditorEnabled = true;
        }
    }
}
