/*
 * Writes a DataTable to a spreadsheet file in one of three ways: two XLSX writers built on EPPlus
 * (OfficeOpenXml) and one XLS writer built on NPOI. Every writer cleans the sheet name with the
 * same character rules. Each writes the column captions as the first row and then one sheet row
 * per table row. The XLSX writers can first create the target folder and delete an old file,
 * asking the user through AskForWriteAccess for as long as that fails. After saving, they turn a
 * path ending in "xltx" into a template with the Open XML SDK. The typed writer converts values by
 * the column's declared type and wraps them in a styled Excel table with a totals row, while
 * DataTableToXLSX parses each value's text and draws borders and row shading itself.
 */
using System;
using System.Data;
using DataTable = System.Data.DataTable;

using OfficeOpenXml;
using OfficeOpenXml.Style;

using System.IO;
using System.Globalization;
using System.Drawing;

namespace TORVIRIA.External.File.Writer
{
    public static class Excel
    {
        /// <summary>
        /// Asks the user to free the file; true when the writer should try again. A method of its
        /// own, so the writers need WPF only when a file is blocked.
        /// </summary>
        private static bool AskForWriteAccess(string FileName)
        {
            // Only OK gives true; any other result, such as Cancel, gives false and ends the
            // caller's retry loop.
            return System.Windows.MessageBox.Show(string.Format("Bitte schließen Sie die folgende Datei bzw. gewährleisten Sie den Schreibzugriff darauf.\r\n\r\n  {0}",FileName), "Kein Schreibzugriff", System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Error) == System.Windows.MessageBoxResult.OK;
        }

        /// <summary>
        /// Folder creation and deletion of an old file happen only when FileHandlingEnabled is set;
        /// otherwise the path goes to ExcelPackage as it is. With throwExceptionInstead left at its
        /// default of true, a blocked file throws instead of showing the dialog.
        /// </summary>
        public static void DataTableToXLSXWithType(DataTable Tabelle, string FileName, string BlattName = "", bool throwExceptionInstead = true, bool FileHandlingEnabled = false)
        {




            // Only the empty string is replaced; a null name reaches the Replace call below and
            // throws there.
            if (BlattName == "") BlattName = "Blatt1";

            // These are characters Excel does not allow in sheet names. For example, "Lager/Ost
            // [alt]" becomes "Lager-Ost -alt-" here and then "Lager-Ost--alt-" after the next
            // line.
            BlattName = BlattName.Replace('\\', '-').Replace('/', '-').Replace('?', '-').Replace('*', '-').Replace('[', '-').Replace(']', '-');
            // Trimming first drops outer spaces rather than turning them into dashes.
            BlattName = BlattName.Trim().Replace(' ', '-');

            // auf 31 Zeichen begrenzen
            if (BlattName.Length >= 31) BlattName = BlattName.Substring(0, 31);


            // Shared by the retry loop's condition and by the early return after it.
            bool fileisNotWritable = false;


            if (FileHandlingEnabled)
            {
                // Each pass retries the folder and delete steps; the loop repeats only while they
                // fail and the user answers OK.
                do
                {
                    try
                    {
                        // GetFullPath comes first so that a bare name such as "report.xlsx"
                        // resolves to the current folder; GetDirectoryName of the bare name alone
                        // would give an empty string, and creating that folder would throw.
                        if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(FileName)))) Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
                        // The package below is then created on a path where no file exists.
                        if (System.IO.File.Exists(FileName)) System.IO.File.Delete(FileName);

                        // Resets the flag, which is still true after a failed earlier pass.
                        fileisNotWritable = false;
                    }
                    catch (Exception ex)
                    {
                        fileisNotWritable = true;

                        // The original exception is folded into a plain Exception, so callers see
                        // only its message text.
                        if (throwExceptionInstead)
                        {
                            throw new Exception("Datei nicht beschreibbar.\r\n\r\n" + ex.Message);
                        }

                    }
                } while (fileisNotWritable && AskForWriteAccess(FileName));

