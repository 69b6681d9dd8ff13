using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Customization;
using TelneBex.Excel_SM;
using TelneBex.Geometry;
using TelneBex.Revit;
using Xunit;

namespace TelneBex.Tests
{
    public class AadbTests : TestData
    {
        [Fact]
        public void SchemesManagerListRowsAreComparedWithTheCatalogueAndTheDrawing()
        {
            Catalogue("Acme", "Mx-10", "", "");
            var doc = NewDocument().Document;
            foreach (var drawn in new[] { ("SW1", "Mx-10"), ("SW4", "Mx-20") })
            {
                var line = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)));
                GroupClass.StoreData(GroupClass.MakeGroup(doc, "GALRIRIO_Device", new List<ElementId> { line.Id }),
                    new GalririoItem { Type = "Device", Sysname = drawn.Item1, Manufacturer = "Acme", Model = drawn.Item2, Description = "", Power = "", IP = "", Location = "" });
            }
            // The four rows, set against two drawn devices and one catalogued model, give one case
            // each. SW1 is drawn as listed, SW2 is not drawn, SW3 has a model missing from the
            // catalogue, and SW4 is drawn as Mx-20 but listed as Mx-10.
            var listed = new[] { ("SW1", "Mx-10"), ("SW2", "Mx-10"), ("SW3", "Mx-99"), ("SW4", "Mx-10") }
                .Select(x => new GalririoItem { Type = "Device", Sysname = x.Item1, Manufacturer = "Acme", Model = x.Item2 }).ToList();
            listed.Add(new GalririoItem { Type = "Hard Option", Sysname = "", Manufacturer = "Acme", Model = "CARD-1" });
            // The columns of the Schemes Manager's equipment export.
            Excel.Excel.WriteEquipment(listed, new List<string> { "Type", "Number", "Sysname", "Manufacturer", "Model", "Description", "Quantity", "Location", "Power", "IP" }, "Equipment List", "sm.xlsx");

            var vm = new SMExcelItemViewModel();
            vm.ExcelItemUpdate(doc, doc.ActiveView, "sm.xlsx");

            // The expected list has four entries, so the Hard Option row written above must not
            // become an item. A row that is listed and catalogued but not drawn keeps an empty
            // state.
            Assert.Equal(new[] { "SW1 Acme Mx-10:OK", "SW2 Acme Mx-10:", "SW3 Acme Mx-99:Not In Database", "SW4 Acme Mx-10:Different" },
                vm.SMExcelItems.Select(x => $"{x.Sysname} {x.Model}:{x.State}"));
        }

        [Fact]
        public void ACopiedCableMarkerIsRelabelledWithTheNewSysnames()
        {
            var uidoc = NewDocument();
            var doc = uidoc.Document;
            var ciOut = new ConnectorInfo { Sysname = "A01", Connector = "RJ45", Description = "LAN", Model = "Mx-10" };
            var ciIn = new ConnectorInfo { Sysname = "B01", Connector = "HDMI", Description = "HDMI In 01", Model = "Mx-20" };
            new CreateLabelText(uidoc, new GalririoCable("C01", ciOut, ciIn), "C01", true, new XYZ(0, 0, 0), "Start");
            new Feather(uidoc.Application, new Connectors.GalririoPoint(0, 0), "Right", ciIn, ciOut, "OUT", "C01");
            // Single makes the test fail unless the label and the feather together leave exactly
            // one group in the document.
            Group marker = new FilteredElementCollector(doc).OfClass(typeof(Group)).Cast<Group>().Single();

            // As AADB copies the picked elements with a prefix.
            ElementId copy = ElementTransformUtils.CopyElements(doc.ActiveView, new List<ElementId> { marker.Id }, doc.ActiveView, Transform.CreateTranslation(new XYZ(1, 0, 0)), new CopyPasteOptions()).Single();
            GalririoCable cable = GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(doc, doc.ActiveView).Single(x => x.CableNumber == "C01");
            TextReplacement.ChangeText((Group)doc.GetElement(copy), uidoc.Application, "N-", "", cable);

            var markers = new FilteredElementCollector(doc).OfClass(typeof(Group)).Cast<Group>().ToList();
            // The copied marker must carry the prefixed cable number and the prefixed input
            // sysname, with the connector description left as it was, while the original keeps its
            // text.
            Assert.Equal(new[] { "C01", "N-C01" }, markers.Select(m => m.GetDataGalririoAdvancedCabling()));
            Assert.Equal(new[] { "B01 HDMI In 01", "N-B01 HDMI In 01" }, markers.Select(m => string.Join("", m.GetMemberIds().Select(doc.GetElement).OfType<TextNote>().Select(t => t.Text))));
            // Checks that relabelling left the copy with as many members as the original marker.
            Assert.Equal(marker.GetMemberIds().Count, markers[1].GetMemberIds().Count);
        }
    }
}
