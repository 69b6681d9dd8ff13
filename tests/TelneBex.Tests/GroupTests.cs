using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Options;
using TelneBex.Revit;
using Xunit;

namespace TelneBex.Tests
{
    public class GroupTests : TestData
    {
        static List<Group> Devices(Document doc) =>
            new FilteredElementCollector(doc).OfClass(typeof(Group)).Cast<Group>().Where(g => g.Name == "GALRIRIO_Device").ToList();

        [Fact]
        public void CablesStoredOnLabelsAreListedAndSharedEndsMarked()
        {
            var doc = NewDocument().Document;
            var start = new ConnectorInfo { Sysname = "SW1", Connector = "RJ45", Description = "LAN 1", Model = "Mx-10" };
            var panel = new ConnectorInfo { Sysname = "PP1", Connector = "RJ45", Description = "1", Model = "Panel" };
            var other = new ConnectorInfo { Sysname = "PC1", Connector = "RJ45", Description = "LAN", Model = "Pc" };
            var options = new TextNoteOptions { TypeId = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).FirstElement().Id };
            // The cables are stored in the order C2, C1, C3, C4. SW1's LAN 1 starts both C1 and
            // C2, PC1's LAN ends both C2 and C4, and the PC2 end of C3 appears in no other cable.
            foreach (var cable in new[] { new GalririoCable("C2", start, other), new GalririoCable("C1", start, panel), new GalririoCable("C3", new ConnectorInfo { Sysname = "PC2", Connector = "RJ45", Description = "LAN", Model = "Pc" }, panel), new GalririoCable("C4", panel, other) })
            {
                GroupClass.StoreDataGalririoCable(TextNote.Create(doc, doc.ActiveView.Id, new XYZ(0, 0, 0), cable.CableNumber, options), cable);
            }

            var cables = new GalririoCablesViewModel(doc, doc.ActiveView).GalririoCables;

            // The list comes back sorted by cable number. A null CableColor is shown as White, so
            // only C3 is expected to carry no colour.
            Assert.Equal(new[] { "C1:Yellow", "C2:Yellow", "C3:White", "C4:Yellow" }, cables.Select(x => x.CableNumber + ":" + (x.CableColor ?? "White")));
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
            // The block drawn as SW01 with SOFT-1 is expected to end up named SW02, and the other
            // block to end up named SW01.
            GroupClass.RenameItems(doc, doc.ActiveView, rows, new List<GalririoItem> { new GalririoItem { Sysname = "SW02", IP = "" }, new GalririoItem { Sysname = "SW01", IP = "" } });

            Group renamed = Devices(doc).Single(g => g.GetDataGalririoItem().Sysname == "SW02");
            var hard = renamed.GetHardOptionsData();
            var soft = renamed.GetSoftOptionsData();
            // Option data follows the block, not the name. The former SW01 block keeps CARD-1 and
            // SOFT-1, and both option keys take its new name.
            Assert.Equal(new[] { "SW02", "CARD-1", "SW02", "SOFT-1" }, new[] { hard.Key, hard.Value.Single(), soft.Key, soft.Value.Single() });
            var texts = renamed.GetMemberIds().Select(doc.GetElement).OfType<TextNote>().Select(t => t.Text).ToList();
            Assert.Contains("SW02", texts);
            Assert.DoesNotContain("SW01", texts);
            GalririoCable cable = label.GetDataGalririoCable();
            // The label's ends are renamed too. SW01 was the out end and now reads SW02, while
            // SW02 at the in end now reads SW01.
            Assert.Equal(new[] { "SW02", "SW01" }, new[] { cable.SysnameOut, cable.SysnameIn });
        }

        [Fact]
        public void PlacingADeviceInARackKeepsItsSoftOptions()
        {
            var uidoc = NewDocument();
            var doc = uidoc.Document;
            Group picked = DrawDevice(uidoc, "SW01", 0, "SOFT-1");
            GalririoItem item = picked.GetDataGalririoItem();
            // The same item is passed as both the old and the new data, so the location set here
            // is the only change.
            item.Location = "R1, Unit 03, Front";

            // The regroup that the Racks window runs on the schematic's devices once the device is placed.
            GroupClass.ReconfigureGroups(doc, RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(doc, doc.ActiveView), "GALRIRIO_Device", item, item,
                picked.GetHardOptionsData().Value, picked.GetSoftOptionsData().Value);

            // Single shows that the regroup leaves one device block in place of the old one, and
            // that block carries the new location and the soft option.
            Group rebuilt = Devices(doc).Single();
            Assert.Equal(new[] { "R1, Unit 03, Front", "SOFT-1" }, new[] { rebuilt.GetDataGalririoItem().Location, rebuilt.GetSoftOptionsData().Value.Single() });
        }
    }
}
