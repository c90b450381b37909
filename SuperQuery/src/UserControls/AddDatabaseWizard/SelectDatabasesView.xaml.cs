/*
 * Shows the databases available on a server as the final wizard page and hands back the ones the
 * user ticked. When the page is activated with a Server as input, the SelectDatabases presenter is
 * asked to load that server's databases. The XAML binds to the AvailableDatabases property, and
 * the Select All and Select None buttons pass through to the presenter. The wizard reads
 * OutputData afterwards, which filters the bound list by each database's Selected flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Models;
using Presenters;
using Views;
using WizardControl.Views;

namespace SuperQuery.UserControls.AddDatabaseWizard
{
    public partial class SelectDatabasesView : UserControl, IPage, ISelectDatabasesView
    {
        #region Properties

        #region AvailableDatabases Property

        /// <summary>
        /// A dependency property, so that bindings are notified whenever the whole list is
        /// replaced.
        /// </summary>
        private static readonly DependencyProperty AvailableDatabasesProperty =
            DependencyProperty.Register("AvailableDatabases", typeof (List<Database>), typeof (SelectDatabasesView),
                                        new UIPropertyMetadata(null));

        public List<Database> AvailableDatabases
        {
            get { return (List<Database>) GetValue(AvailableDatabasesProperty); }
            set { SetValue(AvailableDatabasesProperty, value); }
        }

        #endregion

        public object InputData { get; set; }

        public object OutputData
        {
            get
            {
                // Stays null when no list has been loaded; if the list exists but nothing is
                // ticked, the result is an empty list instead.
                List<Database> databases = null;
                if (AvailableDatabases != null)
                {
                    databases =
                        AvailableDatabases.Where(db => db.Selected)
                                          .ToList();
                }

                return databases;
            }
            set
            {
            }
        }

        #endregion

        private readonly SelectDatabases m_Presenter;

        public SelectDatabasesView(List<Database> existingDatabases)
        {
            InitializeComponent();

            // Makes the XAML bindings resolve against this view's own properties, such as
            // AvailableDatabases.
            DataContext = this;

            m_Presenter = new SelectDatabases(this, existingDatabases);
        }

        #region IPage Members

        public int PageNumber()
        {
            // This is the finish page, so moving forward is disabled and the next page is this
            // same page.
            return WizardControl.Wizard.FINISH_PAGE;
        }

        public string PageCaption()
        {
            return "Select database(s) to add";
        }

        public bool AllowFinish()
        {
            return true;
        }

        public bool AllowCancel()
        {
            return true;
        }

        public bool AllowBack()
        {
            return true;
        }

        public bool AllowForward()
        {
            return false;
        }

        public bool ValidatePage()
        {
            return true;
        }

        public int NextPageNumber()
        {
            return PageNumber();
        }

        public void PageActivated()
        {
            // Any other kind of input leaves the current list untouched.
            if (InputData != null && InputData is Server)
            {
                m_Presenter.LoadAvailableDatabases((Server) InputData);
            }
        }

        public void PageDeactivated()
        {
            OutputData = m_Presenter.GetSelectedDatabases();
        }

        #endregion

        #region ISelectDatabasesView Members

        public void DisplayError(string message, string title)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        #endregion

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SelectNone();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SelectAll();
        }
    }
}
