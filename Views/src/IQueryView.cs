/*
 * View contract for one query tab. It holds the loaded query with its dirty and save-selection
 * flags, the selected and displayed databases, and a named database list with its own dirty flag.
 * It also holds status and progress, the chosen server plugin, and filter settings. Callers set
 * these properties and call RefreshDataGrid to update the grid.
 */
using System;
using System.Collections.Generic;
using Models;

namespace Views
{
    public interface IQueryView : IView
    {
        Query LoadedQuery { get; set; }
        bool IsDirty { get; set; }
        bool SelectedForSaving { get; set; }

        String QueryName { get; set; }
        QueryResult SelectedResult { get; set; }
        Database SelectedDatabase { get; set; }
        List<Database> DisplayedDatabases { get; set; }
        List<Database> DatabaseList { get; set; }
        String DatabaseListName { get; set; }
        Boolean IsListDirty { get; set; }
        bool EditorEnabled { get; set; }
        
        String Status { get; set; }
        Int32 Progress { get; set; }
        
        // Server Plugins
        Dictionary<Guid, String> AvailablePlugins { get; set; }
        Guid SelectedPluginID { get; set; }
        
        // Filtering
        String DatabaseNameFilter { get; set; }
        Boolean SuccessfullQueryFilter { get; set; }
        /// <summary>
        /// Kept apart from the two filter values, so a view can tell whether filtering is currently
        /// in effect.
        /// </summary>
        Boolean FilterApplied { get; set; }
        
        void RefreshDataGrid();
    }
}
