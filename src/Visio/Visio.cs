/*
 * Reads the current worksheet of a spreadsheet into a list of GalririoItemCoordinates, one per
 * data row. Row 1 is read as titles, and rows 2 through the last used row are mapped to fields by
 * fixed column position, 1 to 18, rather than by title. A row that throws while being read is
 * skipped silently. A failure while opening the workbook or reading its statistics or titles shows
 * a message box instead, and the list returned is then empty, since row failures never reach the
 * outer catch.
 */
using SpreadsheetLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TelneBex.Visio
{
    public static class Visio
    {
        public static List<GalririoItemCoordinates> GetVisioData(string excelFile)
        {
            List<GalririoItemCoordinates> galririoItemCoordinates = new List<GalririoItemCoordinates>();

            try
            {
                // Open the Excel Workbook
                SLDocument slDocument = new SLDocument(excelFile);

                // Get the dimensions of the worksheet
                SLWorksheetStatistics stats = slDocument.GetWorksheetStatistics();

                // Firstly create List of Titles
                List<string> titles = new List<string>();

                // SpreadsheetLight cell indices are 1-based, so column 1 is the first column.
                for (int i = 1; i <= stats.EndColumnIndex; i++)
                {
                    titles.Add(slDocument.GetCellValueAsString(1, i));
                }

                // Starts at row 2 to skip the header row, and includes the last used row.
                for (int i = 2; i <= stats.EndRowIndex; i++)
                {
                    try
                    {
                        GalririoItemCoordinates itemCoordinates = new GalririoItemCoordinates();

                        // Find Cell value, and correlate to Title
                        itemCoordinates.Type = slDocument.GetCellValueAsString(i, 1);
                        itemCoordinates.Counter = slDocument.GetCellValueAsString(i, 2);
                        itemCoordinates.Sysname = slDocument.GetCellValueAsString(i, 3);
                        itemCoordinates.Manufacturer = slDocument.GetCellValueAsString(i, 4);
                        itemCoordinates.Model = slDocument.GetCellValueAsString(i, 5);
                        itemCoordinates.Description = slDocument.GetCellValueAsString(i, 6);
                        // Splits only on comma followed by a space. "A, B,C" gives ["A", "B,C"],
                        // and an empty cell gives a list holding one empty string.
                        itemCoordinates.Filters = slDocument.GetCellValueAsString(i, 7).Split(new[] { ", " }, StringSplitOptions.None).ToList();
                        itemCoordinates.X = slDocument.GetCellValueAsDouble(i, 8);
                        itemCoordinates.Y = slDocument.GetCellValueAsDouble(i, 9);
                        itemCoordinates.Location = slDocument.GetCellValueAsString(i, 10);
                        itemCoordinates.BlockWidth = slDocument.GetCellValueAsDouble(i, 11);
                        itemCoordinates.PanelWidth = slDocument.GetCellValueAsDouble(i, 12);
                        // "J1----J2" gives ["J1", "J2"], and an empty cell gives one empty entry.
                        itemCoordinates.ConnectorsIn = slDocument.GetCellValueAsString(i, 13).Split(new[] { "----" }, StringSplitOptions.None).ToList();

                        // Parts that fail to parse are dropped, so "1.5----x----3" gives [1.5, 3].
                        // TryParse follows the current culture's number format.
                        itemCoordinates.ConnectorsInDistances = slDocument.GetCellValueAsString(i, 14)
                        .Split(new[] { "----" }, StringSplitOptions.None)
                        .Select(part => double.TryParse(part, out double value) ? (double?)value : null)
                        .Where(value => value.HasValue)
                        .Select(value => value.Value)
                        .ToList();

                        // Split the same way as ConnectorsIn, with matching empty-cell behaviour.
                        itemCoordinates.ConnectorsOut = slDocument.GetCellValueAsString(i, 15).Split(new[] { "----" }, StringSplitOptions.None).ToList();

                        // Parsed like ConnectorsInDistances, so a bad part shortens this list
                        // relative to ConnectorsOut.
                        itemCoordinates.ConnectorsOutDistances = slDocument.GetCellValueAsString(i, 16)
                        .Split(new[] { "----" }, StringSplitOptions.None)
                        .Select(part => double.TryParse(part, out double value) ? (double?)value : null)
                        .Where(value => value.HasValue)
                        .Select(value => value.Value)
                        .ToList();

                        itemCoordinates.BlockHeight = slDocument.GetCellValueAsDouble(i, 17);
                        // Trims only '\n' at both ends; spaces and '\r' characters stay.
                        itemCoordinates.FeatherNote = slDocument.GetCellValueAsString(i, 18).Trim('\n');

                        // A row is added only when every column read above succeeded.
                        galririoItemCoordinates.Add(itemCoordinates);
                    }
                    catch (Exception) { }
                }

            }
            catch (Exception ex)
            {
                // Reached only when opening the workbook or reading its statistics or titles
                // fails, so the returned list is empty.
                MessageBox.Show(ex.Message);
            }

            return galririoItemCoordinates;

        }
    }
}
