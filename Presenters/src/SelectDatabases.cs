/*
 * Fetches the databases on a chosen server, hides those already in the caller's list, and reports
 * which of the rest the user ticked. SelectAll and SelectNone loop over the view's list with no
 * null check, so LoadAvailableDatabases must have filled it first.
 */
using System.Collections.Generic;
using System;
using System.Linq;

using Models;
using Services;
using Views;

namespace Presenters
{
    public class SelectDatabases
        : PresenterBase<ISelectDatabasesView>
    {
        private List<Database> m_ExistingDatabases;


        public SelectDatabases(ISelectDatabasesView view, List<Database> existingDatabases)
            : base(view)
        {
            m_ExistingDatabases = existingDatabases;
        }


        public void LoadAvailableDatabases(Models.Server dataBaseServer)
        {
            if (dataBaseServer != null)
            {
                Servers serverService = new Servers();
                string  errorMessage;
                List<Database> dbList = serverService.GetDatabases(dataBaseServer, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    View.DisplayError(errorMessage, "Error loading database list");
                }
                else
                {
                    // On a service error the view keeps its previous available list.
                    View.AvailableDatabases = RemoveExistingDatabases(dbList);
                }
            }
        }


        public List<Database> GetSelectedDatabases()
        {
            // Returns null when the view has no list, and an empty list when nothing is ticked.
            List<Database> selectedDatabases = null;

            List<Database> dbList = View.AvailableDatabases;
            if (dbList != null)
            {
                selectedDatabases = dbList.Where(db => db.Selected).ToList();
            }

            return selectedDatabases;
        }


        private List<Database> RemoveExistingDatabases(List<Database> availableDatabases)
        {
            List<Database> trimmedList = null;

            if(availableDatabases != null && m_ExistingDatabases != null)
            {
                // Keeps a server database only when no existing entry matches both its database
                // name and its server name. For example, with db1 on SRV1 already listed, db1 on
                // SRV1 is dropped but db1 on SRV2 stays. The comparisons are ordinal, so names
                // differing only in case count as different.
                trimmedList = availableDatabases.Where(aDb => m_ExistingDatabases.Where(eDb => eDb.DatabaseName == aDb.DatabaseName && eDb.DatabaseServer.ServerName == aDb.DatabaseServer.ServerName).Count() == 0).ToList();
            }
            else if (availableDatabases != null)
            {
                trimmedList = availableDatabases;
            }

            return trimmedList;
        }

        public void SelectAll()
        {
            foreach (Database db in View.AvailableDatabases)
            {
                db.Selected = true;
            }
        }

        public void SelectNone()
        {
            foreach (Database db in View.AvailableDatabases)
            {
                db.Selected = false;
            }
        }
    }
}
