/*
 * Runs the main window that browses a tree of DataElements, where tree elements act as folders and
 * other elements hold queries. Root is the loaded tree and CurrentDir is the folder on screen.
 * UseAsDIR changes CurrentDir, then UpdateDIR redraws its children and GenerateBreadCrumbs
 * rebuilds the path above it. One shared context menu offers copy, delete, edit and
 * open-as-folder, with DataElementwithContext recording which element it was opened on. Files are
 * loaded from and saved to XML through DateElementToXMLConverter, and a file that cannot be opened
 * for writing puts the window into read-only mode. Settings.Current.LastUsed holds the file path
 * used for reopening and for direct saving.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using TORVIRIA.Data.ODBC.Querier.Formulare;
using TORVIRIA.Data.ODBC.Querier.Modules;
using TORVIRIA.GUI.WPF.Controls;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Helper;
using TORVIRIA.GUI.WPF.Dialogs;
using TORVIRIA.Modules.Update;
using TORVIRIA.Modules.WindowPositioning;
using MessageBox = System.Windows.MessageBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using ContextMenuEventArgs = System.Windows.Controls.ContextMenuEventArgs;
using ContextMenuEventHandler = System.Windows.Controls.ContextMenuEventHandler;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using RoutedEventHandler = System.Windows.RoutedEventHandler;
using TextBox = System.Windows.Controls.TextBox;
using TextChangedEventHandler = System.Windows.Controls.TextChangedEventHandler;
using TextWrapping = System.Windows.TextWrapping;
using VerticalAlignment = System.Windows.VerticalAlignment;
using MenuItem = System.Windows.Controls.MenuItem;

#endregion

namespace TORVIRIA.Data.ODBC.Querier
{
    /// <summary>
    /// Interaktionslogik für QueryNavigator.xaml
    /// 
    /// </summary>
    public partial class QueryNavigator
    {
        /// <summary>
        /// Top of the loaded tree; it is replaced when a file is loaded.
        /// </summary>
        private DataElement Root;
        /// <summary>
        /// The folder whose children are shown; every change goes through UseAsDIR so the view and
        /// breadcrumbs stay in step.
        /// </summary>
        private DataElement CurrentDir;
        private ErrorDialog ED;
        private SelfUpdateCheck SelfUpdate = null;
        /// <summary>
        /// Set each time the context menu opens, so the menu's click handlers know which element to
        /// act on.
        /// </summary>
        private DataElement DataElementwithContext;
        /// <summary>
        /// When true, UpdateDIR gives children no context menu, so they cannot be copied, deleted
        /// or edited.
        /// </summary>
        private bool IsReadonly = false;
        /// <summary>
        /// The shared context menu of the items, a resource of the window's grid.
        /// </summary>
        private ContextMenu DataElementContextMenu;
        public QueryNavigator()
        {
            InitializeComponent();
            DataElementContextMenu = (ContextMenu)ProjectContainer.FindResource("DataElementContextMenu");
            WindowPositioning.ApplyFor(this);
            ED = new ErrorDialog(this);
            Root = new DataElement() {Caption = "Stamm"};
            CurrentDir = Root;
            // A /BrowserOpen argument replaces the last used path before that path is checked.
            if (App.Arguments.IsSet("/BrowserOpen") && App.Arguments["/BrowserOpen"].Length > 0)
            {
                Settings.Current.LastUsed = App.Arguments["BrowserOpen"];
            }

            if (File.Exists(Settings.Current.LastUsed))
            {
                Root = DateElementToXMLConverter.XmlFiletoDateElement(Settings.Current.LastUsed);
                // SetMode runs before UseAsDIR so IsReadonly is already set when the children are
                // first added to the view.
                SetMode(GetReadOnlyValue(Settings.Current.LastUsed));
                UseAsDIR(Root);
            }

           // The callback only shows the update notice when an update is found; with no update it
           // does nothing.
           SelfUpdate = new SelfUpdateCheck(delegate(Object s, TORVIRIA.Modules.Update.Update.UpdateCheckCompletedEventArgs e)
                {
                    if (!e.IsUpdateAvailable) return;
                    UpdateAvailableNotice.Visibility = Visibility.Visible;
                });
                        
        }

        #region DataElementContextMenu

        private void DataElementCopy_Click(object sender, RoutedEventArgs e)
        {
            // The copy is added to the current folder, and the children are sorted again before
            // the view is rebuilt.
            CurrentDir.AddItem(DataElementwithContext.Copy());
            CurrentDir.SortChildren();
            UpdateDIR();
        }

        private void DataElementDrop_Click(object sender, RoutedEventArgs e)
        {
            if (
                MessageBox.Show(
                    "Möchten Sie wirklich \"" + DataElementwithContext.Caption +
                    "\" und alle Unterelemente entfernen?", "Bestätigung", MessageBoxButton.YesNo,
                    MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // Removing the element from its parent's list drops its whole subtree from the tree
            // that is later saved.
            CurrentDir.Children.Remove(DataElementwithContext);
            CurrentDir.SortChildren();
            UpdateDIR();
        }

        private void DataElementEdit_Click(object sender, RoutedEventArgs e)
        {
            EditDataElement(DataElementwithContext);
        }

        private void DataElementUseAsDirectory_Click(object sender, RoutedEventArgs e)
        {
            UseAsDIR(DataElementwithContext);
        }

        /// <summary>
        /// The menu is shared by all elements, so its entry visibility is reset on each opening:
        /// tree elements hide the first, second and fifth entries and other elements show them
        /// again.
        /// </summary>
        private void DE_ContextMenuOpening(Object sender, ContextMenuEventArgs e)
        {
            if (sender is DataElement)
            {
                var Data =(DataElement) sender;
                DataElementwithContext = Data;
                if (Data.IsTreeElement)
                {
                    ((MenuItem) Data.ContextMenu.Items[0]).Visibility = Visibility.Collapsed;
                    ((MenuItem) Data.ContextMenu.Items[1]).Visibility = Visibility.Collapsed;
                    ((MenuItem) Data.ContextMenu.Items[4]).Visibility = Visibility.Collapsed;
                }
                else
                {
                    ((MenuItem) Data.ContextMenu.Items[0]).Visibility = Visibility.Visible;
                    ((MenuItem) Data.ContextMenu.Items[1]).Visibility = Visibility.Visible;
                    ((MenuItem) Data.ContextMenu.Items[4]).Visibility = Visibility.Visible;
                }
            }
        }

        #endregion

        /// <summary>
        /// A tree element opens as the current folder, while any other element runs as a query.
        /// </summary>
        private void DataElementClicked(object sender, RoutedEventArgs e)
        {
            var I = (DataElement) sender;
            if (I.IsTreeElement)
            {
                UseAsDIR(I);
            }
            else
            {
                RunQuery(I);
            }
        }

        private void RunQuery(DataElement I)
        {
            // The query window gets the result of Copy rather than the stored element.
            var QP = new GetParameterValues(I.Copy());
            QP.Show();
        }

        private void EditDataElement(DataElement I)
        {
            // The element is taken out before editing and added back afterwards. If the editor was
            // confirmed, the editor's new element goes back in; otherwise the original element
            // does.
            CurrentDir.Children.Remove(I);
            var Q = new SQLEditor(I) {Owner = this};
            Q.ShowDialog();
            if (Q.DialogResult != null)
            {
                if ((bool) Q.DialogResult)
                {
                    I = Q.getDataElement(true);
                }
            }
            // The editor is disposed whether or not it was confirmed.
            Q.Dispose();
            CurrentDir.AddItem(I);
            UpdateDIR();
        }

        private void UseAsDIR(DataElement I)
        {
            CurrentDir = I;
            UpdateDIR();
            GenerateBreadCrumbs(I);
        }

        /// <summary>
        /// The breadcrumbs are rebuilt from scratch on each folder change rather than updated in
        /// place.
        /// </summary>
        private void GenerateBreadCrumbs(DataElement I)
        {
            BreadCrumb.Children.Clear();
            TrackBreadCrumbs(I);
        }

        /// <summary>
        /// Works recursively: the first call adds the current folder as plain text, and each later
        /// step inserts its parent as a link at the front. For Root &gt; A &gt; B this gives the
        /// links "Stamm" and "A" followed by the text "B". It stops at an element without a parent.
        /// </summary>
        private void TrackBreadCrumbs(DataElement I)
        {
            if (BreadCrumb.Children.Count == 0)
            {
                BreadCrumb.Children.Add(new TextBlock() {Text = I == Root ? "Stamm" : I.Caption});
            }
            if (I.ParentElement == null)
            {
                return;
            }
            BreadCrumb.Children.Insert(
                0,
                new LinkLabel(I.ParentElement == Root ? "Stamm" : I.ParentElement.Caption, I.ParentElement));
            ((LinkLabel) BreadCrumb.Children[0]).Clicked += QueryNavigator_Clicked;
            TrackBreadCrumbs(I.ParentElement);
        }

        private void QueryNavigator_Clicked(object sender, RoutedEventArgs e)
        {
            UseAsDIR((DataElement) sender);
        }

        /// <summary>
        /// Handlers are removed from the elements on screen before they are cleared, so an element
        /// that is shown again does not end up with a second Click or ContextMenuOpening
        /// subscription.
        /// </summary>
        private void UpdateDIR() // Aktuellen Inhalt von CurrentDir in den InhaltsContainer Schreiben
        {
            
            foreach (var Item in ProjectContainer.Children)
            {
                if (Item is DataElement)
                {
                    var dataElement = (DataElement) Item;
                    dataElement.Click -= DataElementClicked;
                    dataElement.ContextMenuOpening -= DE_ContextMenuOpening;
                }
            }
            ProjectContainer.Children.Clear();
            foreach (DataElement Child in CurrentDir.Children)
            {
                ProjectContainer.Children.Add(Child);
                Child.Click += DataElementClicked;
                if(!IsReadonly)
                {
                Child.ContextMenu = DataElementContextMenu;
                Child.ContextMenuOpening += DE_ContextMenuOpening;
                }
            }
            // At Root there is no parent to go up to, so Up and Home are disabled.
            if (CurrentDir == Root)
            {
                btnUp.IsEnabled = false;
                btnHome.IsEnabled = false;
            }
            else
            {
                btnUp.IsEnabled = true;
                btnHome.IsEnabled = true;
            }
        }

        /// <summary>
        /// Adds an unsaved text box to the view; it becomes a folder only when Return is pressed in
        /// NewTBKeyUp.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var tb = new TextBox()
                         {
                             Width = 150,
                             Height = 22,
                             Margin = new Thickness(9),
                             TextAlignment = TextAlignment.Center,
                             FontWeight = FontWeights.Bold
                         };
            tb.KeyUp += NewTBKeyUp;
            ProjectContainer.Children.Add(tb);
            tb.Focus();
        }

        private void NewTBKeyUp(object sender, KeyEventArgs e)
        {
            var T = (TextBox) sender;
            // Fewer than 2 characters ignores every key. "ab" followed by Return creates a folder
            // named "ab", while "a" followed by Return does nothing.
            if (T.Text.Length < 2)
            {
                return;
            }
            if (e.Key == Key.Return)
            {
                var te = new DataElement(CurrentDir);
                CurrentDir.AddItem(te);
                te.Caption = T.Text;
                // Redrawing clears the container, which also removes the temporary text box.
                UpdateDIR();
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Disables saving, adding and the context menu, stores the flag for UpdateDIR, and then
        /// redraws so the flag takes effect at once.
        /// </summary>
        private void SetMode(bool ReadOnly)
        {
            btnSaveNow.IsEnabled = !ReadOnly;
            btnAdd.IsEnabled = !ReadOnly;
            DataElementContextMenu.IsEnabled = !ReadOnly;
            IsReadonly = ReadOnly;
            UpdateDIR();

        }
        /// <summary>
        /// Tests whether the file can be opened for writing and closes it straight away; any
        /// exception counts as read-only.
        /// </summary>
        private bool GetReadOnlyValue(String path)
        {
            try
            {
                using (File.OpenWrite(path))
                {
                }
            }
            catch
            {
                return true;
            }
            return false;
        }

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            var OFD = new System.Windows.Forms.OpenFileDialog
                          {
                              AddExtension = true,
                              DefaultExt = "xml.jbq",
                              Filter = "TORVIRIA.Data.ODBC.Querier-Dateien (*.xml.jbq)|*.xml.jbq|XML-Dateien (*.xml)|*.xml",
                              FilterIndex = 0,
                              InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                          };
            if (System.Windows.Forms.DialogResult.OK == OFD.ShowDialog())
            {
                // The loaded tree replaces Root, its write access sets the mode, and then the view
                // moves to the new Root; the path is stored for direct saving.
                Root = DateElementToXMLConverter.XmlFiletoDateElement(OFD.FileName);
                SetMode(GetReadOnlyValue(OFD.FileName));
                UseAsDIR(Root);
                Settings.Current.LastUsed = OFD.FileName;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            var OFD = new System.Windows.Forms.SaveFileDialog
                          {
                              AddExtension = true,
                              DefaultExt = "xml.jbq",
                              Filter = "TORVIRIA.Data.ODBC.Querier-Dateien (*.xml.jbq)|*.xml.jbq|XML-Dateien (*.xml)|*.xml",
                              FilterIndex = 0,
                              InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                          };
            if (System.Windows.Forms.DialogResult.OK == OFD.ShowDialog())
            {
                // Writes the whole tree from Root, whatever folder is currently shown.
                DateElementToXMLConverter.SavetoXML(ref Root, OFD.FileName);
            }
        }

        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            UseAsDIR(Root);
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentDir != Root)
            {
                // Moves to the parent, and UseAsDIR also rebuilds the breadcrumbs.
                UseAsDIR(CurrentDir.ParentElement);
            }
        }

        private void btnSaveNow_Click(object sender, RoutedEventArgs e)
        {
            if (
                MessageBox.Show("Möchten Sie wirklich in die Datei:\r\n" + Settings.Current.LastUsed + "\r\n speichern?",
                                "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // Overwrites the last used file after confirmation, with no file dialog.
            DateElementToXMLConverter.SavetoXML(ref Root, Settings.Current.LastUsed);
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Lists the command-line switches, as App and GetParameterValues read them.
        /// </summary>
        private void OpenHelp_Click(object sender, RoutedEventArgs e)
        {
            // Builds the help text line by line; the /Connector line lists the enum's names, so it
            // follows that enum.
            var param = new System.Text.StringBuilder();
            param.AppendLine("Mögliche Schalter:");
            param.AppendLine("  /BrowserOpen\t[Datei]\töffnet eine Abfragesammlung (*.xml.jbq)");
            param.AppendLine("  /DirectOpen\t[Datei]\tführt eine gespeicherte Abfrage (*.jbqd) aus");
            param.AppendLine("  /DirectEdit\t[Datei]\tbearbeitet eine gespeicherte Abfrage (*.jbqd)");
            param.AppendLine("  /DirectNew\t[Ordner]\terstellt eine neue Abfrage (*.jbqd)");
            param.AppendLine("  /noupdatecheck\t\tsucht nicht regelmäßig nach Updates");
            param.AppendLine("  /DirectMode\t\tführt die folgende Abfrage direkt aus:");
            param.AppendLine("    /Connector\t[Treiber]\t" + string.Join(", ", Enum.GetNames(typeof(TORVIRIA.Library.Data.Connectors.Connectoren))));
            param.AppendLine("    /Connection\t[Verbindung]\tdie Verbindungszeichenfolge");
            param.AppendLine("    /Caption\t[Titel]\t\tdie Bezeichnung der Abfrage");
            param.AppendLine("    /Query\t[SQL]\t\tdie Abfrage, oder");
            param.AppendLine("    /QueryFile\t[Datei]\t\teine Datei mit der Abfrage");
            param.AppendLine("    /Parameters\t[Typ|Name|Beschriftung|...]\tdie Parameter");
            param.AppendLine("    /ParameterValues\t[Name=Wert|...]\tihre Werte");
            param.AppendLine("    /SaveToFile\t[Datei]\t\tspeichert das Ergebnis in die Datei");
            param.AppendLine("    /ShowSaveFileDialog\t\tfragt vor dem Export erneut ab");
            param.AppendLine("    /OpenFileOnSaved\t\töffnet die Datei nach dem Speichern");
            param.Append("    /CloseWindowOnSaved\t\tschließt das Fenster nach dem Speichern");

            MessageBox.Show(param.ToString(), "Hilfe", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
        }

   
        private void jbdev_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Landavex_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show(
                "Die Updatesuche beginnt jetzt, Sie werden im Hauptfenster informiert, falls ein Update ermittelt wurde.",
                "Updatesuche läuft",
                MessageBoxButton.OK, MessageBoxImage.Information);
            // The result arrives later through the callback given to SelfUpdateCheck, which shows
            // UpdateAvailableNotice.
            SelfUpdate.CheckNow();

        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            var OFD = new System.Windows.Forms.SaveFileDialog
                          {
                              AddExtension = true,
                              DefaultExt = "xml.jbq",
                              Filter = "TORVIRIA.Data.ODBC.Querier-Dateien (*.xml.jbq)|*.xml.jbq|XML-Dateien (*.xml)|*.xml",
                              FilterIndex = 0,
                              InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                          };
            if (System.Windows.Forms.DialogResult.OK == OFD.ShowDialog())
            {
                // Writes only the subtree of the current folder.
                DateElementToXMLConverter.SavetoXML(ref CurrentDir, OFD.FileName);
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            var OFD = new System.Windows.Forms.OpenFileDialog
                          {
                              AddExtension = true,
                              DefaultExt = "xml.jbq",
                              Filter = "TORVIRIA.Data.ODBC.Querier-Dateien (*.xml.jbq)|*.xml.jbq|XML-Dateien (*.xml)|*.xml",
                              FilterIndex = 0,
                              InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                          };
            if (System.Windows.Forms.DialogResult.OK == OFD.ShowDialog())
            {
                var root = DateElementToXMLConverter.XmlFiletoDateElement(OFD.FileName);
                // ToArray takes a snapshot because root.Children changes inside the loop. Each
                // child is moved into the current folder and its ParentElement is set to that
                // folder.
                foreach (DataElement child in root.Children.ToArray())
                {
                    root.Children.Remove(child);
                    CurrentDir.Children.Add(child);
                    child.ParentElement = CurrentDir;
                }
                UpdateDIR();
            }
        }

  
        private void InfoClick_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("JBQuerier " + @"v" + Assembly.GetExecutingAssembly().GetName().Version.ToString() +
                "\r\n© 2009-" + Convert.ToString(
                DateTime.Now.Year) +
                " Max Mustermann\r\n\r\n" +
                "Dieses Programm wurde erstellt von:\r\n" +
                "                                        Max Mustermann\r\n" +
                "                                        in Koorperation von Beispiel GmbH / Muster AG / Kanzlei Schmidt und der Auskunftei Nord",
                             "über", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void btnInstallUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Hands installation to SelfUpdateCheck.
            SelfUpdate.InstallUpdate();
        }
        }
}
