/*
 * Writes a list of database entries to an XML file and reads them back as Models.Database objects.
 * SaveList writes the version 2 layout, where each Database element holds ServerName, ServerID, a
 * ServerConnection element built by ConvertConnectionToXML, and DBName. LoadList reads that layout
 * and also an older one with no version marker. In the older one, DBUser, DBPassword and
 * WindowsAuthentication are folded into a connection dictionary with an empty server ID.
 * Exceptions raised while writing or reading the file are reported through errorMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Models;
using Providers;
using System.IO;
using XMLProviders.Extensions;

namespace XMLProviders
{
    public class SavedDatabasesProvider : ISavedDatabasesProvider
    {
        public bool SaveList(string listName, List<Models.Database> databases, out string errorMsg)
        {
            errorMsg = string.Empty;
            var xDoc = new XDocument(
                new XElement("DatabaseConfiguration",
                    new XElement("dblFileVersion", "2"),
                    new XElement("ArrayOfDatabase",
                        from db in databases
                        select new XElement("Database",
                            new XElement("ServerName", db.DatabaseServer.ServerName),
                            new XElement("ServerID", db.DatabaseServer.ServerID.ToString()),
                            ConvertConnectionToXML(db.DatabaseServer.ServerConnection),
                            new XElement("DBName", db.DatabaseName)))));

            FileStream fstream = null;
            bool result;
            try
            {
                // FileMode.Create replaces any existing file at listName with the new content.
                fstream = new FileStream(listName, FileMode.Create);
                xDoc.Save(fstream);
                result = true;
            }
            catch (Exception ex)
            {
                // The exception message is passed back along with a false result.
                errorMsg = ex.Message;
                result = false;
            }
            finally
            {
                if (fstream != null)
                {
                    fstream.Close();
                    fstream.Dispose();
                }
            }
            return result;
        }

        public List<Models.Database> LoadList(string listName, out string errorMsg)
        {
            List<Models.Database> returnList = null;
            errorMsg = string.Empty;
            // A missing file returns null with an empty errorMsg, the same null that a parse
            // failure returns, so callers must check errorMsg to tell the two apart.
            if (File.Exists(listName))
            {
                try
                {
                    // DTDs are prohibited and no resolver is set, so loading does not fetch
                    // external entities.
                    var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    XDocument xDoc;
                    using (var reader = XmlReader.Create(listName, readerSettings))
                    {
                        xDoc = XDocument.Load(reader);
                    }

                    var fileVersionElement = xDoc.Descendants("dblFileVersion").FirstOrDefault();
                    // Any file without a dblFileVersion of exactly "2" is read as the older
                    // layout.
                    if (fileVersionElement != null && fileVersionElement.Value == "2")
                    {
                        // Descendants matches Database elements at any depth; each child read
                        // falls back to an empty string, Guid.Empty or an empty dictionary when
                        // missing.
                        returnList = xDoc.Descendants("Database").Select(db =>
                            new Models.Database(
                                new Models.Server(db.GetChildElementStringValue("ServerName"),
                                                    db.GetChildElementGuidValue("ServerID"),
                                                    db.GetChildElementDictionary("ServerConnection")),
                                db.GetChildElementStringValue("DBName"))).ToList();
                    }
                    else
                    {
                        returnList = xDoc.Descendants("Database").Select(db =>
                            new Models.Database(
                                new Models.Server(db.GetChildElementStringValue("ServerName"),
                                                    Guid.Empty,
                                                    new Dictionary<string, string>
                                                    {
                                                        {"UserName", db.GetChildElementStringValue("DBUser")},
                                                        {"Password", db.GetChildElementStringValue("DBPassword")},
                                                        {"WindowsAuthentication", db.GetChildElementBoolValue("WindowsAuthentication", false).ToString()}
                                                    }),
                                db.GetChildElementStringValue("DBName"))).ToList();
                    }
                }
                catch (Exception ex)
                {
                    errorMsg = ex.Message;
                }
            }
            return returnList;
        }

        /// <summary>
        /// Each dictionary entry becomes a child element named by its key, so keys must be valid
        /// XML names; a null dictionary gives an empty ServerConnection element.
        /// </summary>
        private XElement ConvertConnectionToXML(Dictionary<string,string> connectionSettings)
        {
            var element = new XElement("ServerConnection");
            if (connectionSettings != null)
            {
                foreach (var connection in connectionSettings)
                {
                    element.Add(new XElement(connection.Key, connection.Value));
                }
            }
            return element;
        }
    }
}
