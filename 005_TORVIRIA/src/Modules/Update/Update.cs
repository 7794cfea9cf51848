namespace TORVIRIA.Modules.Update {
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Threading;
    using TORVIRIA.IO;

    /// <summary>
    /// Sucht ein Update für ein Produkt, lädt es herunter und installiert es.
    /// </summary>
    public class Update {
        public delegate void UpdateCheckCompletedHandler(object sender, UpdateCheckCompletedEventArgs e);

        public class UpdateCheckCompletedEventArgs : EventArgs {
            public bool IsUpdateAvailable { get; internal set; }
            public Exception Error { get; internal set; }
            public UpdateInfo UpdateInfo { get; internal set; }
        }

        public event UpdateCheckCompletedHandler UpdateCheckCompleted;
        public event DownloadProgressChangedEventHandler UpdateDownloadProgressChanged;
        public event AsyncCompletedEventHandler UpdateDownloadCompleted;
        public event EventHandler UpdateInstallCompleted;

        private string product;
        private string edition;
        private Uri checkUrl;
        private Version currentVersion;
        private int interval;
        private UpdateInfo updateInfo;
        private string downloadedFile;
        private Timer schedule;

        /// <param name="_Interval">Minutes between two scheduled checks.</param>
        public Update(string _Product, string _Edition, Uri _CheckUrl, Version _CurrentVersion, int _Interval = 60) {
            product = _Product;
            edition = _Edition;
            checkUrl = _CheckUrl;
            currentVersion = _CurrentVersion;
            interval = _Interval;
            UpdateDownloadStoragePath = Path.Combine(Path.GetTempPath(), "DALVALIA.Updater", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The folder of this instance's download; the caller deletes it after the install.
        /// </summary>
        public string UpdateDownloadStoragePath { get; private set; }

        /// <summary>
        /// Where the Updater records its own executable for the other programs.
        /// </summary>
        private static RegistryStorage UpdaterStorage {
            get { return new RegistryStorage(RegistryStorage.RegistryTarget.User, @"SOFTWARE\DALVALIA\Updater"); }
        }

        /// <summary>
        /// While set, Check runs at once and then every interval minutes, on the context of the
        /// thread that set it.
        /// </summary>
        public bool IsScheduleEnabled {
            set {
                if (schedule != null)
                    schedule.Dispose();
                schedule = null;
                if (!value)
                    return;
                SynchronizationContext context = SynchronizationContext.Current;
                TimeSpan period = TimeSpan.FromMinutes(interval);
                schedule = new Timer(delegate {
                    if (context != null)
                        context.Post(delegate { Check(); }, null);
                    else
                        Check();
                }, null, TimeSpan.Zero, period);
            }
        }

        /// <summary>
        /// Versions are compared with missing parts as 0, so 2.1 equals 2.1.0.0.
        /// </summary>
        private static Version Normalize(Version v) {
            return new Version(v.Major, v.Minor, Math.Max(v.Build, 0), Math.Max(v.Revision, 0));
        }

        /// <summary>
        /// Asks checkUrl for the UpdateInfo without blocking; UpdateCheckCompleted is raised on the
        /// caller's context.
        /// </summary>
        public void Check() {
            string separator = string.IsNullOrEmpty(checkUrl.Query) ? "?" : "&";
            Uri url = new Uri(checkUrl.AbsoluteUri + separator + string.Format("product={0}&edition={1}&version={2}",
                Uri.EscapeDataString(product), Uri.EscapeDataString(edition), Uri.EscapeDataString(currentVersion.ToString())));

            Threading.Async.Run(delegate(object s, DoWorkEventArgs e) {
                using (UpdateWebClient client = new UpdateWebClient())
                    e.Result = UpdateInfo.LoadFromXml(client.DownloadString((Uri)e.Argument));
            }, delegate(object s, RunWorkerCompletedEventArgs e) {
                UpdateCheckCompletedEventArgs args = new UpdateCheckCompletedEventArgs() { Error = e.Error };
                if (e.Error == null) {
                    updateInfo = (UpdateInfo)e.Result;
                    args.UpdateInfo = updateInfo;
                    args.IsUpdateAvailable = updateInfo.Version > Normalize(currentVersion);
                }
                if (UpdateCheckCompleted != null)
                    UpdateCheckCompleted(this, args);
            }, url);
        }

        /// <summary>
        /// Fetches the file of the last check's UpdateInfo into UpdateDownloadStoragePath.
        /// </summary>
        public void Download() {
            Directory.CreateDirectory(UpdateDownloadStoragePath);
            downloadedFile = Path.Combine(UpdateDownloadStoragePath, "Update." + updateInfo.FileExtension.TrimStart('.'));

            UpdateWebClient client = new UpdateWebClient();
            client.DownloadProgressChanged += delegate(object s, DownloadProgressChangedEventArgs e) {
                if (UpdateDownloadProgressChanged != null)
                    UpdateDownloadProgressChanged(this, e);
            };
            client.DownloadFileCompleted += delegate(object s, AsyncCompletedEventArgs e) {
                client.Dispose();
                if (UpdateDownloadCompleted != null)
                    UpdateDownloadCompleted(this, e);
            };
            client.DownloadFileAsync(updateInfo.FileUri, downloadedFile);
        }

        /// <summary>
        /// Runs the downloaded file with administrator rights; UpdateInstallCompleted is raised
        /// when its process has ended.
        /// </summary>
        public void Install() {
            object started = UpdateHelper.ElevateProcess(downloadedFile, delegate(object s, EventArgs e) {
                if (UpdateInstallCompleted != null)
                    UpdateInstallCompleted(this, e);
            });
            if (started is Exception)
                throw (Exception)started;
        }

        /// <summary>
        /// Records where the running Updater is, for LaunchUpdater in the other programs.
        /// </summary>
        public void writeUpdaterFileName() {
            UpdaterStorage["UpdaterFileName"] = Assembly.GetEntryAssembly().Location;
        }

        /// <summary>
        /// Starts the recorded Updater for this product; returns true, or the exception when it
        /// could not be started.
        /// </summary>
        public object LaunchUpdater(string args) {
            return UpdateHelper.StartProcess(UpdaterStorage["UpdaterFileName"], string.Format("/url \"{0}\" /p \"{1}\" /e \"{2}\" /v {3} {4}",
                checkUrl, product, edition, currentVersion, args));
        }
    }
}
