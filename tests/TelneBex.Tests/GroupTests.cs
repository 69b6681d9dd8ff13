using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Revit;
using Xunit;

namespace TelneBex.Tests
{
    public class GroupTests : TestData
    {
        [Fact]
        public void CablesStoredOnLabelsAreListedAndSharedEndsMarked()
        {
            var doc = NewDocument().Document;
            var start = new ConnectorInfo { Sysname = "SW1", Connector = "RJ45", Description = "LAN 1", Model = "Mx-10" };
            var panel = new ConnectorInfo { Sysname = "PP1", Connector = "RJ45", Description = "1", Model = "Panel" };
            var other = new ConnectorInfo { Sysname = "PC1", Connector = "RJ45", Description = "LAN", Model = "Pc" };
            var options = new TextNoteOptions { TypeId = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).FirstElement().Id };
            foreach (var cable in new[] { new GalririoCable("C2", start, other), new GalririoCable("C1", start, panel), new GalririoCable("C3", new ConnectorInfo { Sysname = "PC2", Connector = "RJ45", Description = "LAN", Model = "Pc" }, panel), new GalririoCable("C4", panel, other) })
            {
                GroupClass.StoreDataGalririoCable(TextNote.Create(doc, doc.ActiveView.Id, new XYZ(0, 0, 0), cable.CableNumber, options), cable);
            }

            var cables = new GalririoCablesViewModel(doc, doc.ActiveView).GalririoCables;

            Assert.Equal(new[] { "C1:Yellow", "C2:Yellow", "C3:White", "C4:Yellow" }, cables.Select(x => x.CableNumber + ":" + (x.CableColor ?? "White")));
        }
    }
}
