/*
 * Dialog window that hosts the editing UI of an EditDatabasePresenter for one Database. The
 * presenter supplies the content and loads the data. OK commits changes to the live database only
 * when the presenter's validation passes, while Cancel closes without committing.
 */
using System.Windows;
using System.Windows.Controls;
using Presenters;
using Views;
using Models;

namespace SuperQuery
{
    /// <summary>
    /// Interaction logic for EditDatabase.xaml
    /// </summary>
    public partial class EditDatabase : Window, IEditDatabaseView
    {

        /// <summary>
        /// Chains to the private constructor so InitializeComponent has created editDatabaseContent
        /// before the presenter's UI is placed in it.
        /// </summary>
        public EditDatabase(Database databaseToEdit) : this()
        {
            this.DataContext = this;

            this.m_Presenter =  new EditDatabasePresenter(this, databaseToEdit);
            this.editDatabaseContent.Content = this.m_Presenter.UserInterface;
            this.m_Presenter.LoadData();
        }

        EditDatabase()
        {
            this.InitializeComponent();
        }

        private readonly EditDatabasePresenter m_Presenter;

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // On failed validation the window stays open and nothing is written back.
            if (this.m_Presenter.ValidateDatabase())
            {
                this.m_Presenter.UpdateLiveDatabase();
                this.Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
