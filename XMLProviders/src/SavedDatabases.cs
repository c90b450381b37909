using XMLProviders.Extensions;
using Models;
using Providers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace XMLProviders
{
    /// <summary>
    /// Provides methods to save and load the list of
    /// Databases displayed in the configuration page.
    /// </summary>
    public class SavedDatabases : ISavedDatabases
    {
        /// <summary>
        /// Saves the list of databases passed and returns a
        /// success/failure flag.  If the operation fails, the
        /// errorMsg will carry the reason within it.
        /// </summary>
        /// <param name="listName"></param>
        /// <param name="databases"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        public bool SaveList(string listName, List<Database> databases, out string errorMsg)
        {
            // Callers read errorMsg as empty on success, so it is cleared before any work is done.
            errorMsg = string.Empty;

            // Create the xml document to contain the databases data
            XDocument xml = new XDocument(
                new XElement("ArrayOfDatabase",
                    from db in databases
                    select new XElement("Database",
                        new XElement("ServerName", db.DatabaseServer.ServerName),
                        new XElement("DBUser", db.DatabaseServer.UserName),
                        new XElement("DBPassword", db.DatabaseServer.Password),
                        new XElement("WindowsAuthentication", (db.DatabaseServer.WindowsAuthentication ? "true" : "false")),
                        new XElement("DBName", db.DatabaseName))));

            // Attempt to save the file.
            bool success;
            // It starts as null so the finally block can tell whether the stream was ever opened.
            FileStream fs = null;
            try
            {
                // Place the file in the user database list
                fs = new FileStream(listName, System.IO.FileMode.Create);
                xml.Save(fs);
                success = true;
            }
            catch (Exception ex)
            {
                // Squash the exception and capture the 
                // message.  This keeps the wpf assembly
                // decoupled from the xml.
                errorMsg = ex.Message;
                // FileMode.Create may already have truncated an existing file, so a failure here
                // can leave an empty or partial list on disk.
                success = false;
            }
            finally
            {
                // Null when the FileStream constructor itself threw, for example because the path
                // is invalid or access is denied.
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
            // Return the result
            return success;
        }

        /// <summary>
        /// Loads the saved database list as an enumerable list of Database.
        /// If no databases saved, the list will not be initialized.
        /// </summary>
        /// <returns></returns>
        public List<Database> LoadList(string listName, out string errorMsg)
        {
            // Clear the error message in case none occured
            errorMsg = string.Empty;

            // Stays null when the file is missing or reading fails, so callers must tell "no file"
            // (null, empty errorMsg) from "unreadable" (null, errorMsg set).
            List<Database> databases = null;

            // Check for list of saved dbs
            if (File.Exists(listName))
            {
                try
                {
                    // Load document into memory and parse Database list into
                    // an enumerable. If this fails, most likely the xml has been
                    // altered outside of these methods.  Or, possibly the
                    // file is corrupted.
                    XDocument xml;
                    // Prohibiting DTDs and clearing the resolver stops the file from pulling in
                    // external entities or expanding entity definitions while it is parsed.
                    XmlReaderSettings settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Prohibit,
                        XmlResolver = null
                    };
                    using (XmlReader reader = XmlReader.Create(listName, settings))
                    {
                        // Loading completes inside the using block, so the reader and its file
                        // handle are released before parsing into Database objects begins.
                        xml = XDocument.Load(reader);
                    }
                    // Descendants matches Database elements at any depth, not only direct children
                    // of ArrayOfDatabase.
                    var dbs = from db in xml.Descendants("Database")
                              select new Database(
                                  new Server(
                                      db.GetChildElementStringValue("ServerName"),
                                      db.GetChildElementStringValue("DBUser"),
                                      db.GetChildElementStringValue("DBPassword"),
                                      db.GetChildElementBoolValue("WindowsAuthentication", false)),
                                  db.GetChildElementStringValue("DBName"));

                    // ToList forces the deferred query here, inside the try, so errors from the
                    // element helpers or the constructors are caught; returning dbs lazily would
                    // raise them later at the caller.
                    databases = dbs.ToList();
                }
                catch (Exception ex)
                {
                    // Squash the exception and capture the 
                    // message.  This keeps the wpf assembly
                    // decoupled from the xml.
                    errorMsg = ex.Message;
                }
            }
            return databases;
        }
    }
}
