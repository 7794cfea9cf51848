/*
 * Reads and writes values in an INI file through the Win32 profile-string functions, addressed as
 * ini[section][key]. The outer indexer hands out a lightweight Section holding only the section
 * name and the owning IniFile. Every read or write of a key goes straight to the file, with
 * nothing cached.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace TORVIRIA.IO
{
    public class IniFile
    {
        /// <summary>
        /// Defines the Ini file for operations
        /// </summary>
        private string path;

        public string FileName
        {
            get { return path; }
        }

        #region "Method Headers"

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        #endregion "Method Headers"

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Schreibt einen Wert in die INI-Datei
        /// </summary>
        /// <param name="Section">Sektionsname.</param>
        /// <param name="Key">Schlüssel</param>
        protected void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// Returns the Value of the Key
        /// </summary>
        protected string IniReadValue(string Section, string Key)
        {
            StringBuilder sb = new StringBuilder(255);
            // A missing key yields the empty default, and the 255-character buffer limits how much
            // of a value is returned; longer values come back cut short.
            GetPrivateProfileString(Section, Key, "", sb, 255, path);
            return sb.ToString();
        }

        #region "Section"

        public Section this[string Section]
        {
            get
            {
                // A new Section is created on each access; it carries no state beyond the name and
                // the parent, so it can be discarded freely.
                return new Section(Section, this);
            }
        }

        public class Section
        {
            private string Name;
            private IniFile File;

            public IniFile Parent
            {
                get { return this.File; }
            }

            public Section(string name, IniFile file)
            {
                Name = name;
                this.File = file;
            }

            public string this[string Key]
            {
                get
                {
                    return this.File.IniReadValue(Name, Key);
                }

                set
                {
                    // The current value is read first and the file is written only if it differs;
                    // because a missing key reads as empty, assigning an empty string to a missing
                    // key writes nothing.
                    if (value != this[Key])
                    {
                        this.File.IniWriteValue(Name, Key, value);
                    }
                }
            }
        }

        #endregion "Section"
    }
}
