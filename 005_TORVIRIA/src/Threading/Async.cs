using System.ComponentModel;

using TORVIRIA.Interfaces;

namespace TORVIRIA.Threading
{
    /// <summary>
    /// Startet Arbeit im Hintergrund; die Fertigmeldung läuft im Kontext des Aufrufers.
    /// </summary>
    public static class Async
    {
        /// <summary>
        /// Runs DoWork on a BackgroundWorker; RunWorkerCompleted runs on the caller's
        /// synchronization context (the UI thread when called from it) and gets the argument back
        /// as the DoWork handler's e.Argument.
        /// </summary>
        public static void Run(DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler RunWorkerCompleted, object Argument = null, bool SupportsCancel = false)
        {
            BackgroundWorker Worker = new BackgroundWorker() { WorkerSupportsCancellation = SupportsCancel };
            Worker.DoWork += DoWork;
            Worker.RunWorkerCompleted += RunWorkerCompleted;
            Worker.RunWorkerAsync(Argument);
        }

        /// <summary>
        /// Hands the run to a wait UI, which shows Caption and Content while it works.
        /// </summary>
        public static void RunAsyncWait(DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler RunWorkerCompleted, object Argument, string Caption, string Content, IRunAsync WaitUI, bool SupportsCancel = false)
        {
            WaitUI.SetCaption(Caption);
            WaitUI.SetContent(Content);
            WaitUI.SetSupportsCancel(SupportsCancel);
            WaitUI.RunAsync(DoWork, RunWorkerCompleted, Argument);
        }
    }
}
