/*
 * Gathers static helpers that share no state: GZip compression of Base64 payloads with a length
 * prefix, reading and writing files as Base64 text, fetching the shell icon for a file extension,
 * showing an open or save dialog, and reducing a string to a fixed set of characters.
 * CompressString and DecompressString form a pair: DecompressString expects exactly the layout
 * CompressString produces, a four-byte length followed by gzip data. Both take and return Base64
 * text rather than plain strings, so callers encode their bytes first.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using InteropIcon = System.Drawing.Icon;

namespace TORVIRIA.IO
{
    public static class File
    {
        #region " String Kompression "

        /// <summary>
        /// Decodes the Base64 input to bytes and gzips them. It then puts the uncompressed length
        /// in front as four bytes from BitConverter, in the machine's byte order, and encodes the
        /// result as Base64 again. Input that isn't valid Base64 throws FormatException from
        /// Convert.
        /// </summary>
        public static string CompressString(string text)
        {
            var buffer = Convert.FromBase64String(text);

            var msi = new MemoryStream();
            // The stream is left open (third argument true) because the compressed bytes are read
            // back from it after the GZipStream is disposed, and disposing is what writes the
            // final gzip block.
            using (var gs = new GZipStream(msi, CompressionMode.Compress, true))
            {
                gs.Write(buffer, 0, buffer.Length);
            }
            msi.Position = 0;
            var compressed = new byte[msi.Length];
            msi.Read(compressed, 0, compressed.Length);
            // Example: 1000 decoded bytes that compress to 200 give a 204-byte array whose first
            // four bytes hold 1000 and whose remaining 200 hold the gzip data.
            var temp = new byte[compressed.Length + 4];
            Buffer.BlockCopy(compressed, 0, temp, 4, compressed.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, temp, 0, 4);
            return Convert.ToBase64String(temp);
        }

        /// <summary>
        /// Reverses CompressString: reads the four-byte length prefix, decompresses the rest into
        /// an array of exactly that length and returns it as Base64.
        /// </summary>
        public static string DecompressString(string compressedText)
        {
            var buffer = Convert.FromBase64String(compressedText);

            using (var msi = new MemoryStream())
            {
                // The prefix alone decides the output size; the loop below stops when the array is
                // full or the gzip stream ends, and any bytes not filled stay zero.
                var length = BitConverter.ToInt32(buffer, 0);
                msi.Write(buffer, 4, buffer.Length - 4);

                var decompressed = new byte[length];
                // Rewinding is needed because Write left the position at the end, where the
                // GZipStream would find no data.
                msi.Position = 0;
                using (var gs = new GZipStream(msi, CompressionMode.Decompress))
                {
                    int offset = 0;
                    int read;
                    // Read may return fewer bytes than asked for, so it repeats until the array is
                    // full or Read returns 0 at the end of the data.
                    while (offset < decompressed.Length && (read = gs.Read(decompressed, offset, decompressed.Length - offset)) > 0)
                        offset += read;
                }

                return Convert.ToBase64String(decompressed);
            }
        }

        #endregion " String Kompression "

        #region "Base64 File "

        /// <summary>
        /// Reads the whole file into memory at once and returns its bytes as Base64, the
        /// counterpart of FromBase64String.
        /// </summary>
        public static string ToBase64String(string FileName)
        {
            var _File = System.IO.File.ReadAllBytes(FileName);

            return Convert.ToBase64String(_File);
        }

        public static void FromBase64String(string FileName, string Base64Content)
        {
            // The target folder is created first because WriteAllBytes fails when the directory is
            // missing; an existing file is overwritten.
            if (!Directory.Exists(Path.GetDirectoryName(FileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));

            var _FileBytes = Convert.FromBase64String(Base64Content);
            System.IO.File.WriteAllBytes(FileName, _FileBytes);
        }

        #endregion "Base64 File "

        #region "Icon to extension"

        public static ImageSource GetExtensionIcon(string Extension)
        {
            // The shell picks an icon by a file's extension, so an empty file with that extension
            // is created once in a folder under the temp path and reused on later calls.
            var DummyFileName = Path.GetTempPath() + @"TORVIRIA.IO.IconHelper\DummyFile." + Extension;

            if (!Directory.Exists(Path.GetDirectoryName(DummyFileName)))
                Directory.CreateDirectory(Path.GetDirectoryName(DummyFileName));

            if (!System.IO.File.Exists(DummyFileName))
                System.IO.File.Create(DummyFileName).Close();

            ImageSource _img = null;

            // The associated icon owns its handle, which Dispose releases.
            using (InteropIcon _InteropIcon = InteropIcon.ExtractAssociatedIcon(DummyFileName))
            {
                // The icon is copied into a WPF ImageSource, taking the 32x32 area from its
                // top-left corner.
                _img = Imaging.CreateBitmapSourceFromHIcon(_InteropIcon.Handle, new System.Windows.Int32Rect(0, 0, 32, 32), BitmapSizeOptions.FromEmptyOptions());
            }

            return _img;
        }

        #endregion "Icon to extension"

        #region "Dialog"

        /// <summary>
        /// Shows the dialog through GetFileNameResult and returns the chosen path, or an empty
        /// string when the user cancels.
        /// </summary>
        public static string GetFileName(string Erweiterung, string Filter = "Alle Dateien(*.*)|*.*", DialogType DialogTyp = DialogType.SaveFile, string Location = "")
        {
            var fnr = GetFileNameResult(Erweiterung, Filter, DialogTyp, Location);
            if (fnr.IsCanceled)
                return "";

            return fnr.FileName;
        }

        public static FileNameResult GetFileNameResult(string Erweiterung, string Filter = "Alle Dateien(*.*)|*.*", DialogType DialogTyp = DialogType.SaveFile, string Location = "")
        {
            // An empty Location falls back to the desktop folder as the starting directory.
            if (Location == "")
                Location = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            FileDialog _dlg = null;

            // Any DialogType other than OpenFile gets a save dialog.
            switch (DialogTyp)
            {
                case DialogType.OpenFile:
                    _dlg = new OpenFileDialog();
                    break;

                case DialogType.SaveFile:
                    _dlg = new SaveFileDialog();
                    break;

                default:
                    _dlg = new SaveFileDialog();
                    break;
            }

            _dlg.CustomPlaces.Clear();
            _dlg.CustomPlaces.Add(new FileDialogCustomPlace(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)));
            _dlg.CustomPlaces.Add(new FileDialogCustomPlace(Environment.GetFolderPath(Environment.SpecialFolder.Personal)));
            _dlg.CustomPlaces.Add(new FileDialogCustomPlace(Environment.GetFolderPath(Environment.SpecialFolder.Personal)));
            _dlg.CustomPlaces.Add(new FileDialogCustomPlace(Environment.GetFolderPath(Environment.SpecialFolder.MyComputer)));
            _dlg.DefaultExt = Erweiterung;
            // Existence checks are off, so the returned path may name a file or folder that
            // doesn't exist yet, and callers must handle that.
            _dlg.CheckFileExists = false;
            _dlg.AutoUpgradeEnabled = true;
            _dlg.CheckPathExists = false;
            _dlg.AddExtension = true;
            _dlg.Filter = Filter;
            _dlg.InitialDirectory = Location;

            // Save dialogs don't ask before picking an existing file, so callers decide for
            // themselves whether to overwrite.
            if (_dlg is SaveFileDialog)
                (_dlg as SaveFileDialog).OverwritePrompt = false;

            bool IsOK = true;
            // Only DialogResult.Cancel counts as canceled; every other result is reported as a
            // confirmed choice.
            if (_dlg.ShowDialog() == DialogResult.Cancel)
                IsOK = false;

            // FilterIndex is one-based, so the first filter entry reports 1.
            return new FileNameResult(_dlg.FileName, _dlg.FilterIndex, !IsOK);
        }

        /// <summary>
        /// Read-only result of GetFileNameResult: the chosen path, the selected filter index and
        /// whether the dialog was canceled.
        /// </summary>
        public class FileNameResult
        {
            private string _fileName;
            private int _index;
            private bool _isCanceled;

            #region "ctor"

            public FileNameResult(string _FileName, int _Index, bool _IsCanceled)
            {
                _fileName = _FileName;
                _index = _Index;
                _isCanceled = _IsCanceled;
            }

            #endregion "ctor"

            #region "Props"

            public virtual string FileName
            {
                get { return _fileName; }
            }

            public virtual int SelectedIndex
            {
                get { return _index; }
            }

            public virtual bool IsCanceled
            {
                get { return _isCanceled; }
            }

            #endregion "Props"
        }

        public enum DialogType
        {
            OpenFile,
            SaveFile
        }

        #endregion "Dialog"

        #region "Clean"

        /// <summary>
        /// Keeps letters, German umlauts, ß and a few punctuation marks, and replaces every other
        /// character, digits and spaces included, with an underscore, so the length never changes.
        /// Example: "a1 b" becomes "a__b".
        /// </summary>
        public static string GetCleanStr(string AnyStr)
        {
            string _NewStr = string.Empty;
            string _AllowedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZöäüÄÖÜß_-.!+(){}[]&%§#";

            foreach (char c in AnyStr)
            {
                if (_AllowedChars.Contains(c))
                    _NewStr += c;
                else
                    _NewStr += "_";
            }
            return _NewStr;
        }

        #endregion "Clean"
    }
}
