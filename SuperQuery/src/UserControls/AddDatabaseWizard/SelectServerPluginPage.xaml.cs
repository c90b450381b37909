/*
 * First page of the add-database wizard. It lists the available server plugins, keyed by Guid with
 * a display name, and passes the chosen plugin's id to the wizard as the page output. Activating
 * the page asks the presenter to load the plugins, and validation is delegated to the same
 * presenter. Double-clicking a selected item advances the wizard. The page reports fixed
 * navigation: it is page 1, the next page is 2, forward and cancel are allowed, and back and
 * finish are not.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WizardControl.Views;
using WizardControl;
using Presenters;
using Views;
using Models;

namespace SuperQuery.UserControls.AddDatabaseWizard
{
    /// <summary>
    /// Interaction logic for SelectServerPluginPage.xaml
    /// </summary>
    public partial class SelectServerPluginPage : UserControl, IPage, ISelectServerPluginView
    {
        public SelectServerPluginPage()
        {
            this.InitializeComponent();
            this.DataContext = this;
            // Created after InitializeComponent and DataContext are set, so the presenter works
            // against a fully built view.
            this.m_Presenter = new SelectServerPluginPresenter( this);
        }

        #region Dependancy Properties

        /// <summary>
        /// A dependency property, so a list assigned by the presenter updates any binding on it.
        /// </summary>
        private static readonly DependencyProperty AvailableServerPluginsProperty = DependencyProperty.Register("AvailableServerPlugins", typeof(Dictionary<Guid, String>), typeof(SelectServerPluginPage), new UIPropertyMetadata(null));

        #endregion

        #region Public Properties

        public Dictionary<Guid, String> AvailableServerPlugins
        {
            get { return (Dictionary<Guid, String>)GetValue(AvailableServerPluginsProperty); }
            set { SetValue(AvailableServerPluginsProperty, value); }
        }

        /// <summary>
        /// Reads the id from the list's selected key/value pair, and returns Guid.Empty when
        /// nothing is selected.
        /// </summary>
        public Guid SelectedServerPluginID
        {
            get
            {
                Guid serverPluginID = Guid.Empty;
                if (this.lstServerPlugins.SelectedItem != null && this.lstServerPlugins.SelectedItem is KeyValuePair<Guid,String>)
                {
                    serverPluginID = ((KeyValuePair<Guid, String>)this.lstServerPlugins.SelectedItem).Key;
                }
                return serverPluginID;
            }

            set
            {
                // Ids that are not among the available plugins are ignored, and the current
                // selection stays as it is.
                if (this.AvailableServerPlugins.Keys.Contains(value))
                {
                    // The pair is taken from the dictionary itself, so it carries the listed
                    // display name as well as the key.
                    KeyValuePair<Guid, String> foundItem = this.AvailableServerPlugins.Where(x => x.Key == value).FirstOrDefault();
                    this.lstServerPlugins.SelectedItem = foundItem;
                }
            }
        }

        #region ISelectServerPluginView Members

        public void DisplayError(string message, string title)
        {
            System.Windows.MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        #endregion

        #endregion

        #region IPage Members

        public object InputData { get; set; }

        public object OutputData
        {
            get
            {
                // Output is derived from the current selection, so it is Guid.Empty when nothing
                // is selected, and the setter ignores assigned values.
                return this.SelectedServerPluginID;
            }

            set
            {
                
            }
        }

        public Wizard ParentWizard { get; set; }

        public int PageNumber()
        {
            return 1;
        }

        public string PageCaption()
        {
            return "Available Server Plugins";
        }

        public bool AllowFinish()
        {
            return false;
        }

        public bool AllowCancel()
        {
            return true;
        }

        public bool AllowBack()
        {
            return false;
        }

        public bool AllowForward()
        {
            return true;
        }

        public bool ValidatePage()
        {
            return this.m_Presenter.Validate();
        }

        public int NextPageNumber()
        {
            return 2;
        }

        /// <summary>
        /// Plugins are reloaded each time the wizard shows this page.
        /// </summary>
        public void PageActivated()
        {
            this.m_Presenter.LoadPlugins();
        }

        public void PageDeactivated()
        {
        }

        #endregion

        #region Control Events

        private void lstServerPlugins_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selection does nothing. Otherwise the page asks ParentWizard
            // to move on, so ParentWizard must have been set.
            if (this.lstServerPlugins.SelectedItem != null)
            {
                this.ParentWizard.GotoNextPage();
            }
        }

        #endregion

        private readonly SelectServerPluginPresenter m_Presenter;

    }
}
