/*
 * Wraps a hyperlink with display text and an arbitrary payload, and raises Clicked with that
 * payload when the link is clicked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TORVIRIA.GUI.WPF.Controls
{
    /// <summary>
    /// Logik für LinkLabel.xaml
    /// </summary>
    public partial class LinkLabel : UserControl
    {
        /// <summary>
        /// Raised with Data as the sender, not the control, so handlers receive the payload
        /// directly.
        /// </summary>
        public event RoutedEventHandler Clicked;

        public LinkLabel(String text = "", object data = null)
        {
            InitializeComponent();

            Data = data;
            Text = text;
        }

        private void _Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            if(Clicked != null)
                Clicked(_Data, e);
        }

        public virtual object Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// Colours the hyperlink itself rather than the control, hiding the inherited Foreground.
        /// </summary>
        public virtual Brush Foreground
        {
            get { return _Hyperlink.Foreground; }
            set { _Hyperlink.Foreground = value; }
        }

        public virtual string Text
        {
            get { return _Text.Text; }
            set { _Text.Text = value; }
        }

        private object _Data;
    }
}
