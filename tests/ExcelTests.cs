/*
 * Round-trip tests for the Excel writers and readers. Each test writes the two-row sample table
 * into a temporary folder unique to its class instance, then reads it back with the reader or
 * inspects it with the Open XML SDK or LINQ to XML. They fix the text form in which numbers, dates
 * and empty cells come back, the sheet and file names the writers choose, cell lookup by
 * coordinate, and the message for a missing sheet.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TORVIRIA.External.File.Writer;
using Excel = TORVIRIA.External.File.Writer.Excel;
using File = System.IO.File;
using Xunit;
using Reader = TORVIRIA.External.File.Reader.Excel;

namespace Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// The Guid in "N" format adds 32 hex digits without hyphens, so every instance, and under
        /// xUnit every test, gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ExcelTests" + Guid.NewGuid().ToString("N"));

        public ExcelTests()
        {
            Directory.CreateDirectory(folder);
        }

        private static DataTable Sample()
        {
            var table = new DataTable("Kunden");
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Anzahl", typeof(int));
            table.Columns.Add("Datum", typeof(DateTime));
            table.Rows.Add("Meier", 42, new DateTime(2026, 12, 14));
            // A row of DBNull values checks how each writer and reader treats empty cells.
            table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value);
            return table;
        }

        [Fact]
        public void SaveToFileWritesAnXlsxThatReadsBack()
        {
            string file = Path.Combine(folder, "Kunden.xlsx");

            Assert.True(TORVIRIA.Data.Excel.SaveToFile(Sample(), false, file));
            DataTable read = Reader.ExcelToDataTable(file);

            // Read without a sheet name, the header comes back as the first row and every value as
            // text.
            Assert.Equal(new object[] { "Name", "Anzahl", "Datum" }, read.Rows[0].ItemArray);
            // The int reads back as "42" and the date as its OLE Automation serial number
            // formatted as text in the current culture.
            Assert.Equal(new object[] { "Meier", "42", new DateTime(2026, 12, 14).ToOADate().ToString() }, read.Rows[1].ItemArray);
            // Empty cells read back as empty strings, not as DBNull.
            Assert.Equal(new object[] { "", "", "" }, read.Rows[2].ItemArray);
        }
        [Fact]
        public void TemplateAndXlsWritersReadBackTheSameWay()
        {
            string template = Path.Combine(folder, "Vorlage.xltx");
            string xls = Path.Combine(folder, "Alt.xls");

            // With a .xltx path the writer produces a template document and keeps the path as
            // given, with no ".xlsx" appended.
            Excel.DataTableToXLSXWithType(Sample(), template, "Kunden", true, true);
            Excel.DataTabletoXLSStream(Sample(), xls, "Kunden");

            Assert.False(File.Exists(template + ".xlsx"));
            using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(template, false))
            {
                Assert.Equal(DocumentFormat.OpenXml.SpreadsheetDocumentType.Template, document.DocumentType);
                Assert.Equal("Kunden", document.WorkbookPart.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>().Single().Name.Value);
                // The three headers enter the shared string table before the first row's text
                // value.
                Assert.Equal(new[] { "Name", "Anzahl", "Datum", "Meier" }, document.WorkbookPart.SharedStringTablePart.SharedStringTable.Select(item => item.InnerText).Take(4));
            }

            // Read by sheet name, the xls file's first row becomes the column names.
            DataTable old = Reader.ExcelToDataTable(xls, "Kunden");
            Assert.Equal(new[] { "Name", "Anzahl", "Datum" }, old.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // In the xls file the date reads back as a short date string in the current culture.
            Assert.Equal(new object[] { "Meier", "42", new DateTime(2026, 12, 14).ToShortDateString() }, old.Rows[0].ItemArray);
            // The all-empty row is kept, so two data rows remain.
            Assert.Equal(2, old.Rows.Count);

            string unnamed = Path.Combine(folder, "Ohne.xls");
            DataTable table = Sample();
            table.TableName = "";
            // A table without a name is written to a sheet named Blatt1, which the read by that
            // name confirms.
            Excel.DataTabletoXLSStream(table, unnamed);
            Assert.Equal(2, Reader.ExcelToDataTable(unnamed, "Blatt1").Rows.Count);
        }

        [Fact]
        public void ExcelXmlWritesASpreadsheetWithHeaderAndOneRowPerDataRow()
        {
            string file = Path.Combine(folder, "Kunden.xml");
            DataTable table = Sample();
            // The calls follow the nesting the writer needs: document, worksheet, rows with their
            // cells, end of worksheet, end of document.
            using (var writer = new ExcelXml(file))
            {
                writer.WriteStartDocument();
                writer.WriteStartWorksheet("Kunden");
                writer.WriteStartRow();
                foreach (DataColumn column in table.Columns)
                    writer.WriteExcelStyledCell(column.Caption, ExcelXml.CellStyle.General);
                writer.WriteEndRow();
                foreach (DataRow row in table.Rows)
                {
                    writer.WriteStartRow();
                    foreach (object item in row.ItemArray)
                        writer.WriteExcelAutoStyledCell(item is DBNull ? "" : item);
                    writer.WriteEndRow();
                }
                writer.WriteEndWorksheet();
                writer.WriteEndDocument();
                writer.Close();
            }

            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            // The elements sit in the spreadsheet namespace as default, so every lookup must
            // qualify its name with ss.
            var sheet = XDocument.Load(file).Root.Element(ss + "Worksheet");
            var rows = sheet.Element(ss + "Table").Elements(ss + "Row").ToList();
            Assert.Equal("Kunden", (string)sheet.Attribute(ss + "Name"));
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "Name", "Anzahl", "Datum" }, rows[0].Elements().Select(c => c.Element(ss + "Data").Value));
            var data = rows[1].Elements().Select(c => c.Element(ss + "Data")).ToList();
            Assert.Equal(new[] { "String", "Number", "DateTime" }, data.Select(d => (string)d.Attribute(ss + "Type")));
            // The int is written as "42" and the date in the writer's fixed format with
            // milliseconds.
            Assert.Equal(new[] { "Meier", "42", "2026-12-14T00:00:00.000" }, data.Select(d => d.Value));
        }

        [Fact]
        public void CellsAreReadByCoordinate()
        {
            var table = new DataTable("Werte");
            table.Columns.Add("A");
            table.Columns.Add("B");
            for (int i = 1; i <= 6; i++) table.Rows.Add("a" + i, "b" + i);
            string file = Path.Combine(folder, "Werte.xlsx");
            Excel.DataTableToXLSXWithType(table, file, "Werte", true, true);
            // Each coordinate pairs a cell reference with an identifier of any type; "a2" is
            // deliberately lower case.
            var coordinates = new TORVIRIA.Data.Excel.CoordinateList { { "B6", "Zelle" }, { "a2", 2 } };

            var values = TORVIRIA.Data.Excel.GetExcel2010Values(file, "Werte", coordinates);

            // Row 1 of the sheet holds the header, so B6 gives the fifth data row's "b5" and a2
            // gives "a1"; lower case resolves like upper case and results keep the list order.
            Assert.Equal(new object[] { "b5", "a1" }, values.Select(v => v.Value));
            Assert.Equal(new object[] { "Zelle", 2 }, values.Select(v => v.Identifier));
            Assert.Equal(new object[] { "b5", "B" }, TORVIRIA.Data.Excel.ReadExcel2010Values(file, "Werte", "B6", "B1"));
        }

        [Fact]
        public void SaveToFileFallsBackToANumberedNameAndWritesThatFile()
        {
            string blocked = Path.Combine(folder, "Bericht.xlsx");
            // A directory at the target path blocks writing that exact file and forces the
            // numbered fallback.
            Directory.CreateDirectory(blocked);

            Assert.True(TORVIRIA.Data.Excel.SaveToFileExt(Sample(), false, blocked));
            Assert.True(TORVIRIA.Data.Excel.SaveToFile(Sample(), false, blocked));

            string written = Path.Combine(folder, "Bericht (2).xlsx");
            Assert.Equal("Meier", Reader.ExcelToDataTable(written).Rows[1][0]);
            // After both calls the data is in "Bericht (2).xlsx" and no "(3)" exists, so numbering
            // starts at 2 and does not climb on a repeat.
            Assert.False(File.Exists(Path.Combine(folder, "Bericht (3).xlsx")));
        }

        [Fact]
        public void MissingSheetIsReportedByName()
        {
            string xlsx = Path.Combine(folder, "Kunden.xlsx");
            string xls = Path.Combine(folder, "Kunden.xls");
            Excel.DataTableToXLSXWithType(Sample(), xlsx, "Kunden", true, true);
            Excel.DataTabletoXLSStream(Sample(), xls, "Kunden");

            // Both readers throw a plain Exception with the same German message quoting the
            // missing sheet name.
            Assert.Equal("Blattname \"Umsatz\" wurde nicht gefunden.", Assert.Throws<Exception>(() => Reader.ExcelToDataTable(xlsx, "Umsatz")).Message);
            Assert.Equal("Blattname \"Umsatz\" wurde nicht gefunden.", Assert.Throws<Exception>(() => Reader.ExcelToDataTable(xls, "Umsatz")).Message);
            // A missing file is also reported as not found.
            Assert.Contains("wurde nicht gefunden", Assert.Throws<Exception>(() => Reader.ExcelToDataTable(Path.Combine(folder, "fehlt.xlsx"))).Message);
        }
    }
}
