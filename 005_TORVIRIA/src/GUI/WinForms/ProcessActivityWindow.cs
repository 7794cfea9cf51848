using System.Drawing;
using System.Windows.Forms;

namespace TORVIRIA.GUI.WinForms
{
    /// <summary>
    /// Kleines Fenster, das einen laufenden Vorgang mit Text und Fortschrittsbalken anzeigt.
    /// </summary>
    public class ProcessActivityWindow : Form
    {
        private Label ProcessInfo = new Label() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private ProgressBar Progress = new ProgressBar() { Dock = DockStyle.Bottom };

        public ProcessActivityWindow()
        {
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(320, 80);
            this.Controls.Add(ProcessInfo);
            this.Controls.Add(Progress);
        }

        /// <summary>
        /// Shows the window with the text and a running bar, for a process of unknown length.
        /// </summary>
        public void Start(string Text)
        {
            Progress.Style = ProgressBarStyle.Marquee;
            ShowProcess(Text);
        }

        /// <summary>
        /// Shows the window with the text and a bar over the range Minimum to Maximum.
        /// </summary>
        public void Start(string Text, int Minimum, int Maximum)
        {
            Progress.Style = ProgressBarStyle.Blocks;
            Progress.Minimum = Minimum;
            Progress.Maximum = Maximum;
            Progress.Value = Minimum;
            ShowProcess(Text);
        }

        /// <summary>
        /// Moves the bar of a window started with a range to Value.
        /// </summary>
        public void SetProgress(int Value)
        {
            Progress.Value = Value;
            Refresh();
        }

        private void ShowProcess(string Text)
        {
            this.Text = Text;
            ProcessInfo.Text = Text;
            Show();
            Refresh();
        }
    }
}
