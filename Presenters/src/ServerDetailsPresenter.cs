using System.Linq;
using Views;
using Services;
using Models;
using SQPlugin;

namespace Presenters
{
    /// <summary>
    /// This is the presenter for the <see cref="IServerDetailsView"/>. It holds any business logic
    /// required for setting or editing a <see cref="Server"/>.
    /// </summary>
    public class ServerDetailsPresenter : PresenterBase<IServerDetailsView>
    {
        #region Fields

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new <see cref="ServerDetailsPresenter"/> with the given view
        /// </summary>
        /// <param name="view">The <see cref="IServerDetailsView"/> for this class</param>
        public ServerDetailsPresenter(IServerDetailsView view)
            : base(view) {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Cached plugin UI, tied to the plugin ID of the view when it was first fetched.
        /// </summary>
        private IServerDetails m_UserInterface;

        #endregion

        #region Methods

        /// <summary>
        /// Clears the cache of the current details
        /// </summary>
        public void ClearCache() {
            // Must be called when the selected plugin changes, or the UI of the previous plugin
            // keeps being returned.
            m_UserInterface = null;
        }

        /// <summary>
        /// Gets whether there is an <see cref="IServerDetails"/> avaialble for the plugin
        /// and if so returns this <see cref="IServerDetails"/> otherwise returns null
        /// </summary>
        public IServerDetails UserInterface {
            get {
                //Makes sure the ui is only initialized once
                if (m_UserInterface == null) {
                    //Get the UI from the service provider
                    ServersService serviceProvider = new ServersService(View.ServerPluginID);
                    // A null result is not cached, so it is fetched again on the next access.
                    m_UserInterface = serviceProvider.GetServerDetailsUI();
                }

                return m_UserInterface;
            }
        }

        /// <summary>
        /// Validate whether the server details is a valid server
        /// </summary>
        /// <returns>True if valid, otherwise false</returns>
        public bool ValidateServer() {
            bool isValid = true;
            // A plugin with no details UI gives no server, which does not validate.
            Server serv = GetData();

            // A fresh service for the current plugin ID, which may differ from the one that built
            // a cached UI.
            ServersService serviceProvider = new ServersService(View.ServerPluginID);
            if (!serviceProvider.ValidateServer(serv)) {
                ViewManager.ViewFactory.DisplayError("Please enter valid details for a Database Server connection and try again", "Database Server Details Error");
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Gets whether there is an <see cref="IServerDetails"/> avaialble for the plugin
        /// and if so returns the details of the <see cref="Models.Server"/> provided by it otherwise returns null
        /// </summary>
        /// <returns>The server details, or null if no user interface is available</returns>
        public Models.Server GetData() {
            Models.Server retVal = null;
            if (UserInterface != null) {
                retVal = UserInterface.GetServerDetails();
            }

            return retVal;
        }

        #endregion
    }
}
