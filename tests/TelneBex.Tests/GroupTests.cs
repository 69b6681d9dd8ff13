using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Revit;
using Xunit;

namespace TelneBex.Tests
{
    public class GroupTests : TestData
    {
        static Group DrawGroup(Document doc, string name)
        {
            var line = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)));
            return GroupClass.MakeGroup(doc, name, new List<ElementId> { line.Id });
        }

        [Fact]
        public void AnItemStoredOnAGroupIsReadBack()
        {
            var doc = NewDocument().Document;
            Group group = DrawGroup(doc, "GALRIRIO_Device");

            GroupClass.StoreData(group, new GalririoItem { Type = "Device", Sysname = "SW1", Manufacturer = "Acme", Model = "Mx-10", Description = "Switch", Power = "12", IP = "10.0.0.1", Location = "Room 1" });
            GalririoItem item = group.GetDataGalririoItem();

            Assert.Equal("GALRIRIO_Device", group.Name);
            Assert.Equal(new[] { "SW1", "Acme", "Mx-10", "1", "10.0.0.1", "Room 1" }, new[] { item.Sysname, item.Manufacturer, item.Model, item.Quantity, item.IP, item.Location });
            Assert.Equal(group.Id, item.ID);
            Assert.ThrowsAny<System.Exception>(() => DrawGroup(doc, "Other").GetDataGalririoItem());
        }

        [Fact]
        public void CablesStoredOnLabelsAreListedAndSharedEndsMarked()
        {
            var doc = NewDocument().Document;
            var start = new ConnectorInfo { Sysname = "SW1", Connector = "RJ45", Description = "LAN 1", Model = "Mx-10" };
            var panel = new ConnectorInfo { Sysname = "PP1", Connector = "RJ45", Description = "1", Model = "Panel" };
            var other = new ConnectorInfo { Sysname = "PC1", Connector = "RJ45", Description = "LAN", Model = "Pc" };
            var options = new TextNoteOptions { TypeId = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).FirstElement().Id };
            foreach (var cable in new[] { new GalririoCable("C2", start, other), new GalririoCable("C1", start, panel), new GalririoCable("C3", new ConnectorInfo { Sysname = "PC2", Connector = "RJ45", Description = "LAN", Model = "Pc" }, panel) })
            {
                GroupClass.StoreDataGalririoCable(TextNote.Create(doc, doc.ActiveView.Id, new XYZ(0, 0, 0), cable.CableNumber, options), cable);
            }

            var cables = GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(doc, doc.ActiveView);

            Assert.Equal(new[] { "C1:Yellow", "C2:Yellow", "C3:White" }, cables.Select(x => x.CableNumber + ":" + (x.CableColor ?? "White")));
        }
    }
}
