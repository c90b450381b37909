/*
 * The main WPF window serves as the view for MainWindowPresenter. Each query is a QueryTab control
 * hosted as the content of a TabItem in tabQueries, and menu handlers forward to the presenter,
 * passing the selected query where they need one. Selection is kept in sync in both directions:
 * SelectionChanged on the tab control writes SelectedQueryTab, and a value-changed listener on
 * that property selects the matching TabItem. The constructor's order matters: controls are built
 * first, then the listener is attached, then the presenter is created and asked for a first query.
 * Closing the window is vetoed whenever the presenter's CloseApplication returns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Models;
using Views;
using SuperQuery.UserControls;
using Presenters;

namespace SuperQuery
{
    /// <summary>
    /// MainWindow View
    /// </summary>
    public partial class MainWindow : Window, IMainWindowView
    {
        #region Members
        /// <summary>
        /// Created once in the constructor and passed to every QueryTab that NewQueryTab builds.
        /// </summary>
        readonly MainWindowPresenter m_Presenter;
        #endregion

        #region Dependency Properties
        /// <summary>
        /// SelectedQueryTab DependencyProperty
        /// </summary>
        private static readonly DependencyProperty SelectedQueryTabProperty =
            DependencyProperty.Register(
                "SelectedQueryTab",
                typeof(IQueryView),
                typeof(MainWindow),
                new UIPropertyMetadata(null));
        #endregion

        #region Constructors
        /// <summary>
        /// Create new instance of MainWindow
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            DataContext = this;
            // A DependencyPropertyDescriptor hooks changes to SelectedQueryTab without a callback
            // in its metadata. It is attached before the presenter exists, so any assignment made
            // from then on, including during the first NewQuery call, moves the tab control.
            DependencyPropertyDescriptor dp = DependencyPropertyDescriptor.FromProperty(SelectedQueryTabProperty, typeof(MainWindow));
            dp.AddValueChanged(this, SelectedQueryTabChanged);
            m_Presenter = new MainWindowPresenter(this);
            //Create New Tab and assign it as selected when opening window
            m_Presenter.NewQuery();
        }
        #endregion

        #region IMainWindowView Members
        /// <summary>
        /// These are plain auto-properties with no change notification, unlike SelectedQueryTab.
        /// </summary>
        public List<IQueryView> Queries { get; set; }

        public IQueryView SelectedQueryTab
        {
            get
            {
                return (IQueryView) GetValue(SelectedQueryTabProperty);
            }
            set
            {
                SetValue(SelectedQueryTabProperty, value);
            }
        }

        public UserConfiguration UserConfig { get; set; }

        public IQueryView NewQueryTab()
        {
            QueryTab newQueryTab = null;
            // If the "ClosableTabItem" resource is missing or is not a DataTemplate, no tab is
            // added and the method returns null after the message box, so callers must handle a
            // null view.
            var queryTabHeaderTemplate = TryFindResource("ClosableTabItem");
            if (queryTabHeaderTemplate != null && queryTabHeaderTemplate is DataTemplate)
            {
                // Each tab gets the shared presenter.
                newQueryTab = new QueryTab(m_Presenter);
                var newTabItem = new TabItem
                {
                    DataContext = newQueryTab,
                    Content = newQueryTab,
                    HeaderTemplate = (DataTemplate)queryTabHeaderTemplate
                };
                // The path "QueryName" is resolved against the TabItem's DataContext, the QueryTab
                // itself, so the header follows that query's name and is drawn by the header
                // template.
                var tabHeaderBinding = new Binding("QueryName");
                System.Windows.Data.BindingOperations.SetBinding(newTabItem, HeaderedContentControl.HeaderProperty, tabHeaderBinding);
                tabQueries.Items.Add(newTabItem);
            }
            else
            {
                MessageBox.Show(
                    "Unable to create new query tab due to missing or corrupt resources. The EXE may be corrupt",
                    "Critical Error", 
                    MessageBoxButton.OK, 
                    MessageBoxImage.Exclamation);
            }
            return newQueryTab;
        }

        public void CloseQueryTab(IQueryView queryTab)
        {
            // The tab is found by comparing its Content with the view. If no tab matches, or the
            // view is null, nothing is removed.
            var queryTabItem = ConvertQueryViewToTabItem(queryTab);
            if (queryTabItem != null)
            {
                tabQueries.Items.Remove(queryTabItem);
            }
        }
        #endregion

        #region GUI Event Methods

        /// <summary>
        /// Open New Query
        /// </summary>
        private void mnuNewQuery_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.NewQuery();
        }

        /// <summary>
        /// Open Query
        /// </summary>
        private void mnuOpenQupery_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.OpenQuery();
        }

        /// <summary>
        /// Save Query
        /// </summary>
        private void mnuSaveQuery_Click(object sender, RoutedEventArgs e)
        {
            // Save and Save As differ only in the boolean passed to the presenter. The same
            // pattern is used for the database-list menu items below.
            m_Presenter.SaveQuery(SelectedQueryTab, false);
        }

        /// <summary>
        /// Save Query As
        /// </summary>
        private void mnuSaveQueryAs_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SaveQuery(SelectedQueryTab, true);
        }

        /// <summary>
        /// Clear Database List
        /// </summary>
        private void mnuClearDatabaseList_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.NewDatabaseList(SelectedQueryTab);
        }

        /// <summary>
        /// Open Database List
        /// </summary>
        private void mnuOpenDatabaseList_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.OpenDatabaseList(SelectedQueryTab);
        }

        /// <summary>
        /// Save Database List
        /// </summary>
        private void mnuSaveDatabaseList_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SaveDatabaseList(SelectedQueryTab, false);
        }

        /// <summary>
        /// Save Database List As
        /// </summary>
        private void mnuSaveDatabaseListAs_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SaveDatabaseList(SelectedQueryTab, true);
        }

        /// <summary>
        /// Close Window
        /// </summary>
        private void mnuQuit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Open Help Menu
        /// </summary>
        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.ShowHelp();
        }
        /// <summary>
        /// Open About Window
        /// </summary>
        private void mnuAbout_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.ShowAbout();
        }

        private void btnTabClose_Click(object sender, RoutedEventArgs e)
        {
            // e.Source is the button that raised the click. The query is closed only when that
            // button's Tag holds an IQueryView, and the presenter is left to decide what closing
            // involves.
            var button = (Button) e.Source;
            if (button != null && button.Tag is IQueryView)
            {
                var queryToClose = (IQueryView) button.Tag;
                m_Presenter.CloseQuery(queryToClose);
            }

        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Find query tab matching passed in query view
        /// </summary>
        /// <param name="queryView">IQueryView referenced by query tab</param>
        /// <returns></returns>
        private TabItem ConvertQueryViewToTabItem(IQueryView queryView)
        {
            TabItem retTabItem = null;
            if (queryView != null)
            {
                // The first TabItem whose Content equals the view wins, and null is returned when
                // none matches.
                retTabItem = tabQueries.Items.Cast<TabItem>().Where(item => item.Content.Equals(queryView)).FirstOrDefault();
            }
            return retTabItem;
        }

        /// <summary>
        /// Convert query tab to it reference query view
        /// </summary>
        /// <param name="tabItem"></param>
        /// <returns></returns>
        private IQueryView ConvertTabItemToQueryView(TabItem tabItem)
        {
            IQueryView retQueryView = null;
            // Returns null for a null tab or for a tab whose content is not a query view.
            if ((tabItem != null) && (tabItem.Content is IQueryView))
            {
                retQueryView = (IQueryView)tabItem.Content;
            }

            return retQueryView;
        }
        #endregion

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The presenter decides whether the application may close, and setting Cancel keeps
            // the window open.
            if (!m_Presenter.CloseApplication())
            {
                e.Cancel = true;
            }
        }

        private void tabQueries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem becomes null once no tab is selected, for example after the last tab is
            // closed. SelectedQueryTab then becomes null, and the menu handlers pass that null to
            // the presenter.
            if (tabQueries.SelectedItem != null)
            {
                var tabItem = (TabItem)tabQueries.SelectedItem;
                // This assignment triggers SelectedQueryTabChanged, which reselects the same
                // TabItem. Because that item is already selected, the two handlers do not keep
                // calling each other.
                SelectedQueryTab = (IQueryView)tabItem.Content;    
            }
            else
            {
                SelectedQueryTab = null;
            }
        }

        private void SelectedQueryTabChanged(object sender, EventArgs e)
        {
            // When SelectedQueryTab is null or belongs to no tab, nothing matches and the current
            // selection is left as it is.
            var tabItem = tabQueries.Items.Cast<TabItem>().Where(tab => tab.Content.Equals(SelectedQueryTab)).FirstOrDefault();
            if (tabItem != null)
            {
                tabQueries.SelectedItem = tabItem;
            }
        }

        private void mnuExportResultSet_Click(object sender, RoutedEventArgs e)
        {
            // Exports the result sets of the currently selected query, which may be null.
            m_Presenter.ExportResultSets(SelectedQueryTab);
        }

        private void mnuSaveSettingsNow_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SaveUserConfiguration();
        }
    }
}
