/*
 * Implements the presenters' IViewFactory with WPF. Each dialog is built with its data, shown
 * modally under the window found for the calling view, and any answer is read back from it after
 * it closes. OwnerOf turns a view into a window: either the view itself or the window holding it.
 * For any other view it gives null, and the dialog's Owner is left null. The question, error and
 * message boxes take no view and are shown without an owner.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using Microsoft.Win32;
using Models;
using Views;

namespace SuperQuery
{
    /// <summary>
    /// Opens the program's WPF windows and dialogs for the presenters; each dialog is modal and
    /// owned by the window of the view that asked for it.
    /// </summary>
    public class WPFViewFactory : IViewFactory
    {
        public void EditDatabase(Database dataBaseToEdit, IView parentView)
        {
            ShowDialog(new EditDatabase(dataBaseToEdit), parentView);
        }

        public void AddDatabase(IQueryView parentQueryTab, IView parentView)
        {
            ShowDialog(new AddDatabases(parentQueryTab), parentView);
        }

        public void RemoveDatabases(IQueryView parentQueryTab, IView parentView)
        {
            ShowDialog(new RemoveDatabases(parentQueryTab), parentView);
        }

        public void DBListUpgrade(List<Database> dbListToUpgrade, IView parentView)
        {
            ShowDialog(new DBListUpgrade(dbListToUpgrade), parentView);
        }

        public void ExportResults(List<Database> dbListToExport, IView parentView)
        {
            ShowDialog(new ExportResults(dbListToExport), parentView);
        }

        public List<IQueryView> SaveItems(List<IQueryView> queryViewsToSave, IView parentView)
        {
            var saveItems = new SaveItems(queryViewsToSave);
            // ShowDialog blocks until the dialog closes, so QueriesSelectedToSave is read only
            // after the user has made the choice.
            ShowDialog(saveItems, parentView);
            return saveItems.QueriesSelectedToSave;
        }

        public void About(IView parentView)
        {
            // Name and version come from the assembly that holds this class, so the About box
            // reports the WPF program's own assembly.
            var program = Assembly.GetExecutingAssembly().GetName();
            MessageBox.Show(OwnerOf(parentView), string.Format("{0}\n\nVersion {1}", program.Name, program.Version), "About " + program.Name,
                            MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public bool? AskQuestion(string message, string title, bool showCancel)
        {
            var answer = MessageBox.Show(message, title, showCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Cancel gives null, Yes gives true and No gives false.
            return answer == MessageBoxResult.Cancel ? (bool?)null : answer == MessageBoxResult.Yes;
        }

        public void DisplayError(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        public void DisplayMessage(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public string GetFileToOpen(string title, string defaultExt, string filters, IView parentView)
        {
            var dialog = new OpenFileDialog { Title = title, DefaultExt = defaultExt, Filter = filters };
            // ShowDialog returns a nullable bool, so comparing it with true turns both false and
            // null into a null file name.
            return dialog.ShowDialog(OwnerOf(parentView)) == true ? dialog.FileName : null;
        }

        public string GetFileToSave(string title, string defaultExt, string filters, string defaultFileName, IView parentView)
        {
            var dialog = new SaveFileDialog { Title = title, DefaultExt = defaultExt, Filter = filters, FileName = defaultFileName };
            return dialog.ShowDialog(OwnerOf(parentView)) == true ? dialog.FileName : null;
        }

        private static void ShowDialog(Window dialog, IView parentView)
        {
            dialog.Owner = OwnerOf(parentView);
            dialog.ShowDialog();
        }

        /// <summary>
        /// The window a view is, or sits in.
        /// </summary>
        private static Window OwnerOf(IView view)
        {
            // The as-cast comes first because a Window is itself a DependencyObject.
            // Window.GetWindow then finds the window holding a control, and a view that is neither
            // gives null.
            return view as Window ?? (view is DependencyObject ? Window.GetWindow((DependencyObject)view) : null);
        }
    }
}
