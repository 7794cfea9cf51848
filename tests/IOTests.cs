/*
 * Tests for the TORVIRIA.IO helpers, each working on files in a temporary folder unique to the
 * test instance. They cover line and fixed-width reading from text files, XML serialization to
 * text and files, Base64 and compression helpers, file name cleaning, RTF table output checked
 * through a RichTextBox, rewriting a configuration file from a separate AppDomain, and conversions
 * between print page units.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using TORVIRIA.IO;
using Xunit;
using File = System.IO.File;

namespace Tests
{
    public class IOTests
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "IOTests" + Guid.NewGuid().ToString("N"));

        public IOTests()
        {
            Directory.CreateDirectory(folder);
        }

        private string Write(string name, string content)
        {
            string file = Path.Combine(folder, name);
            // A UTF-8 byte order mark is written, so the readers must skip it and still decode ä.
            File.WriteAllText(file, content, new UTF8Encoding(true));
            return file;
        }

        [Fact]
        public void TextFileReadsLinesAndTextWithCrLf()
        {
            string file = Write("lines.txt", "Zeile ä\nZeile 2\n");

            // Lines come back without their terminators and with no empty entry after the final
            // newline.
            Assert.Equal(new List<string> { "Zeile ä", "Zeile 2" }, TextFile.ReadFile(file));
            // ReadFileToString rejoins lines with CRLF, after the last one too, so LF input comes
            // back as CRLF.
            Assert.Equal("Zeile ä\r\nZeile 2\r\n", TextFile.ReadFileToString(file));
        }

        [Fact]
        public void FileToTableCutsFixedWidthFieldsAndDropsShortLines()
        {
            string file = Write("fixed.txt", "Meier     0042\nKurz\nSchulz    0007\n");
            var decoder = new DataTable();
            decoder.Columns.Add("FieldName");
            decoder.Columns.Add("Type");
            decoder.Columns.Add("StartIndex", typeof(int));
            decoder.Columns.Add("EndIndex", typeof(int));
            // Indexes are inclusive: 0 to 9 cuts ten characters, the name padded with spaces and
            // then trimmed, and 10 to 13 cuts "0042", converted by the Type name to the Int32 42.
            decoder.Rows.Add("Name", "System.String", 0, 9);
            decoder.Rows.Add("Nummer", "System.Int32", 10, 13);

            DataTable table = TextFile.FileToTable(file, decoder);

            // The short line cannot hold the last field, so it is dropped and two rows remain.
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("Meier", table.Rows[0]["Name"]);
            Assert.Equal(42, table.Rows[0]["Nummer"]);
            Assert.Equal("Schulz", table.Rows[1]["Name"]);
        }

        /// <summary>
        /// Public, with a parameterless constructor and public settable properties, as
        /// XmlSerializer needs.
        /// </summary>
        public class Setting
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void XmlSerializesToTextAndFileAndBack()
        {
            string file = Path.Combine(folder, "setting.xml");

            // SerializeObject both writes the file and returns the XML text.
            string xml = Xml.SerializeObject(new Setting { Name = "Drucker", Count = 3 }, file);

            Assert.Equal(3, Xml.SerializeFromString<Setting>(xml).Count);
            Assert.Equal("Drucker", Xml.SerializeFromFile<Setting>(file).Name);
            // A missing file gives the supplied default, and without a default gives null.
            Assert.Equal("Standard", Xml.SerializeFromFile(Path.Combine(folder, "missing.xml"), new Setting { Name = "Standard" }).Name);
            Assert.Null(Xml.SerializeFromFile<Setting>(Path.Combine(folder, "missing.xml")));
            // Malformed text surfaces as an InvalidOperationException or a subclass of it.
            Assert.ThrowsAny<InvalidOperationException>(() => Xml.SerializeFromString<Setting>("<kein"));
        }

        [Fact]
        public void FileCompressesBase64AndWritesFilesIntoNewFolders()
        {
            string original = Convert.ToBase64String(Encoding.UTF8.GetBytes(new string('x', 5000) + "Ende"));
            string compressed = TORVIRIA.IO.File.CompressString(original);
            // Five thousand repeated characters compress so well that the result must be under a
            // tenth of the Base64 length.
            Assert.True(compressed.Length < original.Length / 10);
            Assert.Equal(original, TORVIRIA.IO.File.DecompressString(compressed));

            string target = Path.Combine(folder, "neu", "daten.bin");
            // The folder "neu" does not exist yet; FromBase64String creates it before writing.
            TORVIRIA.IO.File.FromBase64String(target, Convert.ToBase64String(new byte[] { 1, 2, 3 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(target));
            // The bytes 1, 2 and 3 fill exactly one Base64 group, "AQID".
            Assert.Equal("AQID", TORVIRIA.IO.File.ToBase64String(target));

            // Letters, including Ä, and the period survive; the space, the four digits and the
            // question mark each become one underscore, six in all.
            Assert.Equal("Bericht______.xls", TORVIRIA.IO.File.GetCleanStr("Bericht 2024?.xls"));
            Assert.Equal("Ä_b__c", TORVIRIA.IO.File.GetCleanStr("Ä b/:c"));
        }

        [Fact]
        public void StreamHelperGivesAStreamAtItsStart()
        {
            // The stream is positioned at its start, so ReadToEnd returns the whole text.
            using (var reader = new StreamReader(StreamHelper.GenerateFromString("Hallo Strom")))
                Assert.Equal("Hallo Strom", reader.ReadToEnd());
        }

        [Fact]
        public void MultiSortedListCastsOnRead()
        {
            // The initializer calls Add per pair and keys are kept sorted, so "a" comes first.
            var list = new MultiSortedList { { "b", 2 }, { "a", "eins" } };

            Assert.Equal(2, list.GetValue<int>("b"));
            Assert.Equal("a", list.Keys[0]);
            // GetValue casts rather than converts, so reading the string value as int throws
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => list.GetValue<int>("a"));
        }

        [Fact]
        public void RtfTableHasABoldHeaderAndOneTableRowPerDataRowWithItsText()
        {
            var table = new DataTable();
            table.Columns.Add("Name");
            table.Columns.Add("Ort");
            table.Rows.Add("Meier", DBNull.Value);
            // Backslashes and braces must be escaped in RTF, and the DBNull above must render as
            // an empty cell.
            table.Rows.Add("C:\\temp\\new", "{x}");

            string rtf = Rtf.ConvertTableToRtf(table);
            string text;
            using (var box = new System.Windows.Forms.RichTextBox { Rtf = rtf })
                text = box.Text;

            Assert.StartsWith("{\\rtf1", rtf);
            Assert.EndsWith("}", rtf);
            // In C# "\b" is the backspace character, so this checks that no raw control character
            // reached the output, not the RTF bold word.
            Assert.DoesNotContain("\b", rtf);
            // Header cells are opened with \b and data cells with \b0, so only the header is bold.
            Assert.Contains("\\intbl\\b Name\\cell", rtf);
            Assert.Contains("\\intbl\\b0 Meier\\cell", rtf);
            Assert.Contains("\\intbl\\b0 \\cell", rtf);
            // Three rows, a header and two data rows, each declaring two cell boundaries, give 3
            // \row and 6 \cellx.
            Assert.Equal(3, rtf.Split(new[] { "\\row" }, StringSplitOptions.None).Length - 1);
            Assert.Equal(6, rtf.Split(new[] { "\\cellx" }, StringSplitOptions.None).Length - 1);
            Assert.Contains("\\cellx1700", rtf);
            foreach (string cell in new[] { "Name", "Ort", "Meier", "C:\\temp\\new", "{x}" })
                Assert.Contains(cell, text);
        }

        [Fact]
        public void SettingsWriterChangesTheRunningProgramsConfigurationFile()
        {
            string config = Write("Tool.exe.config",
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><applicationSettings><Tool.Properties.Settings>" +
                "<setting name=\"Server\" serializeAs=\"String\"><value>alt</value></setting>" +
                "<setting name=\"Leer\" serializeAs=\"String\"><value /></setting>" +
                "</Tool.Properties.Settings></applicationSettings></configuration>");
            // The new domain's ConfigurationFile points at the temporary file, so SettingsWriter
            // running there treats it as the program's own configuration.
            var domain = AppDomain.CreateDomain("Tool.exe", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // The lambdas capture no locals, so they can run inside the other domain; each
                // change uses a fresh SettingsWriter.
                domain.DoCallBack(() => new SettingsWriter()["Server"] = "neu");
                // A self-closing value element must also receive the new text.
                domain.DoCallBack(() => new SettingsWriter()["Leer"] = "voll");
            }
            finally { AppDomain.Unload(domain); }

            Assert.Contains("<value>neu</value>", File.ReadAllText(config));
            Assert.Contains("<value>voll</value>", File.ReadAllText(config));
        }

        [Fact]
        public void PrintPageLengthsConvertBetweenUnits()
        {
            var convert = new JBPrintConverter();

            // 2.54 cm is one inch, which is 96 dots at the default resolution.
            Assert.Equal(1, convert.From_cm(2.54).To_inch(), 6);
            Assert.Equal(96, convert.From_cm(2.54).To_dots(), 4);
            Assert.Equal(300, convert.From_inch(1).To_dots(300), 4);
            Assert.Equal(25.4, convert.From_dots(96).To_mm(), 4);
            // With 300 dots per inch, 300 dots are one inch, i.e. 25.4 mm.
            Assert.Equal(25.4, convert.From_dots(300, 300).To_mm(), 4);
            Assert.Equal(1.5, convert.From_mm(1500).To_m(), 10);
            // 2000 μm are 2 mm, i.e. 0.002 m.
            Assert.Equal(0.002, convert.From_μm(2000).To_m(), 10);
            Assert.Equal(250, convert.From_m(2.5).To_cm(), 10);
        }
    }
}
