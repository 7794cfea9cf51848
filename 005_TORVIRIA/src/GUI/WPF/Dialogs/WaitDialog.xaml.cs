/*
 * Shows a modal, draggable wait window with a caption, a message, an optional cancel button and a
 * label that counts elapsed time. ShowWaitDialogThreaded starts a new STA thread whose entry point
 * unpacks a ShowWaitDialogArgs and calls ShowWaitDialog, so the window runs its own modal loop on
 * that thread. ShowWaitDialog can also be called directly, in which case it blocks the caller
 * until the window closes. On load, the taskbar shows an indeterminate state and a DispatcherTimer
 * starts updating the elapsed time; closing the window stops the timer.
 */
using System;
using System.Windows;
using System.Threading;
using System.Windows.Threading;

namespace TORVIRIA.GUI.WPF.Dialogs
{
    /// <summary>
    /// http://msdn.microsoft.com/en-us/library/system.componentmodel.backgroundworker.aspx
    /// 
    /// public start Method Wie jede beliebige Form
    /// </summary>
    public partial class WaitDialog : Window
    {
        private DispatcherTimer DT;
        private DateTime StartTime;

        /// <summary>
        /// Carries the three settings through Thread.Start, which passes a single object.
        /// </summary>
        public class ShowWaitDialogArgs
        {
            public string Caption;
            public string Content;
            public bool CancelEnabled;
        }

        /// <summary>
        /// Shows the WaitDialog on its own STA thread.
        /// </summary>
        public static Thread ShowWaitDialogThreaded(string Content, string Caption, bool CancelEnabled = false)
        {
            ShowWaitDialogArgs args = new ShowWaitDialogArgs();
            args.Caption = Caption;
            args.Content = Content;
            args.CancelEnabled = CancelEnabled;
            Thread thr = new Thread(ShowWaitDialog);
            // WPF windows need an STA thread, and the apartment state has to be set before Start.
            thr.SetApartmentState(ApartmentState.STA);
            thr.Start(args);
            // The returned thread ends when the window it shows is closed.
            return thr;
        }
        public static WaitDialog ShowWaitDialog(string Content, string Caption, bool CancelEnabled, object owner = null)
        {
            WaitDialog WD = null;
            try
            {
                WD = new WaitDialog();

                WD.Title = Caption;
                WD.Text.Text = Content;
                WD.CancelButton.IsEnabled = CancelEnabled;
                // An owner that is not a Window is ignored, and the window is centred on the
                // screen instead.
                if (owner != null && owner is Window)
                {
                    WD.Owner = (Window)owner;
                }
                else
                {
                    WD.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                }

                // Blocks until the window closes, so the returned reference is to a closed window;
                // if creating or showing throws, the window is closed if it exists, and it or null
                // is returned.
                WD.ShowDialog();
            }
            catch
            {
                if (WD != null) WD.Close();
            }
            return WD;
        }

        [STAThread]
        private static void ShowWaitDialog(object e)
        {
            // Any other argument type makes the thread end without showing anything.
            if (!(e is ShowWaitDialogArgs)) return;
            ShowWaitDialogArgs args = (ShowWaitDialogArgs)e;
            WaitDialog.ShowWaitDialog(args.Content, args.Caption, args.CancelEnabled);
        }

        public WaitDialog()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(WaitDialog_Loaded);

            DT = new DispatcherTimer();
            DT.Interval = new TimeSpan(0, 0, 1); // 1 seconds
            DT.Tick += new EventHandler(DT_Tick);
            // Stopping the timer on close keeps ticks from updating a closed window.
            this.Closed += delegate { DT.Stop(); };
        }

        void DT_Tick(object sender, EventArgs e)
        {
            //Laufzeit
            TimeSpan TS = DateTime.Now - StartTime;
            Time.Text = "Laufzeit: ";
            // Example: after 125 seconds, TotalMinutes truncates to 2 and Seconds is 5, which
            // gives "Laufzeit: 2 Minuten 5 Sekunden "; at exactly whole minutes the seconds part
            // is left out.
            if (TS.TotalMinutes >= 1)
            {
                Time.Text += Math.Truncate(TS.TotalMinutes) == 1
                    ? Math.Truncate(TS.TotalMinutes).ToString("0") + " Minute "
                    : Math.Truncate(TS.TotalMinutes).ToString("0") + " Minuten ";
            }
            if (TS.Seconds > 0)
            {
                Time.Text += TS.Seconds == 1
                    ? TS.Seconds.ToString("0") + " Sekunde "
                    : TS.Seconds.ToString("0") + " Sekunden ";
            }
            // From 30 seconds on, the label is refreshed every 10 seconds instead of every second.
            if (TS.TotalSeconds >= 30)
            {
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
