/*
 * Shows a modal wait window while a BackgroundWorker runs work supplied by the caller, and closes
 * it when the work ends. RunAsync wires the caller's DoWork and completion handlers, plus its own
 * progress and close handlers, onto one worker, starts it, and then blocks in ShowDialog. The
 * worker's completion closes the window, and the caller's completion handler also runs. Progress
 * reports switch the bar from indeterminate to a value out of 100. Caption, content and cancel
 * support are set through the IRunAsync setters before RunAsync is called.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using TORVIRIA.Interfaces;

namespace TORVIRIA.GUI.WPF.Dialogs
{
    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/system.componentmodel.backgroundworker.aspx
    /// 
    /// public start Method Wie jede beliebige Form
    /// </summary>
    public partial class WaitDialogAsync : Window, TORVIRIA.Interfaces.IRunAsync
    {
        /// <summary>
        /// Holds the caller's completion handler, which is also attached to the worker directly.
        /// </summary>
        private RunWorkerCompletedEventHandler RWC;
        private DispatcherTimer DT;
        private DateTime StartTime;

        /// <summary>
        /// An empty delegate whose only use is to be invoked at Render priority, so Invoke returns
        /// only after work already queued at that priority or higher has run.
        /// </summary>
        private static System.Action EmptyDelegate = delegate() { };

        #region IWaitDialog
        public void SetCaption(string _Caption)
        {
            Caption = _Caption;
        }
        public void SetContent(string _Content)
        {
            Content = _Content;
        }
        public void SetSupportsCancel(bool _SupportsCancel)
        {
            IsCancelEnabled = _SupportsCancel;
        }
        #endregion

        public string Content
        {
            get
            {
                return Text.Text;
            }
            set
            {
                Text.Text = value;
            }
        }

        public string Caption
        {
            get
            {
                return this.Title;
            }
            set
            {
                Title = value;
            }
        }

        public bool IsCancelEnabled
        {
            get
            {
                return this.CancelButton.IsEnabled;
            }
            set
            {
                CancelButton.IsEnabled = value;
                // The button and the worker's cancellation support are kept in step; CancelAsync
                // on a worker without cancellation support throws InvalidOperationException, and a
                // disabled button never calls it.
                backgroundWorker.WorkerSupportsCancellation = value;
            }
        }

        /// <summary>
        /// If there is no Owner, the Dialog starts central on the Screen.
        /// </summary>
        private void ShowWaitDialog()
        {
            // Without an owner the window is centred and kept topmost so it stays visible; with an
            // owner it is centred on that owner.
            if (this.Owner == null)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                this.Topmost = true;
            }
            else
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            }
            this.ShowDialog();
        }

        private BackgroundWorker backgroundWorker = new BackgroundWorker();

        /// <summary>
        ///  Run a Program or Delegate asynchronous and if work finisched, smoothly shut down the WaitDialog.
        /// </summary>
        /// <param name="DoWork">The DoWork Handler itself.</param>
        /// <param name="RunWorkerCompleted">This Handler is raised, if the work has completed, aborted or encountered an Exception.
        /// Don't catch the Exceptions yourself. They will be inserted into the RunWorkerCompletedEventArgs.Error property and you should catch thouse later in your RunWorkerCompleted.</param>
        /// <param name="Argument">The Parameters you want sent to your DoWork Handler.</param>
        public void RunAsync(DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler RunWorkerCompleted, Object Argument = null)
        {
            // Every handler is attached before RunWorkerAsync, so no worker event can be raised
            // before its handler is in place.
            this.RWC = RunWorkerCompleted;

            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged); //own handler
            backgroundWorker.DoWork += DoWork; //custom handler
            // The dialog's own close handler is added before the caller's, so the window is closed
            // first and the caller's handler runs after it.
            backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted); //own handler
            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted; //custom handler
            // The worker starts before ShowDialog, which then blocks until the completion handler
            // closes the window; BackgroundWorker raises completion through the synchronization
            // context of the thread that started it, which here is this window's thread.
            backgroundWorker.RunWorkerAsync(Argument);
            this.ShowWaitDialog();
        }
        private void Refresh()
        {
            this.Dispatcher.Invoke(EmptyDelegate, DispatcherPriority.Render);
        }
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The first report turns the bar from indeterminate into a bar out of 100; e.g.
            // ReportProgress(40) then shows 40 of 100.
            if (ProgressBar.IsIndeterminate)
            {
                ProgressBar.Maximum = 100;
                ProgressBar.IsIndeterminate = false;
            }
            ProgressBar.Value = e.ProgressPercentage;
            // Flushes pending rendering so the new value is drawn at once.
            this.Refresh();
        }
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Close();
        }
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Only sets CancellationPending; DoWork has to check it and set e.Cancel, and the
            // window still closes through the completion handler.
            backgroundWorker.CancelAsync();
        }

        public WaitDialogAsync()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(WaitDialog_Loaded);

            DT = new DispatcherTimer();
            DT.Interval = new TimeSpan(0, 0, 1); // 1 seconds
            DT.Tick += new EventHandler(DT_Tick);
            this.Closed += delegate { DT.Stop(); };
            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
        }

        void DT_Tick(object sender, EventArgs e)
        {
            //Laufzeit
            TimeSpan Elapsed = DateTime.Now - StartTime;
            Time.Text = "Laufzeit: ";
            // Example: after 61 seconds this gives "1 Minute 1 Sekunde "; at exactly whole minutes
            // the seconds part is left out.
            if (Elapsed.TotalMinutes >= 1)
            {
                double Minutes = Math.Truncate(Elapsed.TotalMinutes);
                Time.Text += Minutes.ToString("0") + (Minutes == 1 ? " Minute " : " Minuten ");
            }
            if (Elapsed.Seconds > 0)
            {
                Time.Text += Elapsed.Seconds.ToString("0") + (Elapsed.Seconds == 1 ? " Sekunde " : " Sekunden ");
            }
            // Pushes the new label text through rendering before the next tick.
            this.Refresh();
            if (Elapsed.TotalSeconds >= 30)
            {
                // From 30 seconds on, the label is refreshed every 10 seconds instead of every
                // second.
                DT.Interval = new TimeSpan(0, 0, 10);
            }
        }

        private void WaitDialog_Loaded(object sender, RoutedEventArgs e)
        {
            TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
            // Timing starts at load, not at construction.
            StartTime = DateTime.Now;
            DT.Start();
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        public virtual System.Windows.Controls.Image Icon
        {
            get { return this._Icon; }
        }
    }
}
