using System.Collections.Generic;
using Models;

namespace Views
{
    public interface ISelectDatabasesView : IView
    {
        /// <summary>
        /// Databases offered for selection.
        /// </summary>
        List<Database> AvailableDatabases { get; set; }
    }
}
