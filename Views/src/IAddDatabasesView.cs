/*
 * View contract for a wizard that receives the databases already present.
 */
using System.Collections.Generic;
using Models;

namespace Views
{
    public interface IAddDatabasesView : IView
    {
        void SetupWizard(List<Database> existingDatabases);
    }
}
