/*
 * Shows a progress overlay with a caption, message text, an elapsed-time label and an optional
 * cancel button. Show only reveals the overlay. RunAsync also starts a fresh BackgroundWorker; its
 * progress reports drive the bar and its completion hides the overlay again. Two DispatcherTimers
 * share the UI: one eases the bar upward until real progress arrives, and the other rewrites the
 * runtime label. The default texts come back after Hide, but after completion only when auto-reset
 * is on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Threading;

namespace TORVIRIA.GUI.WPF.Controls
{
    /// <summary>
    /// Interaction logic for WaitControl.xaml
    /// </summary>
    public partial class WaitControl : UserControl, TORVIRIA.Interfaces.IRunAsync
    {
        /// <summary>
        /// Created anew on each start and set to null on stop, so a non-null value means the
        /// start-up animation is running.
        /// </summary>
        DispatcherTimer AnimationClock;
        double AnimationValue = 0;

        RunWorkerCompletedEventHandler RWC;
        BackgroundWorker backgroundWorker = new BackgroundWorker();

        public Window Window { get; internal set; }

        #region Program Methods
        public void SetCaption(string _Caption)
        {
            this.Caption = _Caption;
        }

        public void SetContent(string _Content)
        {
            this.Content = _Content;
        }

        public void SetSupportsCancel(bool _SupportsCancel)
        {
            this.IsCancelEnabled = _SupportsCancel;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// True by default from the constructor. When set, the worker's completion restores the
        /// default caption, text and bar; Hide restores them either way.
        /// </summary>
        public bool IsAutoResettingGUIOnComplete { get; set; }

        /// <summary>
        /// Leaves the bar indeterminate. A later Show or RunAsync switches it back to a determinate
        /// 0-to-1 range for the start-up animation.
        /// </summary>
        private void ResetGUI()
        {
            this.Caption = "Bitte warten Sie...";
            this.Content = "Bitte warten Sie, während der Vorgang abgeschlossen wird.\r\n\r\nDieser Vorgang kann einige Minuten dauern.";
            this.ProgressBar.Value = 0;
            this.ProgressBar.IsIndeterminate = true;
            this.Time.Text = string.Empty;
        }

        private void StartIsIndeterminateAnimation()
        {
            StopIsIndeterminateAnimation();
            this.AnimationClock = new DispatcherTimer();
            // With 12 ms ticks and 0.005 per tick, the bar passes 0.9 after about 1,800 ticks,
            // roughly 21.6 s at the nominal rate.
            this.AnimationClock.Interval = new TimeSpan(0, 0, 0, 0, 12);
            this.AnimationClock.Tick += new EventHandler(AnimationClock_Tick);
            this.AnimationValue = 0;
            ProgressBar.IsIndeterminate = false;
            ProgressBar.Minimum = 0;
            ProgressBar.Maximum = 1;
            ProgressBar.Value = 0;

            this.AnimationClock.Start();
        }

        void AnimationClock_Tick(object sender, EventArgs e)
        {
            // The curve rises fast, then slows: x = 1 gives 0.5 and x = 4 gives 0.8, and it never
            // reaches 1.
            AnimationValue += 0.005;
            //Calculate Animation: 1 - 1/(x+1) -> Y
            ProgressBar.Value = -(1.0 / (AnimationValue + 1)) + 1;
            Refresh();
            // Past 0.9 the start-up animation stops creeping and hands over to the indeterminate
            // style.
            if (ProgressBar.Value > 0.9)
            {
                ProgressBar.IsIndeterminate = true;
                StopIsIndeterminateAnimation();
            }
        }

        private void StopIsIndeterminateAnimation()
        {
            // Safe to call more than once; the tick handler, the completion handler and a new start
            // call it.
            if (AnimationClock == null)
                return;

            AnimationClock.Stop();
            AnimationClock = null;
        }



        /// <summary>
        /// Sets and gets the Content-Text.
        /// </summary>
        public string Content
        {
            // This string property hides the inherited ContentControl.Content. Through a
            // WaitControl reference it reads and writes the text block, not the control's content.
            get { return Text.Text; }
            set
            {
                Text.Text = value;
            }
        }

        /// <summary>
        /// Sets and gets the Caption-Text.
        /// </summary>
        public string Caption
        {
            get { return this.tBCaption.Text; }
            set
            {
                this.tBCaption.Text = value;
            }
        }

        public bool IsCancelEnabled { get; set; }

        public virtual System.Windows.Controls.Image Icon
        {
            get
            {
                return this._Icon;
            }
        }

        #endregion

        /// <summary>
        /// Like RunAsync but without a worker, so the overlay stays until Hide is called.
        /// </summary>
        public void Show()
        {
            StartTime = DateTime.Now;
            // Reset to 1 s because DT_Tick lengthens the interval to 10 s once a previous run
            // passes 30 s.
            DT.Interval = new TimeSpan(0, 0, 1);
            DT.Start();
            CancelButton.IsEnabled = IsCancelEnabled;
            ShowWaitDialog();
            StartIsIndeterminateAnimation();
        }

        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
            StopIsIndeterminateAnimation();
            DT.Stop();
            ResetGUI();
        }

        private void ShowWaitDialog()
        {
            // Highest z-index, so the overlay draws above its siblings in the parent panel.
            Panel.SetZIndex(this, int.MaxValue);

            this.Visibility = Visibility.Visible;

        }

        public void RunAsync(DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler RunWorkerCompleted, object Argument = null)
        {


            // A fresh worker per call, so handlers attached to an earlier worker do not pile up on
            // this one.
            backgroundWorker = new BackgroundWorker();

            StartTime = DateTime.Now;
            DT.Interval = new TimeSpan(0, 0, 1);
            DT.Start();
            CancelButton.IsEnabled = IsCancelEnabled;
            ShowWaitDialog();
            StartIsIndeterminateAnimation();

            RWC = RunWorkerCompleted;

            backgroundWorker.WorkerSupportsCancellation = IsCancelEnabled;
            backgroundWorker.WorkerReportsProgress = true;

            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            // Subscribed after the internal handler, so the overlay is already hidden and both
            // timers are stopped when the caller's handler runs.
            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
            // ProgressChanged and RunWorkerCompleted are raised through the synchronization
            // context captured here, so starting on the UI thread keeps those handlers on it.
            backgroundWorker.RunWorkerAsync(Argument);
        }

        void Refresh()
        {
        }

        void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Real progress replaces the fake animation and runs from 0 to 100, whether the bar
            // was indeterminate or still in the start-up animation (0 to 1).
            StopIsIndeterminateAnimation();
            ProgressBar.Maximum = 100;
            ProgressBar.IsIndeterminate = false;
            ProgressBar.Value = e.ProgressPercentage;

            Refresh();
        }

        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            StopIsIndeterminateAnimation();
            DT.Stop();
            if (IsAutoResettingGUIOnComplete)
                ResetGUI();
        }

        #region CancelButton Click
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Show runs no worker of its own, and one that cannot be cancelled is left running.
            if (backgroundWorker.WorkerSupportsCancellation)
                backgroundWorker.CancelAsync();
        }
        #endregion

        #region Class Constructor
        public WaitControl()
        {
            InitializeComponent();
            this.Visibility = Visibility.Collapsed;
            IsAutoResettingGUIOnComplete = true;
            IsCancelEnabled = false;

            this.Loaded += new RoutedEventHandler(WaitDialog_Loaded);

            // create the runtime timer
            DT = new DispatcherTimer();
            DT.Interval = new TimeSpan(0, 0, 1);
            DT.Tick += new EventHandler(DT_Tick);
            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
            ResetGUI();
        }
        #endregion

        #region Timeout Timer
        private DispatcherTimer DT;
        private DateTime StartTime;
        #endregion

        #region Timeout Methods
        // update the elapsed time
        void DT_Tick(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
                {
                    System.TimeSpan tS = DateTime.Now - StartTime;

                    Time.Text = "Laufzeit: ";
                    if (tS.TotalMinutes >= 1)
                    {
                        // Whole minutes plus the leftover seconds, singular or plural. 75 s gives
                        // "Laufzeit: 1 Minute 15 Sekunden "; exactly 60 s gives "Laufzeit: 1
                        // Minute "; under 1 s leaves only the prefix.
                        Time.Text += (Math.Truncate(tS.TotalMinutes) == 1 ? Math.Truncate(tS.TotalMinutes).ToString("0") + " Minute " : Math.Truncate(tS.TotalMinutes).ToString("0") + " Minuten ");
                    }
                    if (tS.Seconds > 0)
                    {
                        Time.Text += (tS.Seconds == 1 ? tS.Seconds.ToString("0") + " Sekunde " : tS.Seconds.ToString("0") + " Sekunden ");
                    }

                    // After 30 s the label updates only every 10 s.
                    if (tS.TotalSeconds >= 30)
                        DT.Interval = new TimeSpan(0, 0, 10);
                }));
            Refresh();
        }

        void WaitDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Window stays null until the control is loaded into a window.
            this.Window = Window.GetWindow(this);
        }

        #endregion
    }
}
