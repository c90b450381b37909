/*
 * Lets a dialog edit a copy of a database's connection details and, on request, writes the edited
 * fields back onto the original instance. The view works only on the copy, so the original keeps
 * its values until UpdateLiveDatabase runs. ValidateDatabase checks the copy through the server
 * service.
 */
using Services;
using Views;
using Models;

namespace Presenters
{
    public class EditDatabase
        : PresenterBase<IEditDatabase>
    {
        private readonly Database m_LiveDatabase;


        public EditDatabase(IEditDatabase view, Database liveDatabase)
            : base(view)
        {
            View.DatabaseToEdit = new Database(liveDatabase);
            m_LiveDatabase      = liveDatabase;
        }


        /// <summary>
        /// Updates live database instance to match edited database
        /// </summary>
        public void UpdateLiveDatabase()
        {
            // Fields are assigned one by one onto the existing objects rather than replacing them,
            // so anything else referencing the original database sees the new values.
            m_LiveDatabase.DatabaseServer.Password           = View.DatabaseToEdit.DatabaseServer.Password;
            m_LiveDatabase.DatabaseServer.UserName           = View.DatabaseToEdit.DatabaseServer.UserName;
            m_LiveDatabase.DatabaseServer.WindowsAuthentication = View.DatabaseToEdit.DatabaseServer.WindowsAuthentication;
            m_LiveDatabase.DatabaseServer.ServerName            = View.DatabaseToEdit.DatabaseServer.ServerName;
            m_LiveDatabase.DatabaseName                      = View.DatabaseToEdit.DatabaseName;
        }


        public bool ValidateDatabase()
        {
            Servers server = new Servers();
            string errorMessage;
            bool databaseOK = server.ValidateDatabase(View.DatabaseToEdit, out errorMessage);

            // An error is shown whenever the service returns a message, whatever the returned flag
            // says.
            if (!string.IsNullOrEmpty(errorMessage))
            {
                View.DisplayError(errorMessage, "Error connecting to database");
            }

            return databaseOK;
        }
    }
}
