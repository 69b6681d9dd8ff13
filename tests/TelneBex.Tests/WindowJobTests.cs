using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Assignments;
using TelneBex.Revit;
using TelneBex.SQLite;
using TelneBex.Views;
using Xunit;

namespace TelneBex.Tests
{
    /// <summary>
    /// What the smaller windows' handlers leave in the document, through the classes beneath them.
    /// </summary>
    public class WindowJobTests : TestData
    {
        [Fact]
        public void ModelAssignerStoresTheCatalogueDeviceOnAModelElement()
        {
            Catalogue("Acme", "Mx-10", "No", "No");
            var doc = NewDocument().Document;
            var element = doc.AddElement(new FamilyInstance());

            Device device = SQLiteMethods.GetDeviceInfo("Acme", "Full_Table", "Acme", "Mx-10");
            device.Sysname = "DEV" + "01";
            GalririoModelObjectClass.StoreDataGalririoModelObject(element, "GalririoModelObjects", device);
            GalririoItem item = GalririoModelObjectClass.GetDataGalririoModelObject(element);

            Assert.Equal(new[] { "Device", "DEV01", "Acme", "Mx-10", "1" }, new[] { item.Type, item.Sysname, item.Manufacturer, item.Model, item.Quantity });
            Assert.Equal(element.Id, item.ModelObjectId);
            Assert.Null(GalririoModelObjectClass.GetDataGalririoModelObject(doc.AddElement(new FamilyInstance())));
        }

        [Fact]
        public void AKitAssignmentIsListedForTheView()
        {
            var doc = NewDocument().Document;
            var element = doc.AddElement(new FamilyInstance { OwnerViewId = doc.ActiveView.Id });
            doc.AddElement(new FamilyInstance { OwnerViewId = doc.ActiveView.Id });

            RevitAssignmentClass.StoreData("", new EquipmentAssignmentClass { Description = "HDMI 2 m", Quantity = "4", Family = "" }, element);
            EquipmentAssignmentClass listed = new AssignmentsViewModel(doc, doc.ActiveView).Assignments.Single();

            Assert.Equal(new object[] { "HDMI 2 m", "4", element.Id }, new object[] { listed.Description, listed.Quantity, listed.Id });
        }

        [Fact]
        public void AViewLinkIsReadAndRemoved()
        {
            var doc = NewDocument().Document;
            var line = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)));
            Group group = GroupClass.MakeGroup(doc, "GALRIRIO_Device", new List<ElementId> { line.Id });
            var model = doc.AddElement(new FamilyInstance());

            ViewSchemes.StoreViewSchemesData(group, "SW1 ", model.Id);
            GalririoViewConnect link = ViewSchemes.GetViewSchemesData(group);
            ViewSchemes.RemoveViewSchemesData(doc, group);

            Assert.Equal(new object[] { "SW1", model.Id }, new object[] { link.Sysname, link.ID });
            Assert.Equal("", ViewSchemes.GetViewSchemesData(group).Sysname);
        }
    }
}