                // The user cancelled: the method returns without writing and gives the caller no
                // signal.
                if (fileisNotWritable) return;
            }

            // Datei erstellen
            ExcelPackage package = new ExcelPackage(new FileInfo(FileName));
            ExcelWorksheet workSheet = package.Workbook.Worksheets.Add(BlattName);

            

            int Row = 1; // Zeilen beginnen bei 1
            int Col = 1; // Spalten beginnen bei 1

            // Die Überschriften ausfüllen
            foreach (DataColumn tableRow in Tabelle.Columns) workSheet.Cells[Row, Col++].Value = tableRow.Caption;

            Row++; // in nächste Zeile wechseln

            // die Datensätze ausfüllen
            foreach (DataRow tableRow in Tabelle.Rows)
            {
                Col = 1; // Spalte auf 1 zurück setzen
                foreach (DataColumn tableColumn in Tabelle.Columns)
                {
                    try
                    {
                        // Types not listed here fall to default and are written as the raw object.
                        // For the listed types, a null cell stays empty.
                        switch (tableColumn.DataType.ToString())
                        {
                            case "System.Boolean":
                                // Written as text, not as an Excel boolean, so a Boolean column
                                // past the second one sums to 0 in the totals row.
                                if (!tableRow.IsNull(tableColumn)) workSheet.Cells[Row, Col].Value = tableRow.Field<Boolean>(tableColumn) ? "Ja" : "Nein";
                                break;

                            case "System.Int32":
                                if (!tableRow.IsNull(tableColumn)) workSheet.Cells[Row, Col].Value = tableRow.Field<Int32>(tableColumn);
                                break;

                            case "System.Int64":
                                if (!tableRow.IsNull(tableColumn)) workSheet.Cells[Row, Col].Value = tableRow.Field<Int64>(tableColumn);
                                break;

                            case "System.Decimal":
                                if (!tableRow.IsNull(tableColumn)) workSheet.Cells[Row, Col].Value = tableRow.Field<System.Decimal>(tableColumn);
                                break;

                            case "System.DateTime":
                                if (!tableRow.IsNull(tableColumn))
                                {
                                    // ToOADate gives Excel's serial day number with the time as a
                                    // fraction; the short-date format shows only the date, but the
                                    // time stays in the value.
                                    DateTime DateValue = tableRow.Field<DateTime>(tableColumn);
                                    try
                                    {
                                        // A value that ToOADate rejects goes to the catch below
                                        // and is written as prefixed text.
                                        workSheet.Cells[Row, Col].Value = DateValue.ToOADate();
                                        workSheet.Cells[Row, Col].Style.Numberformat.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                                    }
                                    catch
                                    {
                                        // Milliarden von Jahre = nicht mehr Darstellbar!
                                        workSheet.Cells[Row, Col].Value = "Ungültiges Datum: " + tableRow[tableColumn];
                                    }
                                }
                                break;


                            default:
                                workSheet.Cells[Row, Col].Value = tableRow[tableColumn];
                                break;
                        }

                    }
                    catch
                    {
                        // Any exception in the typed path falls back to the raw cell value.
                        workSheet.Cells[Row, Col].Value = tableRow[tableColumn];
                    }
                    Col++;

                }

                // Row++ moves to the next sheet row, and --Col undoes the last increment so that
                // Col holds the last column number.
                ExcelRange cell = workSheet.Cells[Row, 1, Row++, --Col];


            }
            // Multidimensionaler Bereich = gesamter Tabellenbereich

            var tbl = workSheet.Tables.Add(workSheet.Cells[workSheet.Dimension.Start.Row, workSheet.Dimension.Start.Column, workSheet.Dimension.End.Row, workSheet.Dimension.End.Column], "Table" + TORVIRIA.IO.Crypt.RandomString(10, "ABCEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890"));

            // The table above spans the sheet's used range, header row included. It is named with
            // 10 random characters after "Table", so several tables in one workbook get different
            // names.
            tbl.ShowHeader = true;
            tbl.ShowFilter = true;
            // Adds a totals row under the data; its contents are set below.
            tbl.ShowTotal = true;
            tbl.TableStyle = OfficeOpenXml.Table.TableStyles.Medium4;

            // Fits the width of each written column to its contents.
            for (int i = 1; i <= Col; i++) workSheet.Column(i).AutoFit();

            // SUBTOTAL 103 counts non-empty visible cells and 109 sums visible cells, so
            // filtered-out rows are left out. With 4 columns the totals row reads label, count,
            // sum, sum; with a single column it holds only the count.
            if (tbl.Columns.Count > 1)
            {
                tbl.Columns[0].TotalsRowLabel = "Ergebnis";
                tbl.Columns[1].TotalsRowFormula = string.Format("SUBTOTAL(103,[{0}])", tbl.Columns[1].Name);
                if (tbl.Columns.Count > 2)
                {
                    // t is zero-based, so this covers the third through the last column.
                    for (int t = 2; t <= tbl.Columns.Count - 1; t++)
                    {
                        tbl.Columns[t].TotalsRowFormula = "SUBTOTAL(109,[" + tbl.Columns[t].Name + "])";
                    }
                }
            }
            else
            {
                tbl.Columns[0].TotalsRowFormula = string.Format("SUBTOTAL(103,[{0}])", tbl.Columns[0].Name);
            }

            package.Save();

            // The test is case-sensitive and has no dot, so "Mappe.XLTX" stays a plain workbook.
            if (FileName.EndsWith("xltx"))
            {
                // The saved workbook moves to a temporary ".xlsx" name and is read back into
                // memory. If any step up to the final delete throws, the data remains under that
                // temporary name and the original name has no file.
                System.IO.File.Move(FileName, FileName + ".xlsx");
                byte[] bin = System.IO.File.ReadAllBytes(FileName + ".xlsx");
                // A MemoryStream made with the parameterless constructor can grow, which editing
                // the package needs; one built directly over bin has a fixed size.
                using (var stream = new System.IO.MemoryStream())
                {
                    stream.Write(bin, 0, bin.Length);
                    // Open the document for editing
                    using (DocumentFormat.OpenXml.Packaging.SpreadsheetDocument myWorkbook = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(stream, true))
                    {
                        myWorkbook.ChangeDocumentType(DocumentFormat.OpenXml.SpreadsheetDocumentType.Template);
                    }

                    // This must follow the inner using: disposing the SpreadsheetDocument is what
                    // writes the changed document type back into the stream.
                    System.IO.File.WriteAllBytes(FileName, stream.ToArray());
                }

                System.IO.File.Delete(FileName + ".xlsx");
            }

        }




      

        #region "Export test"

        /// <summary>
        /// Unlike the typed writer, this one always creates the folder and deletes an old file.
        /// With throwExceptionInstead defaulting to false, a blocked file asks the user. Cell types
        /// come from parsing each value's text, not from the column type.
        /// </summary>
        public static void DataTableToXLSX(DataTable Tabelle, string FileName, string BlattName = "", bool throwExceptionInstead = false)
        {


            if (BlattName == "") BlattName = "Blatt1";
            
            BlattName = BlattName.Replace('\\', '-').Replace('/', '-').Replace('?', '-').Replace('*', '-').Replace('[', '-').Replace(']', '-');
            BlattName = BlattName.Trim().Replace(' ', '-');

            // auf 31 Zeichen begrenzen
            if (BlattName.Length >= 31) BlattName = BlattName.Substring(0, 31);
            

            bool fileisNotWritable = false;
            
            // Same retry loop as in DataTableToXLSXWithType, but it is not optional here.
            do
            {
                try
                {
                    if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(FileName)))) Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FileName)));
                    if (System.IO.File.Exists(FileName)) System.IO.File.Delete(FileName);

                    fileisNotWritable = false;
                } 
                catch(Exception ex)
                {
                    fileisNotWritable = true;

                    if(throwExceptionInstead)
                    {
                        throw new Exception("Datei nicht beschreibbar.\r\n\r\nFehler: " + ex.Message);
                    }

                }
            } while (fileisNotWritable && AskForWriteAccess(FileName));

            if (fileisNotWritable) return;

            // Datei erstellen
            ExcelPackage package = new ExcelPackage(new FileInfo(FileName));
            ExcelWorksheet workSheet = package.Workbook.Worksheets.Add(BlattName);

            int Row = 1; // Zeilen beginnen bei 1
            int Col = 1; // Spalten beginnen bei 1

            // Die Überschriften ausfüllen
            foreach (DataColumn tableRow in Tabelle.Columns) workSheet.Cells[Row, Col++].Value = tableRow.Caption;

            // The header loop left Col one past the last column; with 3 columns it ends at 4, and
            // --Col brings it back to 3 for the header range.
            workSheet.Cells[Row, 1, Row, --Col].Style.Border.BorderAround(ExcelBorderStyle.Thin,Color.DarkGray);
            workSheet.Cells[Row, 1, Row, Col].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            workSheet.Cells[Row, 1, Row, Col].Style.Border.Bottom.Color.SetColor(Color.DarkGray);
            workSheet.Cells[Row, 1, Row, Col].Style.Fill.PatternType = ExcelFillStyle.Solid;
            workSheet.Cells[Row, 1, Row, Col].Style.Fill.BackgroundColor.SetColor(Color.LightGray);

            Row++; // in nächste Zeile wechseln

            // die Datensätze ausfüllen
            foreach (DataRow tableRow in Tabelle.Rows)
            {
                Col = 1; // Spalte auf 1 zurück setzen
                foreach (DataColumn tableColumn in Tabelle.Columns)
                {

                   // Both variables are reset for each cell, since the TryParse calls overwrite
                   // them.
                   decimal dValue = 0;
                   DateTime DateValue = default(DateTime);

                   // Parsing uses the current culture and tries decimal first, so numeric-looking
                   // text in a string column becomes a number: "00123" is written as 123.
                   if(decimal.TryParse(tableRow[tableColumn].ToString(),out dValue))
                   {
                      workSheet.Cells[Row, Col].Value = dValue;
                   }
                   else if(DateTime.TryParse(tableRow[tableColumn].ToString(), out DateValue))
                   {
                      // Only values with a non-zero hour or minute become Excel dates. A time such
                      // as 00:00:30 counts as midnight and is written as short-date text, without
                      // its seconds.
                      if (DateValue.Hour > 0 || DateValue.Minute > 0){
                         workSheet.Cells[Row, Col].Value = DateValue.ToOADate();
                         workSheet.Cells[Row, Col].Style.Numberformat.Format = DateTimeFormatInfo.CurrentInfo.ShortDatePattern + " "+DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
                      }
                      else
                      {
                         workSheet.Cells[Row, Col].Value = DateValue.ToShortDateString();
                      }
                   }
                   else
                   {
                      // Values matching neither parse, such as "True", are written unchanged.
                      workSheet.Cells[Row, Col].Value = tableRow[tableColumn];
                   }


                   Col++;
                }

                // Row is already incremented when tested: data in sheet row 2 gives Row 3 (odd,
                // border only), and sheet row 3 gives Row 4 (shaded). So the second, fourth and
                // later even data rows get the WhiteSmoke fill.
                var CellRange = workSheet.Cells[Row, 1, Row++, --Col];

                 if (Row % 2 == 0)
                 {
                     CellRange.Style.Fill.PatternType = ExcelFillStyle.Solid;
                     CellRange.Style.Fill.BackgroundColor.SetColor(Color.WhiteSmoke);
                     CellRange.Style.Border.BorderAround(ExcelBorderStyle.Thin,Color.DarkGray);
                 }
                 else
                 {
                     CellRange.Style.Border.BorderAround(ExcelBorderStyle.Thin,Color.DarkGray);
                 }

            }

            // Row is one past the last written row here, so the outer border covers the header
            // through the last data row.
            workSheet.Cells[1, 1, Row-1, Col].Style.Border.BorderAround(ExcelBorderStyle.Thin, Color.DarkGray);
            for (int i = 1; i <= Col; i++) workSheet.Column(i).AutoFit();
            

            package.Save();

            if (FileName.EndsWith("xltx"))
            {
                System.IO.File.Move(FileName, FileName + ".xlsx");
                byte[] bin = System.IO.File.ReadAllBytes(FileName + ".xlsx");
                using (var stream = new System.IO.MemoryStream())
                {
                    stream.Write(bin, 0, bin.Length);
                    // Open the document for editing
                    using (DocumentFormat.OpenXml.Packaging.SpreadsheetDocument myWorkbook = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(stream, true))
                    {
                        myWorkbook.ChangeDocumentType(DocumentFormat.OpenXml.SpreadsheetDocumentType.Template);
                    }
                    
                    System.IO.File.WriteAllBytes(FileName, stream.ToArray());
                }

                System.IO.File.Delete(FileName + ".xlsx");
            }

        }

        /// <summary>
        /// Writes the binary XLS format through NPOI, without the folder handling or dialogs of the
        /// XLSX writers; exceptions reach the caller.
        /// </summary>
        public static void DataTabletoXLSStream(DataTable Tabelle, string FileName, string BlattName = "")
        {

            // Unlike the XLSX writers, an empty sheet name falls back to the table name; if that
            // is empty too, to "Blatt1" as there.
            if (BlattName == "") BlattName = Tabelle.TableName;
            if (BlattName == "") BlattName = "Blatt1";
            BlattName = BlattName.Replace('\\', '-').Replace('/', '-').Replace('?', '-').Replace('*', '-').Replace('[', '-').Replace(']', '-');
            BlattName = BlattName.Trim().Replace(' ', '-');

            // auf 31 Zeichen begrenzen
            if (BlattName.Length >= 31) BlattName = BlattName.Substring(0, 31);

            // The workbook is built in memory and copied to the file only at the end.
            NPOI.HSSF.UserModel.HSSFWorkbook hssfworkbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            MemoryStream memory = new MemoryStream();
            NPOI.SS.UserModel.ISheet sheet1 = hssfworkbook.CreateSheet(BlattName);


            // BOLD HEADER
            NPOI.SS.UserModel.ICellStyle style = hssfworkbook.CreateCellStyle();
            // All header cells share this one style: a thin bottom border and the bold font set
            // below.
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;

            //Create a new Font and add it to the workbook's font table  
            NPOI.SS.UserModel.IFont font = hssfworkbook.CreateFont();
            //set font 1 to 'bold' weight  
            font.Boldweight = (short)NPOI.SS.UserModel.FontBoldWeight.Bold;
            style.SetFont(font);


            // ALLE ÜBERSCHRIFTEN ERSTELLEN
            NPOI.SS.UserModel.IRow header = sheet1.CreateRow(0);
            // NPOI rows and cells are zero-based, so the header is row 0 and each cell goes to its
            // column's Ordinal.
            foreach (DataColumn column in Tabelle.Columns)
            {
                var cell = header.CreateCell(column.Ordinal);
                cell.SetCellValue(column.Caption);
                cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                cell.CellStyle = style;
            }


            // Data starts at row 1, right under the header.
            int rowIndex = 1;
            foreach (DataRow row in Tabelle.Rows)
            {
                NPOI.SS.UserModel.IRow dataRow = sheet1.CreateRow(rowIndex);

                foreach (DataColumn column in Tabelle.Columns)
                {
                    var cell = dataRow.CreateCell(column.Ordinal);



                    // The branch is chosen by the runtime type of each value, not by the column's
                    // DataType.
                    if (row[column] is bool)
                    {
                        cell.SetCellValue((bool)row[column]);
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Boolean);
                    }
                    else if (row[column] is DateTime)
                    {
                        // Dates go in as short-date text, so the time part is dropped and Excel
                        // sees a string.
                        cell.SetCellValue(((DateTime)row[column]).ToShortDateString());
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Unknown);
                    }
                    else if (row[column] is double ||
                        row[column] is int ||
                         row[column] is decimal ||
                         row[column] is float ||
                        row[column] is Int16 ||
                        row[column] is Int64 ||
                        row[column] is SByte ||
                        row[column] is UInt16 ||
                        row[column] is UInt32 ||
                        row[column] is UInt64 ||
                        row[column] is Byte)
                    {
                        // Every numeric type becomes a double, so large Int64 or UInt64 values
                        // lose digits: 9007199254740993 is stored as 9007199254740992.
                        cell.SetCellValue(Convert.ToDouble(row[column]));
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Numeric);
                    }
                    else if (row[column] is NPOI.SS.UserModel.IRichTextString)
                    {
                        cell.SetCellValue((NPOI.SS.UserModel.IRichTextString)row[column]);
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                    }
                    else if (row[column] is string)
                    {
                        cell.SetCellValue(Convert.ToString(row[column]));
                        cell.SetCellType(NPOI.SS.UserModel.CellType.String);
                    }
                    else
                    {
                        // DBNull cells end up here, and its ToString gives empty text.
                        cell.SetCellType(NPOI.SS.UserModel.CellType.Unknown);
                        cell.SetCellValue(row[column].ToString());
                    }




                }

                rowIndex++;
            }

            hssfworkbook.Write(memory);

            memory.Flush();
            memory.Position = 0;
            // FileMode.Create overwrites an existing file; the folder must already exist, because
            // this writer creates none.
            FileStream file = new FileStream(FileName, FileMode.Create);
            memory.WriteTo(file);
            file.Flush();
            file.Close();
        }

        #endregion

    }
}
