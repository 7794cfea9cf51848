/*
 * Provides a window for editing one query: a caption, a connection string, a driver choice, SQL
 * text in a Scintilla editor hosted through Windows Forms interop, and a panel of parameter
 * buttons. A constructor fills the form from a DataElement, either given directly or taken as the
 * first child of an XML file, and getDataElement reads the form back into a new DataElement.
 * SelfInitialize must run before setFormContent, because it creates the editor and the driver list
 * that setFormContent writes into. Clicking a parameter button inserts its placeholder into the
 * SQL, and opening its context menu records which parameter Edit and Remove act on. The form can
 * also be exported as a command line that starts the current executable with the form's settings
 * as arguments.
 */
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Helper;
using static TORVIRIA.Library.Data;
using TORVIRIA.Modules.WindowPositioning;
using TORVIRIA.Data.ODBC.Querier.Formulare;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace TORVIRIA.Data.ODBC.Querier
{
    /// <summary>
    /// Interaktionslogik für SQL_Editor.xaml
    /// </summary>
    public partial class SQLEditor : Window
    {
        /// <summary>
        /// The Scintilla control is created in SelfInitialize and becomes the child of the
        /// WFAbfrage host; it is disposed when that host unloads.
        /// </summary>
        private ScintillaNET.Scintilla Editor;
        /// <summary>
        /// Holds the parameter whose context menu opened last; RemoveParameter_Click and
        /// EditParameter_Click act on it, so it must be set by P_ContextMenuOpening first.
        /// </summary>
        private DataParameter ContextOpened;

        public SQLEditor(DataElement DE)
        {
            this.SelfInitialize();
            this.setFormContent(DE);
        }

        public SQLEditor(String FileName)
        {
            DataElement DE = DateElementToXMLConverter.XmlFiletoDateElement(FileName);
            // On a missing file or an element without children the window opens as a new, empty
            // editor.
            if ((DE == null) || (DE.Children.Count <= 0)) { System.Windows.MessageBox.Show("Not found"); this.SelfInitialize(); return; }
            this.SelfInitialize();
            // Only the first child is loaded; any further children are ignored.
            this.setFormContent(DE.Children[0]);
        }

        public SQLEditor()
        {
            this.SelfInitialize();
        }

        public void Dispose()
        {
            this.DataParameters.Children.Clear();
        }

        private void SelfInitialize()
        {
            this.InitializeComponent();

            WindowPositioning.ApplyFor(this);
            // Restores the expander states saved by SQLEditor_Closing, with true (expanded) as the
            // default when nothing is stored yet.
            exParameters.IsExpanded = WindowPositionStorage.Current[this].GetWindowProperty<bool>("exParameters.IsExpanded",true);
            exConnection.IsExpanded = WindowPositionStorage.Current[this].GetWindowProperty<bool>("exConnection.IsExpanded",true);

            this.Closing += new System.ComponentModel.CancelEventHandler(SQLEditor_Closing);

            //Editor
            this.Editor = new ScintillaNET.Scintilla();
            this.Editor.DocumentHandler.Create();
            // Selects the "mssql" language configuration, which sets the highlighting used for the
            // query text.
            this.Editor.ConfigurationManager.Language = "mssql";
            this.Editor.BorderStyle = BorderStyle.None;
            this.Editor.Margins[0].Width = 30;
            this.WFAbfrage.Child = this.Editor;
            this.WFAbfrage.Unloaded += new RoutedEventHandler(WFAbfrage_Unloaded);

            this.SourceInitialized += new EventHandler(SQLEditor_SourceInitialized);

            //DBDriver
            foreach (string s in System.Enum.GetNames(typeof(Connectors.Connectoren)))
            {
                // Each enum name is parsed back to its value, so an item carries the value as its
                // Data and the name as its label; getDataElement and getCmdStr cast that Data back
                // to the enum.
                this.CLDriver.Items.AddItem((Connectors.Connectoren)System.Enum.Parse(typeof(Connectors.Connectoren), s), s);
            }
            // ODBC is checked as the default, and setFormContent may check the loaded element's
            // driver afterwards.
            this.CLDriver.Items.Find(System.Enum.GetName(typeof(Connectors.Connectoren), Connectors.Connectoren.ODBC)).IsChecked = true;
        }

        void SQLEditor_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WindowPositionStorage.Current[this].SetWindowProperty("exParameters.IsExpanded", this.exParameters.IsExpanded);
            WindowPositionStorage.Current[this].SetWindowProperty("exConnection.IsExpanded", this.exConnection.IsExpanded);
        }

        public void setFormContent(DataElement DE)
        {
            // Clears the panel first, so loading replaces the earlier parameters instead of adding
            // to them.
            this.DataParameters.Children.Clear();
            foreach (DataParameter P in DE.Parameters)
            {
                this.DataParameters.Children.Add(P);
                P.ContextMenu = this.FindResource("ParameterContext") as System.Windows.Controls.ContextMenu;
                P.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(P_ContextMenuOpening);
            }

            // Wires the insert-on-click handler for the buttons just added; the loop above only
            // sets up the context menu.
            this.AddParameterEvents();

            this.tBBezeichnung.Text = DE.Caption;
            this.tBVerbindung.Text = DE.Connection;
            this.Editor.Text = DE.Query;
            foreach (var item in CLDriver.Items)
            {
                if ((Connectors.Connectoren)item.Data == DE.Driver)
                {
                    item.IsChecked = true;
                }
            }

        }
        

        void P_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            if (sender is DataParameter)
            {
                ContextOpened = (DataParameter)sender;
            }

        }


        public void AddParameterEvents()
        {
            // Casts every child, so the panel is expected to hold only DataParameter buttons.
            foreach (Object P in this.DataParameters.Children)
            {
                ((DataParameter)P).Click += new System.Windows.RoutedEventHandler(InsertParametertoEditor);
            }
        }

        public DataElement getDataElement(bool remove = true)
        {
            DataElement DE = new DataElement();

            // Snapshots the children first, so that buttons can be removed from the panel without
            // changing the collection that is being enumerated.
            List<DataParameter> ToDelete = new List<DataParameter>();

            foreach (DataParameter DP in this.DataParameters.Children)
            {
                ToDelete.Add(DP);
            }

            foreach (DataParameter DP in ToDelete)
            {
                // With remove true, the buttons leave the panel and belong only to the returned
                // element; TestSQL_Click passes false so that the editor keeps its parameters.
                if (remove) { this.DataParameters.Children.Remove(DP); };
                DE.AddParameter(DP);
            }

            DE.Caption = this.tBBezeichnung.Text;
            DE.Connection = this.tBVerbindung.Text;
            DE.Query = this.Editor.Text;
            // Reads the Data of the selected driver item, so a driver item must be selected.
            DE.Driver = (Connectors.Connectoren)this.CLDriver.SelectedItem.Data;
            return DE;
        }

        void WFAbfrage_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Editor.Dispose();
        }
        
        void SQLEditor_SourceInitialized(object sender, EventArgs e)
        {
            this.tBBezeichnung.Focus();
        }
        private void tBBezeichnung_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
            // For example, the caption "Sales" gives the title "TORVIRIA.Data.ODBC.Querier -
            // QueryBuilder: Sales".
            if (tb.Text.Length > 0) { this.Title = "TORVIRIA.Data.ODBC.Querier - QueryBuilder: " + tb.Text; }
            else { this.Title = "TORVIRIA.Data.ODBC.Querier - QueryBuilder"; }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void AddParameter_Click(object sender, RoutedEventArgs e)
        {
            ParameterSettings PS = new ParameterSettings(null);
            PS.Owner = this;
            PS.ShowDialog();
            // Dialogs closed without a true result add nothing.
            if (PS.DialogResult.HasValue)
            {
                if (PS.DialogResult.Value)
                {
                    DataParameter DP = PS.Parameter;
                    // A new button gets the same click and context-menu wiring that setFormContent
                    // gives loaded parameters.
                    DP.Click += new System.Windows.RoutedEventHandler(InsertParametertoEditor);
                    DP.ContextMenu = this.FindResource("ParameterContext") as System.Windows.Controls.ContextMenu;
                    DP.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(P_ContextMenuOpening);
                    this.DataParameters.Children.Add(DP);
                }
            }
        }

        private void InsertParametertoEditor(object sender, RoutedEventArgs e)
        {
            DataParameter DP = (DataParameter)sender;
            // Replaces the current selection in the editor with the placeholder text, then gives
            // focus back to the editor so typing can continue.
            this.Editor.Selection.Text = DP.PlaceHolderString;
            this.Editor.Focus();
        }

        private void TestSQL_Click(object sender, RoutedEventArgs e)
        {
            TORVIRIA.Data.ODBC.Querier.Formulare.GetParameterValues GPV = new Formulare.GetParameterValues(this.getDataElement(false), true);
            GPV.Owner = this;
            GPV.ShowDialog();
        }

        private void RemoveParameter_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.MessageBox.Show("Möchten Sie den Parameter \"" + ContextOpened.Caption + "\" wirklich entfernen?", "Frage: Parameter entfernen?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                this.DataParameters.Children.Remove(ContextOpened);
            }
        }
        
        private void EditParameter_Click(object sender, RoutedEventArgs e)
        {
            // The settings dialog starts from the selected parameter, and its result comes back as
            // a new DataParameter in PS.Parameter.
            ParameterSettings PS = new ParameterSettings(this.ContextOpened);
            PS.Owner = this;
            PS.ShowDialog();

            if (PS.DialogResult.HasValue)
            {
                if (PS.DialogResult.Value)
                {
                    DataParameter DP = PS.Parameter;
                    DP.Click += new System.Windows.RoutedEventHandler(InsertParametertoEditor);
                    DP.ContextMenu = this.FindResource("ParameterContext") as System.Windows.Controls.ContextMenu;
                    DP.ContextMenuOpening += new System.Windows.Controls.ContextMenuEventHandler(P_ContextMenuOpening);
                    // Unhooks the old button before dropping it from the panel, so it no longer
                    // reacts to clicks or context menus.
                    ContextOpened.Click -= InsertParametertoEditor;
                    ContextOpened.ContextMenuOpening -= P_ContextMenuOpening;
                    ContextOpened.ContextMenu = null;

                    // The replacement is appended at the end, so an edited parameter moves to the
                    // last position in the panel.
                    this.DataParameters.Children.Add(DP);
                    this.DataParameters.Children.Remove(ContextOpened);
                    ContextOpened = null;
                }
            }
            
        }


        private string getCmdStr(string QueryFileName)
        {
            // The command starts with the path of the running executable, so the exported command
            // depends on where that executable stays.
            string s = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            s += " -DirectMode ";
            // Values are wrapped in double quotes exactly as typed, with no further escaping.
            s += String.Format("-Caption \"{0}\" ", this.tBBezeichnung.Text);
            s += String.Format("-QueryFile \"{0}\" ", QueryFileName);
            s += String.Format("-Connection \"{0}\" ", tBVerbindung.Text);
            s += String.Format("-Connector {0} ", System.Enum.GetName(typeof(Connectors.Connectoren), (Connectors.Connectoren)CLDriver.SelectedItem.Data));
            
            //Parameter
            string pars = String.Empty;
            foreach (DataParameter dp in this.DataParameters.Children)
            {
                // Every parameter contributes three fields, so the list is flat: parameters (A, x,
                // First) and (B, y, Second) give "A|x|First|B|y|Second", with "|" both between
                // fields and between parameters.
                if (!String.IsNullOrWhiteSpace(pars)) { pars += "|"; }
                pars += String.Format("{0}|{1}|{2}", 
                    System.Enum.GetName(typeof(TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls.DataParameter.DataTypes), dp.Type), 
                    dp.PlaceHolder, 
                    dp.Caption);
            }
            // The -Parameters argument is left out when the panel holds no parameters.
            if (this.DataParameters.Children.Count > 0) { s += String.Format("-Parameters \"{0}\" ", pars); }
            // These three switches are always added, whatever the form holds.
            s += "-ShowSaveFileDialog ";
            s += "-OpenFileOnSaved ";
            s += "-CloseWindowOnSaved ";

            return s;
        }


        private void btnCmdToFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.AddExtension = true;
            sfd.DefaultExt = "*.cmd";
            sfd.Filter = "Windows-Befehlsskript (*.cmd)|*.cmd|Windows-Batchdatei (*.bat)|*.bat";
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            sfd.OverwritePrompt = true;
            sfd.ValidateNames = true;
            sfd.DereferenceLinks = true;
            bool? result = sfd.ShowDialog();

            // A cancelled dialog writes no files.
            if ((!result.HasValue) || (!result.Value)) { return; }

            //SQL-Datei
            // UTF-8 with a byte-order mark, which /QueryFile reads back as written.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(sfd.FileName + ".sql", false, System.Text.Encoding.UTF8))
            {
                sw.AutoFlush = true;
                sw.Write(this.Editor.Text);
            }

            //Command
            using (System.IO.StreamWriter swCmd = new System.IO.StreamWriter(sfd.FileName))
            {
                swCmd.AutoFlush = true;
                swCmd.Write(this.getCmdStr(sfd.FileName + ".sql"));
            }
        }

        /// <summary>
        /// Like btnCmdToFile_Click, but the command goes to the clipboard; the query is saved to
        /// the .sql file the user picks, which the command names.
        /// </summary>
        private void btnCmdToClipboard_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.AddExtension = true;
            sfd.DefaultExt = "*.sql";
            sfd.Filter = "SQL-Datei (*.sql)|*.sql";
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            sfd.OverwritePrompt = true;
            bool? result = sfd.ShowDialog();

            if ((!result.HasValue) || (!result.Value)) { return; }

            // UTF-8 with a byte-order mark, which /QueryFile reads back as written.
            System.IO.File.WriteAllText(sfd.FileName, this.Editor.Text, System.Text.Encoding.UTF8);
            System.Windows.Clipboard.SetText(this.getCmdStr(sfd.FileName));
        }
    }
}
