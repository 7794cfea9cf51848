using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.IO;


namespace TORVIRIA.Data
{
    /// <summary>
    /// Liest Koordinaten auf Excel-Tabellen aus (Excel 2007-2010 XLSX-Datei)
    /// </summary>
    public static class Excel
    {
        /// <summary>
        /// Liest die Datei <paramref name="FileName"/> im Blatt <paramref name="SheetName"/> und gibt eine Liste der Inhalte zu den jeweiligen Datenkoordinaten zurück.
        /// </summary>
        /// <param name="FileName">Dateipfad zur XLSX-Datei (Excel 2007-2010)</param>
        /// <param name="SheetName">Name der Tabelle in der Excel-Datei</param>
        /// <param name="Koordinates">Spaltenbezeichnung und Zeilennummer (z.B. B6 oder F1)</param>
        public static System.Collections.Generic.List<ResultItem> GetExcel2010Values(string FileName, string SheetName, CoordinateList Koordinates)
        {
            // Results are built from the coordinates before the workbook is read, so a malformed
            // coordinate fails in the ExcelPoint constructor without the file ever being opened.
            System.Collections.Generic.List<ResultItem> Results = new System.Collections.Generic.List<ResultItem>();
            DataTable DataTable;

            // One ResultItem per coordinate in input order; duplicates give duplicate entries,
            // each read separately.
            foreach (CoordinateItem item in Koordinates) Results.Add(new ResultItem(item));

            // The sheet is read once into a DataTable, and every coordinate indexes into that
            // table.
            DataTable = TORVIRIA.External.File.Reader.Excel.ExcelToDataTable(FileName, SheetName);

            // Zero-based indices index straight into Rows and columns, so a cell outside the
            // table's extent throws instead of returning null. Example: B6 reads Rows[5][1].
            foreach (var item in Results.ToArray()) item.Value = DataTable.Rows[item._point.RowIndex][item._point.ColIndex];

            return Results;
        }

        /// <summary>
        /// Liest die Datei <paramref name="FileName"/> im Blatt <paramref name="SheetName"/> und gibt eine Liste der Inhalte zu den jeweiligen Datenkoordinaten zurück.
        /// </summary>
        /// <param name="FileName">Dateipfad zur XLSX-Datei (Excel 2007-2010)</param>
        /// <param name="SheetName">Name der Tabelle in der Excel-Datei</param>
        /// <param name="Koordinates">Spaltenbezeichnung und Zeilennummer (z.B. B6 oder F1)</param>
        public static object[] ReadExcel2010Values(string FileName, string SheetName, params string[] Koordinates)
        {
            // Returns the values as a plain array in argument order with no identifiers; an empty
            // argument list gives an empty array once the sheet has been read.
            System.Collections.Generic.List<object> Results = new System.Collections.Generic.List<object>();
            System.Collections.Generic.List<ExcelPoint> Pointlist = new System.Collections.Generic.List<ExcelPoint>();
            foreach (string item in Koordinates) Pointlist.Add(new ExcelPoint(item));

            DataTable DataTable = TORVIRIA.External.File.Reader.Excel.ExcelToDataTable(FileName, SheetName);

            // Same zero-based lookup as GetExcel2010Values; a coordinate beyond the table's rows
            // or columns throws.
            foreach (var item in Pointlist) Results.Add(DataTable.Rows[item.RowIndex][item.ColIndex]);

            return Results.ToArray();
        }

        /// <summary>
        /// Calls the typed XLSX writer with exceptions enabled and file handling on, so the target
        /// folder is created and an existing file deleted before writing.
        /// </summary>
        private static void Excel2010Export(DataTable Table, string FileName, string BlattName = "Tabelle 1")
        {
            TORVIRIA.External.File.Writer.Excel.DataTableToXLSXWithType(Table, FileName, BlattName, true, true);
        }

        /// <summary>
        /// Legacy XLS export through NPOI; an existing file is overwritten because the writer opens
        /// it with FileMode.Create.
        /// </summary>
        private static void Excel2003Export(DataTable Table, string FileName, string BlattName = "Tabelle 1")
        {
            TORVIRIA.External.File.Writer.Excel.DataTabletoXLSStream(Table, FileName, BlattName);
        }

