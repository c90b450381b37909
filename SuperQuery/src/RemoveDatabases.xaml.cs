/*
 * A WPF dialog for removing databases from a query tab. It serves as its own binding source,
 * exposes the database list through a dependency property and creates a presenter with itself and
 * the parent tab. Button clicks are forwarded to that presenter: Select All and Select None go to
 * it directly, OK asks it to remove the databases and then closes the window, and Cancel only
 * closes.
 */
using System.Windows;
using System.Collections.Generic;
using Views;
using Presenters;
using Models;

namespace SuperQuery
{
    public partial class RemoveDatabases : Window, IRemoveDatabasesView
    {
        #region Dependency properties

        /// <summary>
        /// Registered with a null default, so LoadedDatabases reads null until something sets it.
        /// </summary>
        private static readonly DependencyProperty LoadedDatabasesProperty = DependencyProperty.Register("LoadedDatabases", typeof(List<Database>), typeof(RemoveDatabases), new UIPropertyMetadata(null));

        #endregion

        #region Private variables

        /// <summary>
        /// The one and only presenter for this view
        /// </summary>
        private RemoveDatabasesPresenter m_Presenter;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public RemoveDatabases(IQueryView parentQueryTab) : this()
        {
            // Bindings in the markup resolve against this window, which is how they reach
            // LoadedDatabases.
            this.DataContext = this;
            m_Presenter = new RemoveDatabasesPresenter(this, parentQueryTab);
        }

        /// <summary>
        /// Chained by the public constructor so the controls exist before the presenter is created.
        /// </summary>
        private RemoveDatabases()
        {
            InitializeComponent();
        }

        #region Events

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Removal runs before Close, and Cancel skips it, so closing by Cancel leaves the list
            // unchanged.
            m_Presenter.RemoveDatabasesFromList();
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SelectNone();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            m_Presenter.SelectAll();
        }

        #endregion

        #region Public methods

        public List<Database> LoadedDatabases
        {
            get
            {
                return (List<Database>)GetValue(LoadedDatabasesProperty);
            }
            set
            {
                SetValue(LoadedDatabasesProperty, value);
            }

        }

        #endregion

    }
}
