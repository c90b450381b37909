/*
 * Holds a query's text, its kind and its timeout in seconds. QueryService.LoadQuery builds one as
 * a SELECT with a 30 second timeout. Each of the three properties calls ModelBase's
 * OnPropertyChanged with its own name when set, so a bound view sees the edits.
 */
namespace Models
{
    /// <summary>
    /// The text of a query, how it is to be run and its timeout in seconds.
    /// </summary>
    public class Query : ModelBase
    {
        public enum QueryType
        {
            /// <summary>Returns rows.</summary>
            SELECT,
            /// <summary>Any other statements.</summary>
            OTHER
        }

        private string m_QueryText;
        private QueryType m_TypeOfQuery;
        private int m_TimeOut;

        /// <summary>
        /// The constructor writes the fields directly, so the first values raise no change notice;
        /// only later property sets do.
        /// </summary>
        public Query(string queryText, QueryType typeOfQuery, int timeOut)
        {
            m_QueryText = queryText;
            m_TypeOfQuery = typeOfQuery;
            m_TimeOut = timeOut;
        }

        public string QueryText
        {
            get { return m_QueryText; }
            // The notice is raised on every set, even when the new value equals the old one.
            set
            {
                m_QueryText = value;
                OnPropertyChanged("QueryText");
            }
        }

        public QueryType TypeOfQuery
        {
            get { return m_TypeOfQuery; }
            set
            {
                m_TypeOfQuery = value;
                OnPropertyChanged("TypeOfQuery");
            }
        }

        public int TimeOut
        {
            get { return m_TimeOut; }
            set
            {
                m_TimeOut = value;
                OnPropertyChanged("TimeOut");
            }
        }
    }
}
