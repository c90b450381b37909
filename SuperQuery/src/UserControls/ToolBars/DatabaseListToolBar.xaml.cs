/*
 * A toolbar for the database list, with add and remove buttons and a selection menu. Each click
 * reports a ToolBarButtons value through the base class's OnToolBarOperation. The EnabledChanged
 * override applies the base Enabled state to all three controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SuperQuery.UserControls.ToolBars
{
    /// <summary>
    /// Interaction logic for DatabaseListToolBar.xaml
    /// </summary>
    public partial class DatabaseListToolBar : ToolBarBase
    {
        public DatabaseListToolBar()
        {
            InitializeComponent();
            // Called once at construction so the controls match the initial Enabled value before
            // any change event. The override ignores the null arguments.
            EnabledChanged(null, null);
        }

        protected override void EnabledChanged(object sender, EventArgs e)
        {
            bool isEnabled = this.Enabled;
            this.btnAddDatabases.IsEnabled = isEnabled;
            this.btnRemoveDatabases.IsEnabled = isEnabled;
            // Disabling the menu blocks all four selection commands at once.
            this.mnuSelect.IsEnabled = isEnabled;
        }

        private void btnAddDatabases_Click(object sender, RoutedEventArgs e)
        {
            this.OnToolBarOperation(ToolBarButtons.AddDatabase);
        }

        private void btnRemoveDatabases_Click(object sender, RoutedEventArgs e)
        {
            this.OnToolBarOperation(ToolBarButtons.RemoveDataBase);
        }

        private void mnuSelectFailures_Click(object sender, RoutedEventArgs e)
        {
            OnToolBarOperation(ToolBarButtons.SelectFailures);
        }

        private void mnuSelectSuccesses_Click(object sender, RoutedEventArgs e)
        {
            OnToolBarOperation(ToolBarButtons.SelectSuccesses);
        }

        private void mnuSelectAll_Click(object sender, RoutedEventArgs e)
        {
            OnToolBarOperation(ToolBarButtons.SelectAll);
        }

        private void mnuSelectInvert_Click(object sender, RoutedEventArgs e)
        {
            this.OnToolBarOperation(ToolBarButtons.InvertSelection);
        }
    }
}
