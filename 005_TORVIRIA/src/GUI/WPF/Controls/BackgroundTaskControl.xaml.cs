/*
 * Shows a wait overlay while a caller's work runs on a BackgroundWorker, with elapsed time, a
 * progress bar and an optional cancel button. RunAsync puts the control on top and starts a
 * one-second elapsed-time timer and a short start-up bar animation. It then wires the caller's
 * DoWork and completion handlers alongside its own progress and completion handlers, and starts
 * the worker. Progress reports replace the animation with a 0..100 bar. Completion hides the
 * control, stops both timers and, if IsAutoResettingGUIOnComplete is set, restores the default
 * texts. IsCancelEnabled is read in RunAsync, so it must be set before that call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

namespace TORVIRIA.GUI.WPF.Controls
{
    using Interfaces;

    /// <summary>
    /// Interaktionslogik für BackgroundTaskControl.xaml
    /// </summary>
    public partial class BackgroundTaskControl : UserControl, IRunAsync
    {
        /// <summary>
        /// Filled from Window.GetWindow in the Loaded handler, so it stays null until the control
        /// has been loaded into a window.
        /// </summary>
        public Window Window { get ; internal set ; }

        /// <summary>
        /// Defaults are auto-reset on and cancel off. The timer is created but only started by
        /// RunAsync, and ResetGUI sets the default texts and an indeterminate bar.
        /// </summary>
        public BackgroundTaskControl()
        {
            InitializeComponent();

            IsAutoResettingGUIOnComplete = true;
            IsCancelEnabled = false;

            // set window control reference

            Loaded += new RoutedEventHandler(WaitDialog_Loaded);

            // timer

            DT = new System.Windows.Threading.DispatcherTimer();
            DT.Interval = new TimeSpan(0, 0, 1);
            DT.Tick += new EventHandler(DT_Tick);

            // events

            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);

            // reset GUI

            ResetGUI();
        }

        /// <summary>
        /// Builds the "Laufzeit" text from the time since StartTime: whole minutes (singular for
        /// exactly one), then the seconds component. Example: at 75 s, TotalMinutes 1.25 truncates
        /// to 1, giving "1 Minute ", and Seconds 15 gives "15 Sekunden ". At exactly 60 s the
        /// seconds part is skipped because Seconds is 0.
        /// </summary>
        void DT_Tick(object sender, EventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                TimeSpan TimeElapsed = DateTime.Now - this.StartTime;

                Time.Text = "Laufzeit: ";

                if (TimeElapsed.TotalMinutes >= 1)
                    Time.Text += Math.Truncate(TimeElapsed.TotalMinutes) == 1 ?
                        (Math.Truncate(TimeElapsed.TotalMinutes)).ToString("0") + " Minute " : (Math.Truncate(TimeElapsed.TotalMinutes)).ToString("0") + " Minuten ";

                if(TimeElapsed.Seconds > 0)
                {
                    Time.Text += TimeElapsed.Seconds == 1 ?
                        TimeElapsed.Seconds.ToString("0") + " Sekunde " : TimeElapsed.Seconds.ToString("0") + " Sekunden ";
                }

                // From 30 s on, the text refreshes only every ten seconds. RunAsync sets the
                // interval back to one second for the next run.
                if(TimeElapsed.TotalSeconds >= 30)
                {
                    DT.Interval = new TimeSpan(0, 0, 10);
                }

            }));

            // Forces a render so the new text shows even while the dispatcher is busy.
            Refresh();
        }

        private DispatcherTimer DT;
        private DateTime StartTime;

        private void WaitDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // get window control reference

            Window = Window.GetWindow(this);
        }

        #region IWaitDialog Members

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

        /// <summary>
        /// Fills a 0..1 bar through a 12 ms timer, so the bar moves before the worker reports any
        /// real progress.
        /// </summary>
        private void StartIsIndeterminateAnimation()
        {
            // CREATE: CLOCK 'ANIMATION'

            AnimationClock = new DispatcherTimer();
            AnimationClock.Interval = new TimeSpan(0, 0, 0, 0, 12);
            AnimationClock.Tick += new EventHandler(AnimationClock_Tick);

            AnimationValue = 0.0;

            // SET PROGRESSBAR PROPERTIES AND START THE DAMN ANIMATION

            ProgressBar.IsIndeterminate = false;
            ProgressBar.Minimum = 0;
            ProgressBar.Maximum = 1;
            ProgressBar.Value = 0;

            AnimationClock.Start();
        }

        private DispatcherTimer AnimationClock;
        private Double AnimationValue;

        /// <summary>
        /// The value is 1 - 1/(v+1), which rises quickly at first and then flattens. After 100
        /// ticks, v=0.5 gives 0.333. It passes 0.9 only once v exceeds 9, after roughly 1800 ticks
        /// (at least about 21.6 s). At that point the bar turns indeterminate and the timer is
        /// dropped.
        /// </summary>
        private void AnimationClock_Tick(object sender, EventArgs e)
        {
            AnimationValue += 0.005;

            ProgressBar.Value = -(1 / (AnimationValue + 1)) + 1;

            Refresh();

            if (ProgressBar.Value > 0.9)
            {
                ProgressBar.IsIndeterminate = true;
                StopIsIndeterminateAnimation();
            }
        }

        /// <summary>
        /// Returns at once when no animation runs. Nulling the field makes repeated calls from
        /// progress and completion harmless.
        /// </summary>
        private void StopIsIndeterminateAnimation()
        {
            if (AnimationClock == null)
                return;

            AnimationClock.Stop();
            AnimationClock = null;
        }

        #region Custom GUI Text Controls

        public bool IsAutoResettingGUIOnComplete { get; set; }

        private void ResetGUI()
        {
            Caption = "Bitte warten Sie...";
            Content = "Bitte warten Sie, während der Vorgang abgeschlossen wird.\r\n\r\nDieser Vorgang kann einige Minuten dauern.";

            ProgressBar.Value = 0;
            ProgressBar.IsIndeterminate = true;

            Time.Text = string.Empty;
        }

        /// <summary>
        /// Reads and writes the Text element's text rather than the control's own content.
        /// </summary>
        public string Content
        {
            get { return Text.Text; }
            set { Text.Text = value; }
        }

        public string Caption
        {
            get { return tBCaption.Text; }
            set { tBCaption.Text = value; }
        }

        public bool IsCancelEnabled { get; set; }
        #endregion           

        /// <summary>
        /// The maximum Z index draws the overlay above its sibling elements in the containing
        /// panel.
        /// </summary>
        private void ShowWaitDialog()
        {
            Panel.SetZIndex(this, Int32.MaxValue);
            Visibility = System.Windows.Visibility.Visible;
        }      

        /// <summary>
        /// Each call creates a fresh worker, and Argument reaches DoWork as e.Argument. The
        /// caller's completion handler is subscribed after the control's own, so the overlay is
        /// already hidden and the timers stopped when the caller's handler runs.
        /// </summary>
        public void RunAsync(DoWorkEventHandler DoWork, RunWorkerCompletedEventHandler RunWorkerCompleted, Object Argument = null)
        {
            backgroundWorker = new System.ComponentModel.BackgroundWorker();

            this.StartTime = DateTime.Now;
            DT.Interval = new TimeSpan(0, 0, 1);
            DT.Start();
            this.CancelButton.IsEnabled = this.IsCancelEnabled;
            ShowWaitDialog();
            StartIsIndeterminateAnimation();
            this.RWC = RunWorkerCompleted;
            // Setup Background Worker
            backgroundWorker.WorkerSupportsCancellation = this.IsCancelEnabled;
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(backgroundWorker_ProgressChanged);
            backgroundWorker.DoWork += DoWork;
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.RunWorkerCompleted += RunWorkerCompleted;
            backgroundWorker.RunWorkerAsync(Argument);
        }
        private RunWorkerCompletedEventHandler RWC;
        /// <summary>
        /// Invoking an empty delegate at Render priority blocks until queued work of higher
        /// priority, such as layout, has been processed, which pushes pending UI updates out.
        /// </summary>
        private void Refresh()
        {
            this.Dispatcher.Invoke(EmptyDelegate, DispatcherPriority.Render, null);
        }
        private static Action EmptyDelegate = delegate() { };

        /// <summary>
        /// A report stops the fake animation and puts the bar on a 0..100 percentage scale.
        /// </summary>
        private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            StopIsIndeterminateAnimation();

            // ansonsten erhöhen wir den Wert des Fortschritts

            // Real progress runs from 0 to 100, whether the bar was indeterminate or still in the
            // start-up animation (0 to 1).
            ProgressBar.Maximum = 100;
            ProgressBar.IsIndeterminate = false;

            ProgressBar.Value = e.ProgressPercentage;

            Refresh();
        }

        /// <summary>
        /// Runs on the UI thread when the worker finishes, including after an exception or
        /// cancellation.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hide Wait GUI
            Visibility = System.Windows.Visibility.Hidden;

            DT.Stop();

            StopIsIndeterminateAnimation();

            if (IsAutoResettingGUIOnComplete)
            {
                this.ResetGUI();  // a completion will restart and bring us back to normal loading screen due to cleanup
            }            
        }

        /// <summary>
        /// This only requests cancellation; DoWork has to poll CancellationPending and stop by
        /// itself.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            backgroundWorker.CancelAsync();
        }

        private BackgroundWorker backgroundWorker=new BackgroundWorker();

        public virtual Image Icon { get { return _Icon; } }
    }
}
