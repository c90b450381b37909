/*
 * Drives the dialog that writes query result sets to a file. The constructor offers only databases
 * whose result holds a DataTable, each with its export flag cleared. SelectAll and SelectNone
 * toggle that flag, and BrowseForExportFile sets the target path. ExportData validates the input,
 * passes the flagged databases to QueryService.ExportResults and reports the outcome through
 * ViewManager.ViewFactory.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Models;
using Services;
using Views;

namespace Presenters
{
    public class ExportResultsPresenter : PresenterBase<IExportResultsView>
    {
        public ExportResultsPresenter(IExportResultsView view, List<Database> dbListToExport) : base(view)
        {
            // These defaults are set before the null check, so the view still has an empty list,
            // grid output and column-list-with-headers style when no list is passed in.
            View.AvailableDatabases = new List<Database>();
            View.ExportStyle = QueryExportStyle.ColumnListWithHeaders;
            View.ExportType = QueryExportType.Grid;

            if (dbListToExport != null)
            {
                // A database is dropped if its Result is null, if Result.Result is null, or if
                // Result.Result is not a DataTable.
                var dataTableResults = dbListToExport.Where(db => db.Result != null && db.Result.Result != null && db.Result.Result is DataTable).ToList();

                foreach (var database in dataTableResults)
                {
                    // The flag lives on each database's Result object, so clearing it here also
                    // clears any selection left over from an earlier use of those results.
                    database.Result.SelectedForExport = false;
                }
                
                View.AvailableDatabases = dataTableResults;
            }
        } 

        public void BrowseForExportFile()
        {
            var exportFile = ViewManager.ViewFactory.GetFileToSave("Enter a file name to export the result sets to", "", "All Files (*.*)|*.*", "Query Results.txt", View);

            // A null or empty return leaves the file already set in the view unchanged.
            if (!string.IsNullOrEmpty(exportFile))
            {
                View.ExportFile = exportFile;
            }
        }

        public void SelectAll()
        {
            foreach (var database in View.AvailableDatabases)
            {
                database.Result.SelectedForExport = true;
            }
        }

        public void SelectNone()
        {
            foreach (var database in View.AvailableDatabases)
            {
                database.Result.SelectedForExport = false;
            }
        }

        /// <summary>
        /// Returns true only when validation passes and ExportResults reports no error. Every
        /// failure is shown to the user in an error dialog and returns false.
        /// </summary>
        public bool ExportData()
        {
            var success = false;
            var validationFailure = Validate();

            if (!string.IsNullOrEmpty(validationFailure))
            {
                ViewManager.ViewFactory.DisplayError(validationFailure, "Export Error");
            }
            else
            {
                var queryService = new QueryService();
                string error;
                var databasesForExport = View.AvailableDatabases.Where(x => x.Result.SelectedForExport).ToList();

                if (databasesForExport != null)
                {
                    // ExportResults reports failure through the out error string, so whether that
                    // string is empty decides between the error and success dialogs.
                    queryService.ExportResults(View.ExportFile, databasesForExport, View.ExportType, View.ExportStyle, out error);

                    if (!string.IsNullOrEmpty(error))
                    {
                        ViewManager.ViewFactory.DisplayError(error, "Export Error");
                    }
                    else
                    {
                        ViewManager.ViewFactory.DisplayMessage("Export completed successfully", "Export Results");
                        success = true;
                    }
                }
                else
                {
                    ViewManager.ViewFactory.DisplayError("No data to export!", "Export Error");
                }
                
            }

            return success;
        }

        /// <summary>
        /// Returns an empty string when the input is valid, otherwise the messages joined by "\n".
        /// With a file set but nothing selected, the result starts with "\n" followed by the
        /// selection message. With neither, the file message comes first and the selection message
        /// second.
        /// </summary>
        private string Validate()
        {
            var validationFailure = string.Empty;

            if (string.IsNullOrEmpty(View.ExportFile))
            {
                validationFailure = "You need to enter an file to export the data to";
            }  

            if (View.AvailableDatabases.Where(x => x.Result.SelectedForExport).Count() <= 0)
            {
                validationFailure = string.Format("{0}\n{1}", validationFailure, "You need to select at least one result set to export");
            }

            return validationFailure;
        }
    }
}
