/*
 * Lets the user pick databases to drop from a parent query view's list. The constructor fills the
 * view with copies made by the Database copy constructor, one per parent entry. SelectAll and
 * SelectNone set the Selected flag on every copy. RemoveDatabasesFromList deletes the ticked
 * copies and gives the remaining list to the parent as its new list.
 */
using System.Collections.Generic;
using Views;
using Models;

namespace Presenters
{
    public class RemoveDatabasesPresenter : PresenterBase<IRemoveDatabasesView>
    {
        private readonly IQueryView m_ParentQueryTabView;

        public RemoveDatabasesPresenter(IRemoveDatabasesView view, IQueryView parentQueryTabView)
            : base(view)
        {
            m_ParentQueryTabView = parentQueryTabView;
            // If there is no parent or the parent has no list, LoadedDatabases is not assigned
            // here. That is why the later methods check it for null before using it.
            if (parentQueryTabView != null && parentQueryTabView.DatabaseList != null)
            {
                View.LoadedDatabases = new List<Database>();

                foreach (Database database in parentQueryTabView.DatabaseList)
                {
                    // Every copy starts unselected.
                    var selectableDatabase = new Database(database);
                    selectableDatabase.Selected = false;
                    View.LoadedDatabases.Add(selectableDatabase);
                }

            }
        }

        public void RemoveDatabasesFromList()
        {
            if (View.LoadedDatabases != null)
            {
                View.LoadedDatabases.RemoveAll(db => db.Selected);
                // The parent receives the view's own list object, made of the copies, so it
                // replaces the parent's earlier list instead of editing it.
                m_ParentQueryTabView.DatabaseList = View.LoadedDatabases;
            }
        }

        public void SelectAll()
        {
            if (View.LoadedDatabases != null)
            {
                foreach (var database in View.LoadedDatabases)
                {
                    database.Selected = true;
                }
            }
        }
        public void SelectNone()
        {
            if (View.LoadedDatabases != null)
            {
                foreach (var database in View.LoadedDatabases)
                {
                    database.Selected = false;
                }
            }
        }
    }
}
