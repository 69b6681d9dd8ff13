// Small replacement for the SpreadsheetLight library, which isn't served here: only the members
// TelneBex calls, reading the first worksheet of an .xlsx, or writing one, through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SpreadsheetLight
{
    public class SLWorksheetStatistics
    {
        public int EndRowIndex { get; internal set; }
        public int EndColumnIndex { get; internal set; }
    }

    public class SLDocument : IDisposable
    {
        public const string DefaultFirstSheetName = "Sheet1";

        private readonly Dictionary<(int, int), string> cells = new Dictionary<(int, int), string>();
        private readonly HashSet<(int, int)> numbers = new HashSet<(int, int)>();
        private string sheetName = DefaultFirstSheetName;

        /// <summary>
        /// A new workbook with one empty worksheet.
        /// </summary>
        public SLDocument()
        {
        }

        /// <summary>
        /// Keeps only the text of each cell of the first sheet, while SpreadsheetLight loads the
        /// whole workbook and keeps styles and other sheets for a later SaveAs.
        /// </summary>
        public SLDocument(string fileName)
        {
            using (var document = SpreadsheetDocument.Open(fileName, false))
            {
                var workbook = document.WorkbookPart;
                var sheet = workbook.Workbook.Sheets.Elements<Sheet>().First();
                var worksheet = (WorksheetPart)workbook.GetPartById(sheet.Id);
                var shared = workbook.SharedStringTablePart?.SharedStringTable.Elements<SharedStringItem>().Select(x => x.InnerText).ToList();
                foreach (var cell in worksheet.Worksheet.Descendants<Cell>())
                {
                    string text = cell.DataType?.Value == CellValues.InlineString ? cell.InlineString?.InnerText : cell.CellValue?.Text;
                    if (cell.DataType?.Value == CellValues.SharedString && shared != null)
                    {
                        text = shared[int.Parse(text, CultureInfo.InvariantCulture)];
                    }
                    cells[ParseReference(cell.CellReference.Value)] = text ?? "";
                }
            }
        }

        private static (int, int) ParseReference(string reference)
        {
            int column = 0, i = 0;
            for (; i < reference.Length && char.IsLetter(reference[i]); i++)
            {
                column = column * 26 + char.ToUpperInvariant(reference[i]) - 'A' + 1;
            }
            return (int.Parse(reference.Substring(i), CultureInfo.InvariantCulture), column);
        }

        public SLWorksheetStatistics GetWorksheetStatistics()
        {
            return new SLWorksheetStatistics
            {
                EndRowIndex = cells.Keys.Select(x => x.Item1).DefaultIfEmpty(0).Max(),
                EndColumnIndex = cells.Keys.Select(x => x.Item2).DefaultIfEmpty(0).Max()
            };
        }

        public string GetCellValueAsString(int rowIndex, int columnIndex)
        {
            return cells.TryGetValue((rowIndex, columnIndex), out string text) ? text : "";
        }

        public double GetCellValueAsDouble(int rowIndex, int columnIndex)
        {
            double.TryParse(GetCellValueAsString(rowIndex, columnIndex), NumberStyles.Any, CultureInfo.InvariantCulture, out double value);
            return value;
        }

        /// <summary>
        /// The first argument is ignored: whatever name is passed, the one worksheet takes the new
        /// name, while SpreadsheetLight renames only the worksheet named and reports whether it
        /// did.
        /// </summary>
        public void RenameWorksheet(string worksheetName, string newWorksheetName)
        {
            sheetName = newWorksheetName;
        }

        public void SetCellValue(int rowIndex, int columnIndex, string data)
        {
            cells[(rowIndex, columnIndex)] = data;
            numbers.Remove((rowIndex, columnIndex));
        }

        public void SetCellValue(int rowIndex, int columnIndex, double data)
        {
            cells[(rowIndex, columnIndex)] = data.ToString("R", CultureInfo.InvariantCulture);
            numbers.Add((rowIndex, columnIndex));
        }

        /// <summary>
        /// Writes the cells to a new .xlsx: numbers as numbers, text as inline strings.
        /// </summary>
        public void SaveAs(string fileName)
        {
            using (var document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var worksheet = workbook.AddNewPart<WorksheetPart>();
                var data = new SheetData();
                foreach (var row in cells.Keys.GroupBy(x => x.Item1).OrderBy(x => x.Key))
                {
                    var line = new Row { RowIndex = (uint)row.Key };
                    foreach (var key in row.OrderBy(x => x.Item2))
                    {
                        string reference = ColumnName(key.Item2) + key.Item1.ToString(CultureInfo.InvariantCulture);
                        line.Append(numbers.Contains(key)
                            ? new Cell { CellReference = reference, CellValue = new CellValue(cells[key]) }
                            : new Cell { CellReference = reference, DataType = CellValues.InlineString, InlineString = new InlineString(new Text(cells[key]) { Space = SpaceProcessingModeValues.Preserve }) });
                    }
                    data.Append(line);
                }
                worksheet.Worksheet = new Worksheet(data);
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Id = workbook.GetIdOfPart(worksheet), SheetId = 1, Name = sheetName }));
            }
        }

        private static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
            {
                name = (char)('A' + (column - 1) % 26) + name;
            }
            return name;
        }

        /// <summary>
        /// Empty here, since no file stays open between calls; SpreadsheetLight's Dispose releases
        /// the workbook it keeps in memory.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
