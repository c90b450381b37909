using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Models;
using Presenters;

namespace SuperQuery.UserControls.AddDatabaseWizard
{
    /// <summary>
    /// Interaction logic for SelectDatabasesPage.xaml
    /// </summary>
    public partial class SelectDatabasesPage : UserControl, WizardControl.Views.IPage, Views.ISelectDatabasesView
    {
        private readonly SelectDatabasesPresenter m_Presenter;
        private object m_InputData;
        private WizardControl.Wizard m_ParentWizard;

        /// <summary>
        /// This is a dependency property so the ListBox binding updates when a new list is
        /// assigned. Adding to the same List&lt;Database&gt; raises no notification, so the ListBox
        /// will not refresh.
        /// </summary>
        private static readonly DependencyProperty AvailableDatabasesProperty = 
            DependencyProperty.Register("AvailableDatabases", typeof(List<Database>), typeof(SelectDatabasesPage), new UIPropertyMetadata(null));

        #region Constructors

        /// <summary>
        /// <c>SelectDatabasesPage</c> constructor.
        /// </summary>
        /// <param name="existingDatabases">Databases that are already in this session. We need to
        /// know about these because, if they're selected, we don't want to attempt to add them.
        /// </param>
        public SelectDatabasesPage(List<Database> existingDatabases)
            : this()
        {
            // The private constructor has already run InitializeComponent through this(). The
            // ListBox binding to AvailableDatabases therefore resolves against this page.
            this.DataContext = this;
            this.m_Presenter = new SelectDatabasesPresenter(this, existingDatabases);
        }

        /// <summary>
        /// <c>SelectDatabasesPage</c> private constructor.
        /// Prevents calling constructor without specifying list of existing databases.
        /// </summary>
        private SelectDatabasesPage()
        {
            InitializeComponent();
        }

        #endregion

        #region IPage implementation

        /// <summary>
        /// <c>InputData</c> property. Stores the data passed in from the previous page.
        /// </summary>
        public object InputData
        {
            get
            {
                return m_InputData;
            }
            set
            {
                this.m_InputData = value;
            }
        }

        public object OutputData
        {
            get
            {
                // This is read fresh from the presenter each time. AddDatabases uses it only when
                // it is a List<Database>.
                return this.m_Presenter.GetSelectedDatabases();
            }
            set
            {
                //not needed.
            }
        }

        public WizardControl.Wizard ParentWizard
        {
            get
            {
                return this.m_ParentWizard;
            }
            set
            {
                this.m_ParentWizard = value;
            }
        }


        public int PageNumber()
        {
            // ServerDetailsPage.NextPageNumber returns this same FINISH_PAGE to reach this page.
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
            // This is the last page: Forward is off and Finish is on.
            return false;
        }

        public bool ValidatePage()
        {
            //no need to validate, the list can be empty.
            return true;
        }

        public int NextPageNumber()
        {
            // Returning its own number signals that there is no page after this one.
            return this.PageNumber(); //no next page.
        }

        public void PageActivated()
        {
            //get the server data from the previous page.
            if (this.InputData != null && this.InputData is Server)
            {
                // Only a Server input loads databases. For null or any other type, this page
                // leaves AvailableDatabases as it was.
                this.m_Presenter.LoadAvailableDatabases((Server)InputData);
            }
        }

        public void PageDeactivated()
        {
        }

        #endregion

        /// <summary>
        /// Gets or sets the List of available databases on this server.
        /// </summary>
        public List<Database> AvailableDatabases
        {
            get
            {
                return (List<Database>)this.GetValue(AvailableDatabasesProperty);
            }
            set
            {
                this.SetValue(AvailableDatabasesProperty, value);
            }
        }

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            this.m_Presenter.SelectNone();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            this.m_Presenter.SelectAll();
        }
    }
}
