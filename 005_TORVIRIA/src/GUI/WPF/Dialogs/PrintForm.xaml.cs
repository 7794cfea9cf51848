using System.Data.OleDb;
using System.Windows;
using System.Windows.Controls;
    
namespace TORVIRIA.GUI.WPF.Dialogs
{
	/// <summary>
	/// Interaction logic for PrintForm.xaml
	/// </summary>
    public partial class PrintForm : Window
    {
        /// <summary>
        /// Loads the XAML layout, which creates the public Printform field holding the PrintControl.
        /// </summary>
        public PrintForm()
        {
            // Must run before Printform is used, or the field is still null.
            this.InitializeComponent();
        }
    }
}
