/*
 * A window that upgrades a list of databases by having the user pick one server plugin from a list
 * box. The presenter is given this view and the list. The available plugins are exposed through a
 * dependency property that the XAML binds to, because the window is its own DataContext. OK or a
 * double-click runs the presenter's upgrade and marks the upgrade complete before closing. Any
 * other close asks the user to confirm and can be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Models;
using Views;
using Presenters;


namespace SuperQuery
{
    /// <summary>
    /// Interaction logic for DBListUpgrade.xaml
    /// </summary>
    public partial class DBListUpgrade : Window, IDBListUpgradeView
    {
        private DBListUpgradePresenter m_Presenter;
        /// <summary>
        /// Becomes true only after UpgradeDBList has run. Window_Closing reads it to decide whether
        /// to ask for confirmation.
        /// </summary>
        private bool m_UpgradeComplete;

        /// <summary>
        /// Registered as a dependency property so bindings are notified when the plugin dictionary
        /// is replaced. The default value is null.
        /// </summary>
        private static readonly DependencyProperty AvailableServerPluginsProperty = 
            DependencyProperty.Register("AvailableServerPlugins",typeof(Dictionary<Guid, string>), typeof(DBListUpgrade), new UIPropertyMetadata(null));

        public DBListUpgrade(List<Database> dbListToUpgrade)
            : this()
        {
            // Bindings in the XAML resolve against this window's own properties, such as
            // AvailableServerPlugins.
            this.DataContext = this;
            this.m_Presenter = new DBListUpgradePresenter(this, dbListToUpgrade);
            this.m_UpgradeComplete = false;
        }

        private DBListUpgrade()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the dictionary of available server database plugins.
        /// </summary>
        public Dictionary<Guid, string> AvailableServerPlugins
        {
            get
            {
                return (Dictionary<Guid, string>)this.GetValue(AvailableServerPluginsProperty);
            }
            set
            {
                this.SetValue(AvailableServerPluginsProperty, value);
            }
        }

        public Guid SelectedServerPluginID
        {
            get
            {
                // Guid.Empty is returned when nothing is selected or when the selected item is not
                // a Guid-to-name pair.
                Guid retVal = Guid.Empty;
                if (this.lstServerPlugins.SelectedItem != null && this.lstServerPlugins.SelectedItem is KeyValuePair<Guid, string>)
                {
                    retVal = ((KeyValuePair<Guid, string>)this.lstServerPlugins.SelectedItem).Key;
                }
                return retVal;
            }
            set
            {
                // An ID that is not in the dictionary is ignored, and the current selection stays
                // as it is.
                if (this.AvailableServerPlugins.Keys.Contains(value))
                {
                    KeyValuePair<Guid, string> serverPlugin =
                        this.AvailableServerPlugins.Where(x => x.Key == value).FirstOrDefault();
                    this.lstServerPlugins.SelectedItem = serverPlugin;
                }
            }
        }
        
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.m_Presenter.UpgradeDBList();
            // The flag must be set before Close, so that the Closing handler lets the window shut
            // without prompting.
            this.m_UpgradeComplete = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaving the flag false makes the Closing handler ask for confirmation. Answering No
            // keeps the window open.
            this.m_UpgradeComplete = false;
            this.Close();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.AllowClose())
            {
                e.Cancel = true;
            }
        }
            
        private bool AllowClose()
        {
            bool retVal = true;
            if (!this.m_UpgradeComplete)
            {
                MessageBoxResult result =
                    MessageBox.Show("Cancelling the upgrade process might mean queries fail when run against this database list. Are you sure?",
                                    "Cancel Upgrade", MessageBoxButton.YesNo, MessageBoxImage.Question);
                // Only a Yes answer allows the window to close.
                retVal = (result == MessageBoxResult.Yes);
            }
            return retVal;
        }

        private void lstServerPlugins_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click with no plugin selected does nothing.
            if (this.lstServerPlugins.SelectedItem != null)
            {
                this.m_Presenter.UpgradeDBList();
                this.m_UpgradeComplete = true;
                this.Close();
            }
        }
    }
}
