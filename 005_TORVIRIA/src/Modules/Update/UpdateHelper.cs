/*
 * Checks whether a URL answers and starts external programs. UrlIsValidAsync wraps UrlIsValid,
 * passing the URL and timeout in a small package and handing the original URL and the boolean
 * result to the callback when the work finishes. The two process starters report success as true
 * and failure as the caught exception, so callers must check the returned object's type.
 */
namespace TORVIRIA.Modules.Update {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;

    // Helper class, provides various methods to use in the topic
    public class UpdateHelper {

        // Checks asynchronously if an url answers with a valid status-code
        public static void UrlIsValidAsync(string url, UrlIsValidHandler callBack, int Timeout = 60000) {
            DoWorkEventHandler _DoWork = delegate(object s, DoWorkEventArgs e) {
                e.Result = UrlIsValid(((UrlIsValidAsyncPackage)e.Argument).Url, ((UrlIsValidAsyncPackage)e.Argument).Timeout);
            };

            Threading.Async.Run(_DoWork, delegate(object ss, RunWorkerCompletedEventArgs ee) {
                callBack(url, (bool)ee.Result);
            }, new UrlIsValidAsyncPackage { Timeout = Timeout, Url = url }, false);
        }
        /// <summary>
        /// Any exception ends in false, including the WebException GetResponse throws for 4xx and
        /// 5xx answers; a non-HTTP URL makes request null and also lands in the catch.
        /// </summary>
        public static bool UrlIsValid(string url, int Timeout = 10000) {
            try {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = Timeout;
                request.Method = "HEAD"; //get only the head
                int response;
                // Closing the response hands its connection back for the next check.
                using (HttpWebResponse answer = request.GetResponse() as HttpWebResponse)
                    response = (int)answer.StatusCode; //will throw an excaption if there is not response
                // Example: a 301 redirect gives true, while a 404 never gets here.
                if (response >= 100 && response < 400) //informational, successfull or redirection
                    return true;
                else
                    return false;
            } catch {

            }
            return false;
        }
        private class UrlIsValidAsyncPackage {
            public string Url;
            public int Timeout;
        }

        public delegate void UrlIsValidHandler(string url, bool IsValid);

        // Starts a process without administrator-rights
        public static object StartProcess(string FileName, string Parameters = "") {
            try {
                ProcessStartInfo info = new ProcessStartInfo {
                    UseShellExecute = true,
                    WorkingDirectory = Directory.GetCurrentDirectory(),
                    FileName = FileName, Arguments = Parameters
                };

                // The started process is neither kept nor awaited.
                new Process { StartInfo = info, EnableRaisingEvents = false }.Start();
            } catch (Exception ex) { return ex; }

            return true;
        }

        // Starts a process as administrator
        public static object ElevateProcess(string FileName, EventHandler callBack = null, string Parameters = "") {
            try {
                // The runas verb with UseShellExecute asks Windows for elevation; if the user
                // declines, Start throws and that exception is returned.
                ProcessStartInfo info = new ProcessStartInfo {
                    UseShellExecute = true,
                    WorkingDirectory = Directory.GetCurrentDirectory(),
                    FileName = FileName,
                    Verb = "runas", Arguments = Parameters
                };

                // EnableRaisingEvents must be true, or Exited, and with it callBack, never fires.
                Process p = new Process { StartInfo = info, EnableRaisingEvents = true };
                if (callBack != null)
                    p.Exited += callBack;
                p.Start();
            } catch (Exception ex) { return ex; }

            return true;
        }
    }
}
