/*
 * View contract for a window that holds query tabs, tracks the selected tab and user
 * configuration, and opens or closes tabs.
 */
using System.Collections.Generic;
using Models;

namespace Views
{
    public interface IMainWindowView : IView
    {
        List<IQueryView> Queries { get; set; }
        IQueryView SelectedQueryTab { get; set; }
        UserConfiguration UserConfig { get; set; }
    
        IQueryView NewQueryTab();
        void CloseQueryTab(IQueryView queryTab);
    }
}
