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


                // The settings section comes from the first dot-separated part of the AppDomain
                // friendly name. For example, "Tool.exe" gives "Tool.Properties.Settings".
                string AssemblyName = AppDomain.CurrentDomain.FriendlyName.Split('.')[0];
                appSettingsNode = oAppSettingsNode.SelectSingleNode(String.Format(AssemblyName + ".Properties.Settings/setting[@name='{0}']", key));

                // An unknown key leaves the document unchanged, but the file is still saved.
                if (appSettingsNode != null)
                {
                    XmlNode valueNode = null;

                    // tagname found - store value 
                    valueNode = appSettingsNode.SelectSingleNode("value");
                    if (valueNode != null)
                        valueNode.FirstChild.Value = newValue;

                }

                // save the changed document
                doc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            }
        }
    }
}
