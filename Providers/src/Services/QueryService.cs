using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Models;
using Providers;

namespace Services
{
    /// <summary>
    /// Loads and saves query files and exports result sets, through the provider named by the
    /// QueryProvider setting.
    /// </summary>
    public class QueryService
    {
        /// <summary>
        /// A query file holds only the text, so a loaded query runs as a SELECT with a 30 second
        /// timeout until the user picks otherwise.
        /// </summary>
        public Query LoadQuery(string fileName, out string errorMsg)
        {
            var provider = ProviderFactory.CreateQueryProvider();
            if (provider == null)
            {
                errorMsg = ProviderError.Format("QueryProvider");
                return null;
            }
            var queryText = provider.LoadText(fileName, out errorMsg);
            return queryText == null ? null : new Query(queryText, Query.QueryType.SELECT, 30);
        }

        public bool SaveQuery(string fileName, Query query, out string errorMsg)
        {
            var provider = ProviderFactory.CreateQueryProvider();
            if (provider == null)
            {
                errorMsg = ProviderError.Format("QueryProvider");
                return false;
            }
            return provider.SaveText(fileName, query.QueryText, out errorMsg);
        }

        /// <summary>
        /// Writes the DataTable result of each database, one line a row, its values separated by
        /// commas (CSV, a value quoted where it holds a separator, a quote or a line break) or by
        /// tabs (Tab). Grid is written as CSV. The styles:
        /// HeaderSameFile: every result set in fileName, each starting with its column names.
        /// NoHeaderSameFile: every result set in fileName, rows only.
        /// HeaderSeperateFileDatabaseName: a file a result set, named by the database and numbered
        /// in list order, e.g. "Results Sales 1.txt", starting with the column names.
        /// HeaderSeperateFileServerName (and ColumnListWithHeaders, which the dialog shows as it):
        /// a file a result set, named by server and database, e.g. "Results srv - Sales.txt",
        /// starting with the column names.
        /// Stops at the first file that can't be written, with the reason in errorMsg.
        /// </summary>
        public bool ExportResults(string fileName, List<Database> databases, QueryExportType exportType, QueryExportStyle exportStyle, out string errorMsg)
        {
            var provider = ProviderFactory.CreateQueryProvider();
            if (provider == null)
            {
                errorMsg = ProviderError.Format("QueryProvider");
                return false;
            }

            var separator = exportType == QueryExportType.Tab ? "\t" : ",";
            switch (exportStyle)
            {
                case QueryExportStyle.HeaderSameFile:
                case QueryExportStyle.NoHeaderSameFile:
                    var allResults = new StringBuilder();
                    foreach (var database in databases)
                    {
                        allResults.Append(ResultToText(database, separator, exportStyle == QueryExportStyle.HeaderSameFile));
                    }
                    return provider.SaveText(fileName, allResults.ToString(), out errorMsg);

                case QueryExportStyle.HeaderSeperateFileDatabaseName:
                    for (int fileNum = 1; fileNum <= databases.Count; fileNum++)
                    {
                        var database = databases[fileNum - 1];
                        var databaseFileName = Path.Combine(Path.GetDirectoryName(fileName),
                            string.Format("{0} {1}{2}", Path.GetFileNameWithoutExtension(fileName), database.DatabaseName, Path.GetExtension(fileName)));
                        if (!provider.SaveNumberedText(databaseFileName, fileNum, ResultToText(database, separator, true), out errorMsg))
                        {
                            return false;
                        }
                    }
                    break;

                default:
                    foreach (var database in databases)
                    {
                        if (!provider.SaveText(provider.GetDatabaseServerFileName(fileName, database), ResultToText(database, separator, true), out errorMsg))
                        {
                            return false;
                        }
                    }
                    break;
            }
            errorMsg = string.Empty;
            return true;
        }

        private static string ResultToText(Database database, string separator, bool withHeader)
        {
            var table = (DataTable)database.Result.Result;
            var text = new StringBuilder();
            if (withHeader)
            {
                text.AppendLine(ToLine(table.Columns.Cast<DataColumn>().Select(column => column.ColumnName), separator));
            }
            foreach (DataRow row in table.Rows)
            {
                text.AppendLine(ToLine(row.ItemArray.Select(value => Convert.ToString(value)), separator));
            }
            return text.ToString();
        }

        private static string ToLine(IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values.Select(value =>
                value.IndexOfAny((separator + "\"\r\n").ToCharArray()) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value));
        }
    }
}
