/*
 * A tab that edits one query and runs it against a list of databases, acting as the view driven by
 * a QueryTabPresenter. State shared with the presenter and XAML is held in dependency properties
 * so bindings update. This covers the loaded query, the selected result, plugins, filters,
 * progress and status. Bookkeeping such as DatabaseList, the list name and the dirty flags are
 * plain properties. Toolbar buttons, the Space key in the grid and the filter buttons all forward
 * to presenter methods. Selecting a grid row shows that database's stored result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using System.Data.SqlClient;
using SuperQuery.UserControls.ToolBars;
using Microsoft.Win32;
using System.Xml.Serialization;
using Models;
using Presenters;
using Views;
using System.Windows.Threading;

namespace SuperQuery.UserControls
{
    /// <summary>
    /// Interaction logic for QueryTab.xaml
    /// </summary>
    public partial class QueryTab : UserControl, IQueryView
    {
        public QueryTab(MainWindowPresenter parentPresenter)
        {
            // Controls must exist before the presenter is built, because the presenter reads and
            // sets view members.
            this.InitializeComponent();

            m_Presenter = new QueryTabPresenter(this, parentPresenter);
            // Fills AvailablePlugins during construction, before the Loaded handler tries to
            // select a plugin.
            m_Presenter.PopulateAvailablePlugins();
            
        }

        #region Dependancy Properties

        private static readonly DependencyProperty LoadedQueryProperty = DependencyProperty.Register("LoadedQuery", typeof(Query), typeof(QueryTab), new UIPropertyMetadata(null));
        private static readonly DependencyProperty QueryNameProperty = DependencyProperty.Register("QueryName", typeof(string), typeof(QueryTab), new UIPropertyMetadata(string.Empty));
        private static readonly DependencyProperty SelectedResultProperty = DependencyProperty.Register("SelectedResult", typeof(QueryResult), typeof(QueryTab), new UIPropertyMetadata(null));
        /// <summary>
        /// Defaults to true, so the editor starts enabled until the presenter turns it off.
        /// </summary>
        private static readonly DependencyProperty EditorEnabledProperty = DependencyProperty.Register("EditorEnabled", typeof(bool), typeof(QueryTab), new UIPropertyMetadata(true));
        private static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(int), typeof(QueryTab), new UIPropertyMetadata(0));
        private static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(string), typeof(QueryTab), new UIPropertyMetadata(null));
        private static readonly DependencyProperty AvailablePluginsProperty = DependencyProperty.Register("AvailablePlugins", typeof(Dictionary<Guid, String>), typeof(QueryTab), new UIPropertyMetadata(null));        
        private static readonly DependencyProperty DisplayedDatabasesProperty = DependencyProperty.Register("DisplayedDatabases", typeof(List<Database>), typeof(QueryTab), new UIPropertyMetadata(null));
        /// <summary>
        /// Both filter flags default to false, so the tab starts unfiltered.
        /// </summary>
        private static readonly DependencyProperty SuccessfullQueryFilterProperty = DependencyProperty.Register("SuccessfullQueryFilter", typeof(bool), typeof(QueryTab), new UIPropertyMetadata(false));
        private static readonly DependencyProperty DatabaseNameFilterProperty = DependencyProperty.Register("DatabaseNameFilter", typeof(string), typeof(QueryTab), new UIPropertyMetadata(null));
        private static readonly DependencyProperty FilterAppliedProperty = DependencyProperty.Register("FilterApplied", typeof(bool), typeof(QueryTab), new UIPropertyMetadata(false));
        #endregion

        #region Public Properties

        #region IQueryView Members

        /// <summary>
        /// The query text box and the query toolbar's type and timeout boxes are bound to this
        /// query.
        /// </summary>
        public Query LoadedQuery
        {
            get { return (Query)GetValue(LoadedQueryProperty); }
            set { SetValue(LoadedQueryProperty, value); }
        }

        /// <summary>
        /// Set by any edit to the query text, and never cleared in this class.
        /// </summary>
        public bool IsDirty { get; set; }

        public bool SelectedForSaving { get; set; }

        public string QueryName
        {
            get { return (string)GetValue(QueryNameProperty); }
            set { SetValue(QueryNameProperty, value); }
        }

        public QueryResult SelectedResult
        {
            get { return (QueryResult)GetValue(SelectedResultProperty); }
            set { SetValue(SelectedResultProperty, value); }
        }

        public Database SelectedDatabase
        {
            get
            {
                // Null when no row is selected or the selected item is not a Database.
                Database db = null;

                if (this.grdDatabases.SelectedItem != null && this.grdDatabases.SelectedItem is Database)
                {
                    db = (Database)this.grdDatabases.SelectedItem;
                }

                return db;
            }

            set
            {
                // Membership is checked against the full DatabaseList rather than
                // DisplayedDatabases, and a database not in that list leaves the selection
                // unchanged.
                if (this.DatabaseList.Contains(value))
                {
                    this.grdDatabases.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// DatabaseList is a plain list. DisplayedDatabases is a dependency property, so assigning
        /// a new list to it raises change notification, while adding to either list in place does
        /// not.
        /// </summary>
        public List<Database> DatabaseList { get; set; }
        public List<Database> DisplayedDatabases 
        { 
            get { return (List<Database>)GetValue(DisplayedDatabasesProperty); }
            set { SetValue(DisplayedDatabasesProperty, value); }
        }

        public string DatabaseListName { get; set; }
        public bool IsListDirty { get; set; }

        public bool EditorEnabled
        {
            get { return (bool)GetValue(EditorEnabledProperty); }
            set { SetValue(EditorEnabledProperty, value); }
        }

        public string Status 
        { 
            get { return (string)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public int Progress 
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        public void RefreshDataGrid()
        {
            // Skipped when there is nothing displayed.
            if (this.DisplayedDatabases != null && this.DisplayedDatabases.Count > 0)
            {
                //Refresh the Databases DataGrid
                IEditableCollectionView editable = this.grdDatabases.Items;
                // Any pending row edit is committed first, because WPF's Items.Refresh throws
                // while an edit transaction is open.
                editable.CommitEdit();
                this.grdDatabases.Items.Refresh();
            }
        }

        public Dictionary<Guid, String> AvailablePlugins
        {
            get { return (Dictionary<Guid, String>)GetValue(AvailablePluginsProperty); }
            set { SetValue(AvailablePluginsProperty, value); }
        }

        public string DatabaseNameFilter
        {
            get { return (string)GetValue(DatabaseNameFilterProperty); }
            set { SetValue(DatabaseNameFilterProperty, value); }
        }

        public bool SuccessfullQueryFilter
        {
            get { return (bool)GetValue(SuccessfullQueryFilterProperty); }
            set { SetValue(SuccessfullQueryFilterProperty, value); }
        }

        public bool FilterApplied
        {
            get { return (bool)GetValue(FilterAppliedProperty); }
            set { SetValue(FilterAppliedProperty, value); }
        }

        public Guid SelectedPluginID
        {
            get
            {
                // Guid.Empty when the combo box has no selected plugin pair.
                Guid serverPluginID = Guid.Empty;
                if (this.cboPlugins.SelectedItem != null && this.cboPlugins.SelectedItem is KeyValuePair<Guid, String>)
                {
                    serverPluginID = ((KeyValuePair<Guid, String>)this.cboPlugins.SelectedItem).Key;
                }
                return serverPluginID;
            }

            set
            {
                // Unknown ids are ignored.
                if (this.AvailablePlugins.ContainsKey(value))
                {
                    // A new pair is built from the id and its dictionary name, so selection relies
                    // on the combo box matching it by value to the listed pair with the same key
                    // and name.
                    this.cboPlugins.SelectedItem = new KeyValuePair<Guid, String>(value, this.AvailablePlugins[value]);
                }
            }
        }

        #endregion

        #endregion

        #region Control Events

        private void grdDatabases_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Copies the clicked database's Result into SelectedResult, so the result display
            // follows the grid selection.
            if (this.grdDatabases.SelectedItem != null && this.grdDatabases.SelectedItem is Database)
            {
                Database db = (Database)this.grdDatabases.SelectedItem;
                this.SelectedResult = db.Result;
            }
        }

        private void btnEditDB_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.EditSelectedDatabase();
        }

        private void grdDatabases_KeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the selected database through the presenter. Other keys fall through
            // to the grid's normal handling.
            if (e.Key == Key.Space)
            {
                m_Presenter.ToggleSelectedDatabase();
            }
        }

        /// <summary>
        /// Both toolbars raise the same button enum, so they share a single dispatcher.
        /// </summary>
        private void dbListToolBar_ToolBarOperation(ToolBars.ToolBarButtons buttonPressed)
        {
            this.ToolBarFunction(buttonPressed);
        }

        private void dbQueryToolBar_ToolBarOperation(ToolBars.ToolBarButtons buttonPressed)
        {
            this.ToolBarFunction(buttonPressed);
        }

        private void ToolBarFunction(ToolBars.ToolBarButtons buttonPressed)
        {
            // Buttons without a case here do nothing.
            switch (buttonPressed)
            {
                case ToolBars.ToolBarButtons.AddDatabase:
                    m_Presenter.AddDatabases();
                    break;
                case ToolBars.ToolBarButtons.RemoveDataBase:
                    m_Presenter.RemoveDatabases();
                    break;
                case ToolBars.ToolBarButtons.SelectAll:
                    m_Presenter.SelectAll();
                    break;
                case ToolBars.ToolBarButtons.SelectFailures:
                    m_Presenter.SelectFailure();
                    break;
                case ToolBars.ToolBarButtons.SelectSuccesses:
                    m_Presenter.SelectSuccess();
                    break;
                case ToolBars.ToolBarButtons.InvertSelection:
                    m_Presenter.InvertSelection();
                    break;
                case ToolBars.ToolBarButtons.RunAll:
                    m_Presenter.RunQueryAll();
                    break;
                case ToolBars.ToolBarButtons.RunSelected:
                    m_Presenter.RunQuerySelected();
                    break;
                case ToolBars.ToolBarButtons.Stop:
                    m_Presenter.StopQuery();
                    break;                
            }

        }

        private void txtQuery_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any change to the text, including a programmatic one, marks the query dirty.
            IsDirty = true;
        }

        private void btnApplyFilter_Click(object sender, RoutedEventArgs e)
        {
            this.m_Presenter.ApplyDBListFilter();
        }

        private void btnRemoveFilter_Click(object sender, RoutedEventArgs e)
        {
            this.m_Presenter.RemoveDBListFilter();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The setter only changes the combo box when AvailablePlugins has Guid.Empty as a key,
            // and it needs AvailablePlugins to be non-null when the tab loads.
            this.SelectedPluginID = Guid.Empty;
        }

        #endregion

        private QueryTabPresenter m_Presenter;

    }
}
