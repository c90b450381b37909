using System.Linq;
using Models;
using Views;
using SQPlugin;
using Services;

namespace Presenters
{
    /// <summary>
    /// This is the presenter for <see cref="IEditDatabaseView"/>. It holds any business logic
    /// required for editing a <see cref="Database"/>
    /// </summary>
    public class EditDatabasePresenter : PresenterBase<IEditDatabaseView>
    {
        #region Fields

        /// <summary>
        /// The database in use by the caller; it is changed only through UpdateLiveDatabase.
        /// </summary>
        private Database m_LiveDatabase;
        /// <summary>
        /// Working copy used to fill the plugin UI and for validation, replaced each time
        /// ValidateDatabase runs.
        /// </summary>
        private Database m_DatabaseToEdit;
        private IEditDatabase m_UserInterface;
        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new <see cref="EditDatabasePresenter"/> with the given view
        /// </summary>
        /// <param name="view">The <see cref="IEditDatabaseView"/> for this class.</param>
        /// <param name="liveDatabase">The <see cref="Database"/> to be used in the binding</param>

        public EditDatabasePresenter(IEditDatabaseView view, Database liveDatabase)
            : base(view) {
            //We take a copy of the database so that we can revert back to the previous one 
            //if the validation of the next fails. This is done because the presenter will try to update
            //the live database while the user is typing
            m_DatabaseToEdit = new Database(liveDatabase);
            // Kept as a reference so UpdateLiveDatabase writes back into the caller's object.
            m_LiveDatabase = liveDatabase;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Gets whether there is an <see cref="IEditDatabase"/> avaialble for the plugin
        /// and if so returns this <see cref="IEditDatabase"/> otherwise returns null
        /// </summary>
        public IEditDatabase UserInterface {
            get {
                //Makes sure the ui is only initialized once
                if (m_UserInterface == null) {
                    //Get the UI from the service provider
                    ServersService serviceProvider = new ServersService(m_DatabaseToEdit.DatabaseServer.ServerID);
                    // May return null when the plugin has no edit UI; a null result is fetched
                    // again on each access.
                    m_UserInterface = serviceProvider.GetEditDatabaseUI();
                }

                return m_UserInterface;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the database object stored as part of the instance of the presenter
        /// </summary>
        public void UpdateLiveDatabase() {
            //As LiveDatabase will never necessarily be the actual database in use in the master application
            //we need to update only the required fields in case the server id is changed or the valid connection name
            //is changed. ALL other info is stored in the database object and continues on even afte re edit
            Database db = UserInterface.GetUpdatedDatabase();

            //Actually just set the server details as a new server plugin may have been selected
            m_LiveDatabase.DatabaseName = db.DatabaseName;
            // Only the name and server are copied back; every other field of the live database is
            // kept.
            m_LiveDatabase.DatabaseServer = db.DatabaseServer;
        }

        /// <summary>
        /// Validate whether the server has some or all of the databases with given connection
        /// </summary>
        /// <returns>True if valid, otherwise false</returns>
        public bool ValidateDatabase() {
            //Get the update by the user
            m_DatabaseToEdit = m_UserInterface.GetUpdatedDatabase();

            //Call the service provider to validate it
            ServersService serviceProvider = new ServersService(m_DatabaseToEdit.DatabaseServer.ServerID);
            string error;
            bool valid = serviceProvider.ValidateDatabase(m_DatabaseToEdit, out error);

            // The error is shown even when validation still reports true.
            if (!string.IsNullOrEmpty(error)) {
                ViewManager.ViewFactory.DisplayError(error, "Error connecting to database");
            }

            return valid;
        }

        /// <summary>
        /// Loads the current data from the <see cref="Models.Database"/> instance into the user interface
        /// </summary>
        public void LoadData() {
            UserInterface.SetDatabase(m_DatabaseToEdit);
        }
        #endregion
    }
}
