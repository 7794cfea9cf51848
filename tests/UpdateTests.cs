/*
 * Tests the update module against a local TestWebServer. It covers checking for a newer version,
 * the scheduled check, error reporting, downloading and running the offered file, starting a
 * recorded updater with product switches, and reading update info back from XML. Offer publishes a
 * serialized UpdateInfo at /check, and Check waits with a timeout for the completion event. The
 * offered file and the updater are shell scripts made executable with chmod, so these tests run
 * only where sh and chmod exist.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using TORVIRIA.IO;
using File = System.IO.File;
using TORVIRIA.Modules.CommandLine;
using TORVIRIA.Modules.Update;
using Xunit;

namespace Tests
{
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test has its own server and
        /// temporary folder.
        /// </summary>
        private readonly TestWebServer server = new TestWebServer();
        private readonly string folder = Path.Combine(Path.GetTempPath(), "UpdateTests" + Guid.NewGuid().ToString("N"));

        public UpdateTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// The offered download points at /file on the same server, and the extension decides the
        /// suffix of the downloaded file.
        /// </summary>
        private void Offer(Version version, string fileExtension = "sh")
        {
            var info = new UpdateInfo { ProductName = "JBQuerier", Version = version, FileUrlString = server.BaseUrl + "file", FileExtension = fileExtension, ReleaseDate = new DateTime(2026, 12, 1) };
            server.Page("/check", Xml.SerializeObject(info));
        }

        private Update.UpdateCheckCompletedEventArgs Check(Update update)
        {
            Update.UpdateCheckCompletedEventArgs result = null;
            var done = new ManualResetEventSlim();
            // The handler is attached before Check so that a completion raised quickly is not
            // missed.
            update.UpdateCheckCompleted += (s, e) => { result = e; done.Set(); };
            update.Check();
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            return result;
        }

        private Update NewUpdate(Version current)
        {
            return new Update("JBQuerier", "x86", new Uri(server.BaseUrl + "check"), current);
        }

        private static void MakeExecutable(string file)
        {
            // Waiting for chmod to exit ensures the file is executable before anything runs it.
            Process.Start("chmod", "+x \"" + file + "\"").WaitForExit();
        }

        [Fact]
        public void CheckOffersANewerVersionAndAsksWithProductEditionAndVersion()
        {
            Offer(new Version(2, 1));

            var result = Check(NewUpdate(new Version(2, 0, 5)));

            Assert.Null(result.Error);
            Assert.True(result.IsUpdateAvailable);
            Assert.Equal(new Version(2, 1, 0, 0), result.UpdateInfo.Version);
            // The current version 2.0.5 appears in the query with its three parts as given, and
            // Single shows exactly one request was made.
            Assert.Equal("/check?product=JBQuerier&edition=x86&version=2.0.5", server.Requests.Single());
        }

        [Fact]
        public void CheckOffersNothingForTheSameOrAnOlderVersion()
        {
            Offer(new Version(2, 1, 0, 0));
            Assert.False(Check(NewUpdate(new Version(2, 1))).IsUpdateAvailable);

            Offer(new Version(1, 9, 9, 9));
            Assert.False(Check(NewUpdate(new Version(2, 1))).IsUpdateAvailable);
        }

        [Fact]
        public void ScheduleChecksAtOnceUntilItIsSwitchedOff()
        {
            Offer(new Version(2, 1));
            var update = NewUpdate(new Version(2, 0));
            var checkedOnce = new ManualResetEventSlim();
            update.UpdateCheckCompleted += (s, e) => checkedOnce.Set();

            // Enabling the schedule is expected to start a check at once rather than after a first
            // interval.
            update.IsScheduleEnabled = true;

            Assert.True(checkedOnce.Wait(TimeSpan.FromSeconds(20)));
            update.IsScheduleEnabled = false;
            // Exactly one request shows that switching the schedule off stopped any further
            // checks.
            Assert.Single(server.Requests);
        }

        [Fact]
        public void BrokenOrMissingAnswerIsReportedAsError()
        {
            // This page answers but is not UpdateInfo XML, so that failure comes from reading it;
            // /nothing has no page, so its 404 surfaces as a WebException.
            server.Page("/check", "<html>kein Update</html>");
            var broken = Check(NewUpdate(new Version(1, 0)));
            var missing = Check(new Update("JBQuerier", "x86", new Uri(server.BaseUrl + "nothing"), new Version(1, 0)));

            Assert.NotNull(broken.Error);
            Assert.False(broken.IsUpdateAvailable);
            Assert.IsType<System.Net.WebException>(missing.Error);
            Assert.False(missing.IsUpdateAvailable);
        }

        [Fact]
        public void DownloadsWithProgressAndInstallsTheDownloadedFile()
        {
            string marker = Path.Combine(folder, "installed.txt");
            // Run as a script, the body writes the marker. The 100000 padding characters make the
            // file large enough to produce progress reports.
            server.Page("/file", "#!/bin/sh\necho installed > \"" + marker + "\"\n" + new string('#', 100000) + "\n");
            Offer(new Version(3, 0));
            var update = NewUpdate(new Version(2, 0));
            Assert.True(Check(update).IsUpdateAvailable);

            int progressReports = 0;
            AsyncCompletedEventArgs downloaded = null;
            var done = new ManualResetEventSlim();
            update.UpdateDownloadProgressChanged += (s, e) => progressReports++;
            update.UpdateDownloadCompleted += (s, e) => { downloaded = e; done.Set(); };
            update.Download();
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));

            Assert.Null(downloaded.Error);
            Assert.True(progressReports > 0);
            // The storage path must hold exactly the one downloaded file.
            string file = Directory.GetFiles(update.UpdateDownloadStoragePath).Single();
            Assert.Equal(".sh", Path.GetExtension(file));
            Assert.StartsWith("#!/bin/sh", File.ReadAllText(file));

            MakeExecutable(file);
            var installed = new ManualResetEventSlim();
            update.UpdateInstallCompleted += (s, e) => installed.Set();
            update.Install();

            Assert.True(installed.Wait(TimeSpan.FromSeconds(20)));
            Assert.Equal("installed", File.ReadAllText(marker).Trim());
        }

        [Fact]
        public void LaunchUpdaterStartsTheRecordedUpdaterWithTheProductSwitches()
        {
            var storage = new RegistryStorage(RegistryStorage.RegistryTarget.User, @"SOFTWARE\DALVALIA\Updater");
            var update = NewUpdate(new Version(1, 2, 3, 4));

            string output = Path.Combine(folder, "arguments.txt");
            string updater = Path.Combine(folder, "updater.sh");
            // The script writes each argument on its own line to a temporary file and then renames
            // it, so the polling below never reads a half-written file.
            File.WriteAllText(updater, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"" + output + ".tmp\" && mv \"" + output + ".tmp\" \"" + output + "\"\n");
            MakeExecutable(updater);
            storage["UpdaterFileName"] = updater;

            Assert.Equal(true, update.LaunchUpdater("/yes /skipselfupdate"));

            // Polls up to 100 times at 100 ms, about ten seconds, because the updater runs as a
            // separate process.
            for (int i = 0; i < 100 && !File.Exists(output); i++) Thread.Sleep(100);
            // The lines are parsed back as switches: url, p, e and v come from the Update, while
            // yes and skipselfupdate come from the string passed to LaunchUpdater.
            var arguments = new Arguments(File.ReadAllLines(output));
            Assert.Equal(server.BaseUrl + "check", arguments["url"]);
            Assert.Equal("JBQuerier", arguments["p"]);
            Assert.Equal("x86", arguments["e"]);
            Assert.Equal("1.2.3.4", arguments["v"]);
            Assert.True(arguments.IsSet("yes"));
            Assert.True(arguments.IsSet("skipselfupdate"));
        }

        [Fact]
        public void UpdateInfoReadsItsOwnXmlBackWithItsVersion()
        {
            var info = new UpdateInfo { ProductName = "JBQuerier", Version = new Version(2, 1) };
            string file = Path.Combine(folder, "info.xml");

            // The file is written and the XML returned in one call, so both loaders are checked
            // against the same serialization.
            string xml = Xml.SerializeObject(info, file);

            Assert.Equal(new Version(2, 1, 0, 0), UpdateInfo.LoadFromXml(xml).Version);
            Assert.Equal(new Version(2, 1, 0, 0), UpdateInfo.LoadFromFile(file).Version);
        }

        [Fact]
        public void UrlIsValidTellsAnsweringFromMissingPages()
        {
            server.Page("/page", "da");
            // A path with a page counts as valid; a path the server answers with 404 does not.
            Assert.True(UpdateHelper.UrlIsValid(server.BaseUrl + "page"));
            Assert.False(UpdateHelper.UrlIsValid(server.BaseUrl + "missing"));

            bool? valid = null;
            var done = new ManualResetEventSlim();
            // The async form reports through a callback with the URL and the result, and the event
            // bounds the wait.
            UpdateHelper.UrlIsValidAsync(server.BaseUrl + "page", (url, isValid) => { valid = isValid; done.Set(); });
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            Assert.True(valid);
        }
    }
}
