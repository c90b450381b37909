/*
 * Loads and saves the per-user settings file, which GetSettingsFilePath places in a SuperQuery
 * folder under the local application data directory, creating that folder on demand.
 * LoadUserConfiguration returns a new UserConfiguration object and, when the file does not exist
 * yet, creates it by saving that object. SaveUserConfiguration writes a document with a
 * UserConfiguration root and a configFileVersion of 2. Both methods leave a message in errorMsg
 * when the folder cannot be created or the file cannot be read or written.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using Providers;
using Models;
using System.IO;
using XMLProviders.Extensions;

namespace XMLProviders
{
    public class UserConfigurationProvider : IUserConfigurationProvider
    {
        public UserConfiguration LoadUserConfiguration(out string errorMsg)
        {
            var userConfig = new UserConfiguration();
            var configFilePath = GetSettingsFilePath(out errorMsg);
            // An empty path means the folder could not be created; errorMsg already holds the
            // reason, and the default object is returned.
            if (!string.IsNullOrEmpty(configFilePath))
            {
                try
                {
                    var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    XDocument configFile;
                    using (var reader = XmlReader.Create(configFilePath, readerSettings))
                    {
                        configFile = XDocument.Load(reader);
                    }

                    var configuration = configFile.Descendants().FirstOrDefault(x => x.Name == "UserConfiguration");
                    if (configuration != null)
                    {
                    }
                }
                catch (FileNotFoundException)
                {
                    // A missing file is created with default content, and errorMsg then reflects
                    // the outcome of that save.
                    SaveUserConfiguration(userConfig, out errorMsg);
                }
                catch(Exception ex) 
                {
                    errorMsg = ex.Message;
                } 
            }
            
            return userConfig;
        }

        public bool SaveUserConfiguration(UserConfiguration userConfig, out string errorMsg)
        {
            var result = false;

            var configFilePath = GetSettingsFilePath(out errorMsg);
            // Without a usable path nothing is written, and the method returns false with the path
            // error.
            if (!string.IsNullOrEmpty(configFilePath))
            {
                var configFile = new XDocument(
                     new XElement("UserConfiguration",
                          new XElement("configFileVersion", "2")));
                try
                {
                    // XDocument.Save with a path overwrites any existing file.
                    configFile.Save(configFilePath);
                    result = true;
                }
                catch (Exception ex)
                {
                    errorMsg = ex.Message;
                }
            }
            return result;
        }

        private string GetSettingsFilePath(out string errorMsg)
        {
            var foundFolder = true;
            string fileLocation;

            var localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var sqFolderPath = Path.Combine(localData, "SuperQuery");
            // CreateDirectory also creates any missing parent folders; a failure is swallowed here
            // and turned into the message below.
            if (!Directory.Exists(sqFolderPath))
            {
                try 
                {
                    Directory.CreateDirectory(sqFolderPath);
                }
                catch (Exception)
                {
                    foundFolder = false;
                }
            }

            if (foundFolder)
            {
                fileLocation = Path.Combine(sqFolderPath, "userConfig.xml");
                errorMsg = string.Empty;
            }
            else
            {
                fileLocation = string.Empty;
                errorMsg = string.Format("Unable to locate the userConfig.xml file at the following location: {0}", sqFolderPath);
            }
            return fileLocation;                       
        }
    }
}
