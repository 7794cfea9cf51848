/*
 * Splits a DataTable into fixed-height WPF page grids and hands each one to the PrintControl. The
 * constructor derives the content area from page size minus margins. createTable fills pages
 * through CreatePage until every row is placed, then numbers the pages. CreatePage measures the
 * header and each row at content width and stops at the first row that would overflow, so that row
 * opens the next page. A table that implements IDataSummary gets its summary row appended for the
 * run, shown in bold, and removed again afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;

namespace TORVIRIA.Modules.Printing.Internal
{
    public class TableConverter
    {
        /// <summary>
        /// Font family taken from the PrintControl and applied to every text block.
        /// </summary>
        System.Windows.Media.FontFamily FM;

        PrintControl PM;

        DataTable PrintData;

        /// <summary>
        /// One page-number block per page, filled in only after all pages exist.
        /// </summary>
        List<TextBlock> SeitenListe = new List<TextBlock>();

        public Size ContentSize;
        /// <summary>
        /// First row not yet placed on a page.
        /// </summary>
        int Index = 0;

        bool canceled = false;

        public TableConverter(PrintControl _PM, DataTable _PrintData)
        {
            PM = _PM;
            FM = PM.FM;

            PrintData = _PrintData;

            InitSizes();
        }

        /// <summary>
        /// Each content dimension is page size minus both margins, clamped to 0. For example, width
        /// 800 with margins 50 and 50 gives 700.
        /// </summary>
        private void InitSizes()
        {
            Size pageSize = PM.getPageSize();
            if ((pageSize.Width - (PM.get_margin_Left_size() + PM.get_margin_Right_size())) < 0)
            {
                ContentSize.Width = 0;
            }
            else
            {
                ContentSize.Width = pageSize.Width - (PM.get_margin_Left_size() + PM.get_margin_Right_size());
            }

            if ((pageSize.Height - (PM.get_margin_Top_size() + PM.get_marginBottom_size())) < 0)
            {
                ContentSize.Height = 0;
            }
            else
            {
                ContentSize.Height = pageSize.Height - (PM.get_margin_Top_size() + PM.get_marginBottom_size());
            }
        }

        public void createTable()
        {

            // Appended so the summary row paginates as the last row.
            if (PrintData is TORVIRIA.Interfaces.IDataSummary)
            {
                TORVIRIA.Interfaces.IDataSummary IDS = (TORVIRIA.Interfaces.IDataSummary)PrintData;
                PrintData.Rows.Add(IDS.GetSummaryRow());
            }

            while (Index < PrintData.Rows.Count)
            {
                TextBlock TbSeite = new TextBlock();
                // CreatePage receives the current Index and writes back the first row of the next
                // page.
                PM.AddPage(CreatePage(Index, out Index, out TbSeite, out canceled));

                // Set when even the first row of a page does not fit. Index would then never
                // advance, so the run is abandoned instead of looping forever.
                if (canceled)
                {
                    PM.ClearPages();
                    MessageBox.Show("Die Tablle ist zu groß um angezeigt zu werden, ändern Sie ggf. die Blattgröße und Seitenränder.");
                    // The appended summary row is taken out of the table here as well.
                    if (PrintData is TORVIRIA.Interfaces.IDataSummary)
                        PrintData.Rows.Remove(PrintData.Rows[PrintData.Rows.Count - 1]);
                    return;
                }

                SeitenListe.Add(TbSeite);

            }

            for (int i = 0; i < SeitenListe.Count; i++)
            {
                // Only now is the total known, giving text such as "Seite 2 von 5".
                SeitenListe[i].Text = "Seite " + (i + 1).ToString() + " von " + SeitenListe.Count.ToString();
            }

            if (PrintData is TORVIRIA.Interfaces.IDataSummary)
            {
                // Removes the summary row so the caller's table keeps its own rows.
                PrintData.Rows.Remove(PrintData.Rows[PrintData.Rows.Count - 1]);
            }

        }

        public double GetGridHeight(Grid _Element)
        {
            _Element.Width = ContentSize.Width;
            // With infinite height the grid reports the full height it needs, with text wrapped at
            // the content width.
            _Element.Measure(new Size(ContentSize.Width, double.PositiveInfinity));
            return _Element.DesiredSize.Height;
        }

        private Grid CreatePage(int StartIndex, out int Index, out TextBlock TBSeite, out bool canceled)
        {
            canceled = false;

            Index = StartIndex;
            Grid g = new Grid();
            g.Height = ContentSize.Height;

            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            g.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            

            StackPanel stackPanel = new StackPanel();
            Grid.SetIsSharedSizeScope(stackPanel, true);
            Grid.SetRow(stackPanel, 0);
            g.Children.Add(stackPanel);



            TextBlock seiteTextBlock = new TextBlock();
            seiteTextBlock.FontFamily = FM;
            seiteTextBlock.Height = 16;
            seiteTextBlock.HorizontalAlignment = HorizontalAlignment.Right;
            seiteTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
            Grid.SetRow(seiteTextBlock, 1);
            g.Children.Add(seiteTextBlock);

            TBSeite = seiteTextBlock;

            // Starts with the 16-unit height of the page-number row.
            double GridHeight = 16;
            // The header that is measured and the header that is placed are separate instances.
            GridHeight += GetGridHeight(CreateHead());
            stackPanel.Children.Add(CreateHead());
            for (int i = StartIndex; i < PrintData.Rows.Count; i++)
            {
                Index = i;
                // Each row is measured before it is added. For example, with height 500 and header
                // 30: 16 + 30 = 46, and rows of 40 reach 486 after 11 rows. The 12th row would
                // make 526, so it is not added.
                GridHeight += GetGridHeight(CreateRow(i));
                if (i == StartIndex)
                {
                    // A first row that alone overflows the page marks the page as canceled.
                    if (GridHeight > ContentSize.Height)
                    {
                        canceled = true;
                    }
                }
                if (GridHeight > ContentSize.Height)
                {
                    // Leaves Index = i, so the row that did not fit starts the next page.
                    break;
                }
                else
                {
                    Grid  g1 = CreateRow(i);
                    // The summary row is the last row of an IDataSummary table; an implicit
                    // TextBlock style in the row's resources makes its text bold.
                    if (PrintData is TORVIRIA.Interfaces.IDataSummary && i == PrintData.Rows.Count - 1)
                    {
                        Style st = new Style(typeof(TextBlock));
                        st.Setters.Add(new Setter() { Property = TextBlock.FontWeightProperty, Value = FontWeights.Bold });
                        g1.Resources.Add(typeof(TextBlock), st);

                    }
                    stackPanel.Children.Add(g1);
                    // Points past the row just added, so after the last row Index equals
                    // Rows.Count and createTable stops.
                    Index = i + 1;
                    
                }
               
            
            }

            return g;
        }

        private Grid CreateHead()
        {

            Grid result = new Grid();
            for (int iCount = 0; iCount < PrintData.Columns.Count; iCount++)
            {
                // Widths come from PM.TableColumnDefinitions by column index; a column without an
                // entry gets a 1* share.
                result.ColumnDefinitions.Add(new ColumnDefinition() { Width = (PM.TableColumnDefinitions.ContainsKey(iCount) ? PM.TableColumnDefinitions[iCount] : new GridLength(1, GridUnitType.Star)) });
                // Only the last cell draws a right border, so neighbouring cells share a single
                // line; header cells also get a grey background.
                Border TableBorder = new Border() { BorderThickness = new Thickness(1, 1, (iCount == PrintData.Columns.Count - 1 ? 1 : 0), 1), BorderBrush = new SolidColorBrush(Colors.Black), Background = new SolidColorBrush(Color.FromRgb(232, 232, 232)) };
                Grid.SetColumn(TableBorder, iCount);
                result.Children.Add(TableBorder);

                TextBlock tb = new TextBlock();
                tb.FontFamily = FM;
                string strValue = null;
                if (PrintData.Columns[iCount].Caption != null)
                {
                    strValue = PrintData.Columns[iCount].Caption;
                }
                else
                {
                    strValue = string.Empty;
                }

                tb.Text = strValue;
                tb.Margin = new Thickness(4, 4, 4, 4);
                tb.TextWrapping = TextWrapping.Wrap;
                Grid.SetColumn(tb, iCount);
                result.Children.Add(tb);
            }
            return result;
        }

        /// <summary>
        /// Creates a WPF Grid with the data of the given DataTable row.
        /// </summary>
        /// <param name="RowIndex"></param>
        private Grid CreateRow(int RowIndex)
        {

            Grid result = new Grid();
            for (int iCount = 0; iCount < PrintData.Columns.Count; iCount++)
            {
                result.ColumnDefinitions.Add(new ColumnDefinition() { Width = (PM.TableColumnDefinitions.ContainsKey(iCount) ? PM.TableColumnDefinitions[iCount] : new GridLength(1, GridUnitType.Star)) });
                // No top border, since the header or the row above already draws that line.
                Border TableBorder = new Border() { BorderThickness = new Thickness(1, 0, (iCount == PrintData.Columns.Count - 1 ? 1 : 0), 1), BorderBrush = new SolidColorBrush(Colors.Black) };
                Grid.SetColumn(TableBorder, iCount);
                result.Children.Add(TableBorder);

                TextBlock tb = new TextBlock();
                tb.FontFamily = FM;
                string strValue = null;
                // DBNull and null both show as empty text.
                if (PrintData.Rows[RowIndex][iCount] != DBNull.Value && PrintData.Rows[RowIndex][iCount] != null)
                {
                    strValue = PrintData.Rows[RowIndex][iCount].ToString();
                }
                else
                {
                    strValue = string.Empty;
                }
                
                tb.Text = strValue;
                // Text that parses as a number is right-aligned.
                tb.HorizontalAlignment = (IsNumericValue(strValue)) ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                if (IsNumericValue(strValue) && strValue.Length > 5)
                {
                    // Matches exactly four digits after a comma. For "1234,5678" the length is 9,
                    // so index 9 - 1 - 4 = 4 holds the comma, and the value is parsed and reshown
                    // in currency format.
                    if (strValue[strValue.Length - 1 - 4] == ',')
                    {
                        tb.Text = string.Format("{0:C}", double.Parse(strValue));
                    }
                }
                tb.Margin = new Thickness(4, 4, 4, 4);
                tb.TextWrapping = TextWrapping.Wrap;
                Grid.SetColumn(tb, iCount);
                result.Children.Add(tb);
            }
            return result;
        }

        private bool IsNumericValue(string _Value)
        {
            double TryDouble;
            // Parsed with the current culture, so which texts count as numbers depends on it.
            return double.TryParse(_Value, out TryDouble);
        }

    }
}
