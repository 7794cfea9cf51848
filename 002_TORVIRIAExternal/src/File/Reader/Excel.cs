/*
 * Loads one worksheet of a spreadsheet file into a DataTable of string columns. The public entry
 * points choose the reader by extension: a name ending in .xlsx, in any letter case, goes to
 * EPPlus, and anything else goes to NPOI's HSSF reader. Each path first calls IsExcelFileOK, which
 * throws if the file is missing or cannot be opened while denying writers. Each path then builds
 * the table with its own GetDataTable overload, and both overloads throw when no column or no row
 * results. GetXlsxSheetnames lists the sheet names of an xlsx file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using OfficeOpenXml;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Windows.Forms;
using System.Data.OleDb;

namespace TORVIRIA.External.File.Reader {
	public static class Excel {
		/// <summary>
		/// The index goes unchanged to the xls path but one higher to the xlsx path (0 becomes 1),
		/// which matches XlsxToDataTable's own default of 1.
		/// </summary>
		public static DataTable ExcelToDataTable(string _FileName, int _SheetIndex = 0) { return _FileName.ToLower().EndsWith(".xlsx") ? XlsxToDataTable(_FileName, (_SheetIndex + 1)) : XlsToDataTable(_FileName, _SheetIndex); }
		public static DataTable ExcelToDataTable(string _FileName, string _SheetName) { return _FileName.ToLower().EndsWith(".xlsx") ? XlsxToDataTable(_FileName, _SheetName) : XlsToDataTable(_FileName, _SheetName); }

		#region All about XLS Files (by Code)
		private static DataTable XlsToDataTable(string _FileName, int _SheetIndex) {
			if (!IsExcelFileOK(_FileName)) return null;

			HSSFWorkbook workbook;
			// The constructor reads the whole workbook from the stream, so the stream can close
			// before the sheet is used.
			using (FileStream fs = new FileStream(_FileName, FileMode.Open, FileAccess.Read))
				workbook = new HSSFWorkbook(fs);

			return GetDataTable(workbook.GetSheetAt(_SheetIndex));
		}

		private static DataTable XlsToDataTable(string _FileName, string _SheetName) {
			if (!IsExcelFileOK(_FileName)) return null;

			HSSFWorkbook workbook;
			using (FileStream fs = new FileStream(_FileName, FileMode.Open, FileAccess.Read))
				workbook = new HSSFWorkbook(fs);

			if (workbook.GetSheet(_SheetName) == null) throw new Exception($"Blattname \"{_SheetName}\" wurde nicht gefunden.");

			return GetDataTable(workbook.GetSheet(_SheetName));
		}

		private static DataTable GetDataTable(ISheet _Sheet) {
			DataTable dataTable = new DataTable();

			IRow headerRow = _Sheet.GetRow(0);
			// Header cells in row 0 become column names, and the loop stops at the first empty
			// cell, so columns after a gap are dropped.
			for (int j = 0; headerRow != null && j < headerRow.LastCellNum; j++) {
				ICell cell = headerRow.GetCell(j);
				if (cell == null) break;

				// Two header cells with the same text make Columns.Add throw, because DataTable
				// column names must be unique.
				dataTable.Columns.Add(new DataColumn(cell.ToString(), typeof(string)));
			}

			// Data starts below the header and stops at the first missing row. Only as many cells
			// are read as there are columns, and a missing cell becomes an empty string.
			for (int i = 1; i <= _Sheet.LastRowNum; i++) {
				IRow row = _Sheet.GetRow(i);
				if (row == null) break;

				DataRow dRow = dataTable.NewRow();
				for (int j = 0; j < dataTable.Columns.Count; j++)
					dRow[j] = row.GetCell(j) != null ? row.GetCell(j).ToString() : string.Empty;

				dataTable.Rows.Add(dRow);
			}

			// A sheet whose first row or first header cell is empty, or whose second row is missing,
			// yields no columns or no rows and is refused here rather than returned empty.
			if (dataTable.Columns.Count < 1 || dataTable.Rows.Count < 1) throw new Exception("Formatierung ungültig, es wurde keine Tabellenstruktur erkannt.");

			return dataTable;
		}
		#endregion

		#region All about XLSX Files (by EPPlus.dll)
		private static DataTable XlsxToDataTable(string _FileName, int _SheetIndex = 1) {
			if (!IsExcelFileOK(_FileName)) return null;

			// The table is built inside the using block, so the package is still open while the
			// cells are read.
			using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(_FileName)))
				return GetDataTable(excelPackage.Workbook.Worksheets[_SheetIndex]);
		}

		public static List<string> GetXlsxSheetnames(string _FileName) {
			List<string> result = new List<string>();

			if (!IsExcelFileOK(_FileName)) return result;

			ExcelPackage excelPackage = new ExcelPackage(new FileInfo(_FileName));
			foreach (ExcelWorksheet Sheet in excelPackage.Workbook.Worksheets) {
				result.Add(Sheet.Name);
			}
			excelPackage.Dispose();

			return result;
		}

		private static DataTable XlsxToDataTable(string _FileName, string _SheetName) {
			if (!IsExcelFileOK(_FileName)) return null;

			using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(_FileName))) {
				if (excelPackage.Workbook.Worksheets[_SheetName] == null) throw new Exception($"Blattname \"{_SheetName}\" wurde nicht gefunden.");

				return GetDataTable(excelPackage.Workbook.Worksheets[_SheetName]);
			}
		}

		private static DataTable GetDataTable(ExcelWorksheet _Sheet) {
			DataTable dataTable = new DataTable();

			// Unlike the old-format path, column names are generated (Col1, Col2, ...) and row 1
			// is kept as data. An empty sheet has no Dimension and is refused by the structure check.
			for (int j = 1; _Sheet.Dimension != null && j <= _Sheet.Dimension.End.Column; j++)
				dataTable.Columns.Add(new DataColumn(string.Format("Col{0}", j), typeof(string)));

			// Rows from 1 to the last row of the used range are copied. For example, a range
			// ending at C4 gives four rows with the columns Col1 to Col3.
			for (int i = 1; _Sheet.Dimension != null && i <= _Sheet.Dimension.End.Row; i++) {
				DataRow dRow = dataTable.NewRow();

				for (int j = 1; j <= _Sheet.Dimension.End.Column; j++)
					dRow[string.Format("Col{0}", j)] = _Sheet.Cells[i, j] != null && _Sheet.Cells[i, j].Value != null ? _Sheet.Cells[i, j].Value.ToString() : string.Empty;

				dataTable.Rows.Add(dRow);
			}

			if (dataTable.Columns.Count < 1 || dataTable.Rows.Count < 1) throw new Exception("Formatierung ungültig, es wurde keine Tabellenstruktur erkannt.");

			return dataTable;
		}
		#endregion

		#region Helper Methods
		private static bool IsExcelFileOK(string _FileName) {
			// File.Exists is false for an empty, invalid or inaccessible path, so such paths also
			// throw this not-found message.
			if (!System.IO.File.Exists(_FileName)) throw new Exception($"Die Datei \"{_FileName}\" wurde nicht gefunden.");

			if (IsFileInUse(_FileName)) throw new Exception($"Die Datei \"{_FileName}\" wird bereits von einen anderen Programm verwendet, bitte schließen Sie zunächst diese Programme und wiederholen Sie anschließend den Vorgang.");

			return true;
		}

		/// <summary>
		/// Opening for reading while denying writers is a probe only: it fails when another
		/// program writes to the file, not on a read-only file.
		/// </summary>
		private static bool IsFileInUse(string _FileName) {
			try {
				new FileStream(_FileName, FileMode.Open, FileAccess.Read, FileShare.Read).Close();
				return false;
			}
			catch { return true; }
		}
		#endregion
	}
}
