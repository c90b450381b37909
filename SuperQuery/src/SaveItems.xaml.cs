/*
 * Dialog that lets the user choose which open query views to save. It hands each outcome to a
 * SaveItemsPresenter built from this view and the passed list. Each of the three buttons (Cancel,
 * save none, save) first calls the matching presenter method and then closes the window. The
 * window is its own DataContext, so its XAML binds to the properties declared here.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Views;
using Presenters;

namespace SuperQuery
{
    /// <summary>
    /// Interaction logic for SaveItems.xaml
    /// </summary>
    public partial class SaveItems : Window, ISaveItemsView
    {
        /// <summary>
        /// Chains to the private constructor so the controls exist before the presenter is created.
        /// </summary>
        public SaveItems(List<IQueryView> queryViewsToSave) : this()
        {
            this.DataContext = this;
            this.m_Presenter = new SaveItemsPresenter(this, queryViewsToSave);
        }

        SaveItems()
        {
            this.InitializeComponent();
        }

        //Private vars
        private SaveItemsPresenter m_Presenter;

        #region Dependancy Properties

        /// <summary>
        /// Registered as a dependency property so bindings see a replacement of the list.
        /// </summary>
        private static readonly DependencyProperty QueryViewsToSaveProperty = DependencyProperty.Register("QueryViewsToSave", typeof(List<IQueryView>), typeof(SaveItems), new UIPropertyMetadata(null));

        #endregion

        #region Public Properties

        public List<IQueryView> QueryViewsToSave 
        {
            get { return (List<IQueryView>)GetValue(QueryViewsToSaveProperty); }
            set { SetValue(QueryViewsToSaveProperty, value); }
        }

        /// <summary>
        /// A plain auto-property, so unlike QueryViewsToSave, reassigning it raises no change
        /// notification for bindings.
        /// </summary>
        public List<IQueryView> QueriesSelectedToSave { get; set; }
        #endregion

        #region Control Events

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The presenter is told about the outcome before the window closes, while the view is
            // still open.
            this.m_Presenter.CancelSave();
            this.Close();
        }

        private void btnNoSave_Click(object sender, RoutedEventArgs e)
        {
            this.m_Presenter.SaveNone();
            this.Close();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.m_Presenter.SaveItems();
            this.Close();
        }

        #endregion

    }
}
