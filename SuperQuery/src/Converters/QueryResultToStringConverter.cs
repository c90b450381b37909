/*
 * Turns a QueryResult into one line of display text for a WPF binding. An error message takes
 * precedence, then a string result is shown as-is, and a DataTable result becomes a row-count
 * message. A null value, a non-QueryResult value, or a result of any other type falls back to "No
 * data to display". Conversion only goes one way.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Data;
using Models;

namespace SuperQuery.Converters
{
    public class QueryResultToStringConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string output = "No data to display";


            if (value != null && value is QueryResult)
            {
                QueryResult result = (QueryResult)value;

                // Checked before Result, so a result that carries both an error and data shows
                // only the error.
                if (!string.IsNullOrEmpty(result.ErrorMessage))
                {
                    output = result.ErrorMessage;
                }
                else if (result.Result != null)
                {
                    if (result.Result is string)
                    {
                        output = result.Result.ToString();
                    }
                    else if (result.Result is DataTable)
                    {
                        DataTable resultData = (DataTable)result.Result;
                        // For example, a table with 12 rows gives "Query succeeded. 12 rows
                        // returned".
                        output = string.Format("Query succeeded. {0} rows returned", resultData.Rows.Count);
                    }
                }
            }


            return output;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

    }
}
