/*
 * Appends databases picked in the add-databases view to the list held by the parent query view.
 * The constructor hands the wizard the parent's current list, and UpdateQueryTabDatabaseList later
 * merges the user's selection back into that parent.
 */
using System.Collections.Generic;
using Models;
using Services;
using Views;

namespace Presenters
{
    public class AddDatabasesPresenter : PresenterBase<IAddDatabasesView>
    {
        IQueryView m_ParentQueryTabView;

        public AddDatabasesPresenter(IAddDatabasesView view, IQueryView parentQueryTabView)
            : base(view)
        {
            m_ParentQueryTabView = parentQueryTabView;
            View.SetupWizard(m_ParentQueryTabView.DatabaseList);
        }

        public void UpdateQueryTabDatabaseList(List<Database> selectedDatabases)
        {
            if (selectedDatabases != null)
            {
                // If the parent has no list yet, a new one is started. The list is then written
                // back through the setter, so the parent receives it even when it was created
                // here.
                var queryTabDatabaseList = m_ParentQueryTabView.DatabaseList ?? new List<Database>();

                queryTabDatabaseList.AddRange(selectedDatabases);
                m_ParentQueryTabView.DatabaseList = queryTabDatabaseList;
            }
        }
    }
}
