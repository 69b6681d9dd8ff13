using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Excel_SM;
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
            string file = Workbook("sm.xlsx", new[]
            {
                new object[] { "Type", "Number", "Sysname", "Manufacturer", "Model" },
                new object[] { "Device", "1", "SW1", "Acme", "Mx-10" },
                new object[] { "Device", "2", "SW2", "Acme", "Mx-10" },
                new object[] { "Device", "3", "SW3", "Acme", "Mx-99" },
                new object[] { "Device", "4", "SW4", "Acme", "Mx-10" },
                new object[] { "Hard Option", "5", "", "Acme", "CARD-1" }
            });

            var vm = new SMExcelItemViewModel();
            vm.ExcelItemUpdate(doc, doc.ActiveView, file);

            Assert.Equal(new[] { "SW1 Acme Mx-10:OK", "SW2 Acme Mx-10:", "SW3 Acme Mx-99:Not In Database", "SW4 Acme Mx-10:Different" },
                vm.SMExcelItems.Select(x => $"{x.Sysname} {x.Model}:{x.State}"));
        }
    }
}