        /// <summary>
        /// False when the write failed and the user chose Cancel.
        /// </summary>
        private static bool ExcelXmlExport(DataTable data, string fileName, string BlattName)
        {
            // Starting at Retry makes the loop body run once; success returns true, and a failure
            // keeps looping only while the user picks Retry.
            DialogResult result = DialogResult.Retry;
            while (result == DialogResult.Retry)
            {
                try
                {
                    using (TORVIRIA.External.File.Writer.ExcelXml writer = new TORVIRIA.External.File.Writer.ExcelXml(fileName))
                    {
                        writer.WriteStartDocument();
                        writer.WriteStartWorksheet(BlattName);
                        writer.WriteStartRow();

                        foreach (DataColumn column in data.Columns)
                        {
                            // The header row uses the column captions, not the column names.
                            writer.WriteExcelStyledCell(column.Caption, TORVIRIA.External.File.Writer.ExcelXml.CellStyle.General);
                        }
                        writer.WriteEndRow();
                        // write rows
                        foreach (DataRow row in data.Rows)
                        {
                            writer.WriteStartRow();

                            foreach (object item in row.ItemArray)
                            {
                                object newItem = item;
                                // DBNull becomes an empty string so the auto-styled writer
                                // receives a plain value instead of the DBNull object.
                                if (item is DBNull)
                                    newItem = "";

                                writer.WriteExcelAutoStyledCell(newItem);
                            }
                            writer.WriteEndRow();
                        }
                        // write footer
                        writer.WriteEndWorksheet();
                        writer.WriteEndDocument();
                        writer.Close();
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // The message box decides whether the whole document is written again from the
                    // start.
                    result = MessageBox.Show(ex.Message, "Excel Export", MessageBoxButtons.RetryCancel, MessageBoxIcon.Information);
                }
            }
            return false;
        } 

        /// <summary>
        /// Exportiert eine <paramref name="Table"/> in eine Excel-Datei
        /// </summary>
        /// <param name="Table">Tabelle, die in Excel exportiert werden soll</param>
        /// <param name="OpenAfterSave">Schaltet fest, ob die Datei nach der Erstellung automatisch geöffnet werden soll.</param>
        /// <param name="FileName">Wenn nicht angegeben, wird, um die Datei zu speichern, ein Speicherdialog angezeigt.</param>
        public static bool SaveToFileExt(DataTable Table, bool OpenAfterSave = false, string FileName = "")
        {


            // An empty FileName shows the save dialog; any other value writes straight to that
            // path with numbered fallback names.
            if (FileName.Length == 0)
            {
                bool SaveSuccess = false;
                bool lastErrorExists = false;
                TORVIRIA.IO.File.FileNameResult result = null;

                do
                {
                    // After a failed write with Retry chosen, lastErrorExists keeps the previous
                    // path so the same file is tried again without a new dialog.
                    if (!lastErrorExists) result = TORVIRIA.IO.File.GetFileNameResult("xlsx",
                         "Unterstützte Dateitypen|*.xlsx;*.xltx;*.xml|Excel-Arbeitsmappe (*.xlsx)|*.xlsx|Excel-Xml-Dateien (*.xml)|*.xml|Excel-Vorlage (*.xltx)|*.xltx",
                         TORVIRIA.IO.File.DialogType.SaveFile,
                         System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));

                    // Cancelling the dialog returns false before any file is touched.
                    if (result.IsCanceled) return false;

                    FileInfo file = new FileInfo(result.FileName);

                    try
                    {
                        // The extension check is case-insensitive; .xltx goes through the XLSX
                        // writer, which turns the result into a template afterwards.
                        if (file.Extension.ToLower() == ".xlsx" || file.Extension.ToLower() == ".xltx")
                        {
                            // FileHandlingEnabled is left false here, so the writer neither
                            // deletes an existing file nor creates a missing folder.
                            TORVIRIA.External.File.Writer.Excel.DataTableToXLSXWithType(Table, result.FileName, Table.TableName,true);
                            SaveSuccess = true;
                        }
                        else if (file.Extension.ToLower() == ".xml")
                        {
                            // ExcelXmlExport handles its own errors with a retry box; Cancel there
                            // ends the export with false.
                            if (!ExcelXmlExport(Table, result.FileName, Table.TableName)) return false;
                            SaveSuccess = true;
                        }
                        else
                        {
                            // An unsupported extension with OK loops back to the dialog; Cancel
                            // ends the export with false.
                            if (MessageBox.Show(string.Format("Die Dateierweiterung \"{0}\" wird nicht unterstützt.\r\nBitte wählen Sie einen gültigen Dateinamen.", file.Extension),
                        "Nicht unterstützter Dateityp",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel) return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A second failure on the same path resets the flag so the next pass asks
                        // for a new location instead of retrying again.
                        if (lastErrorExists)
                        {
                            lastErrorExists = false;

                            if (MessageBox.Show(string.Format("Die Datei\r\n\"{0}\"\r\nkonnte erneut nicht geschrieben.\r\nBitte wählen Sie einen anderen Speicherort.",
                            file.FullName), "Fehler beim Schreiben", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel) return false;
                        }
                        else
                        {
                            // Only the first failure offers Retry and includes the exception text.
                            if (MessageBox.Show(string.Format("Die Datei\r\n\"{0}\"\r\nkonnte nicht geschrieben.\r\nBitte stellen Sie sicher, dass kein Programm darauf zugreift und versuchen Sie es erneut.\r\n" + ex.Message, file.FullName),
                            "Fehler beim Schreiben", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Cancel) return false;

                            lastErrorExists = true;
                        }
                    }

                } while (!SaveSuccess);

                // The chosen path replaces FileName so the open-after-save step launches the file
                // that was written.
                FileName = result.FileName;
            }
            else
            {
                bool saveSuccess = false;
                string fileName = FileName;
                // The counter is incremented before use, so the first fallback name is suffixed "
                // (2)". Example: Report.xlsx becomes "Report (2).xlsx", then "Report (3).xlsx".
                long i = 1;
                do
                {
                    try
                    {
                        TORVIRIA.External.File.Writer.Excel.DataTableToXLSXWithType(Table, fileName, Table.TableName, true);
                        saveSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        // Fallback names are always built from the original FileName, not from the
                        // last attempt, so suffixes never pile up.
                        FileInfo file = new FileInfo(FileName);
                        // Only a name that is taken, such as a file open in another program, gets a
                        // numbered name; any other failure, such as a missing folder or no write
                        // permission, ends the export with its message.
                        bool nameIsTaken = System.IO.File.Exists(fileName) || Directory.Exists(fileName);
                        fileName = Path.Combine(file.DirectoryName, Path.GetFileNameWithoutExtension(file.Name) + " (" + Convert.ToString(i += 1) + ")" + file.Extension);
                        if (!nameIsTaken || i == System.Int64.MaxValue - 1)
                        {
                            MessageBox.Show("Es konnte keine temporäre Datei erzeugt werden. Bitte bereinigen Sie den Speicherort:\r\n\r\n" + file.DirectoryName + "\r\n\r\n" + ex.Message, "Speichern gescheitert.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                    }
                } while (!saveSuccess);

                // A fallback name replaces FileName, so the file opened below is the one written.
                FileName = fileName;
            }

            if (OpenAfterSave)
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(FileName);
                info.ErrorDialog = true;
                // Shell execution opens the file with whatever program Windows associates with its
                // extension.
                info.UseShellExecute = true;
                try
                {
                    System.Diagnostics.Process.Start(info);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Beim Öffnen ist folgender Fehler aufgetreten:\r\n\r\n" + ex.Message, "Fehler beim Öffnen", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return true;
        }

        /// <summary>
        /// Exportiert eine <paramref name="Table"/> in eine Excel-Datei
        /// </summary>
        /// <param name="Table">Tabelle, die in Excel exportiert werden soll</param>
        /// <param name="OpenAfterSave">Schaltet fest, ob die Datei nach der Erstellung automatisch geöffnet werden soll.</param>
        /// <param name="FileName">Wenn nicht angegeben, wird, um die Datei zu speichern, ein Speicherdialog angezeigt.</param>
        [Obsolete("Bitte benutzen sie die SaveToFileExt(System.Data.DataTable Table, bool OpenAfterSave = false, string FileName = ") ]
        public static bool SaveToFile(DataTable Table, bool OpenAfterSave = false, string FileName = "")
        {


            // Same flow as SaveToFileExt, but writes through Excel2010Export, which deletes an
            // existing file and creates missing folders first.
            if (FileName.Length == 0)
            {
                bool SaveSuccess = false;
                bool lastErrorExists = false;
                TORVIRIA.IO.File.FileNameResult result = null;

                do
                {
                    if (!lastErrorExists) result = TORVIRIA.IO.File.GetFileNameResult("xlsx",
                         "Unterstützte Dateitypen|*.xlsx;*.xltx;*.xml|Excel-Arbeitsmappe (*.xlsx)|*.xlsx|Excel-Xml-Dateien (*.xml)|*.xml|Excel-Vorlage (*.xltx)|*.xltx",
                         TORVIRIA.IO.File.DialogType.SaveFile,
                         System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));

                    if (result.IsCanceled) return false;

                    FileInfo file = new FileInfo(result.FileName);
                    
                    try
                    {
                        if (file.Extension.ToLower() == ".xlsx" || file.Extension.ToLower() == ".xltx")
                        {
                            Excel2010Export(Table, result.FileName, Table.TableName);
                            SaveSuccess = true;
                        }
                        else if (file.Extension.ToLower() == ".xml")
                        {
                            if (!ExcelXmlExport(Table, result.FileName, Table.TableName)) return false;
                            SaveSuccess = true;
                        }
                        else
                        {
                            if (MessageBox.Show(string.Format("Die Dateierweiterung \"{0}\" wird nicht unterstützt.\r\nBitte wählen Sie einen gültigen Dateinamen.", file.Extension),
                        "Nicht unterstützter Dateityp",
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel) return false;
                        }
                    }
                    catch
                    {
                        if (lastErrorExists)
                        {
                            lastErrorExists = false;

                            if (MessageBox.Show(string.Format("Die Datei\r\n\"{0}\"\r\nkonnte erneut nicht geschrieben.\r\nBitte wählen Sie einen anderen Speicherort.",
                            file.FullName), "Fehler beim Schreiben", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.Cancel) return false;
                        }
                        else
                        {
                            // Unlike SaveToFileExt, the first error message here omits the
                            // exception text.
                            if (MessageBox.Show(string.Format("Die Datei\r\n\"{0}\"\r\nkonnte nicht geschrieben.\r\nBitte stellen Sie sicher, dass kein Programm darauf zugreift und versuchen Sie es erneut.",file.FullName),
                            "Fehler beim Schreiben", MessageBoxButtons.RetryCancel, MessageBoxIcon.Error) == DialogResult.Cancel) return false;

                            lastErrorExists = true;
                        }
                    }

                } while (!SaveSuccess);

                FileName = result.FileName;
            }
            else
            {
                bool saveSuccess = false;
                string fileName = FileName;
                long i = 1;
                do
                {
                    try
                    {
                        // Excel2010Export throws on an unwritable file, which triggers the
                        // numbered fallback name below.
                        Excel2010Export(Table, fileName, Table.TableName);
                        saveSuccess = true;
                    }
                    catch (Exception ex)
                    {
                        FileInfo file = new FileInfo(FileName);
                        bool nameIsTaken = System.IO.File.Exists(fileName) || Directory.Exists(fileName);
                        fileName = Path.Combine(file.DirectoryName, Path.GetFileNameWithoutExtension(file.Name) + " (" + Convert.ToString(i += 1) + ")" + file.Extension);
                        if (!nameIsTaken || i == System.Int64.MaxValue - 1)
                        {
                            MessageBox.Show("Es konnte keine temporäre Datei erzeugt werden. Bitte bereinigen Sie den Speicherort:\r\n\r\n" + file.DirectoryName + "\r\n\r\n" + ex.Message, "Speichern gescheitert.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                    }
                } while (!saveSuccess);

                // A fallback name replaces FileName, so the file opened below is the one written.
                FileName = fileName;
            }

            if (OpenAfterSave)
            {
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo(FileName);
                info.ErrorDialog = true;
                info.UseShellExecute = true;
                try
                {
                    System.Diagnostics.Process.Start(info);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Beim Öffnen ist folgender Fehler aufgetreten:\r\n\r\n" + ex.Message, "Fehler beim Öffnen", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return true;
        }



        [Obsolete("Bitte benutzen sie die TORVIRIA.External.File.Reader.Excel.ExcelToDataTable")]
        public static DataTable ExcelToDataTable(string _FileName, int _SheetIndex = 0)
        {
            // Forwards by sheet index; the default 0 is passed unchanged to the reader.
            return TORVIRIA.External.File.Reader.Excel.ExcelToDataTable(_FileName,_SheetIndex);
        }


        [Obsolete("Bitte benutzen sie die TORVIRIA.External.File.Reader.Excel.ExcelToDataTable")]
        public static DataTable ExcelToDataTable(string _FileName, string _SheetName)
        {
            return TORVIRIA.External.File.Reader.Excel.ExcelToDataTable(_FileName, _SheetName);
        }


        /// <summary>
        /// Wird verwendet, um eine Koordinate in Excel 2010 auszulesen
        /// </summary>
        public class ExcelPoint
        {
            string koordinateStr;

            /// <summary>
            /// Spaltenbezeichnung (z.B. D)
            /// </summary>
            public string ColStr { get; internal set; }
            /// <summary>
            /// Zeilennummer (z.B. 5)
            /// </summary>
            public string RowStr { get; internal set; }
            /// <summary>
            /// SpaltenNummer (z.B. D = 3)
            /// </summary>
            public int ColIndex { get; internal set; }
            /// <summary>
            /// Zeilennummer (z.B. 5 = 4)
            /// </summary>
            public int RowIndex { get; internal set; }

            public string ToString()
            {
                return $"ExcelKoordinate: {koordinateStr}; ColIndex: {ColIndex}; RowIndex: {RowIndex}";
            }

            /// <summary>
            /// Wird verwendet, um eine Koordinate in Excel 2010 auszulesen
            /// </summary>
            /// <param name="Koordinate">Koordinate in der Form B6 (B entspricht Spalte, 6 ensprechend Zeile)</param>
            public ExcelPoint(string Koordinate)
            {
                koordinateStr = Koordinate;

                int RowSplitIndex = 0;

                // RowSplitIndex is the position of the first digit. With no digit it stays 0, the
                // column part is empty and int.Parse of the whole string throws.
                for (int i = 0; i + 1 <= Koordinate.Length; i++) if ("0123456789".Contains(Koordinate[i])) { RowSplitIndex = i; break; }

                ColStr = Koordinate.Substring(0, RowSplitIndex);
                RowStr = Koordinate.Substring(RowSplitIndex, Koordinate.Length - RowSplitIndex);

                // Letters map to a one-based number that is then made zero-based. Example: "D6"
                // gives ColIndex 3 and RowIndex 5.
                ColIndex = FromExcelColNameToInt(ColStr) - 1;
                // A row of 0 gives RowIndex -1, which fails later when the row is looked up.
                RowIndex = int.Parse(RowStr) - 1;

            }

            /// <summary>
            /// Wird verwendet, um eine beliebige Koordinate einer Excel-Tabelle auszulesen
            /// </summary>
            /// <param name="str">Column-Name (z.B. A, C, OA, OAOK)</param>
            /// <returns></returns>
            private static int FromExcelColNameToInt(string str)
            {
                // Upper-casing makes "b6" and "B6" equal.
                str = str.ToUpper();

                int sum = 0;
                for (int i = str.Length; i > 0; i--)
                {
                    // Base-26 with A=1 and no zero digit. Example: "AB" = 1*26 + 2 = 28.
                    // Characters other than letters are not rejected and give wrong numbers.
                    sum += (int)((str[str.Length - i] - 64) * Math.Pow(26, i - 1));
                }
                return sum;
            }
        }

        /// <summary>
        /// Liste mit Excel Koordinaten-Objekten, welche die Koordinate sowie auch einen Identifier enthalten
        /// </summary>
        public class CoordinateList : System.Collections.Generic.List<CoordinateItem>
        {
            /// <summary>
            /// Fügt ein neues Objekt mit Koordinate und Identifier hinzu
            /// </summary>
            /// <param name="koordinate">Formatstring der Cell (zB. D4 oder AGD12)</param>
            /// <param name="identifier">Name der Zelle, beliebig einsetzbar (zB. Name oder "Benutzername")</param>
            public void Add(string koordinate, object identifier)
            {
                this.Add(new CoordinateItem() { Koordinate =
                    koordinate, Identifier = identifier });
            }
        }

        /// <summary>
        /// Koordinaten- und Identifier-Objekt welches für die CoordinateList benötigt wird
        /// </summary>
        public class CoordinateItem
        {
            /// <summary>
            /// Formatstring der Cell (zB. D4 oder AGD12)
            /// </summary>
            public string Koordinate;
            /// <summary>
            /// Name der Zelle, beliebig einsetzbar (zB. Name oder "Benutzername")
            /// </summary>
            public object Identifier;
        }

        /// <summary>
        /// Rückgabe-Element der Funktion GetExcel2010Values()
        /// </summary>
        public class ResultItem
        {
            /// <summary>
            /// Entspricht dem selben der im CoordinateItem übergeben wurde
            /// </summary>
            public object Identifier;
            /// <summary>
            /// Der Wert der in Excel gespeichert ist
            /// </summary>
            public object Value;

            /// <summary>
            /// The parsed coordinate is kept public so GetExcel2010Values can look up the cell
            /// after construction.
            /// </summary>
            public ExcelPoint _point;

            /// <summary>
            /// Rückgabe-Element der Funktion GetExcel2010Values()
            /// </summary>
            /// <param name="item">CoordinateItem</param>
            public ResultItem(CoordinateItem item)
            {
                this.Identifier = item.Identifier;

                // Parses at construction, so a bad coordinate throws while the results list is
                // being built.
                this._point = new ExcelPoint(item.Koordinate);
            }
        }


    }
}
