/*
 * Checks the data layer on small inputs that each test sets up through the inherited helpers.
 * Catalogue rows are read through SQLiteMethods, and spreadsheet rows are parsed by
 * Visio.GetVisioData. Assignment entries are kept in an XML file, and a parameter library is
 * filled by raw SQL. Connector strings are split into parts, and a cable number is stored on a
 * detail line. Many lookups pass names in a different case from the stored ones, so the assertions
 * also pin case-insensitive matching.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Attributes.Static;
using TelneBex.Parameters.Static;
using TelneBex.Revit;
using TelneBex.SQLite;
using Xunit;

namespace TelneBex.Tests
{
    public class DataLayerTests : TestData
    {
        [Fact]
        public void GetDeviceInfoReadsTheDeviceOfTheCatalogue()
        {
            // Connector strings take the form Layer:Quantity_Type(Description\, and here they only
            // have to come back unchanged as INs and OUTs.
            Catalogue("Acme", "Mx-10", "Video:2_HDMI(HDMI In\\", "Network:1_RJ45(LAN\\");

            // The model is asked for as mx-10 while the catalogue holds Mx-10, so the lookup must
            // ignore case, yet Model comes back as stored.
            Device device = SQLiteMethods.GetDeviceInfo("Acme", "Full_Table", "Acme", "mx-10");

            Assert.Equal("Acme", device.Manufacturer);
            Assert.Equal("Mx-10", device.Model);
            Assert.Equal("Video:2_HDMI(HDMI In\\", device.INs);
            Assert.Equal("Network:1_RJ45(LAN\\", device.OUTs);
            // Neither 12.5 nor the comment text is passed to Catalogue above, so both come from
            // the row that helper writes.
            Assert.Equal(12.5, device.Power);
            Assert.Equal("A test device", device.Comment);

            // A NULL column is read as empty text.
            Run(Library + "\\Acme.xml", "UPDATE Full_Table SET User = NULL");
            // Comment is unchanged after User is set to NULL, so it is not read from that column,
            // and reading the NULL must not fail.
            Assert.Equal("A test device", SQLiteMethods.GetDeviceInfo("Acme", "Full_Table", "Acme", "Mx-10").Comment);
        }

        [Fact]
        public void OptionsAreFoundByDeviceAndByName()
        {
            Catalogue("Acme", "Mx-10", "", "");

            // The model is given in upper case, and the device must have exactly one hard option,
            // CARD-1, or Single throws.
            Assert.Equal("CARD-1", SQLiteMethods.GetHardOptions("Acme", "MX-10").Single().OptName);
            Assert.Equal("Input card", SQLiteMethods.GetHardOption("Acme", "card-1").Comment);
            // An unknown option name yields an object whose OptName is null, rather than a null
            // result.
            Assert.Null(SQLiteMethods.GetHardOption("Acme", "none").OptName);
            Assert.Equal("Licence key", SQLiteMethods.GetSoftOptions("Acme", "mx-10").Single().Comment);
            // A model with no soft options yields an empty list, not null.
            Assert.Empty(SQLiteMethods.GetSoftOptions("Acme", "Other"));
        }

        [Fact]
        public void GetVisioDataReadsEachRowByColumn()
        {
            // The data row mixes strings and doubles, as workbook cells may hold either type.
            string file = Workbook("layout.xlsx", new[]
            {
                new object[] { "Type", "Counter", "Sysname", "Manufacturer", "Model", "Description", "Filters", "X", "Y", "Location", "BlockWidth", "PanelWidth", "ConnectorsIn", "ConnectorsInDistances", "ConnectorsOut", "ConnectorsOutDistances", "BlockHeight", "FeatherNote" },
                new object[] { "Device", "1", "SW1", "Acme", "Mx-10", "Switch", "Video, Network", 10.0, 20.5, "Room 1", 32.0, 8.0, "A----B", "4----x----8", "C", "4", 16.0, "note\n" }
            });

            // Filters "Video, Network" becomes two trimmed names, and "A----B" splits on the
            // four-dash separator into A and B. In "4----x----8" the non-numeric middle entry is
            // dropped, leaving 4 and 8. The trailing newline of "note\n" is trimmed.
            var item = Visio.Visio.GetVisioData(file).Single();

            Assert.Equal("SW1", item.Sysname);
            Assert.Equal(new[] { "Video", "Network" }, item.Filters);
            Assert.Equal(20.5, item.Y);
            Assert.Equal(new[] { "A", "B" }, item.ConnectorsIn);
            Assert.Equal(new[] { 4.0, 8.0 }, item.ConnectorsInDistances);
            Assert.Equal(16, item.BlockHeight);
            Assert.Equal("note", item.FeatherNote);
        }

        [Fact]
        public void AnAssignmentIsWrittenReadAndRemoved()
        {
            // The file is created before any write, and the ordered check below expects entries
            // back in the order they were written.
            XML.CreateXML("Assignments.xml", "assignments.xml");
            var cable = new EquipmentAssignmentClass { Family = "Cables", Description = "HDMI 2 m", Quantity = "4" };
            XML.WriteToXML("assignments.xml", cable);
            XML.WriteToXML("assignments.xml", new EquipmentAssignmentClass { Family = "Mounts", Description = "Wall mount", Quantity = "1" });

            Assert.Equal(new[] { "HDMI 2 m", "Wall mount" }, XML.ReadEverythingFrom("assignments.xml").Select(x => x.Description));

            // Removing the cable entry must leave only the Mounts entry.
            XML.RemoveFromXML("assignments.xml", cable);

            Assert.Equal("Mounts", XML.ReadEverythingFrom("assignments.xml").Single().Family);
        }

        [Fact]
        public void TheProjectFolderIsEmptyUntilTheProjectIsSaved()
        {
            var uidoc = NewDocument();

            // A document that was never saved has no path, and the result is empty text rather
            // than null.
            Assert.Equal("", ProjectAttributesMethods.GetActiveFilePath(uidoc.Application));
            uidoc.Document.PathName = Path.Combine("project", "Plan.rvt");
            // Once PathName is set, only the folder part is returned: "project" from
            // project/Plan.rvt.
            Assert.Equal("project", ProjectAttributesMethods.GetActiveFilePath(uidoc.Application));
        }

        [Fact]
        public void GetParametersReadsALibraryThatStartsWithoutItsTables()
        {
            // The folder starts without tables, and this call must return an empty list; the
            // inserts below then rely on the tables existing.
            Assert.Empty(ParametersMethods.GetParameters("parameters", "Acme", "Mx-10"));

            // The rows as SchemesManager.SaveParameter writes them.
            Run("parameters\\Parameters.sqlite3",
                "INSERT INTO Parameters (parameter) VALUES ('Slot'), ('Weight')",
                "REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('Acme','Mx-10','4','1')",
                "REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('Acme','Mx-10','2 kg','2')",
                "REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('Acme','Other','9','1')");

            // The parameter values '1' and '2' refer to Slot and Weight in insert order. The Other
            // row must be left out by model, and the case of ACME and mx-10 must not matter.
            var parameters = ParametersMethods.GetParameters("parameters", "ACME", "mx-10");

            // Sorting the Name=Value pairs keeps the check from depending on the order the rows
            // are read in.
            Assert.Equal(new[] { "Slot=4", "Weight=2 kg" }, parameters.Select(x => x.Name + "=" + x.Value).OrderBy(x => x));
        }

        [Fact]
        public void GetConnectorsReadsAConnectorWithNoDescription()
        {
            // Each connector ends with a backslash. The first has nothing between its parenthesis
            // and backslash, so its Description is empty, which leaves a trailing space in "Video
            // 1 HDMI ".
            var connectors = BlockCalculations.GetConnectors("Video:1_HDMI(\\Audio:2_XLR(Mic\\", new List<string>());

            Assert.Equal(new[] { "Video 1 HDMI ", "Audio 2 XLR Mic" }, connectors.Select(c => $"{c.Layer} {c.Quantity} {c.ConnectorInfo} {c.Description}"));
        }

        [Fact]
        public void APickedConnectorPickedAgainIsLeftOut()
        {
            var uidoc = NewDocument();
            Group group = DrawDevice(uidoc, "SW01", 0);
            var lines = group.GetMemberIds().Select(uidoc.Document.GetElement).OfType<DetailLine>().ToList();
            // Index 6 is picked, then index 4, then index 6 again. The repeated pick takes index 6
            // back out, so only index 4, the HDMI In 01 stub, remains.
            foreach (var line in new[] { lines[6], lines[4], lines[6] })
                uidoc.Selection.RectanglesToPick.Enqueue(new List<Element> { line });

            var points = Connectors.Select(new SelectionFilterConnectors(), uidoc.Application, new List<ElementId>(), "Select output connectors", new Color(255, 20, 255), true);

            Assert.Equal("HDMI In 01", points.Single().CI.Description);
        }

        [Fact]
        public void GetInfoSQLiteRunsAStatementOnce()
        {
            Catalogue("Acme", "Mx-10", "", "");

            // Catalogue writes one soft option (the Licence key checked above), so a count of 2
            // shows that this insert ran exactly once.
            SQLiteMethods.GetInfoSQLite("Acme", "INSERT INTO Options VALUES ('Acme', 'Mx-10', 'Second key', 'SOFT-2')");

            Assert.Equal(2, SQLiteMethods.GetSoftOptions("Acme", "Mx-10").Count);
        }

        [Fact]
        public void ALineWithNoCableNumberGivesAnEmptyOne()
        {
            var doc = NewDocument().Document;
            // A bare detail line with no cable data stored on it.
            var line = (DetailLine)doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)));

            // With nothing stored, reading the cable number returns empty text instead of failing.
            Assert.Equal("", RevitSchemaClass.GetDataGALRIRIOCableBind(line));
            // The first argument is left empty, and the cable number C01 goes in the second.
            RevitSchemaClass.StoreData("", "C01", line);
            Assert.Equal("C01", RevitSchemaClass.GetDataGALRIRIOCableBind(line));
        }
    }
}
