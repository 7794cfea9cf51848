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
        private const string SpreadsheetNamespace = "urn:schemas-microsoft-com:office:spreadsheet";

        public enum CellStyle { General, ShortDate }

        private XmlWriter Writer;

        public ExcelXml(string FileName)
        {
            Writer = XmlWriter.Create(FileName, new XmlWriterSettings() { Indent = true, Encoding = new UTF8Encoding(false) });
        }

        public void WriteStartDocument()
        {
            Writer.WriteStartDocument();
            Writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
            Writer.WriteStartElement("Workbook", SpreadsheetNamespace);
            Writer.WriteAttributeString("xmlns", "ss", null, SpreadsheetNamespace);
            Writer.WriteStartElement("Styles", SpreadsheetNamespace);
            foreach (CellStyle Style in Enum.GetValues(typeof(CellStyle)))
            {
                Writer.WriteStartElement("Style", SpreadsheetNamespace);
                Writer.WriteAttributeString("ID", SpreadsheetNamespace, Style.ToString());
                Writer.WriteStartElement("NumberFormat", SpreadsheetNamespace);
                Writer.WriteAttributeString("Format", SpreadsheetNamespace, Style == CellStyle.ShortDate ? "Short Date" : "General");
                Writer.WriteEndElement();
                Writer.WriteEndElement();
            }
            Writer.WriteEndElement();
        }

        /// <summary>
        /// Excel allows at most 31 characters in a sheet name.
        /// </summary>
        public void WriteStartWorksheet(string Name)
        {
            Writer.WriteStartElement("Worksheet", SpreadsheetNamespace);
            Writer.WriteAttributeString("Name", SpreadsheetNamespace, Name.Length > 31 ? Name.Substring(0, 31) : Name);
            Writer.WriteStartElement("Table", SpreadsheetNamespace);
        }

        public void WriteStartRow()
        {
            Writer.WriteStartElement("Row", SpreadsheetNamespace);
        }

        public void WriteExcelStyledCell(string Value, CellStyle Style)
        {
            WriteCell("String", Value, Style);
        }

        /// <summary>
        /// Numbers, dates and booleans are written as such, everything else as text.
        /// </summary>
        public void WriteExcelAutoStyledCell(object Value)
        {
            switch (Convert.GetTypeCode(Value))
            {
                case TypeCode.Byte: case TypeCode.SByte: case TypeCode.Int16: case TypeCode.UInt16:
                case TypeCode.Int32: case TypeCode.UInt32: case TypeCode.Int64: case TypeCode.UInt64:
                case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
                    WriteCell("Number", Convert.ToString(Value, CultureInfo.InvariantCulture), CellStyle.General);
                    break;
                case TypeCode.DateTime:
                    WriteCell("DateTime", ((DateTime)Value).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture), CellStyle.ShortDate);
                    break;
                case TypeCode.Boolean:
                    WriteCell("Boolean", (bool)Value ? "1" : "0", CellStyle.General);
                    break;
                default:
                    WriteCell("String", Convert.ToString(Value), CellStyle.General);
                    break;
            }
        }

        private void WriteCell(string Type, string Value, CellStyle Style)
        {
            Writer.WriteStartElement("Cell", SpreadsheetNamespace);
            Writer.WriteAttributeString("StyleID", SpreadsheetNamespace, Style.ToString());
            Writer.WriteStartElement("Data", SpreadsheetNamespace);
            Writer.WriteAttributeString("Type", SpreadsheetNamespace, Type);
            Writer.WriteString(Value);
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }

        public void WriteEndRow()
        {
            Writer.WriteEndElement();
        }

        public void WriteEndWorksheet()
        {
            Writer.WriteEndElement();
            Writer.WriteEndElement();
        }

        public void WriteEndDocument()
        {
            Writer.WriteEndDocument();
        }

        public void Close()
        {
            Writer.Close();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
