/*
 * Gives a server-connection form its defaults and checks the input before use. The form starts
 * with a server named (local). ValidateServer fails on a missing server or a blank (empty or
 * whitespace-only) server name, and it fails on a blank user name or password unless Windows
 * authentication is on. Any failure shows one generic error.
 */
using Models;
using Views;

namespace Presenters
{
    public class ServerDetails
        : PresenterBase<IServerDetailsView>
    {
        public ServerDetails(IServerDetailsView view)
            : base(view)
        {
            View.ServerData = new Server("(local)");
        }

        /// <summary>
        /// Validates contents of the view's ServerData to ensure everything is OK to connect
        /// </summary>
        /// <returns>True if server data is OK, false if validation fails</returns>
        public bool ValidateServer()
        {
            bool serverDataOK = true;

            Server serverData = View.ServerData;
            if (serverData != null)
            {
                if(string.IsNullOrWhiteSpace(serverData.ServerName))
                {
                    serverDataOK = false;
                }

                // With Windows authentication the user name and password are not needed, so blank
                // values pass.
                if (!serverData.WindowsAuthentication)
                {
                    if (string.IsNullOrWhiteSpace(serverData.UserName) || string.IsNullOrWhiteSpace(serverData.Password))
                    {
                        serverDataOK = false;
                    }
                }
            }
            else
            {
                serverDataOK = false;
            }

            if (!serverDataOK)
            {
                View.DisplayError("Please enter valid details for a Database Server connection and try again", "Database Server Details Error");
            }

            return serverDataOK;
        }
    }
}
