/*
 * Extension helpers that read a named direct child of an XElement and turn its text into a string,
 * Guid, bool or string dictionary. Each one takes the first child whose name matches as a plain
 * XName with no namespace. When the parent or that child is absent, each falls back to a default
 * value, so callers never receive null.
 */
using System;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;

namespace XMLProviders.Extensions
{
    public static class XMLExtensions
    {
        public static string GetChildElementStringValue(this XElement element, string valueName)
        {
            // A null parent or a missing child returns an empty string, not null.
            string result = string.Empty;
            if (element != null)
            {
                var valueElement = element.Elements().Where(x => x.Name == valueName).FirstOrDefault();
                if (valueElement != null)
                {
                    result = valueElement.Value;
                }
            }            
            return result;
        }

        public static Guid GetChildElementGuidValue(this XElement element, string valueName)
        {
            Guid result = Guid.Empty;
            if (element != null)
            {
                var valueElement = element.Elements().Where(x => x.Name == valueName).FirstOrDefault();
                if (valueElement != null)
                {
                    // Text that is not a valid Guid, including empty text, yields Guid.Empty.
                    if (!Guid.TryParse(valueElement.Value, out result))
                    {
                        result = Guid.Empty;
                    }
                }
            }
            return result;
        }

        public static bool GetChildElementBoolValue(this XElement element, string valueName, bool defaultValue)
        {
            // defaultValue is used only when the parent or child is absent; a present child with
            // any other text, such as "yes" or "", gives false.
            bool result = defaultValue;
            if (element != null)
            {
                var valueElement = element.Elements().Where(x => x.Name == valueName).FirstOrDefault();
                if (valueElement != null)
                {
                    switch (valueElement.Value.ToLower())
                    {
                        case "true":
                        case "t":
                        case "1":
                            result = true;
                            break;

                        default:
                            result = false;
                            break;
                    }
                }
            } 

            return result;            
        }

        public static Dictionary<string, string> GetChildElementDictionary(this XElement element, string valueName)
        {
            var result = new Dictionary<string, string>();
            if(element != null)
            {
                var valueElement = element.Elements().Where(x => x.Name == valueName).FirstOrDefault();
                if (valueElement != null)
                {
                    if (valueElement.HasElements)
                    {
                        foreach (var child in valueElement.Elements())
                        {
                            // Keys are the children's local names, so a repeated child name makes
                            // Add throw; for example, two Password elements under one
                            // ServerConnection.
                            result.Add(child.Name.LocalName, child.Value);
                        }
                    }
                }
            }
            return result;
        }
    }
}
