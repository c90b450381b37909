/*
 * Appends the databases picked in a wizard to the database list of the query tab that opened it.
 * The constructor gives the wizard that tab's current list.
 */
using System.Collections.Generic;

using Models;
using Views;

namespace Presenters
{
    public class AddDatabases
        : PresenterBase<IAddDatabasesView>
    {
        private IQueryView m_ParentQueryTabView;


        public AddDatabases(IAddDatabasesView view, IQueryView parentQueryTabView)
            : base(view)
        {
            m_ParentQueryTabView = parentQueryTabView;

            View.SetupWizard(m_ParentQueryTabView.DatabaseList);
        }


        public void UpdateQueryTabDatabaseList(List<Database> selectedDatabases)
        {
            // A null selection leaves the tab's list untouched.
            if (selectedDatabases != null)
            {
                // A tab with no list gets a new one. The combined list is assigned back so the tab
                // takes up the change.
                List<Database> dbList = m_ParentQueryTabView.DatabaseList ?? new List<Database>();
                dbList.AddRange(selectedDatabases);
                m_ParentQueryTabView.DatabaseList = dbList;
            }
        }

    }
}
