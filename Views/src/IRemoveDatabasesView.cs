using System.Collections.Generic;
using Models;

namespace Views
{
    public interface IRemoveDatabasesView : IView
    {
        /// <summary>
        /// Databases the user can pick to remove.
        /// </summary>
        List<Database> LoadedDatabases { get; set; }
    }
}
