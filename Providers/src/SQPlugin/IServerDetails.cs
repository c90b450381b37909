using Models;

namespace SQPlugin
{
    public interface IServerDetails
    {
        /// <summary>
        /// A server built from what the user entered.
        /// </summary>
        Server GetServerDetails();
    }
}
