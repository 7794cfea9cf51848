/*
 * Describes an available update and loads or copies it as XML through TORVIRIA.IO.Xml. The version
 * is kept in four integer properties for serialization, while the ignored Version property
 * converts between them and System.Version.
 */
namespace TORVIRIA.Modules.Update {
    using System;
    using System.Collections.Generic;
    using TORVIRIA.IO;
    using System.Windows;

    public class UpdateInfo {
        public static UpdateInfo LoadFromXml(string xmlString) {
            return TORVIRIA.IO.Xml.SerializeFromString<UpdateInfo>(xmlString);
        }

        public static UpdateInfo LoadFromFile(string fileName) {
            return TORVIRIA.IO.Xml.SerializeFromFile<UpdateInfo>(fileName);
        }

        public UpdateInfo() {
            this.RequiredInformation = new List<string>();
        }

        public void ToClipboard() {
            Clipboard.SetText(TORVIRIA.IO.Xml.SerializeObject(this));
        }

        public string ProductName { get; set; }
        public string EditionName { get; set; }
        public string PublisherName { get; set; }

        public int VersionMajor { get; set; }
        public int VersionMinor { get; set; }
        public int VersionRevision { get; set; }
        public int VersionBuild { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public Version Version {
            get { return this.VersionBuild >= 0 && this.VersionMinor >= 0 && this.VersionRevision >= 0 && this.VersionMajor >= 0 ? new Version(this.VersionMajor, this.VersionMinor, this.VersionBuild, this.VersionRevision) : new Version(0, 0, 0, 0); }
            set { 
                this.VersionMajor = value.Major;
                // A Version built from two parts reports Build and Revision as -1, so both are
                // clamped: 2.5 is stored as 2.5.0.0.
                this.VersionRevision = Math.Max(value.Revision, 0);
                this.VersionMinor = value.Minor;
                this.VersionBuild = Math.Max(value.Build, 0);
            }
        }

        public string FileUrlString { get; set; }
        /// <summary>
        /// Built anew on each read; the Uri constructor throws on a null or malformed
        /// FileUrlString.
        /// </summary>
        public Uri FileUri { get { return new Uri(this.FileUrlString); } }
        public string FileExtension { get; set; }
        public string InfoUrl { get; set; }

        public DateTime ReleaseDate { get; set; }
        /// <summary>
        /// Measured against local time.
        /// </summary>
        public TimeSpan ReleaseAge { get { return DateTime.Now - this.ReleaseDate; } }

        public List<string> RequiredInformation { get; set; }
    }
}
