/*
 * Runs a two-stage update check in a WPF window. Once the window loads, it first checks whether
 * the updater itself has a newer release, and only then checks the configured product. Switches
 * read into Argument override the product name, edition, current version and check URL, while
 * /yes, /silent, /skipselfupdate and /initialize change the flow. Results arrive through Update
 * events: the check handler fills the dialog view, the download button swaps to the progress view
 * and starts the download, and download completion starts the install. ModeDialog and ModeProgress
 * are toggled so that only one of the two views is visible at a time.
 */
using System.Windows;
using System.Windows.Controls;
using TORVIRIA.GUI.WPF.Dialogs;
using TORVIRIA.Modules.Update;
using TORVIRIA.Modules.CommandLine;
using System;
using System.IO;
using DALVALIA.Updater.Modules;

namespace DALVALIA.Updater {
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window {

        /// <summary>
        /// RunMe creates this anew for every product check, and the download, progress and install
        /// handlers all use it, so btnDownload_Click needs RunMe to have run first.
        /// </summary>
        private Update update;
        private ErrorDialog Ed;
        /// <summary>
        /// Holds the updater's own Update object, whose check-completed event decides whether the
        /// product check runs at all.
        /// </summary>
        private SelfUpdate selfUpdate;

        public Arguments Argument { get; internal set; }

        private Uri updateCheckUrl = new Uri("http://www.product-updates.example/prepare/client/xml.php");
        public Uri UpdateCheckUrl {
            get {
                if(Argument.IsSet("url") && Argument["url"].Length > 10) {
                    updateCheckUrl = new Uri(Argument["url"]);
                }
                return updateCheckUrl;
            }
            set {
                updateCheckUrl = value;
            }
        }

        private Version currentVersion = new Version(1, 0);
        public Version CurrentVersion {
            get {
                Version tempVersion;
                // Version.TryParse needs at least major.minor, so /v 2.1 gives 2.1, while /v 2 or
                // plain text falls back to the field, which is 1.0 unless set.
                if(Argument.IsSet("v") && Version.TryParse(Argument["v"], out tempVersion)) {
                    return tempVersion;
                }
                return currentVersion;
            }
            set {
                currentVersion = value;
            }
        }

        private string productName = "timeSOS";
        public string ProductName {
            get {
                if(Argument.IsSet("p")) {
                    return Argument["p"];
                }
                return productName;
            }
            set {
                productName = value;
            }
        }

        private string editionName = "Client";
        public string EditionName {
            get {
                if(Argument.IsSet("e")) {
                    return Argument["e"];
                }
                return editionName;
            }
            set {
                editionName = value;
            }
        }

        /// <summary>
        /// Instanziiert die Updatesuche
        /// </summary>
        public MainWindow() {
            InitializeComponent();

            Ed = new ErrorDialog(this);

            // SourceInitialized starts the indeterminate progress bar and Loaded starts the
            // checks; both return early under /initialize.
            this.SourceInitialized += new EventHandler(MainWindow_SourceInitialized);
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);

            Argument = new Arguments();
            // The help box is modal, so the constructor resumes only after it is dismissed, and
            // the window then carries on as usual.
            if(Argument.IsSet("?")) {
                // Parameterübersicht
                var param = new System.Text.StringBuilder();
                param.AppendLine("Mögliche Schalter:");
                param.AppendLine("  /url\t[url]\t\tgibt die Updatecheckurl an");
                param.AppendLine("  /v\t[version]\t\tspezifiziert die aktuelle Version");
                param.AppendLine("  /p\t[Produktname]\tgibt den Produktnamen an");
                param.Append("  /e\t[Edition]\t\tgibt die Produktedition an");

                MessageBox.Show(param.ToString(), "Hilfe", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            selfUpdate = new SelfUpdate();
            // Subscribed in the constructor, before Loaded can start the self check; the handler
            // then chooses between installing the updater's update and RunMe.
            selfUpdate.myUpdate.UpdateCheckCompleted += new Update.UpdateCheckCompletedHandler(myUpdate_UpdateCheckCompleted);

            // Zusatzaktionen
            if(Argument.IsSet("initialize")) {
                // Updater initialisieren und beenden
                selfUpdate.myUpdate.writeUpdaterFileName();
                // Loaded and SourceInitialized also test /initialize, so on this path neither the
                // progress bar nor any check is started.
                this.Close();
            }
        }

        private void myUpdate_UpdateCheckCompleted(object sender, Update.UpdateCheckCompletedEventArgs e) {
            if(e.IsUpdateAvailable) {
                var dr = MessageBox.Show("Es ist ein Update für den Updater verfügbar. Möchten Sie dies zuerst installieren?", "Update verfügbar", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if(dr == MessageBoxResult.Yes) {
                    // runSelfUpdate relaunches the updater and shuts the application down, so no
                    // product check follows on this branch.
                    selfUpdate.runSelfUpdate();
                } else {
                    RunMe();
                }
            } else {
                RunMe();
            }
        }

        private void RunSelfUpdate() {
            // The relaunch command built by SelfUpdate.getParameters sets this switch, so the
            // freshly installed updater does not check for itself again.
            if(Argument.IsSet("skipselfupdate")) {
                RunMe();
                return;
            }

            selfUpdate.checkForUpdate();
        }

        private void RunMe() {
            // The property getters are read at this point, so command-line switches take effect on
            // every check, including one started by SearchAgain_Click.
            update = new Update(ProductName, EditionName, UpdateCheckUrl, CurrentVersion);
            update.UpdateCheckCompleted += new Update.UpdateCheckCompletedHandler(update_UpdateCheckCompleted);
            update.Check();
        }

        private void RunDownloadAndInstall() {
            // Passing nulls works because btnDownload_Click never reads its sender or event
            // arguments.
            btnDownload_Click(null, null);
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e) {
            if(Argument.IsSet("initialize")) {
                return;
            }

            // Invoke runs RunSelfUpdate synchronously on the UI thread from inside the Loaded
            // handler.
            Dispatcher.Invoke(new Action(RunSelfUpdate), null);
        }

        void MainWindow_SourceInitialized(object sender, EventArgs e) {
            if(Argument.IsSet("initialize")) {
                return;
            }

            progressBar.IsIndeterminate = true;
            progressBar.IsEnabled = true;
        }

        void update_UpdateCheckCompleted(object sender, Update.UpdateCheckCompletedEventArgs e) {
            progressBar.IsEnabled = false;
            ModeProgress.Visibility = System.Windows.Visibility.Hidden;

            if(e.Error != null) {
                MessageBox.Show(e.Error.Message);
            }

            if(e.IsUpdateAvailable) {
                tbProduct.Text = e.UpdateInfo.ProductName;
                tbVersion.Text = String.Format("(v{0}) ", e.UpdateInfo.Version);
                tbDate.Text = e.UpdateInfo.ReleaseDate.ToLongDateString();

                ModeDialog.Visibility = System.Windows.Visibility.Visible;

                // With /yes the download starts without the button being pressed; when no update
                // exists, /yes closes the window instead of showing the message.
                if(Argument.IsSet("yes")) {
                    Dispatcher.Invoke(new Action(RunDownloadAndInstall), null);
                }
            } else {
                if(Argument.IsSet("yes")) {
                    Close();
                    return;
                }
                NotifyNoUpdateAvailable();
            }
        }

        private void NotifyNoUpdateAvailable() {
            // Hiding first leaves only the message box on screen, and the window closes once the
            // box is dismissed.
            this.Dispatcher.Invoke(new Action(delegate() { Hide(); }), null);
            MessageBox.Show("Momentan ist kein Update für Sie verfügbar.", "Updateprüfung abgeschlossen", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            this.Dispatcher.Invoke(new Action(delegate() { Close(); }), null);
        }

        private void btnDownload_Click(object sender, RoutedEventArgs e) {
            tbPogressHeading.Text = "Update wird geladen...";
            tbProgressContent.Text = "Bitte warten Sie, während das Update heruntergeladen wird.";

            // Handlers are attached just before Download so that progress and completion reach
            // this window.
            update.UpdateDownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(update_UpdateDownloadProgressChanged);
            update.UpdateDownloadCompleted += new System.ComponentModel.AsyncCompletedEventHandler(update_UpdateDownloadCompleted);

            ModeDialog.Visibility = System.Windows.Visibility.Hidden;
            ModeProgress.Visibility = System.Windows.Visibility.Visible;

            update.Download();

            // The bar switches to a determinate 0 to 100 range that matches ProgressPercentage,
            // which update_UpdateDownloadProgressChanged copies into Value.
            progressBar.IsIndeterminate = false;
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
        }

        void update_UpdateDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e) {
            // A cancelled download carries no Error, so a fixed message stands in for it; in
            // either case the updater closes without installing.
            if(e.Error != null || e.Cancelled) {
                MessageBox.Show(e.Error != null ? e.Error.Message : "Der Download wurde abgebrochen.");
                Close();
                return;
            }

            tbPogressHeading.Text = "Update wird installiert...";
            tbProgressContent.Text = "Bitte warten Sie während die Installation ausgeführt wird.";
            progressBar.IsIndeterminate = true;

            update.UpdateInstallCompleted += new EventHandler(update_UpdateInstallCompleted);
            update.Install();
        }

        void update_UpdateInstallCompleted(object sender, EventArgs e) {
            this.Dispatcher.Invoke(new Action(delegate() { Hide(); }), null);
            if(!Argument.IsSet("silent")) {
                MessageBox.Show("Das Update wurde erfolgreich installiert!", "Update beendet", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            this.Dispatcher.Invoke(new Action(delegate() { Close(); }), null);
            // The download folder is removed after the window closes, and any failure is
            // swallowed, so a leftover folder never blocks the exit.
            try { Directory.Delete(update.UpdateDownloadStoragePath, true); }
            catch { }
        }

        void update_UpdateDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e) {
            progressBar.Value = e.ProgressPercentage;
        }

        private void btnSkip_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Checks again, with the progress view shown as at the start.
        /// </summary>
        private void SearchAgain_Click(object sender, RoutedEventArgs e) {
            ModeDialog.Visibility = System.Windows.Visibility.Hidden;
            ModeProgress.Visibility = System.Windows.Visibility.Visible;
            // Reused for its progress-bar setup, which puts the bar back to indeterminate before
            // the new check.
            MainWindow_SourceInitialized(sender, e);
            RunMe();
        }
    }
}
