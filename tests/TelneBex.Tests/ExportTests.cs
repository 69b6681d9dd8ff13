/*
 * Writes equipment, cable and project-attribute lists to .xlsx files through the export classes,
 * then reads the cells back with SpreadsheetLight to check headers, row order and blank cells. The
 * relative file names land in the temp folder that TestData makes current.
 */
using System.Collections.Generic;
using System.Linq;
using SpreadsheetLight;
using TelneBex.Additional;
using TelneBex.Attributes.Classes;
using TelneBex.Attributes.Excel;
using Xunit;

namespace TelneBex.Tests
{
    public class ExportTests : TestData
    {
        /// <summary>
        /// Returns the first `columns` cells of one 1-based row as strings, opening the workbook
        /// afresh on each call.
        /// </summary>
        static string[] Row(string file, int row, int columns)
        {
            var sheet = new SLDocument(file);
            return Enumerable.Range(1, columns).Select(c => sheet.GetCellValueAsString(row, c)).ToArray();
        }

        [Fact]
        public void EquipmentAndCableListsAreWrittenWithTheirColumns()
        {
            var items = new List<GalririoItem> { new GalririoItem { Type = "Device", Sysname = "SW1", Model = "Mx-10" }, new GalririoItem { Type = "Hard Option", Sysname = "", Model = "CARD-1" } };
            Excel.Excel.WriteEquipment(items, new List<string> { "Type", "Number", "Sysname", "Model", "IP" }, "Equipment List", "equipment.xlsx");
            Excel.Excel.WriteCableList(new List<GalririoCable> { new GalririoCable { CableNumber = "C01", SysnameOut = "SW1", CableType = "Cat6" } },
                new List<string> { "CableNumber", "SysnameOut", "Cable Type", "Cable Length" }, "Cable List", "cables.xlsx");

            Assert.Equal(new[] { "Type", "Number", "Sysname", "Model", "IP" }, Row("equipment.xlsx", 1, 5));
            // Row 3 holds the second item. Its Number reads 2 though no Number was set, and its
            // empty Sysname and unset IP come out as empty cells.
            Assert.Equal(new[] { "Hard Option", "2", "", "CARD-1", "" }, Row("equipment.xlsx", 3, 5));
            Assert.Equal(new[] { "C01", "SW1", "Cat6", "" }, Row("cables.xlsx", 2, 4));
            // The header plus the one cable makes 2 the last used row, so no extra rows are
            // written.
            Assert.Equal(2, new SLDocument("cables.xlsx").GetWorksheetStatistics().EndRowIndex);
        }

        [Fact]
        public void ProjectAttributesAreWrittenInTheLayoutTheImportReads()
        {
            // Slot gets id 1 and Weight gets id 2. The device value '2 kg' with parameter 2
            // therefore belongs under Weight, and Slot stays empty for SW1.
            Run("project\\GalririoParameters.sqlite3",
                "DROP TABLE IF EXISTS Parameters", "DROP TABLE IF EXISTS Devices",
                "CREATE TABLE Parameters (id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))",
                "INSERT INTO Parameters (parameter) VALUES ('Slot'), ('Weight')",
                "CREATE TABLE Devices (id INTEGER PRIMARY KEY AUTOINCREMENT, sysname STRING, manufacturer STRING, model STRING, value STRING, parameter INTEGER)",
                "INSERT INTO Devices (sysname, manufacturer, model, value, parameter) VALUES ('SW1', 'Acme', 'Mx-10', '2 kg', 2)");

            ProjectAttributesExcel.WriteProjectAttributes(new List<ProjectAttributeItem> { new ProjectAttributeItem { Sysname = "SW1", Manufacturer = "Acme", Model = "Mx-10" } }, "project", "attributes.xlsx");

            Assert.Equal(new[] { "Sysname", "Manufacturer", "Model", "Slot", "Weight" }, Row("attributes.xlsx", 1, 5));
            Assert.Equal(new[] { "SW1", "Acme", "Mx-10", "", "2 kg" }, Row("attributes.xlsx", 2, 5));
        }
    }
}
