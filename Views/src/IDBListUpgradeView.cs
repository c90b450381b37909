/*
 * View contract offering server plugins keyed by Guid and holding the selected plugin's ID.
 */
using System;
using System.Collections.Generic;

namespace Views
{
    public interface IDBListUpgradeView : IView
    {
        Dictionary<Guid, string> AvailableServerPlugins { get; set; }
        Guid SelectedServerPluginID { get; set; }
    }
}
