using Models;

namespace SQPlugin
{
    public interface IEditDatabase
    {
        void SetDatabase(Database database);

        /// <summary>
        /// The database given to SetDatabase with the settings the user entered.
        /// </summary>
        Database GetUpdatedDatabase();
    }
}
