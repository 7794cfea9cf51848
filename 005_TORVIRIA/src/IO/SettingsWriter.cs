using System;
using System.Xml;

namespace TORVIRIA.IO
{
    /// <summary>
    /// Updates application settings in the configuration file at runtime.
    /// </summary>
    public class SettingsWriter
    {
        /// <summary>
        /// Write-only indexer. Every assignment loads, edits and saves the whole configuration
        /// file.
        /// </summary>
        public string this[string key]
        {
            set
            {
                updateConfigurationFile(key, value);
            }
        }

        private void updateConfigurationFile(string key, string newValue)
        {
            // Load the XmlDocument
            lock (this)
            {
                // Load the document.
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                doc.XmlResolver = null;
                doc.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);

                XmlNode appSettingsNode;
                XmlNode oAppSettingsNode = doc.GetElementsByTagName("applicationSettings")[0];


                // The settings section comes from the AppDomain friendly name without its
                // extension. For example, "My.Tool.exe" gives "My.Tool.Properties.Settings".
                string AssemblyName = System.IO.Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
                appSettingsNode = oAppSettingsNode.SelectSingleNode(String.Format(AssemblyName + ".Properties.Settings/setting[@name='{0}']", key));

                // An unknown key leaves the document unchanged, but the file is still saved.
                if (appSettingsNode != null)
                {
                    XmlNode valueNode = null;

                    // tagname found - store value 
                    valueNode = appSettingsNode.SelectSingleNode("value");
                    // InnerText also fills an empty <value />, which has no text node.
                    if (valueNode != null)
                        valueNode.InnerText = newValue;

                }

                // save the changed document
                doc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            }
        }
    }
}
