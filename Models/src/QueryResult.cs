using System;

namespace Models
{
    /// <summary>
    /// What a query returned on one database: a DataTable or a message, and on failure the error.
    /// </summary>
    public class QueryResult : ModelBase
    {
        private bool m_SelectedForExport;

        /// <summary>
        /// A query that succeeded.
        /// </summary>
        public QueryResult(object result, Guid databaseId)
        {
            Result = result;
            DatabaseId = databaseId;
            QuerySucceeded = true;
        }

        /// <summary>
        /// A query that failed, with the reason (which may be empty).
        /// </summary>
        public QueryResult(object result, string errorMessage, Guid databaseId)
        {
            Result = result;
            ErrorMessage = errorMessage;
            DatabaseId = databaseId;
            QuerySucceeded = false;
        }

        public object Result { get; private set; }

        public string ErrorMessage { get; private set; }

        public bool QuerySucceeded { get; private set; }

        public Guid DatabaseId { get; private set; }

        public bool SelectedForExport
        {
            get { return m_SelectedForExport; }
            set
            {
                m_SelectedForExport = value;
                OnPropertyChanged("SelectedForExport");
            }
        }
    }
}
