/*
 * Writes an Excel 2003 XML spreadsheet as one forward-only stream through a single XmlWriter. The
 * caller opens the document, then worksheets, rows and cells, and closes each level with the
 * matching end call, because every end method just closes whatever element is innermost.
 * WriteStartDocument emits the Workbook root and one Style per CellStyle value, and cells later
 * reference those styles by enum name. Both public cell methods pick an ss:Type and style and
 * funnel into WriteCell, and Dispose closes the writer so the file is flushed and released.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace TORVIRIA.External.File.Writer
{
    /// <summary>
    /// Schreibt eine Excel-XML-Tabelle (XML-Kalkulationstabelle 2003), die Excel direkt öffnet.
    /// </summary>
    public class ExcelXml : IDisposable
    {
        /// <summary>
        /// Elements use this URI as their default namespace and attributes bind it to the ss
        /// prefix, so both resolve to the same spreadsheet schema.
        /// </summary>
        private const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

        /// <summary>
        /// Each value becomes a Style whose ss:ID is the value's name, and WriteCell refers to it
        /// by that same name; a new value would get the General number format unless
        /// WriteStartDocument handles it.
        /// </summary>
        public enum CellStyle { General, ShortDate }

        private XmlWriter Writer;

        public ExcelXml(string FileName)
        {
            // UTF8Encoding(false) writes no byte order mark and Indent only adds whitespace; the
            // file is created here, so constructing an instance replaces an existing file of that
            // name.
            Writer = XmlWriter.Create(FileName, new XmlWriterSettings() { Indent = true, Encoding = new UTF8Encoding(false) });
        }

        /// <summary>
        /// Elements go without prefix into the spreadsheet namespace, attributes with the ss prefix,
        /// as Excel writes them.
        /// </summary>
        private void WriteStartElement(string Name)
        {
            // An empty prefix with the namespace makes the writer declare it as default on
            // Workbook and leave it implied on every nested element.
            Writer.WriteStartElement(string.Empty, Name, SpreadsheetNamespace);
        }

        public void WriteStartDocument()
        {
            Writer.WriteStartDocument();
            Writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
            WriteStartElement("Workbook");
            // Declaring the ss prefix once on the root lets every later ss: attribute reuse it
            // instead of redeclaring it per element.
            Writer.WriteAttributeString("xmlns", "ss", null, SpreadsheetNamespace);
            WriteStartElement("Styles");
            // Enum.GetValues yields General then ShortDate, so two Style elements are written in
            // that order.
            foreach (CellStyle Style in Enum.GetValues(typeof(CellStyle)))
            {
                WriteStartElement("Style");
                Writer.WriteAttributeString("ss", "ID", SpreadsheetNamespace, Style.ToString());
                WriteStartElement("NumberFormat");
                Writer.WriteAttributeString("ss", "Format", SpreadsheetNamespace, Style == CellStyle.ShortDate ? "Short Date" : "General");
                Writer.WriteEndElement();
                Writer.WriteEndElement();
            }
            // This closes only Styles; Workbook stays open until WriteEndDocument.
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Excel allows at most 31 characters in a sheet name.
        /// </summary>
        public void WriteStartWorksheet(string Name)
        {
            WriteStartElement("Worksheet");
            // Longer names are cut to their first 31 characters, so a 40-character name keeps 31;
            // a null Name throws here.
            Writer.WriteAttributeString("ss", "Name", SpreadsheetNamespace, Name.Length > 31 ? Name.Substring(0, 31) : Name);
            // Table is left open for rows, and WriteEndWorksheet later closes Table and Worksheet
            // together.
            WriteStartElement("Table");
        }

        public void WriteStartRow()
        {
            WriteStartElement("Row");
        }

        /// <summary>
        /// The type is always String, so the value stays text whatever it looks like; the style
        /// only sets the number format.
        /// </summary>
        public void WriteExcelStyledCell(string Value, CellStyle Style)
        {
            WriteCell("String", Value, Style);
        }

        /// <summary>
        /// Numbers, dates and booleans are written as such, everything else as text.
        /// </summary>
        public void WriteExcelAutoStyledCell(object Value)
        {
            // Convert.GetTypeCode gives Empty for null and DBNull for DBNull.Value, so both fall
            // to the default branch and become empty text.
            switch (Convert.GetTypeCode(Value))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    // The invariant culture keeps a period as decimal separator, so 2.5 is written
                    // as "2.5" whatever the current culture is.
                    WriteCell("Number", Convert.ToString(Value, CultureInfo.InvariantCulture), CellStyle.General);
                    break;
                case TypeCode.DateTime:
                    // The fixed format carries milliseconds and no time zone, so midnight is
                    // written with T00:00:00.000; the ShortDate style makes Excel show it as a
                    // date.
                    WriteCell("DateTime", ((DateTime)Value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture), CellStyle.ShortDate);
                    break;
                case TypeCode.Boolean:
                    // Booleans are written as 1 and 0, not as true and false.
                    WriteCell("Boolean", (bool)Value ? "1" : "0", CellStyle.General);
                    break;
                default:
                    // Strings, chars and any other object use the current culture here, unlike the
                    // invariant culture used for numbers.
                    WriteCell("String", Convert.ToString(Value), CellStyle.General);
                    break;
            }
        }

        /// <summary>
        /// Produces a Cell with ss:StyleID around a Data element with ss:Type; WriteString escapes
        /// markup characters in the value.
        /// </summary>
        private void WriteCell(string Type, string Value, CellStyle Style)
        {
            WriteStartElement("Cell");
            Writer.WriteAttributeString("ss", "StyleID", SpreadsheetNamespace, Style.ToString());
            WriteStartElement("Data");
            Writer.WriteAttributeString("ss", "Type", SpreadsheetNamespace, Type);
            Writer.WriteString(Value);
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }

        public void WriteEndRow()
        {
            // Only correct when a Row is the innermost open element, i.e. after all of its cells
            // were written.
            Writer.WriteEndElement();
        }

        public void WriteEndWorksheet()
        {
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }

        public void WriteEndDocument()
        {
            // WriteEndDocument closes every element still open, Workbook included.
            Writer.WriteEndDocument();
        }

        public void Close()
        {
            Writer.Close();
        }

        public void Dispose()
        {
            // Delegating to Close lets a using block release the file.
            Close();
        }
    }
}
