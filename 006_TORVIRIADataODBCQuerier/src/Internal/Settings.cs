/*
 * Stores user settings as an XML file under the roaming application data folder. LastUsed and
 * LastPath call OnSettingsUpdated only on a real change, and the override turns every such
 * notification into Save. Save creates the folder when needed and serializes the whole object,
 * inherited settings included.
 */
using System;
using System.IO;

namespace TORVIRIA.Data.ODBC.Querier.Internal
{
    public class Settings : GUI.WPF.Controls.Querier.Internal.Helper.QueryPageSettings
    {

        private String lastUsed;
        public String LastUsed
        {
            get { return lastUsed; }
            set
            {
                // An equal value returns early, so assigning the same path twice writes the file
                // once.
                if (lastUsed == value) return;
                lastUsed = value;
                OnSettingsUpdated();
            }
        }
        private String lastPath;
        public String LastPath
        {
            get { return lastPath; }
            set
            {
                if (lastPath == value) return;
                lastPath = value;
                OnSettingsUpdated();
            }
        }

        public Settings()
        {
        }
        /// <summary>
        /// Each change is written at once, and the finalizer writes once more.
        /// </summary>
        protected override void OnSettingsUpdated()
        {
            Save();
        }
        ~Settings()
        {
            Save();
        }
        /// <summary>
        /// A settings file that cannot be written keeps its last saved values.
        /// </summary>
        private void Save()
        {
            try
            {
                // The folder is created first so that the serializer has a directory to write
                // settings.jbqs.xml into.
                if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\DALVALIA\\Querier\\"))
                {
                    Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\DALVALIA\\Querier\\");
                }
                TORVIRIA.IO.Xml.SerializeObject(this, System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\DALVALIA\\Querier\\settings.jbqs.xml");
            }
            catch (Exception)
            { }
        }
    }
}
