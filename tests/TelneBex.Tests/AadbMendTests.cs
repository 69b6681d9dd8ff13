using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.Geometry;
using TelneBex.Options;
using TelneBex.Revit;
using TelneBex.SQLite;
using Xunit;

namespace TelneBex.Tests
{
    /// <summary>
    /// The masks, the rename and the rack placement of AADB's dialogs, through the classes their
    /// windows call.
    /// </summary>
    public class AadbMendTests : TestData
    {
        static List<Group> Devices(Document doc) =>
            new FilteredElementCollector(doc).OfClass(typeof(Group)).Cast<Group>().Where(g => g.Name == "GALRIRIO_Device").ToList();

        /// <summary>
        /// A device block with the hard option CARD-1 and the given soft options.
        /// </summary>
        static Group DrawDevice(UIDocument uidoc, string sysname, double x, params string[] softOptions)
        {
            Catalogue("Acme", "Mx-10", "Video:2_HDMI(HDMI In\\", "Network:1_RJ45(LAN\\");
            Device dv = SQLiteMethods.GetDeviceInfo("Acme", "Full_Table", "Acme", "Mx-10");
            dv.Sysname = sysname;
            return new DrawDevice(dv, uidoc, new List<string>(), true, new List<string> { "CARD-1" }, softOptions.ToList(), x, 0).ReturnGroup();
        }

        [Fact]
        public void TheRoundedMaskOutlinesTheBlockWithArcsAtItsCorners()
        {
            var uidoc = NewDocument();
            SHARED.Settings.BlockWidth = Properties.Settings.Default.BlockWidth;
            Group block = DrawDevice(uidoc, "SW01", 0);
            int before = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailCurve)).Count();

            uidoc.Selection.ObjectsToPick.Enqueue(new Reference(block));
            new MaskClass("Rounded", false, "Single", uidoc.Application);

            var mask = new FilteredElementCollector(uidoc.Document).OfClass(typeof(DetailCurve)).Cast<DetailCurve>().Skip(before).ToList();
            Assert.Equal(new[] { 4, 4 }, new[] { mask.Count(c => c.GeometryCurve is Arc), mask.Count(c => c.GeometryCurve is Line) });
            var ends = mask.SelectMany(c => new[] { c.GeometryCurve.GetEndPoint(0), c.GeometryCurve.GetEndPoint(1) }).ToList();
            Assert.All(ends, p => Assert.Equal(2, ends.Count(q => q.IsAlmostEqualTo(p))));
        }

        [Fact]
        public void RenamedDevicesKeepTheirOptionsAndTheCablesFollowTheirNames()
        {
            var uidoc = NewDocument();
            var doc = uidoc.Document;
            DrawDevice(uidoc, "SW01", 0, "SOFT-1");
            DrawDevice(uidoc, "SW02", 100);
            var options = new TextNoteOptions { TypeId = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).FirstElement().Id };
            TextNote label = TextNote.Create(doc, doc.ActiveView.Id, new XYZ(0, 0, 0), "C1", options);
            GroupClass.StoreDataGalririoCable(label, new GalririoCable("C1", new ConnectorInfo { Sysname = "SW01", Connector = "RJ45", Description = "LAN", Model = "Mx-10" },
                new ConnectorInfo { Sysname = "SW02", Connector = "HDMI", Description = "HDMI In 01", Model = "Mx-10" }));

            // The two names are swapped, as the window's rows would be edited.
            var rows = new List<GalririoItem> { new GalririoItem { Sysname = "SW01" }, new GalririoItem { Sysname = "SW02" } };
            GroupClass.RenameItems(doc, doc.ActiveView, rows, new List<GalririoItem> { new GalririoItem { Sysname = "SW02", IP = "" }, new GalririoItem { Sysname = "SW01", IP = "" } });

            Group renamed = Devices(doc).Single(g => g.GetDataGalririoItem().Sysname == "SW02");
            var hard = renamed.GetHardOptionsData();
            var soft = renamed.GetSoftOptionsData();
            Assert.Equal(new[] { "SW02", "CARD-1", "SW02", "SOFT-1" }, new[] { hard.Key, hard.Value.Single(), soft.Key, soft.Value.Single() });
            var texts = renamed.GetMemberIds().Select(doc.GetElement).OfType<TextNote>().Select(t => t.Text).ToList();
            Assert.Contains("SW02", texts);
            Assert.DoesNotContain("SW01", texts);
            GalririoCable cable = label.GetDataGalririoCable();
            Assert.Equal(new[] { "SW02", "SW01" }, new[] { cable.SysnameOut, cable.SysnameIn });
        }

        [Fact]
        public void PlacingADeviceInARackKeepsItsSoftOptions()
        {
            var uidoc = NewDocument();
            var doc = uidoc.Document;
            Group picked = DrawDevice(uidoc, "SW01", 0, "SOFT-1");
            GalririoItem item = picked.GetDataGalririoItem();
            item.Location = "R1, Unit 03, Front";

            // The regroup that the Racks window runs on the schematic's devices once the device is placed.
            GroupClass.ReconfigureGroups(doc, RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(doc, doc.ActiveView), "GALRIRIO_Device", item, item,
                picked.GetHardOptionsData().Value, picked.GetSoftOptionsData().Value);

            Group rebuilt = Devices(doc).Single();
            Assert.Equal(new[] { "R1, Unit 03, Front", "SOFT-1" }, new[] { rebuilt.GetDataGalririoItem().Location, rebuilt.GetSoftOptionsData().Value.Single() });
        }
    }
}
