/*
 * Assigns a chosen server plugin to databases that have no server ID yet. The constructor fills
 * the view with the available plugins. UpgradeDBList then reads the user's choice and writes it
 * into the server of each database passed in, changing those Database objects in place.
 */
using System;
using System.Collections.Generic;
using Models;
using Services;
using Views;
using System.Data.SqlClient;

namespace Presenters
{
    public class DBListUpgradePresenter : PresenterBase<IDBListUpgradeView>
    {
        private List<Database> m_DbListToUpgrade; 
        
        public DBListUpgradePresenter(IDBListUpgradeView view, List<Database> dbListToUpgrade) : base(view)
        {
            m_DbListToUpgrade = dbListToUpgrade;

            View.AvailableServerPlugins = ServersService.GetServerPluginList();
        }

        public void UpgradeDBList()
        {
            var serverPluginID = View.SelectedServerPluginID;

            // An empty Guid means no plugin was chosen, so nothing is changed.
            if (serverPluginID != Guid.Empty)
            {
                foreach (var database in m_DbListToUpgrade)
                {
                    // Only servers whose ServerID is still empty are filled in; databases that
                    // already have one keep it.
                    if (database.DatabaseServer.ServerID == Guid.Empty)
                    {
                        database.DatabaseServer.ServerID = serverPluginID;
                    }
                }
            }
        }
    }
}
