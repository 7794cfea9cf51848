/*
 * Wraps a scheduled update check. The constructor sets up the checker with the calling assembly's
 * version and enables the schedule unless the noupdatecheck argument is set. When a check reports
 * an update, scheduling is switched off and the caller's callback receives the checker and the
 * result.
 */
using System;
using System.Windows;
using TORVIRIA.Modules.Update;

namespace TORVIRIA.Data.ODBC.Querier.Modules
{
    public class SelfUpdateCheck
    {
        private Update UpdateInstance;
        private UpdateCheckedCallback updateCheckedCallback;

        public SelfUpdateCheck(UpdateCheckedCallback CallBack)
        {
            this.updateCheckedCallback = CallBack;
            // GetCallingAssembly gives the version of the assembly that called this constructor,
            // which may differ from this class's own assembly.
            this.UpdateInstance = new Update("JBQuerier", "x86", new Uri("https://updates.example/querier/xml.php"), System.Reflection.Assembly.GetCallingAssembly().GetName().Version, 60);
            this.UpdateInstance.UpdateCheckCompleted += new Update.UpdateCheckCompletedHandler(UpdateInstance_UpdateCheckCompleted);
            UpdateInstance.IsScheduleEnabled = !App.Arguments.IsSet("noupdatecheck");
        }

        private void UpdateInstance_UpdateCheckCompleted(object sender, Update.UpdateCheckCompletedEventArgs e)
        {
            if (e.IsUpdateAvailable)
            {
                // Turning the schedule off stops later scheduled checks from calling back again
                // for the same update.
                this.UpdateInstance.IsScheduleEnabled = false;
                if (this.updateCheckedCallback != null)
                    this.updateCheckedCallback.Invoke(this.UpdateInstance, e);
            }
        }

        public delegate void UpdateCheckedCallback(object sender, Update.UpdateCheckCompletedEventArgs updateInfo);
        public void CheckNow()
        {
            this.UpdateInstance.Check();
        }
        public void InstallUpdate()
        {
            // The application shuts down right after launching the updater, without waiting for it
            // to finish.
            this.UpdateInstance.LaunchUpdater("/yes /skipselfupdate");
            System.Windows.Application.Current.Shutdown();
            
        }
    }
}
