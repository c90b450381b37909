/*
 * Reads and writes whole text files, and builds output paths that carry a number or a database
 * description. SaveNumberedText and GetDatabaseServerFileName both split a path into directory,
 * stem and extension, then put their text between stem and extension. SaveNumberedText passes its
 * new path on to SaveText. Failures come back as a false or null result plus an error message
 * instead of an exception.
 */
namespace FSProviders {
    using Models;
    using Providers;
    using System;
    using System.IO;
    using System.Text.RegularExpressions;

    public class QueryProvider : IQueryProvider {
        public bool SaveText(string fileName, string dataToSave, out string errorMsg) {
            errorMsg = string.Empty;

            bool result;

            TextWriter tw = null;
            try {
                // The false argument overwrites any existing file instead of appending to it.
                tw = new StreamWriter(fileName,false);
                tw.Write(dataToSave);
                tw.Flush();
                result = true;
            }
            catch (Exception ex) {
                result = false;
                // Any exception, such as a bad path or denied access, becomes false plus its
                // message.
                errorMsg = ex.Message;
            }
            finally {
                if (tw != null) {
                    tw.Close();
                    tw.Dispose();
                }
            }

            return result;
        }

        public bool SaveNumberedText(string fileName, int fileNum, string dataToSave, out string errorMsg) {
            string ext = Path.GetExtension(fileName);
            string fileNoExt = Path.GetFileNameWithoutExtension(fileName);
            string directory = Path.GetDirectoryName(fileName);
            // Example: "C:\out\report.sql" with 3 becomes "C:\out\report 3.sql".
            string newPath = Path.Combine(directory, string.Format("{0} {1}{2}", fileNoExt, fileNum.ToString(), ext));

            return SaveText(newPath, dataToSave, out errorMsg);
        }

        public string LoadText(string fileName, out string errorMsg) {
            errorMsg = string.Empty;

            string result;

            TextReader tw = null;
            try {
                tw = new StreamReader(fileName);
                result = tw.ReadToEnd();
            }
            catch (Exception ex) {
                // Null, not an empty string, marks a failed read, since an empty file yields empty
                // text.
                result = null;
                errorMsg = ex.Message;
            }
            finally {
                if (tw != null) {
                    tw.Close();
                    tw.Dispose();
                }
            }

            return result;
        }

        public string GetDatabaseServerFileName(string baseFileName, Database db) {
            string ext = Path.GetExtension(baseFileName);
            string fileNoExt = Path.GetFileNameWithoutExtension(baseFileName);
            string directory = Path.GetDirectoryName(baseFileName);
            string dbDescription = string.Format("{0} - {1}", db.DatabaseServer.ServerName, db.DatabaseName);
            // A server name holding a backslash would otherwise add a directory level to the path.
            dbDescription = RemoveIllegalCharachtersFromPath(dbDescription);

            return Path.Combine(directory, string.Format("{0} {1}{2}", fileNoExt, dbDescription, ext));
        }

        private string RemoveIllegalCharachtersFromPath(string fileName) {
            string result = fileName;

            if (!string.IsNullOrEmpty(result)) {
                // Builds a regex character class of every character that is invalid in a file
                // name.
                string regexSearch = string.Format("[{0}]", Regex.Escape(new string(Path.GetInvalidFileNameChars())));
                Regex r = new Regex(regexSearch, RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.Singleline);

                MatchCollection mc = r.Matches(fileName);
                foreach (Match m in mc) {
                    // Replace swaps every occurrence of the matched character, so "SRV\INST -
                    // Sales" becomes "SRV_INST - Sales".
                    result = result.Replace(m.Value, "_");
                }
            }

            return result;
        }
    }
}
