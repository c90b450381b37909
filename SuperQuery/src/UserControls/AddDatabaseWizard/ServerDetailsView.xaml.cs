/*
 * Serves as the first wizard page, gathering database server connection settings. It passes itself
 * to a presenter, which does the page's validation. The page offers a modal warning box for error
 * display. It exposes the server model as its output.
 */
using System.Windows;
using System.Windows.Controls;

namespace SuperQuery.UserControls.AddDatabaseWizard
{
    public partial class ServerDetailsView : UserControl, WizardControl.Views.IPage, Views.IServerDetailsView
    {
        private readonly Presenters.ServerDetails m_Presenter;

        public ServerDetailsView()
        {
            InitializeComponent();

            // Makes bindings in the markup resolve against this control's own properties.
            DataContext = this;

            // Created after InitializeComponent, so the presenter receives a fully built view.
            m_Presenter = new Presenters.ServerDetails(this);
        }

        private object m_InputData;
        public object InputData
        {
            get { return m_InputData; }
            set { m_InputData = value; }
        }

        /// <summary>
        /// Reading always yields the current ServerData; assignments are ignored.
        /// </summary>
        public object OutputData
        {
            get
            {
                return this.ServerData;
            }
            set
            {
            }
        }

        public int PageNumber()
        {
            return 1;
        }

        public string PageCaption()
        {
            return "Database server connection settings";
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

        /// <summary>
        /// Delegates entirely to the presenter; the page holds no validation logic of its own.
        /// </summary>
        public bool ValidatePage()
        {
            return m_Presenter.ValidateServer();
        }

        public int NextPageNumber()
        {
            // Returns the wizard's finish marker rather than a further page number.
            return WizardControl.Wizard.FINISH_PAGE;
        }

        public void PageActivated()
        {
        }

        public void PageDeactivated()
        {
            this.OutputData = this.ServerData;
        }

        private Models.Server m_ServerData;
        public Models.Server ServerData
        {
            get { return m_ServerData; }
            set { m_ServerData = value; }
        }

        public void DisplayError(string message, string title)
        {
            // Shows a modal, OK-only exclamation box and returns once the user dismisses it.
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }
}
