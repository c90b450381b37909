/*
 * Builds a working list of copies of the parent query tab's databases, each starting unselected,
 * and lets the user mark entries. On confirmation it drops the marked copies and hands the
 * remaining list back to the parent tab. The parent's list is unchanged until
 * RemoveDatabasesFromList runs, and from then on the parent holds the copies rather than its
 * earlier objects.
 */
using Models;
using Views;

namespace Presenters
{
    public class RemoveDatabases
        : PresenterBase<IRemoveDatabasesView>
    {
        private readonly IQueryView m_ParentQueryTabView;


        public RemoveDatabases(IRemoveDatabasesView view, IQueryView parentQueryTabView)
            : base(view)
        {
            m_ParentQueryTabView = parentQueryTabView;

            // If the parent has no list, LoadedDatabases is never set.
            if (parentQueryTabView != null && parentQueryTabView.DatabaseList != null)
            {
                View.LoadedDatabases = new System.Collections.Generic.List<Database>();

                foreach (Database db in parentQueryTabView.DatabaseList)
                {
                    // Create a deep copy
                    Database dbCopy = new Database(db);
                    // Clearing the flag means only entries marked in this dialog are removed,
                    // whatever their selection in the query tab.
                    dbCopy.Selected = false;

                    View.LoadedDatabases.Add(dbCopy);
                }
            }
        }


        /// <summary>
        /// Removes the selected databases from the parent query tab's database list.
        /// </summary>
        public void RemoveDatabasesFromList()
        {
            // If the constructor never set a list, nothing is removed and the parent keeps its
            // list.
            if (View.LoadedDatabases != null)
            {
                View.LoadedDatabases.RemoveAll(db => db.Selected);
                m_ParentQueryTabView.DatabaseList = View.LoadedDatabases;
            }
        }

        public void SelectAll()
        {
            if (View.LoadedDatabases != null)
            {
                foreach (Database db in View.LoadedDatabases)
                {
                    db.Selected = true;
                }
            }
        }

        public void SelectNone()
        {
            if (View.LoadedDatabases != null)
            {
                foreach (Database db in View.LoadedDatabases)
                {
                    db.Selected = false;
                }
            }
        }
    }
}
