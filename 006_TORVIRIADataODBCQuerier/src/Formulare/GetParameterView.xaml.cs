/*
 * A window that collects a query's parameter values, runs the query on a background worker and
 * shows the rows in a grid, with optional export to a file. Each working constructor ends in
 * Initialize, which builds the controls and adds one UI element per parameter. It also applies the
 * stored checkbox settings or, under the DirectMode argument, command-line choices that hide those
 * checkboxes. Select passes the text from getValueFilledQuery to Table.Get; on completion it
 * replaces ResultSet and rebinds the grid, turning a failed or empty result into a one-column
 * table of messages. Export either saves the current ResultSet or re-runs the query with DoSave
 * set, so that the completion handler saves afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Controls;
using TORVIRIA.GUI.WPF.Controls.Querier.Internal.Helper;
using Table = TORVIRIA.Library.Data.Table;
using TORVIRIA.Modules.WindowPositioning;
using TORVIRIA.Threading;

namespace TORVIRIA.Data.ODBC.Querier.Formulare
{
    public partial class GetParameterValues : Window
    {
        /// <summary>
        /// The query shown by this window; it is not set when the file constructor finds no query.
        /// </summary>
        private DataElement DataElement;
        private List<DataParameter> _Parameters = new List<DataParameter>();
        /// <summary>
        /// Starts as an empty table so the grid has a source before any run; each run replaces the
        /// object.
        /// </summary>
        private DataTable ResultSet = new DataTable();
        private bool IsTest;
        /// <summary>
        /// Set by the export button when re-selecting; the completion handler in Select saves once
        /// and clears it.
        /// </summary>
        private bool DoSave;


        public GetParameterValues(DataElement DE, bool _IsTest)
        {
            // Set before Initialize; the other constructors leave it false.
            IsTest = _IsTest;
            Initialize(DE);
        }
        public GetParameterValues(DataElement DE)
        {
            Initialize(DE);
        }
        public GetParameterValues(String FileName)
        {
            // Only the first child of the loaded element is used as the query.
            DataElement DE = DateElementToXMLConverter.XmlFiletoDateElement(FileName);
            if (DE != null && DE.Children.Count > 0)
            { Initialize(DE.Children[0]); }
            else
            {
                System.Windows.MessageBox.Show("Not found");
                // Still builds the controls so the window can open empty when the file yields no
                // query; with no query there is nothing to run or export.
                InitializeComponent();
                StartQuery.IsEnabled = btnExport.IsEnabled = false;
            }
        }

        private void Initialize(DataElement DE)
        {
            InitializeComponent();
            WindowPositioning.ApplyFor(this);
            // Stored settings are loaded before the DirectMode block below, so command-line
            // choices overwrite the checkbox values.
            LoadSettingValues();
            // Bound here so the empty grid has a view; Select must rebind because it replaces the
            // table object.
            DGrid.ItemsSource = ResultSet.DefaultView;

            DataElement = DE;
            //set paramter ui
            _Parameters = DE.Parameters;
            foreach (DataParameter _P in _Parameters)
            {
                Parameters.Children.Add(_P.getUIElement());
            }
            // The focus handler reads _Parameters[0], so it is attached only when at least one
            // parameter exists.
            if (Parameters.Children.Count > 0)
                Loaded += GetParameterValues_Loaded;
            exParameters.Visibility = Parameters.Children.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            Title = "Query: " + DE.Caption;

            if (App.Arguments.IsSet("DirectMode"))
            {
                // In DirectMode, export re-runs the query if SaveToFile or ShowSaveFileDialog is
                // given; without SaveToFile, OpenWithoutSave is checked and Save uses the local
                // application data path.
                ReSelect.IsChecked = App.Arguments.IsSet("SaveToFile") || App.Arguments.IsSet("ShowSaveFileDialog");
                ReSelect.Visibility = Visibility.Collapsed;
                SaveOpen.IsChecked = App.Arguments.IsSet("OpenFileOnSaved");
                SaveOpen.Visibility = Visibility.Collapsed;
                OpenWithoutSave.IsChecked = !App.Arguments.IsSet("SaveToFile");
                OpenWithoutSave.Visibility = Visibility.Collapsed;
                // With CloseWindowOnSaved the run button is hidden, and Save closes the window
                // after writing.
                StartQuery.Visibility = App.Arguments.IsSet("CloseWindowOnSaved") ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Holds the connection string, driver and filled query text, built on the calling thread,
        /// so the worker reads none of the window's fields or controls.
        /// </summary>
        protected class AsyncArgs
        {
            public String Connection;
            public TORVIRIA.Library.Data.Connectors.Connectoren Connector;
            public String Query;
        }

        private void GetParameterValues_Loaded(Object sender, RoutedEventArgs e)
        {
            _Parameters[0].Focus();
        }

        private void Select()
        {
            if (exParameters.IsExpanded)
                exParameters.IsExpanded = false;
            DoWorkEventHandler DoWork = (s, e) =>
            {
                BackgroundWorker worker = (BackgroundWorker)s;
                AsyncArgs e_R = (AsyncArgs)e.Argument;
                // TimeOut 1200 and the table name "NewTable" go to Table.Get; the name is replaced
                // by "Blatt1" on completion.
                e.Result = Table.Get(e_R.Query, new TORVIRIA.Library.Data.ConnectionData() { ConnectionString = e_R.Connection, Driver = e_R.Connector , TimeOut=1200}, true, "NewTable");
                return;
            };
            Async.RunAsyncWait(DoWork, (ss, ee) =>
            {
                // Failure means a null Result or a Result that is itself an Exception; then a
                // fresh table of message rows takes the place of the data.
                ResultSet = (ee.Result == null || ee.Result is Exception) ? new DataTable() : (System.Data.DataTable)ee.Result;
                ResultSet.TableName = "Blatt1";
                if (ee.Result == null || ee.Result is Exception)
                {
                    // Messages go into a single "Meldung" column; an Exception result gives six
                    // rows (two notices, label, exception message, query label, query text), a
                    // null result with no error four.
                    ResultSet.Columns.Add("Meldung");
                    ResultSet.Rows.Add(new object[] { "Die Abfrage lieferte kein Ergebnis oder einen Fehler." });
                    ResultSet.Rows.Add(new object[] { "Bitte überprüfen Sie Ihre Verbindungsdaten & Kriterien." });
                    if (ee.Result is Exception)
                    {
                        ResultSet.Rows.Add(new object[] { "Verbindungs-Nachricht:" });
                        ResultSet.Rows.Add(new object[] { (ee.Result as Exception).Message });
                    }
                    else if (ee.Error != null)
                    {
                        ResultSet.Rows.Add(new object[] { "Verbindungs-Nachricht:" });
                        ResultSet.Rows.Add(new object[] { ee.Error.Message });
                    }
                    ResultSet.Rows.Add(new object[] { "Abfragestring:" });
                    ResultSet.Rows.Add(new object[] { this.DataElement.getValueFilledQuery() });
                }
                DGrid.ItemsSource = ResultSet.DefaultView;

                DGrid.Items.Refresh();
                // The row count is appended unless Result was null, so an Exception result shows
                // the count of its message rows, e.g. "( 6 Zeilen )".
                Title = (ee.Result == null) ? "Query: " + DataElement.Caption : "Query: " + DataElement.Caption + " ( " + ResultSet.Rows.Count + " Zeilen )";
                // Saving here, after the new ResultSet is bound, makes a re-select export write
                // the fresh rows; clearing DoSave keeps later plain runs from saving.
                if (DoSave)
                {
                    Save();
                    DoSave = false;
                }
            }, new AsyncArgs() { Connection = this.DataElement.Connection, Connector = this.DataElement.Driver, Query = this.DataElement.getValueFilledQuery() }
            , "Abfrage läuft", "Bitte warten Sie, währen die gewünschten Daten zusammengestellt werden...", this.waitControl, true);

        }
        private void Save()
        {
            if (!OpenWithoutSave.IsChecked)
            {
                // The SaveToFile argument is used as the target only in DirectMode; otherwise an
                // empty path is passed.
                if (App.Arguments.IsSet("SaveToFile") && App.Arguments.IsSet("DirectMode"))
                {
                    Excel.SaveToFile(ResultSet, SaveOpen.IsChecked, App.Arguments["SaveToFile"]);
                }
                else
                {

                    Excel.SaveToFile(ResultSet, SaveOpen.IsChecked, "");
                }
            }

            else
                Excel.SaveToFile(ResultSet, SaveOpen.IsChecked, System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + string.Format("\\TORVIRIA.Data.ODBC.Querier\\{0:yyyy-MM-dd}_{1}.xltx", DateTime.Now, TORVIRIA.IO.File.GetCleanStr(this.DataElement.Caption)));
            // Closing needs both DirectMode and CloseWindowOnSaved, so an interactive export
            // leaves the window open.
            if (App.Arguments.IsSet("CloseWindowOnSaved") && App.Arguments.IsSet("DirectMode"))
            { this.Close(); }
        }
        private void StartQuery_Click(object sender, RoutedEventArgs e)
        {
            Select();
        }
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // With ReSelect checked the query runs again and DoSave asks the completion handler to
            // save; otherwise the rows already shown are saved.
            if (ReSelect.IsChecked)
            {
                Select();
                DoSave = true;
            }
            else
                Save();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        private void LoadSettingValues()
        {
            ReSelect.IsChecked = Settings.Current.SelectionExport;
            SaveOpen.IsChecked = Settings.Current.OpenAfterSave;
            OpenWithoutSave.IsChecked = Settings.Current.OpenViaTemp;

        }
        /// <summary>
        /// In DirectMode the checkboxes hold command-line values, so they are not written back to
        /// the stored settings; the two handlers below follow the same rule.
        /// </summary>
        private void ReSelect_Checked(object sender, RoutedEventArgs e)
        {
            if (App.Arguments.IsSet("DirectMode"))
                return;
            Settings.Current.SelectionExport = ReSelect.IsChecked;
        }
        private void SaveOpen_Checked(object sender, RoutedEventArgs e)
        {
            if (App.Arguments.IsSet("DirectMode"))
                return;
            Settings.Current.OpenAfterSave = SaveOpen.IsChecked;
        }
        private void OpenWithoutSave_Checked(object sender, RoutedEventArgs e)
        {
            if (App.Arguments.IsSet("DirectMode"))
                return;
            Settings.Current.OpenViaTemp = OpenWithoutSave.IsChecked;
        }
    }
}
