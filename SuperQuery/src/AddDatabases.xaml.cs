using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Models;
using Views;
using Presenters;

namespace SuperQuery
{
    /// <summary>
    /// Interaction logic for AddDatabases.xaml
    /// </summary>
    public partial class AddDatabases : Window, IAddDatabasesView
    {
        private readonly AddDatabasesPresenter m_Presenter;

        /// <summary>
        /// <c>AddDatabases</c> constructor.
        /// </summary>
        /// <param name="parentQueryTabView">The query tab that is trying to open this window.</param>
        public AddDatabases(IQueryView parentQueryTabView)
            : this()
        {
            // The presenter needs the parent query tab so finished selections can be pushed back
            // to it.
            this.m_Presenter = new AddDatabasesPresenter(this, parentQueryTabView);
        }

        /// <summary>
        /// <c>AddDatabases</c> private constructor.
        /// Forces users to specify the parent query tab.
        /// </summary>
        private AddDatabases()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets up the wizard with our wizard pages.
        /// </summary>
        /// <param name="existingDatabases">Databases that are already in this session. This is so we
        /// can check to make sure the user isn't trying to add a database that already exists in this session.
        /// </param>
        public void SetupWizard(List<Database> existingDatabases)
        {
            // Clearing first means a repeated SetupWizard call does not append a second set of
            // pages.
            this.addDbWizard.Clear();
            // Pages are added in flow order: server type, connection settings, then database
            // selection.
            this.addDbWizard.AddPage(new UserControls.AddDatabaseWizard.SelectServerPluginPage());
            this.addDbWizard.AddPage(new UserControls.AddDatabaseWizard.ServerDetailsPage());
            this.addDbWizard.AddPage(new UserControls.AddDatabaseWizard.SelectDatabasesPage(existingDatabases));
            this.addDbWizard.StartWizard(null, 1); //pass null input to first page and force page 1 activation.
        }

        private void addDbWizard_WizardFinished(object sender, object outputData)
        {
            // Null or any non-List<Database> output updates nothing, but the window still closes
            // below.
            if (outputData != null && outputData is List<Database>)
            {
                this.m_Presenter.UpdateQueryTabDatabaseList((List<Database>)outputData);
            }
            this.Close();
        }

        private void addDbWizard_WizardCancelled(object sender, EventArgs args)
        {
            this.Close();
        }
    }
}
