/*
 * Factory contract that opens the dialogs the views need: editing, adding and removing databases,
 * upgrading a database list, exporting results, picking queries to save, and about, question,
 * error, message and file dialogs. Most of its methods take a parent view argument.
 */
using System.Collections.Generic;
using Models;

namespace Views
{
    public interface IViewFactory
    {
        // Standard Database
        void EditDatabase(Database dataBaseToEdit, IView parentView);
        
        // Query Database
        void AddDatabase(IQueryView parentQueryTab, IView parentView);
        void RemoveDatabases(IQueryView parentQueryTab, IView parentView);

        // DB list
        void DBListUpgrade(List<Database> dbListToUpgrade, IView parentView);
        
        // Export
        void ExportResults(List<Database> dbListToExport, IView parentView);
        
        // Save
        List<IQueryView> SaveItems(List<IQueryView> queryViewsToSave, IView parentView);

        // General Dialogs
        void About(IView parentView);
        /// <summary>
        /// The nullable result allows a third, null answer besides true and false, which fits the
        /// showCancel option.
        /// </summary>
        bool? AskQuestion(string message, string title, bool showCancel);
        void DisplayError(string message, string title);
        void DisplayMessage(string message, string title);
        string GetFileToOpen(string title, string defaultExt, string filters, IView parentView);
        string GetFileToSave(string title, string defaultExt, string filters, string defaultFileName, IView parentView);
    }
}
