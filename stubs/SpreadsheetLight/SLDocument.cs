// Small replacement for the SpreadsheetLight library, which isn't served here: only the members
// TelneBex calls, reading the first worksheet of an .xlsx through DocumentFormat.OpenXml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
        private readonly Dictionary<(int, int), string> cells = new Dictionary<(int, int), string>();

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

        public void Dispose()
        {
        }
    }
}
