using System;

namespace Models
{
    /// <summary>
    /// One database on a server, with the result of the last query run on it.
    /// </summary>
    public class Database : ModelBase
    {
        private QueryResult m_Result;
        private bool m_Selected;

        public Database(Server databaseServer, string databaseName)
        {
            DatabaseServer = databaseServer;
            DatabaseName = databaseName;
            DatabaseId = Guid.NewGuid();
        }

        /// <summary>
        /// Copies the database and its server, keeping its ID, result and selection, so a copy can
        /// be edited or ticked without touching the original.
        /// </summary>
        public Database(Database database)
            : this(new Server(database.DatabaseServer), database.DatabaseName)
        {
            DatabaseId = database.DatabaseId;
            m_Result = database.Result;
            m_Selected = database.Selected;
        }

        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                m_Selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public Server DatabaseServer { get; set; }

        public string DatabaseName { get; set; }

        public QueryResult Result
        {
            get { return m_Result; }
            set
            {
                m_Result = value;
                OnPropertyChanged("Result");
            }
        }

        public Guid DatabaseId { get; private set; }
    }
}
