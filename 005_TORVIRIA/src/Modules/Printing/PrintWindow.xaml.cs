/*
 * Shows a DataGrid's or a DataTable's content in a print control. A grid handed over before the
 * print control has loaded is parked in RunMe. The Loaded handler sets the ready flag, waits half
 * a second through Threading.Async.Run, and then feeds any parked grid in. For a grid, the bound
 * DataTable is copied and trimmed to the columns the grid shows, and each kept column's on-screen
 * width is registered before the table is assigned.
 */
namespace TORVIRIA.Modules.Printing
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Resources;

    /// <summary>
    /// Interaktionslogik für PrintWindow.xaml
    /// </summary>
    public partial class PrintWindow : Window
    {
        private class DataCol
        {
            public string Path;
            public double Width;
        }

        public PrintWindow() {
            this.InitializeComponent();
            this.printControl.Loaded += new RoutedEventHandler(printControl_Loaded);
        }

        private bool isInitialized = false;
        DataGrid RunMe;
        private void printControl_Loaded(object sender, RoutedEventArgs e) {
            // Unsubscribes so the setup runs once even if the control is loaded again.
            this.printControl.Loaded -= new RoutedEventHandler(printControl_Loaded);
            this.isInitialized = true;

            //workaround!!
            Threading.Async.Run(delegate(object ss, System.ComponentModel.DoWorkEventArgs ee) {
                System.Threading.Thread.Sleep(500);
            }, delegate(object sss, System.ComponentModel.RunWorkerCompletedEventArgs eee) {
                if (RunMe != null) this._setData(RunMe);
            });
        }

        public void setData(DataGrid dGrid) {
            // Before load the grid is only stored, so a second call before load replaces the first
            // and only the last grid is shown.
            if (!this.isInitialized) {
                RunMe = dGrid;
                return;
            }
            _setData(dGrid);
        }
        private void _setData(DataGrid dGrid) {
            //copy the source datatable
            DataTable dNew = (dGrid.DataContext as DataView).Table.Copy();

            //save the relevant columnwidth infos
            List<DataCol> lColumnInfo = new List<DataCol>();
            // Holds the DataColumns the grid binds to; every other column is dropped below.
            List<DataColumn> l = new List<DataColumn>();
            foreach (DataGridTextColumn col in dGrid.Columns) {
                string path = (((col.Binding as Binding).Path.Path));
                double width = col.ActualWidth;

                l.Add(dNew.Columns[path]);
                lColumnInfo.Add(new DataCol() { Width = width, Path = path });
            }

            //remove not used columns
            DataColumn[] cols = new DataColumn[dNew.Columns.Count];
            // Removing columns while enumerating Columns would throw, so the removal loop runs
            // over this snapshot.
            dNew.Columns.CopyTo(cols, 0);

            foreach (DataColumn dC in cols)
                if (!l.Contains(dC))
                    dNew.Columns.Remove(dC);


            //process the relevant width infos
            foreach (DataCol dC in lColumnInfo) {
                string path = dC.Path;
                double width = dC.Width;
                // The index is taken after trimming, so it follows the table's own column order,
                // not the grid's: with table columns A, B, C and a grid showing C, A, column C
                // gets index 1.
                int index = dNew.Columns.IndexOf(dNew.Columns[path]);

                printControl.TableColumnDefinitions.Add(index, width, Internal.TableColumnDefinitions.WidthType.Percent);
            }

            //user the new datatable
            printControl.DataTable = dNew;
        }

        /// <summary>
        /// Unlike the grid overload, the table is used as given, with no column trimming.
        /// </summary>
        public void setData(DataTable _PrintData, params Internal.TableColumnDefinition[] ColumnDefinitions) {
            foreach (Internal.TableColumnDefinition dC in ColumnDefinitions)
                printControl.TableColumnDefinitions.Add(dC.ColumnID, dC.Value, dC.Type);

            printControl.DataTable = _PrintData;
        }
    }
}
