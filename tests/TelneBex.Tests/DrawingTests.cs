/*
 * Runs each drawing class on a new document and inspects what lands in it: named groups, their
 * detail lines and text notes in member order, and the data stored on groups and labels. Input the
 * program would take from the user (points, rectangles, object references) is queued on
 * uidoc.Selection before each call. Model lengths are in feet, so assertions divide by Mm and
 * round before comparing in millimetres. The helpers below find groups by name and list members by
 * type, so a test can count lines and read texts by index.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.Geometry;
using TelneBex.Options;
using TelneBex.Revit;
using TelneBex.SQLite;
using TelneBex.Visio;
using Xunit;
using static TelneBex.Additional.Connectors;

namespace TelneBex.Tests
{
    /// <summary>
    /// Each drawing job run on the stand-in document as the program calls it. DrawDevice's picking
    /// constructor, DrawFrame, DrawCardInChassis and DrawChassis's import constructor name WPF types,
    /// which Mono can't load, so they are not run here.
    /// </summary>
    public class DrawingTests : TestData
    {
        /// <summary>
        /// One millimetre in feet, so a model length divided by Mm gives millimetres and 6 mm is 6
        /// * Mm.
        /// </summary>
        const double Mm = 1 / 304.8;

        /// <summary>
        /// The index-based checks, such as racks[1] or rows[0], rely on groups coming back in the
        /// order they were drawn.
        /// </summary>
        static List<Group> Groups(Document doc, string name) =>
            new FilteredElementCollector(doc).OfClass(typeof(Group)).Cast<Group>().Where(g => g.Name == name).ToList();

        /// <summary>
        /// Member order is kept, so an index such as [0] or [1] always names the same line of a
        /// drawing.
        /// </summary>
        static List<T> Members<T>(Group g) => g.GetMemberIds().Select(g.Document.GetElement).OfType<T>().ToList();

        static List<string> Texts(Group g) => Members<TextNote>(g).Select(t => t.Text).ToList();

        [Fact]
        public void DrawDeviceDrawsTheBlockOfTheCatalogueDevice()
        {
            var uidoc = NewDocument();

            // A device SW01 with an offset of 0, drawn by the inherited helper.
            Group group = DrawDevice(uidoc, "SW01", 0);

            // Assert.Same confirms that the returned group is the only GALRIRIO_Device group in
            // the document.
            Assert.Same(group, Groups(uidoc.Document, "GALRIRIO_Device").Single());
            // The seven lines are three 6 mm connector stubs plus four other lines.
            Assert.Equal(7, Members<DetailLine>(group).Count);
            // Each connector writes its type and then its description, and Video:2 gives two
            // inputs numbered 01 and 02. The texts end with the sysname, manufacturer, model and
            // the power with its unit.
            Assert.Equal(new[] { "HDMI", "HDMI In 01", "HDMI", "HDMI In 02", "RJ45", "LAN", "SW01", "Acme", "Mx-10", "12.5 W" }, Texts(group));
            GalririoItem item = group.GetDataGalririoItem();
            // Power is stored as text without the unit, 12.5 rather than 12.5 W.
            Assert.Equal(new[] { "Device", "SW01", "Acme", "Mx-10", "12.5" }, new[] { item.Type, item.Sysname, item.Manufacturer, item.Model, item.Power });
            // The device's hard options are stored on the group along with the item data.
            Assert.Equal("CARD-1", group.GetHardOptionsData().Value.Single());
        }

        [Fact]
        public void DrawRackDrawsEachViewOfTheRack()
        {
            var uidoc = NewDocument();
            // Each view needs its own placement point, queued before its DrawRack call.
            foreach (string view in new[] { "Front", "Side", "Rear" })
            {
                uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));
                new DrawRack(new Rack { Rackname = "R1", Height = "3", Width = "483", Depth = "800", View = view }, uidoc, view);
            }

            var racks = Groups(uidoc.Document, "GALRIRIO_Rack");

            // The view name is stored in Model, so the three groups come back as Front, Side and
            // Rear.
            Assert.Equal(new[] { "Front", "Side", "Rear" }, racks.Select(r => r.GetDataGalririoItem().Model));
            // The description is built from Width 483, Height 3 (as units) and Depth 800, and it
            // is the same for every view.
            Assert.All(racks, r => Assert.Equal("Rack, width 483, 3 units, depth 800", r.GetDataGalririoItem().Description));
            // A 3-unit rack numbers its units 01 to 03, then writes its name and its view; index 1
            // is the Side view.
            Assert.Equal(new[] { "01", "02", "03", "R1", "Side" }, Texts(racks[1]));
            // Line [1] of each view measures one tenth of its input: 483 mm gives 48.3 for front
            // and rear, and 800 mm gives 80 for the side.
            Assert.Equal(new[] { 48.3, 80, 48.3 }, racks.Select(r => System.Math.Round(Members<DetailLine>(r)[1].GeometryCurve.Length / Mm, 1)));
            Assert.Equal(7, Members<DetailLine>(racks[0]).Count);
        }

        [Fact]
        public void DrawPatchPanelMakesAGroupOfItsOwnPerRow()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));

            // Quantity 2 produces two rows, each drawn as a separate group.
            new DrawPatchPanel(new PatchPanel { Sysname = "PP1", Quantity = "2", Connector = "RJ45", Number = "1", A = "A", B = "B", Height = "44", Width = "483", Depth = "100" }, uidoc, new List<string>(), true);

            var rows = Groups(uidoc.Document, "GALRIRIO_PatchPanel");
            Assert.Equal(2, rows.Count);
            // Each row writes the panel name, its row number twice and the connector type; the
            // second row counts on to 02.
            Assert.Equal(new[] { "PP1", "01", "01", "RJ45" }, Texts(rows[0]));
            Assert.Equal(new[] { "PP1", "02", "02", "RJ45" }, Texts(rows[1]));
            Assert.All(rows, r => Assert.Equal(13, Members<DetailLine>(r).Count));
            // The description carries the total Quantity, 2, not the row number.
            Assert.Equal("Size is 2, connectors type RJ45", rows[1].GetDataGalririoItem().Description);
        }

        [Fact]
        public void DrawTerminationPanelMakesAGroupOfItsOwnPerConnector()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));

            // Two entries in Connectors give two groups, numbered 01 and 02, each with its own
            // connector type.
            new DrawTerminationPanel(new TerminationPanel { Sysname = "TP1", Connectors = new List<string> { "XLR", "BNC" }, Width = "483", Height = "44", Depth = "50" }, uidoc);

            var rows = Groups(uidoc.Document, "GALRIRIO_TerminationPanel");
            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { "TP1", "01", "01", "XLR" }, Texts(rows[0]));
            Assert.Equal(new[] { "TP1", "02", "02", "BNC" }, Texts(rows[1]));
            Assert.All(rows, r => Assert.Equal(13, Members<DetailLine>(r).Count));
            // Type is written out in full with a space, "Termination Panel".
            Assert.Equal("Termination Panel", rows[0].GetDataGalririoItem().Type);
            // Every row stores the whole connector list, joined with a comma and a space.
            Assert.Equal("Connectors: XLR, BNC", rows[0].GetDataGalririoItem().Description);
        }

        [Fact]
        public void DrawDeviceInRackDrawsTheDeviceAtItsUnitAndMovesItsCables()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));
            // A 10-unit front view to receive the device.
            new DrawRack(new Rack { Rackname = "R1", Height = "10", Width = "483", Depth = "800", View = "Front" }, uidoc, "Front");
            Group rack = Groups(uidoc.Document, "GALRIRIO_Rack").Single();
            var cable = new GalririoCable("C01", new ConnectorInfo { Sysname = "SW01", Connector = "RJ45", Description = "LAN", Location = "", Model = "Mx-10" }, new ConnectorInfo { Sysname = "PC1", Connector = "RJ45", Description = "LAN", Location = "", Model = "Pc" });
            // A label whose output end is SW01, drawn before the move, so moving SW01 into the
            // rack must update it.
            new CreateLabelText(uidoc, cable, "C01", true, new XYZ(0, 0, 0), "Start");
            var device = new GalririoItem { Type = "Device", Sysname = "SW01", Manufacturer = "Acme", Model = "Mx-10", Description = "", Power = "12.5", IP = "", Location = "" };

            // The last argument is the location text that is later found on the cable label.
            new DrawDeviceInRack(device, uidoc, 44, 483, rack, 3, false, true, "R1, Unit 03, Front");

            Group inRack = Groups(uidoc.Document, "GALRIRIO_DeviceInRack").Single();
            // Inside the rack, only the sysname is written, and the block has four lines.
            Assert.Equal(new[] { "SW01" }, Texts(inRack));
            Assert.Equal(4, Members<DetailLine>(inRack).Count);
            BoundingBoxXYZ box = inRack.get_BoundingBox(uidoc.ActiveView), rackBox = rack.get_BoundingBox(uidoc.ActiveView);
            // The offset of the block's bottom from the rack's bottom is compared in millimetres,
            // rounded to three places.
            Assert.Equal(10.3, System.Math.Round((box.Min.Y - rackBox.Min.Y) / Mm, 3));
            Assert.Equal("SW01", inRack.GetDataGalririoItem().Sysname);
            TextNote label = new FilteredElementCollector(uidoc.Document).OfClass(typeof(TextNote)).Cast<TextNote>().Single(t => t.Text == "C01");
            // The label drawn before the move now holds the rack position as its output location.
            Assert.Equal("R1, Unit 03, Front", label.GetDataGalririoCable().LocationOut);
        }

        [Fact]
        public void DrawDeviceChangeConnectorsDrawsABlockOfThePickedConnectors()
        {
            var uidoc = NewDocument();
            // SHARED.Settings is static, so BlockWidth is set to the saved default before drawing
            // to keep the block width known.
            SHARED.Settings.BlockWidth = Properties.Settings.Default.BlockWidth;
            Group old = DrawDevice(uidoc, "SW01", 0);
            // The 6 mm lines are the connector stubs, in member order: HDMI In 01, HDMI In 02,
            // then the RJ45 output.
            var stubs = Members<DetailLine>(old).Where(l => System.Math.Round(l.GeometryCurve.Length / Mm) == 6).ToList();
            var selected = new List<ElementId>();
            var filter = new SelectionFilterConnectors();
            // stubs[1] is picked as an input and stubs[2] as an output, which keeps HDMI In 02 and
            // LAN. Both Select calls add to the same selected list.
            uidoc.Selection.RectanglesToPick.Enqueue(new List<Element> { stubs[1] });
            var ins = Connectors.Select(filter, uidoc.Application, selected, "Select input connectors", new Color(0, 255, 40));
            uidoc.Selection.RectanglesToPick.Enqueue(new List<Element> { stubs[2] });
            var outs = Connectors.Select(filter, uidoc.Application, selected, "Select output connectors", new Color(255, 20, 255));
            // The first selected id is a stub of the old block, and its GroupId leads back to the
            // group whose stored data and options feed the redraw.
            Group group = (Group)uidoc.Document.GetElement(uidoc.Document.GetElement(selected[0]).GroupId);
            // The placement point for the new block, away from the old one.
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(1, 0, 0));

            new DrawDeviceChangeConnectors(group.GetDataGalririoItem(), uidoc, ins, outs, group.GetHardOptionsData().Value, group.GetSoftOptionsData().Value);

            Group block = Groups(uidoc.Document, "GALRIRIO_Device").Single(g => g != old);
            // Two stubs plus the same four other lines give 6, one fewer than the original block.
            Assert.Equal(6, Members<DetailLine>(block).Count);
            Assert.Equal(new[] { "HDMI", "HDMI In 02", "RJ45", "LAN", "SW01", "Acme", "Mx-10", "12.5 W" }, Texts(block));
            Assert.Equal("SW01", block.GetDataGalririoItem().Sysname);
            // The hard options read from the old group carry over to the new one.
            Assert.Equal("CARD-1", block.GetHardOptionsData().Value.Single());
        }

        [Fact]
        public void DrawChassisDrawsTheFrameWithRowAndSlotNumbers()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));
            var avi = new GalririoItem { Sysname = "CH1", Manufacturer = "Acme", Model = "Frame", Power = "", IP = "", Location = "" };

            // As DrawFrame calls it, with the catalogue's 4830 x 1330 x 3000 turned into feet.
            new DrawChassis(uidoc, 483 * Mm, 133 * Mm, 300 * Mm, new List<string>(), new List<string>(), 4, 2, "V", avi);

            // The chassis is drawn as a single group.
            Group chassis = Groups(uidoc.Document, "GALRIRIO_Chassis").Single();
            Assert.Equal(17, Members<DetailLine>(chassis).Count);
            // Each of the 2 rows writes its row number and then slots 1 to 4, and the sysname
            // comes last.
            Assert.Equal(new[] { "1", "1", "2", "3", "4", "2", "1", "2", "3", "4", "CH1" }, Texts(chassis));
            GalririoItem item = chassis.GetDataGalririoItem();
            // The arguments 4 and 2 are slots per row and rows, and the description packs them as
            // rows x slots plus the last argument: 2x4|V.
            Assert.Equal(new[] { "Chassis", "2x4|V", "CH1" }, new[] { item.Type, item.Description, item.Sysname });
        }

        [Fact]
        public void CableEndMarkersAreDrawnBetweenTwoConnectors()
        {
            var uidoc = NewDocument();
            var stubsA = Members<DetailLine>(DrawDevice(uidoc, "A01", 0));
            // B01 is placed at offset 200 so its connectors are apart from those of A01.
            var stubsB = Members<DetailLine>(DrawDevice(uidoc, "B01", 200));
            var filter = new SelectionFilterConnectors();
            var selected = new List<ElementId>();
            // Index 6 of A01 is its LAN output and index 4 of B01 its HDMI In 01 input, as the
            // marker texts confirm.
            uidoc.Selection.RectanglesToPick.Enqueue(new List<Element> { stubsA[6] });
            GalririoPoint output = Connectors.Select(filter, uidoc.Application, selected, "Select output connectors", new Color(255, 20, 255), true).Single();
            uidoc.Selection.RectanglesToPick.Enqueue(new List<Element> { stubsB[4] });
            GalririoPoint input = Connectors.Select(filter, uidoc.Application, selected, "Select input connectors", new Color(0, 255, 40), true).Single();
            var uiapp = uidoc.Application;

            // Each shape is drawn once at each end of the same cable. A marker at the IN end
            // writes the output's sysname and description, and one at the OUT end writes the
            // input's.
            new Rectangle(uiapp, input, false, input.CI, output.CI, "IN", "C01");
            new Rectangle(uiapp, output, false, input.CI, output.CI, "OUT", "C01");
            new Hexagon(uiapp, input, false, input.CI, output.CI, "IN", "C02");
            new Hexagon(uiapp, output, false, input.CI, output.CI, "OUT", "C02");
            new Feather(uiapp, output, "Right", input.CI, output.CI, "OUT", "C03");
            new Arrow(uiapp, input, "Right", input.CI, output.CI, "IN", "C04");

            var markers = Groups(uidoc.Document, "GALRIRIO_AdvancedCabling");
            // Each marker group stores its cable number, in drawing order.
            Assert.Equal(new[] { "C01", "C01", "C02", "C02", "C03", "C04" }, markers.Select(m => m.GetDataGalririoAdvancedCabling()));
            // The Arrow writes no text, so its joined text is empty.
            Assert.Equal(new[] { "A01 LAN", "B01 HDMI In 01", "A01 LAN", "B01 HDMI In 01", "B01 HDMI In 01", "" }, markers.Select(m => string.Join("", Texts(m))));
            // Rectangles use six lines, and the other shapes seven.
            Assert.Equal(new[] { 6, 6, 7, 7, 7, 7 }, markers.Select(m => Members<DetailLine>(m).Count));
            var ends = new[] { input, output, input, output, output, input };
            // The first line of every marker starts at its connector point, with the ends listed
            // in the order the markers were drawn.
            Assert.All(markers.Zip(ends, (m, end) => Members<DetailLine>(m)[0].GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(end.Point)), Assert.True);
        }

        [Fact]
        public void TheSchematicImportDrawsEachRowAtItsCoordinates()
        {
            var uidoc = NewDocument();
            // The Device row is filled from this catalogue entry by GetDeviceInfo.
            Catalogue("Acme", "Mx-10", "", "");
            string none = "";
            // Patch and termination rows pack name, number and connector into Sysname with |||
            // between them, and ---- separates multiple connectors or distances.
            string file = Workbook("schematic.xlsx", new[]
            {
                new object[] { "Type", "Counter", "Sysname", "Manufacturer", "Model", "Description", "Filters", "X", "Y", "Location", "BlockWidth", "PanelWidth", "ConnectorsIn", "ConnectorsInDistances", "ConnectorsOut", "ConnectorsOutDistances", "BlockHeight" },
                new object[] { "Rack", "1", "R1", none, "Front", "R1, width 483, 3 units, depth 800", none, 0.0, 0.0, none, 0.0, 0.0, none, none, none, none, 0.0 },
                new object[] { "Device", "2", "SW1", "Acme", "Mx-10", "Switch", "Video", 100.0, 50.0, "Room 1", 32.0, 8.0, "Video:1_HDMI(HDMI In\\", "4", "Network:1_RJ45(LAN\\----Network:1_RJ45(WAN\\", "4----8", 12.0 },
                new object[] { "Patch Panel", "3", "PP1|||01|||RJ45", none, "Width 483, Depth 100, Height 44", "Size is 1, connectors type RJ45", none, 200.0, 0.0, none, 0.0, 8.0, none, none, none, none, 0.0 },
                new object[] { "Termination Panel", "4", "TP1|||01|||XLR", none, "Width 483, Depth 50, Height 44", "Connectors: XLR,BNC", none, 300.0, 0.0, none, 0.0, 8.0, none, none, none, none, 0.0 },
            });

            // As AADB's schematic import draws each row it reads.
            foreach (GalririoItemCoordinates item in Visio.Visio.GetVisioData(file))
            {
                // The rack row keeps its view in Model, which is passed as the view name.
                if (item.Type == "Rack")
                    new DrawRack(new Rack { Rackname = item.Sysname, Width = "483", Height = "3", Depth = "800", View = item.Model }, uidoc, item.Model, item);
                if (item.Type == "Device")
                {
                    // Power comes from the catalogue, while the sysname and location are taken
                    // from the row.
                    Device dv = SQLiteMethods.GetDeviceInfo(item.Manufacturer, "Full_Table", item.Manufacturer, item.Model);
                    dv.Sysname = item.Sysname;
                    dv.Location = item.Location;
                    new DrawDevice(item, dv, uidoc, new List<string>(), new List<string>(), item.X - 16, item.Y - 4);
                }
                // Panels are shifted 21 left of their row's X, so 200 and 300 become the left
                // edges 179 and 279 checked below.
                if (item.Type == "Patch Panel") { item.X -= 21; new DrawPatchPanel(item, uidoc); }
                if (item.Type == "Termination Panel") { item.X -= 21; new DrawTerminationPanel(item, uidoc); }
            }

            // Exactly one group of each kind must exist.
            var groups = new[] { "GALRIRIO_Rack", "GALRIRIO_Device", "GALRIRIO_PatchPanel", "GALRIRIO_TerminationPanel" }.Select(name => Groups(uidoc.Document, name).Single()).ToList();
            Assert.Equal(new[] { "01", "02", "03", "R1", "Front" }, Texts(groups[0]));
            // The ---- in ConnectorsOut yields two outputs, so RJ45 appears twice, with LAN and
            // then WAN.
            Assert.Equal(new[] { "HDMI", "HDMI In", "RJ45", "LAN", "RJ45", "WAN", "SW1", "Acme", "Mx-10", "12.5 W" }, Texts(groups[1]));
            Assert.Equal(new[] { "PP1", "01", "01", "RJ45" }, Texts(groups[2]));
            // Only the connector named in Sysname, XLR, is drawn, although the description lists
            // XLR and BNC.
            Assert.Equal(new[] { "TP1", "01", "01", "XLR" }, Texts(groups[3]));
            // The location comes from the row, not from the catalogue.
            Assert.Equal("Room 1", groups[1].GetDataGalririoItem().Location);
            // The rack's unit numbers stand 4 mm left of it; the device's input stubs 6 mm left of its block at X - 16.
            Assert.Equal(new[] { -4.0, 78, 179, 279 }, groups.Select(g => System.Math.Round(g.get_BoundingBox(uidoc.ActiveView).Min.X / Mm, 3)));
        }

        [Fact]
        public void MaskClassDrawsAnOutlineAroundThePickedBlock()
        {
            var uidoc = NewDocument();
            SHARED.Settings.BlockWidth = Properties.Settings.Default.BlockWidth;
            Group block = DrawDevice(uidoc, "SW01", 0);
            // The lines already present are counted, so the mask's own lines can be taken by
            // skipping that many.
            int before = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailLine)).Count();

            // Each MaskClass call consumes one queued reference to the block.
            uidoc.Selection.ObjectsToPick.Enqueue(new Reference(block));
            new MaskClass("Rectangle", false, "Single", uidoc.Application);
            uidoc.Selection.ObjectsToPick.Enqueue(new Reference(block));
            new MaskClass("Hexagon", false, "Single", uidoc.Application);

            var mask = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailLine)).Cast<DetailLine>().Skip(before).ToList();
            // A rectangle mask adds 5 lines and a hexagon mask 9.
            Assert.Equal(5 + 9, mask.Count);
            // Mask lines are not put into any group.
            Assert.All(mask, l => Assert.Equal(ElementId.InvalidElementId, l.GroupId));
            // No mask line starts higher than 6 mm.
            Assert.Equal(6, System.Math.Round(mask.Max(l => l.GeometryCurve.GetEndPoint(0).Y) / Mm, 3));

            // The rounded rectangle: four sides and four corner arcs, joined into one outline.
            int drawn = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailCurve)).Count();
            uidoc.Selection.ObjectsToPick.Enqueue(new Reference(block));
            new MaskClass("Rounded", false, "Single", uidoc.Application);

            var rounded = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailCurve)).Cast<DetailCurve>().Skip(drawn).ToList();
            // The rounded outline is made of four arcs and four straight sides.
            Assert.Equal(new[] { 4, 4 }, new[] { rounded.Count(c => c.GeometryCurve is Arc), rounded.Count(c => c.GeometryCurve is Line) });
            var ends = rounded.SelectMany(c => new[] { c.GeometryCurve.GetEndPoint(0), c.GeometryCurve.GetEndPoint(1) }).ToList();
            // Every end point is shared by exactly two curves, so the eight pieces close into a
            // single loop.
            Assert.All(ends, p => Assert.Equal(2, ends.Count(q => q.IsAlmostEqualTo(p))));

            // A block whose members come back bottom line first, as after a regroup: the mask still
            // starts at the block's top-left corner.
            Group regrouped = GroupClass.MakeGroup(uidoc.Document, "GALRIRIO_Device", block.UngroupMembers().Reverse().ToList());
            int masked = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailLine)).Count();
            uidoc.Selection.ObjectsToPick.Enqueue(new Reference(regrouped));
            new MaskClass("Rectangle", false, "Single", uidoc.Application);

            var points = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailLine)).Cast<DetailLine>().Skip(masked)
                .SelectMany(l => new[] { l.GeometryCurve.GetEndPoint(0), l.GeometryCurve.GetEndPoint(1) }).ToList();
            // The outline still spans from X 0 up to a top at 6 mm, whatever the member order.
            Assert.Equal(new[] { 0.0, 6 }, new[] { points.Min(q => q.X), points.Max(q => q.Y) }.Select(v => System.Math.Round(v / Mm, 3)));
        }

        [Fact]
        public void CreateCableLabelWritesTheCableOfTheImportedRow()
        {
            var uidoc = NewDocument();

            // Model holds the output end and Description the input end, each as |-separated
            // fields: sysname, connector, description, an empty field, location and model.
            new CreateCableLabel(uidoc, new GalririoItemCoordinates { Sysname = "C01", X = 10, Y = 20, Model = "A01|RJ45|LAN||Room 1|Mx-10", Description = "B01|HDMI|HDMI In 01||Room 2|Mx-20" });

            TextNote label = new FilteredElementCollector(uidoc.Document).OfClass(typeof(TextNote)).Cast<TextNote>().Single();
            Assert.Equal("C01", label.Text);
            // X and Y are read as millimetres: the label sits at 10 and 20 mm, converted to feet.
            Assert.True(label.Coord.IsAlmostEqualTo(new XYZ(10 * Mm, 20 * Mm, 0)));
            GalririoCable cable = label.GetDataGalririoCable();
            Assert.Equal(new[] { "A01", "RJ45", "LAN", "Room 1", "Mx-10", "B01", "HDMI In 01", "Room 2", "Mx-20" },
                new[] { cable.SysnameOut, cable.ConnectorOut, cable.DescriptionOut, cable.LocationOut, cable.ModelOut, cable.SysnameIn, cable.DescriptionIn, cable.LocationIn, cable.ModelIn });
        }

        [Fact]
        public void CreateLabelTextPlacesTheLabelBesideEachEnd()
        {
            var uidoc = NewDocument();
            var cable = new GalririoCable("C01", new ConnectorInfo { Sysname = "A01", Connector = "RJ45", Description = "LAN", Location = "", Model = "Mx-10" }, new ConnectorInfo { Sysname = "B01", Connector = "RJ45", Description = "LAN", Location = "", Model = "Mx-10" });

            // The Start label goes 6 mm right of its point and the End label 13 mm left of its
            // point, both 1.5 mm above.
            new CreateLabelText(uidoc, cable, "C01", true, new XYZ(0, 0, 0), "Start");
            new CreateLabelText(uidoc, cable, "C01", true, new XYZ(1, 0, 0), "End");

            var labels = new FilteredElementCollector(uidoc.Document).OfClass(typeof(TextNote)).Cast<TextNote>().ToList();
            Assert.True(labels[0].Coord.IsAlmostEqualTo(new XYZ(6 * Mm, 1.5 * Mm, 0)));
            Assert.True(labels[1].Coord.IsAlmostEqualTo(new XYZ(1 - 13 * Mm, 1.5 * Mm, 0)));
            Assert.All(labels, l => Assert.Equal("C01", l.Text));
            // Each label stores the whole cable, so the End label still reads B01 as the input
            // sysname.
            Assert.Equal("B01", labels[1].GetDataGalririoCable().SysnameIn);
        }

        [Fact]
        public void DrawTableListsTheDevicesOfTheRack()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));
            var devices = new List<GalririoItem>
            {
                new GalririoItem { Type = "Device", Sysname = "SW01", Manufacturer = "Acme", Model = "Mx-10", Location = "R1, Unit 05, Front" },
                new GalririoItem { Type = "Patch Panel", Sysname = "PP1", Location = "R1, Unit 01, Front" },
            };

            // Rows stay in input order, not unit order. Each row writes location, sysname,
            // manufacturer and model joined by a space (or the type for the patch panel), and a
            // count of 1.
            Tables.Table.DrawTable("R1", devices, uidoc);

            Group table = Groups(uidoc.Document, "GALRIRIO_Table").Single();
            Assert.Equal(new[] { "R1", "R1, Unit 05, Front", "SW01", "Acme Mx-10", "1", "R1, Unit 01, Front", "PP1", "Patch Panel", "1" }, Texts(table));
            // Three lines plus thirteen for each of the two item rows.
            Assert.Equal(3 + 2 * 13, Members<DetailLine>(table).Count);
        }

        [Fact]
        public void DrawTableWritesTheChosenColumnsOfEachDevice()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));
            var headers = new List<Tables.GUI.GalririoItemHeader> { new Tables.GUI.GalririoItemHeader { HeaderText = "Sysname" }, new Tables.GUI.GalririoItemHeader { HeaderText = "Model" } };

            // This overload writes a header row of the chosen column names, then one row of values
            // per item.
            Tables.Table.DrawTable(headers, true, new List<GalririoItem> { new GalririoItem { Sysname = "SW01", Model = "Mx-10" } }, uidoc);

            Group table = Groups(uidoc.Document, "GALRIRIO_Table").Single();
            Assert.Equal(new[] { "Sysname", "Model", "SW01", "Mx-10" }, Texts(table));
            // Four lines for each of the 2 x 2 cells.
            Assert.Equal(2 * 2 * 4, Members<DetailLine>(table).Count);
        }

        [Fact]
        public void DrawTableWritesTheChosenFieldsOfEachCable()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));
            var cable = new GalririoCable("C01", new ConnectorInfo { Sysname = "SW01", Connector = "RJ45", Description = "LAN", Model = "Mx-10" }, new ConnectorInfo { Sysname = "PC1", Connector = "RJ45", Description = "LAN", Model = "Pc" });

            // The column names double as field names of the cable, and the header row repeats
            // them.
            Tables.Table.DrawTable(new List<string> { "CableNumber", "SysnameOut", "SysnameIn" }, new List<GalririoCable> { cable }, uidoc);

            Group table = Groups(uidoc.Document, "GALRIRIO_Table").Single();
            Assert.Equal(new[] { "CableNumber", "SysnameOut", "SysnameIn", "C01", "SW01", "PC1" }, Texts(table));
            // Four lines for each cell, in 2 rows by 3 columns.
            Assert.Equal(2 * 3 * 4, Members<DetailLine>(table).Count);
        }

        [Fact]
        public void DrawTableWritesTheProjectAttributesOfEachDevice()
        {
            var uidoc = NewDocument();
            uidoc.Selection.PointsToPick.Enqueue(new XYZ(0, 0, 0));
            // A parameter library in the table folder: ids 1 and 2 are Slot and Weight, and each
            // Devices row links a value to one id by sysname.
            Run("table\\GalririoParameters.sqlite3",
                "CREATE TABLE Parameters (id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))",
                "INSERT INTO Parameters (parameter) VALUES ('Slot'), ('Weight')",
                "CREATE TABLE Devices (id INTEGER PRIMARY KEY AUTOINCREMENT, sysname STRING, manufacturer STRING, model STRING, value STRING, parameter INTEGER)",
                "INSERT INTO Devices (sysname, manufacturer, model, value, parameter) VALUES ('SW1', 'Acme', 'Mx-10', '2 kg', 2), ('SW2', 'Acme', 'Mx-10', '4', 1)");

            // Each sysname gets a row with the values it has. SW1 has only Weight and SW2 only
            // Slot, so each row writes one value.
            Tables.Table.DrawTable(new List<string> { "Slot", "Weight" }, new List<string> { "SW1", "SW2" }, "table", uidoc);

            Group table = Groups(uidoc.Document, "GALRIRIO_Table").Single();
            Assert.Equal(new[] { "Slot", "Weight", "SW1", "2 kg", "SW2", "4" }, Texts(table));
            // 24 lines across the header row and the two device rows.
            Assert.Equal(3 * (3 * 2 + 2), Members<DetailLine>(table).Count);
        }

        [Fact]
        public void DrawDeviceFromTheImportDrawsEachCopyOfAConnectorAtItsOwnHeight()
        {
            var uidoc = NewDocument();
            // Video:2 makes two HDMI inputs, and ConnectorsInDistances gives each its own height,
            // 4 and 8. The single empty ConnectorsOut entry draws no output stub.
            var item = new GalririoItemCoordinates { Sysname = "SW1", BlockWidth = 32, BlockHeight = 12, ConnectorsIn = new List<string> { "Video:2_HDMI(HDMI In\\" }, ConnectorsInDistances = new List<double> { 4, 8 }, ConnectorsOut = new List<string> { "" }, ConnectorsOutDistances = new List<double>() };
            var dv = new Device { Sysname = "SW1", Manufacturer = "Acme", Model = "Mx-10", Power = 12.5 };

            // As AADB's schematic import draws a device row.
            Group group = new DrawDevice(item, dv, uidoc, new List<string>(), new List<string>(), 0, 0).ReturnGroup();

            var stubs = Members<DetailLine>(group).Where(l => System.Math.Round(l.GeometryCurve.Length / Mm) == 6);
            // The two stubs start 4 and 8 mm below the block's top at Y 0, one per distance.
            Assert.Equal(new[] { -4.0, -8 }, stubs.Select(l => System.Math.Round(l.GeometryCurve.GetEndPoint(0).Y / Mm, 3)));
        }

        [Fact]
        public void HexagonFromTheImportIsDrawnOnTheSideItsDirectionGives()
        {
            var uidoc = NewDocument();
            var ci = new ConnectorInfo { Sysname = "A01", Connector = "RJ45", Description = "LAN", Location = "", Model = "Mx-10" };

            // As AADB's schematic import draws each end: the export writes "Left" for a marker drawn
            // to the right of its point and "Right" for one drawn to its left.
            foreach (var (type, direction) in new[] { ("OUT", "Left"), ("OUT", "Right"), ("IN", "Left"), ("IN", "Right") })
                new Hexagon(uidoc.Application, new GalririoPoint(0, 0), direction, ci, ci, type, "C01", "B01 LAN");

            var markers = Groups(uidoc.Document, "GALRIRIO_AdvancedCabling");
            // The first line ends 25 mm right of the point for Left and 25 mm left for Right,
            // whatever the end type.
            Assert.Equal(new[] { 25.0, -25, 25, -25 }, markers.Select(m => System.Math.Round(Members<DetailLine>(m)[0].GeometryCurve.GetEndPoint(1).X / Mm, 3)));
            // The 7 characters make the box 17 mm long; the text starts 2 mm inside its left tip.
            Assert.Equal(new[] { 27.0, -41.6, 27, -41.6 }, markers.Select(m => System.Math.Round(Members<TextNote>(m).Single().Coord.X / Mm, 3)));
        }
    }
}
