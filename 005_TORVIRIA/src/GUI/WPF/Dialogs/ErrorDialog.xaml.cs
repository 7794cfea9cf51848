/*
 * Shows a modal window with the details of an unhandled exception and lets the user send them as a
 * mail report, together with a note of their own, before the process is killed. Each dialog
 * subscribes itself to the current AppDomain's UnhandledException. When that event fires, the
 * handler moves to the dialog's dispatcher, fills ExceptionMessage with a subject line, the
 * chained messages, the source, the stack trace, the help link and the target, and calls
 * ShowDialog. The nested ErrorDialogExecuter instead creates a new dialog for each exception. OK
 * sends the report and then kills the process; Cancel only kills it.
 */
using System;
using TORVIRIA.GUI.WPF;
using System.Net.Mail;
using System.Net;
using System.Windows;
using System.Reflection;

namespace TORVIRIA.GUI.WPF.Dialogs
{
    /// <summary>
    /// Interaction logic for ErrorDialog.xaml
    /// </summary>
    public partial class ErrorDialog : Window
    {
        /// <summary>
        /// Recipient of the report mail sent by OK.
        /// </summary>
        public string TargetEMail { get; internal set; }
        AppDomain AD;
        private Exception Error;
        public ErrorDialog(string targetEMail = "bugreport@reports.example")
        {
            TargetEMail = targetEMail;
            InitializeComponent();
            Grid.Background = System.Windows.SystemColors.WindowBrush;
            this.Loaded += new System.Windows.RoutedEventHandler(this.ErrorDialog_Loaded);
            // The AppDomain reference is kept so the finalizer can unsubscribe from the same
            // domain.
            AD = System.Threading.Thread.GetDomain();
            AD.UnhandledException += new UnhandledExceptionEventHandler(this.ErrorDialog_UnhandledException);

            AD.ProcessExit += new EventHandler(AD_ProcessExit);
        }

        void AD_ProcessExit(object sender, EventArgs e)
        {
            // Closes the dialog if it is still open when the process exits.
            if (this.IsVisible)
            {
                this.Close();
            }
        }

        private string SMTPHost = "smtp.goneo.de";
        private string SMTPPort = "587";
        private string SMTPUser = "mailer@reports.example";
        private string SMTPMail = "mailer@reports.example";
        private string SMPTPass = "<SMTP_PASSWORD>";

        /// <summary>
        /// Creates a new dialog for each unhandled exception in the current domain; constructing
        /// one instance is enough to register the handler.
        /// </summary>
        public class ErrorDialogExecuter
        {
            private AppDomain AD;
            public ErrorDialogExecuter()
            {
                AD = System.Threading.Thread.GetDomain();
                AD.UnhandledException += new UnhandledExceptionEventHandler(this.AD_UnhandledException);
            }

            private void AD_UnhandledException(object sender, UnhandledExceptionEventArgs e)
            {
                ErrorDialog ER = new ErrorDialog();
                ER.ErrorDialog_UnhandledException(sender, e);
            }
        }

        public ErrorDialog(Window MainForm)
        {
            TargetEMail = "bugreport@reports.example";
            InitializeComponent();
            Grid.Background = System.Windows.SystemColors.WindowBrush;
            this.Loaded += new System.Windows.RoutedEventHandler(this.ErrorDialog_Loaded);
            AD = System.Threading.Thread.GetDomain();
            AD.UnhandledException += new UnhandledExceptionEventHandler(this.ErrorDialog_UnhandledException);
            // Ties this dialog's lifetime to the given main window: the dialog closes when that
            // window closes.
            MainForm.Closed += new EventHandler(MainForm_Closed);
        }

        private void MainForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            this.Close();
        }

        private void MainForm_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        ~ErrorDialog()
        {
            AD.UnhandledException -= this.ErrorDialog_UnhandledException;
            this.Loaded -= ErrorDialog_Loaded;
        }

        /// <summary>
        /// Joins the Message of the exception and of each InnerException in order, separated by
        /// single spaces and skipping empty messages; e.g. an outer "Load failed" with an inner
        /// "File missing" gives "Load failed File missing". A null argument throws
        /// ArgumentNullException.
        /// </summary>
        public string GetAllMessages(Exception ex)
        {
            if (ex == null)
                throw new ArgumentNullException("ex");
            var sb = new System.Text.StringBuilder();
            while (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    if (sb.Length > 0) sb.Append(" ");
                    sb.Append(ex.Message);
                }
                ex = ex.InnerException;
            }
            return sb.ToString();
        }

        public void ErrorDialog_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // An error of another thread is shown on the thread that owns this dialog.
            if (!Dispatcher.CheckAccess())
            {
                // Invoke is synchronous, so the raising thread waits here until the modal dialog
                // has been closed on the owning thread.
                Dispatcher.Invoke(new Action(() => ErrorDialog_UnhandledException(sender, e)));
                return;
            }
            // ExceptionObject is cast directly, so an object that is not an Exception throws
            // InvalidCastException at this point.
            Error = (Exception)e.ExceptionObject;
            //Betreff der Mail
            ExceptionMessage.Text = "Subject: " + DateTime.Now.ToShortDateString() + "- Bugtrack :" + System.Threading.Thread.GetDomain().FriendlyName + " " + Assembly.GetEntryAssembly().GetName().Version.ToString()
                + "\r\n\r\nMessage: " + GetAllMessages(Error)
                + "\r\n\r\nSource: " + Error.Source
                + "\r\n\r\nStackTrace: " + Error.StackTrace
                + "\r\n\r\nHelpLink: " + Error.HelpLink
                + "\r\n\r\nTarget: " + Error.TargetSite.ToString();

            // Blocks until OK or Cancel closes the window; the text shown here is also what OK
            // sends as the mail body.
            this.ShowDialog();
        }

        /// <summary>
        /// Builds a message for one recipient and sends it over SSL with explicit credentials; the
        /// port string goes through Convert.ToInt32. Any failure, including a bad address or port,
        /// is caught and only reported in a message box.
        /// </summary>
        private void Mail(string EMailTo, string EMailFrom, string Subject, string Body, string Host, string Port, string User, string Password)
        {
            try
            {
                MailAddress FROM = new MailAddress(EMailFrom);
                MailMessage M = new MailMessage();
                M.From = FROM;
                M.Subject = Subject;
                M.Body = Body;
                M.To.Add(EMailTo);
                SmtpClient SC = new SmtpClient(Host, Convert.ToInt32(Port));
                NetworkCredential NC = new NetworkCredential();
                NC.UserName = User;
                NC.Password = Password;
                SC.Credentials = NC;
                SC.EnableSsl = true;
                SC.Send(M);
            }
            catch
            {
                MessageBox.Show("Der Bericht konnte nicht gesendet werden.");
            }
        }

        private void ErrorDialog_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // TaskbarItemInfo is not created in this code, so it must already be set when the
            // window loads; it is then shown in the error state.
            TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Error;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Close runs first so the window is gone while the blocking send runs. The body is the
            // shown details followed by the user's note, and Kill ends the process right after,
            // whether or not the send succeeded.
            Mail(TargetEMail, SMTPMail, DateTime.Now.ToShortDateString() + "- Bugtrack :" + System.Threading.Thread.GetDomain().FriendlyName, ExceptionMessage.Text + "\r\n\r\nWhat did the user do? :" + UserMessage.Text, SMTPHost, SMTPPort, SMTPUser, SMPTPass);
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // Cancel discards the report and ends the process the same way.
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }
    }
}
