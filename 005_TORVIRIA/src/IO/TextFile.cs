using System;
using System.Collections.Generic;
using System.IO;
using System.Data;

namespace TORVIRIA.IO
{
    public static class TextFile
    {
        /// <summary>
        /// Reads a textfile and returns the content as a list of strings
        /// </summary>
        /// <param name="FileName">Path + Filename and extension of the textfile</param>
        /// <returns>Content of the textfile as a list of strings</returns>
        public static List<string> ReadFile(string FileName)
        {
            List<string> Content = new List<string>();
            // Uses the system ANSI code page unless a byte-order mark names another encoding,
            // because BOM detection is on.
            using (StreamReader StreamReaderObj= new StreamReader(System.IO.File.OpenRead(FileName), System.Text.Encoding.Default, true))
            {
                string RawLine;

                while ((RawLine = StreamReaderObj.ReadLine()) != null)
                {
                    Content.Add(RawLine);
                }
            }
            return Content;
        }

        /// <summary>
        /// Reads a textfile and returns the content as a string.
        /// </summary>
        /// <param name="FileName">Path + Filename and extension of the textfile</param>
        /// <returns>Returns the content of the textfile as string</returns>
        public static string ReadFileToString(string FileName)
        {
            string Content = string.Empty;
            // Every line, including the last, ends in CRLF whatever the file used. An empty file
            // gives an empty string.
            using (StreamReader StreamReaderObj = new StreamReader(System.IO.File.OpenRead(FileName), System.Text.Encoding.Default, true))
            {
                string RawLine;

                while ((RawLine = StreamReaderObj.ReadLine()) != null)
                {
                    Content += RawLine + "\r\n";
                }
            }
            return Content;
        }

        /// <summary>
        /// Converts a textfile to a datatabel with a given decoder.<para/>
        /// The decoder must have following columns:<para/>
        /// - FieldName, which will be the the columnname of the returned data<para/>
        /// - Type, which will be used for the columntype<para/>
        /// - StartIndex (zero based), which is the first char of the text field to take<para/>
        /// - EndIndex, which is the last char of the text field to take<para/>
        /// </summary>
        /// <param name="FileName">Path + Filename and extension of the textfile</param>
        /// <param name="DecoderTable">Datatable which defines the field by position in a text row</param>
        /// <returns>Datatable with the decoded fields of all complete lines</returns>
        public static DataTable FileToTable(string FileName, DataTable DecoderTable)
        {
            DataTable Buffer = new DataTable();
            List<string> RawData = ReadFile(FileName);

            // creating columns 
            foreach (DataRow Row in DecoderTable.Rows)
            {
                // Type names are resolved with Type.GetType, so they must be full names such as
                // "System.String".
                Buffer.Columns.Add(Row["FieldName"].ToString(), Type.GetType( Row["Type"].ToString() ) );
            }

            // read content
            foreach (string RawLine in RawData)
            {
                // Values are placed by the index of their decoder row, which matches the order the
                // columns were created in.
                object[] RowContent = new object[DecoderTable.Rows.Count];
                bool FoundEmptyRow = false;

                foreach (DataRow Row in DecoderTable.Rows)
                {
                    // StartIndex and EndIndex must be stored as int because they are unboxed. A
                    // line must reach every field's EndIndex: one short field drops the whole
                    // line. For example, EndIndex 9 needs at least 10 characters.
                    if (RawLine.Length >= (int)Row["EndIndex"] + 1)
                    {
                        // EndIndex is inclusive, so StartIndex 3 and EndIndex 7 take 5 characters.
                        // The trimmed text is converted to the column type when the row is added.
                        RowContent[Row.Table.Rows.IndexOf(Row)] = RawLine.Substring((int)Row["StartIndex"], (int)Row["EndIndex"] - (int)Row["StartIndex"] + 1).Trim();
                    }
                    else
                    {
                        FoundEmptyRow = true;
                    }
                }
                if(! FoundEmptyRow)
                {
                    Buffer.Rows.Add(RowContent);
                }
            }

            return Buffer;
        }
    }
}
