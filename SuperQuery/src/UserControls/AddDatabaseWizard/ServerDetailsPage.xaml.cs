/*
 * The second wizard page, which collects database server connection settings. It receives the
 * chosen server plugin's ID as InputData and exposes it as ServerPluginID. It hosts the
 * presenter's own UserInterface inside serverDetailPageContent. Validation and the page's output
 * both come from the presenter. The next page is FINISH_PAGE, the database selection page.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SuperQuery.UserControls.AddDatabaseWizard
{
    /// <summary>
    /// Interaction logic for ServerDetailsPage.xaml
    /// </summary>
    public partial class ServerDetailsPage : UserControl, WizardControl.Views.IPage, Views.IServerDetailsView
    {
        /// <summary>
        /// The page hands its UI, validation and output to this presenter.
        /// </summary>
        private readonly Presenters.ServerDetailsPresenter m_Presenter;
        private object m_InputData;
        private WizardControl.Wizard m_ParentWizard;

        /// <summary>
        /// <c>ServerDetailsPage</c> constructor.
        /// </summary>
        public ServerDetailsPage()
        {
            InitializeComponent();
            this.DataContext = this;
            this.m_Presenter = new Presenters.ServerDetailsPresenter(this);
        }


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
                // SelectDatabasesPage loads its database list only when the value it receives from
                // this page is a Server.
                return this.m_Presenter.GetData();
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
            // This is the page after page 1, which is where AddDatabases.SetupWizard starts the
            // wizard.
            return 2;
        }

        public string PageCaption()
        {
            return "Database server connection settings";
        }

        public bool AllowFinish()
        {
            // Finish is disabled here, so the user has to move forward to choose databases.
            return false;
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
            return true;
        }

        public bool ValidatePage()
        {
            // The result is the presenter's check of the entered server settings.
            return this.m_Presenter.ValidateServer();
        }

        public int NextPageNumber()
        {
            // This matches the FINISH_PAGE that SelectDatabasesPage reports as its PageNumber.
            return WizardControl.Wizard.FINISH_PAGE;
        }

        public void PageActivated()
        {
            // The presenter's cache is cleared on every activation, before its UserInterface is
            // placed in the content host.
            this.m_Presenter.ClearCache();
            this.serverDetailPageContent.Content = this.m_Presenter.UserInterface;
        }

        public void PageDeactivated()
        {
        }

        #endregion

        public Guid ServerPluginID
        {
            get
            {
                // Unboxing throws if InputData is null or not a Guid. Read this only after the
                // wizard has given the page the first page's output.
                return (Guid)this.InputData;
            }
            // Writes are ignored. The ID comes only from InputData.
            set
            {
                //not needed.
            }
        }
    }
}
