// Stand-in for the ScintillaNET 2.x editor control, which no package registry serves: a plain
// WinForms text editor with a line-number margin, holding only the members the SQL editor calls.
// It does no syntax highlighting; Language is kept but not used.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScintillaNET
{
    public class Scintilla : UserControl
    {
        private readonly RichTextBox TextArea = new RichTextBox
        {
            Dock = DockStyle.Fill,
            AcceptsTab = true,
            WordWrap = false,
            DetectUrls = false,
            BorderStyle = BorderStyle.None,
            Font = new Font(FontFamily.GenericMonospace, 10f)
        };
        private readonly Panel LineNumbers = new Panel { Dock = DockStyle.Left, Width = 0, BackColor = SystemColors.Control };

        public Scintilla()
        {
            Controls.Add(TextArea);
            Controls.Add(LineNumbers);
            BorderStyle = BorderStyle.Fixed3D;
            Margins = new MarginCollection(LineNumbers);
            Selection = new Selection(TextArea);
            DocumentHandler = new DocumentHandler(TextArea);
            ConfigurationManager = new ConfigurationManager();
            LineNumbers.Paint += LineNumbers_Paint;
            TextArea.TextChanged += (s, e) => LineNumbers.Invalidate();
            TextArea.VScroll += (s, e) => LineNumbers.Invalidate();
        }

        public MarginCollection Margins { get; private set; }
        public Selection Selection { get; private set; }
        public DocumentHandler DocumentHandler { get; private set; }
        public ConfigurationManager ConfigurationManager { get; private set; }

        public override string Text
        {
            get { return TextArea.Text; }
            set { TextArea.Text = value; }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            TextArea.Focus();
        }

        /// <summary>
        /// Numbers the lines that are in view, right-aligned in the margin.
        /// </summary>
        private void LineNumbers_Paint(object sender, PaintEventArgs e)
        {
            int line = TextArea.GetLineFromCharIndex(TextArea.GetCharIndexFromPosition(new Point(0, 0)));
            int lineCount = Math.Max(TextArea.Lines.Length, 1);
            for (; line < lineCount; line++)
            {
                int top = TextArea.GetPositionFromCharIndex(TextArea.GetFirstCharIndexFromLine(line)).Y;
                if (top > TextArea.Height)
                    break;
                TextRenderer.DrawText(e.Graphics, (line + 1).ToString(), TextArea.Font, new Rectangle(0, top, LineNumbers.Width - 2, TextArea.Font.Height), SystemColors.GrayText, TextFormatFlags.Right);
            }
        }
    }

    public class Selection
    {
        private readonly RichTextBox TextArea;

        internal Selection(RichTextBox textArea)
        {
            TextArea = textArea;
        }

        /// <summary>
        /// Setting replaces the selected text, or inserts at the caret when nothing is selected.
        /// </summary>
        public string Text
        {
            get { return TextArea.SelectedText; }
            set { TextArea.SelectedText = value; }
        }
    }

    public class DocumentHandler
    {
        private readonly RichTextBox TextArea;

        internal DocumentHandler(RichTextBox textArea)
        {
            TextArea = textArea;
        }

        /// <summary>
        /// Starts a new, empty document.
        /// </summary>
        public void Create()
        {
            TextArea.Clear();
        }
    }

    public class ConfigurationManager
    {
        public string Language { get; set; }
    }

    public class MarginCollection
    {
        private readonly Margin LineNumberMargin;

        internal MarginCollection(Panel lineNumbers)
        {
            LineNumberMargin = new Margin(lineNumbers);
        }

        /// <summary>
        /// Margin 0 holds the line numbers; it is the only margin.
        /// </summary>
        public Margin this[int index]
        {
            get
            {
                if (index != 0)
                    throw new ArgumentOutOfRangeException("index");
                return LineNumberMargin;
            }
        }
    }

    public class Margin
    {
        private readonly Panel Area;

        internal Margin(Panel area)
        {
            Area = area;
        }

        public int Width
        {
            get { return Area.Width; }
            set { Area.Width = value; }
        }
    }
}
