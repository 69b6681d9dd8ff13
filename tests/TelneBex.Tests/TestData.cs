using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.SQLite;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneBex.Tests
{
    /// <summary>
    /// The base of every test class. Tests run in a fresh temp folder: under Mono on Linux the add-in's
    /// C:\Users\Public\SharedLibrary\X paths are plain file names there.
    /// </summary>
    public abstract class TestData
    {
        public const string Library = @"C:\Users\Public\SharedLibrary";

        static TestData()
        {
            string folder = Path.Combine(Path.GetTempPath(), "TelneBex.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
        }

        /// <summary>
        /// A stand-in document whose active view is a drafting view.
        /// </summary>
        protected static UIDocument NewDocument()
        {
            var document = new Document();
            document.ActiveView = document.AddElement(new ViewDrafting { Name = "Schematic" });
            return new UIApplication(new UIDocument(document)).ActiveUIDocument;
        }

        protected static void Run(string database, params string[] statements)
        {
            using (var connection = new SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                foreach (string sql in statements)
                {
                    using (var command = new SQLiteCommand(sql, connection)) command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// A manufacturer catalogue with one device, a hard and a soft option.
        /// </summary>
        protected static string Catalogue(string manufacturer, string model, string ins, string outs)
        {
            string file = Library + "\\" + manufacturer + ".xml";
            File.Delete(file);
            Run(file,
                "CREATE TABLE Full_Table (Manufacturer TEXT, Model TEXT, Manuf TEXT, Mod TEXT, Sysname TEXT, INs TEXT, OUTs TEXT, Power TEXT, Options TEXT, Type TEXT, Options_Hard TEXT, User TEXT, Comment TEXT, Width TEXT, Height TEXT, Depth TEXT)",
                "CREATE TABLE Options (Manufacturer TEXT, Model TEXT, Comment TEXT, OptName TEXT)",
                "CREATE TABLE Options_Hard (Manufacturer TEXT, Model TEXT, INs TEXT, OUTs TEXT, Comment TEXT, Power TEXT, OptName TEXT)",
                $"INSERT INTO Full_Table VALUES ('{manufacturer}', '{model}', '{manufacturer}', '{model}', 'DEV', '{ins}', '{outs}', '12,5', 'Yes', 'Block', 'Yes', 'user', 'A test device', '19', '1', '300')",
                $"INSERT INTO Options VALUES ('{manufacturer}', '{model}', 'Licence key', 'SOFT-1')",
                $"INSERT INTO Options_Hard VALUES ('{manufacturer}', '{model}', 'Video:1_SDI(SDI In\\', '', 'Input card', '5', 'CARD-1')");
            return file;
        }

        /// <summary>
        /// A device block of the catalogue device with the hard option CARD-1 and the given soft
        /// options, drawn with its top-left corner at x mm, as the Add Space window redraws a block.
        /// </summary>
        protected static Autodesk.Revit.DB.Group DrawDevice(UIDocument uidoc, string sysname, double x, params string[] softOptions)
        {
            Catalogue("Acme", "Mx-10", "Video:2_HDMI(HDMI In\\", "Network:1_RJ45(LAN\\");
            Device dv = SQLiteMethods.GetDeviceInfo("Acme", "Full_Table", "Acme", "Mx-10");
            dv.Sysname = sysname;
            return new DrawDevice(dv, uidoc, new List<string>(), true, new List<string> { "CARD-1" }, softOptions.ToList(), x, 0).ReturnGroup();
        }

        /// <summary>
        /// An .xlsx whose first sheet holds the rows, as strings or numbers.
        /// </summary>
        protected static string Workbook(string file, IEnumerable<object[]> rows)
        {
            using (var document = SpreadsheetDocument.Create(file, SpreadsheetDocumentType.Workbook))
            {
                var workbook = document.AddWorkbookPart();
                workbook.Workbook = new Workbook();
                var sheet = workbook.AddNewPart<WorksheetPart>();
                var data = new SheetData();
                uint r = 1;
                foreach (object[] row in rows)
                {
                    var line = new Row { RowIndex = r };
                    for (int c = 0; c < row.Length; c++)
                    {
                        string reference = (char)('A' + c) + r.ToString();
                        line.Append(row[c] is double d
                            ? new Cell { CellReference = reference, CellValue = new CellValue(d) }
                            : new Cell { CellReference = reference, DataType = CellValues.InlineString, InlineString = new InlineString(new Text(row[c].ToString())) });
                    }
                    data.Append(line);
                    r++;
                }
                sheet.Worksheet = new Worksheet(data);
                workbook.Workbook.AppendChild(new Sheets(new Sheet { Id = workbook.GetIdOfPart(sheet), SheetId = 1, Name = "Sheet1" }));
            }
            return file;
        }
    }
}
