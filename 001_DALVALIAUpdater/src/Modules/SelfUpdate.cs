/*
 * Checks for and installs newer releases of the updater itself, using a fixed URL, program name
 * and edition together with the calling assembly's version. MainWindow subscribes to myUpdate,
 * calls checkForUpdate, and on consent calls runSelfUpdate, which relaunches through UpdateHelper
 * and then shuts down.
 */
using System;
using System.Reflection;
using System.Windows;

using TORVIRIA.Modules.Update;
using TORVIRIA.Modules.CommandLine;

namespace DALVALIA.Updater.Modules {
    public class SelfUpdate {
        private Version getVersion() {
            return Assembly.GetCallingAssembly().GetName().Version;
        }

        public const string UpdaterUrl = "http://product-updates.example/prepare/updater/xml.php";
        public const string ProgramName = "DALVALIA.Deployments";
        public const string EditionName = "Updater";
        public Update myUpdate;

        public SelfUpdate() {
            myUpdate = new Update(ProgramName, EditionName, new Uri(UpdaterUrl), getVersion());
            myUpdate.writeUpdaterFileName();
        }

        public string getParameters() {
            return string.Format("/url {0} /p {1} /e {2} /v {3} /yes /skipselfupdate", UpdaterUrl, ProgramName, EditionName, getVersion());
        }

        public void runSelfUpdate() {
            Clipboard.SetText(getParameters());

            UpdateHelper.ElevateProcess(Assembly.GetCallingAssembly().Location, null, getParameters()); // Install Updater
            
            App.Current.Shutdown(); // Anwendung beenden
        }

        public void checkForUpdate() {
            myUpdate.Check();
        }
    }
}
