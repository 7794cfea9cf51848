using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Controls;
using System.Windows;

namespace TORVIRIA.GUI.WinForms.Controls
{
    /// <summary>
    /// Embeds a TORVIRIA.GUI.WPF.Controls.CheckList into a .net application.
    /// </summary>
    public class CheckListHost : ElementHost
    {
        /// <summary>
        /// The WPF checklist is created once with the host and stays its child for the host's
        /// lifetime.
        /// </summary>
        private WPF.Controls.CheckList CL = new WPF.Controls.CheckList();

        public CheckListHost()
            : base()
        {
            // Fills its parent container and sizes itself to the hosted WPF content.
            this.Dock = DockStyle.Fill;
            this.AutoSize = true;
            this.Child = CL;
        }

        /// <summary>
        /// The CheckList inside this CheckListHost.
        /// </summary>
        public virtual WPF.Controls.CheckList checkList
        {
            get { return CL; }
        }
    }
}
