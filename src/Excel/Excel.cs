using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelneBex.Additional;
using SpreadsheetLight;

namespace TelneBex.Excel
{
    /// <summary>
    /// Exports the Schemes Manager lists: each export asks where to save, then writes one sheet with
    /// the given column names in row 1 and one row per item below.
    /// </summary>
    public static partial class Excel
    {
        public static void ExportCableListSpreadSheet(List<GalririoCable> cables, List<string> keys, string sheetName)
        {
            string path = AskPath(sheetName);
            if (path != null)
            {
                WriteCableList(cables, keys, sheetName, path);
            }
        }

        public static void ExportEquipmentSpreadSheet(List<GalririoItem> items, List<string> fields, string sheetName)
        {
            string path = AskPath(sheetName);
            if (path != null)
            {
                WriteEquipment(items, fields, sheetName, path);
            }
        }

        /// <summary>
        /// A key names a cable property; "Cable Type" and "Cable Length" name CableType and CableLength.
        /// </summary>
        internal static void WriteCableList(List<GalririoCable> cables, List<string> keys, string sheetName, string path)
        {
            WriteSheet(keys, cables.Select(cable => keys.Select(key => typeof(GalririoCable).GetProperty(key.Replace(" ", ""))?.GetValue(cable)).ToArray()), sheetName, path);
        }

        /// <summary>
        /// A field names an item property, except "Number", which numbers the rows from 1.
        /// </summary>
        internal static void WriteEquipment(List<GalririoItem> items, List<string> fields, string sheetName, string path)
        {
            WriteSheet(fields, items.Select((item, i) => fields.Select(field => field == "Number" ? (i + 1).ToString() : typeof(GalririoItem).GetProperty(field)?.GetValue(item)).ToArray()), sheetName, path);
        }

        /// <summary>
        /// The path chosen in a save dialog, or null when it is cancelled.
        /// </summary>
        internal static string AskPath(string fileName)
        {
            using (var dialog = new SaveFileDialog { FileName = fileName, DefaultExt = ".xlsx", Filter = "Excel documents (.xlsx)|*.xlsx" })
            {
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
            }
        }

        /// <summary>
        /// Doubles are written as numbers, anything else as its text (null as an empty cell).
        /// </summary>
        internal static void WriteSheet(List<string> columns, IEnumerable<object[]> rows, string sheetName, string path)
        {
            SLDocument document = new SLDocument();
            document.RenameWorksheet(SLDocument.DefaultFirstSheetName, sheetName);
            for (int j = 0; j < columns.Count; j++)
            {
                document.SetCellValue(1, j + 1, columns[j]);
            }

            int row = 2;
            foreach (object[] values in rows)
            {
                for (int j = 0; j < values.Length; j++)
                {
                    if (values[j] is double number)
                    {
                        document.SetCellValue(row, j + 1, number);
                    }
                    else
                    {
                        document.SetCellValue(row, j + 1, values[j]?.ToString() ?? "");
                    }
                }
                row++;
            }
            document.SaveAs(path);
        }
    }
}
