using System;
using System.Windows;
using Models;

namespace SuperQuery.UserControls.ToolBars
{
    /// <summary>
    /// Query ToolBar Base
    /// </summary>
    public partial class QueryToolBar : ToolBarBase
    {
        #region Constructors
        /// <summary>
        /// Create new instance of QueryToolBar
        /// </summary>
        public QueryToolBar()
        {
            InitializeComponent();
            // The type and timeout boxes bind to the LoadedQuery of the query tab holding this
            // toolbar.
            cboTypeOfQuery.ItemsSource = Enum.GetValues(typeof(Query.QueryType));
            // The handler ignores its arguments. It is called once with nulls so the initial
            // button states match Enabled before any change event fires.
            EnabledChanged(null, null);
        }
        #endregion

        #region GUI Events
        /// <summary>
        /// Handle Changes in Enabled state to update button display
        /// </summary>
        protected override void EnabledChanged(object sender, EventArgs e)
        {
            bool currentState = Enabled;
            btnRunAll.IsEnabled = currentState;
            btnRunSelected.IsEnabled = currentState;
            // Stop is always in the opposite state to the run buttons, so Stop and Run are never
            // both clickable.
            btnStop.IsEnabled = !currentState; //Opposite of run buttons
            cboTypeOfQuery.IsEnabled = currentState;
            txtTimeOut.IsEnabled = currentState;
        }

        /// <summary>
        /// Statement Run button clicked
        /// </summary>
        private void btnRunAll_Click(object sender, RoutedEventArgs e)
        {
            OnToolBarOperation(ToolBarButtons.RunAll);
        }

        /// <summary>
        /// Run Selected button clicked
        /// </summary>
        private void btnRunSelected_Click(object sender, RoutedEventArgs e)
        {
            OnToolBarOperation(ToolBarButtons.RunSelected);
        }

        /// <summary>
        /// Stop button clicked
        /// </summary>
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            OnToolBarOperation(ToolBarButtons.Stop);
        }
        #endregion
    }
}
