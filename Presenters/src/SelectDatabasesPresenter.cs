/*
 * Offers databases on a server that are not already in the caller's list, and returns the ones the
 * user ticks. LoadAvailableDatabases asks a ServersService built from the server's ID for that
 * server's databases. On error it shows a message and gives the view an empty list; otherwise it
 * filters out existing databases first. GetSelectedDatabases then reads the ticked entries back.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Services;
using Views;
using Models;

namespace Presenters
{
    public class SelectDatabasesPresenter : PresenterBase<ISelectDatabasesView>
    {
        private List<Database> m_ExistingDatabases;

        public SelectDatabasesPresenter(ISelectDatabasesView view, List<Database> existingDatabases) : base(view)
        {
            m_ExistingDatabases = existingDatabases;
        }

        public void LoadAvailableDatabases(Server dataBaseServer)
        {
            // A null server leaves the view's current list untouched.
            if (dataBaseServer != null)
            {
                var serversService = new ServersService(dataBaseServer.ServerID);

                string errorMessage;
                var availableDatabases = serversService.GetDatabases(dataBaseServer, out errorMessage);

                if (!string.IsNullOrEmpty(errorMessage))
                {
                    ViewManager.ViewFactory.DisplayError(errorMessage, "Error loading database list");
                    View.AvailableDatabases = new List<Database>();
                }
                else
                {
                    View.AvailableDatabases = RemoveExistingDatabases(availableDatabases);
                }
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the view has no list loaded.
        /// </summary>
        public List<Database> GetSelectedDatabases()
        {
            List<Database> selectedDatabases = null;

            if (View.AvailableDatabases != null)
            {
                selectedDatabases = View.AvailableDatabases.Where(db => db.Selected).ToList();
            }

            return selectedDatabases;
        }

        /// <summary>
        /// A null input gives a null result. When there is no existing list, the input is returned
        /// unfiltered.
        /// </summary>
        private List<Database> RemoveExistingDatabases(List<Database> availableDatabases)
        {
            List<Database> filteredDatabases = null;

            if (availableDatabases != null && m_ExistingDatabases != null)
            {
                // A database counts as existing only when both its name and its server name equal
                // an existing entry's, using ordinal, case-sensitive string comparison. For
                // example, with db A on server S1 already present, A on S1 is removed, but A on S2
                // is still offered.
                filteredDatabases = availableDatabases.Where(aDb => m_ExistingDatabases.Where(eDb => eDb.DatabaseName == aDb.DatabaseName && eDb.DatabaseServer.ServerName == aDb.DatabaseServer.ServerName).Count() == 0).ToList();
            }
            else if (availableDatabases != null)
            {
                filteredDatabases = availableDatabases;
            }

            return filteredDatabases;
        }

        public void SelectAll()
        {
            foreach (var database in View.AvailableDatabases)
            {
                database.Selected = true;
            }
        }
        public void SelectNone()
        {
            foreach (var database in View.AvailableDatabases)
            {
                database.Selected = false;
            }
        }
    }
}
