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
    /// What the smaller windows' handlers and the Schemes Manager's grids leave in the document, through the
    /// classes beneath them.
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

            // Reading back turns the stored Device into a GalririoItem of type Device with
            // quantity 1, and its ModelObjectId points at the element holding the data.
            Assert.Equal(new[] { "Device", "DEV01", "Acme", "Mx-10", "1" }, new[] { item.Type, item.Sysname, item.Manufacturer, item.Model, item.Quantity });
            Assert.Equal(element.Id, item.ModelObjectId);
            // An element that never had data stored returns null rather than an empty item.
            Assert.Null(GalririoModelObjectClass.GetDataGalririoModelObject(doc.AddElement(new FamilyInstance())));
        }

        [Fact]
        public void AModelObjectIsRenamedAndItsDataDeleted()
        {
            var doc = NewDocument().Document;
            var element = doc.AddElement(new FamilyInstance());
            GalririoModelObjectClass.StoreDataGalririoModelObject(element, "GalririoModelObjects", new Device { Sysname = "CAM1", Manufacturer = "Acme", Model = "Mx-10", IP = "10.0.0.5" });
            GalririoItem avi = GalririoModelObjectClass.GetDataGalririoModelObject(element);

            // As the Schemes Manager's model-object grid renames and deletes a row.
            GalririoModelObjectClass.RenameGalririoModelObjects(doc, doc.ActiveView, "CAM2", avi.ModelObjectId, avi);
            // Renaming keeps the other stored fields, IP included, and changes only the sysname to
            // CAM2.
            GalririoItem renamed = GalririoModelObjectClass.GetDataGalririoModelObject(element);
            GalririoModelObjectClass.DeleteGalririoModelObjects(doc, doc.ActiveView, renamed.ModelObjectId);

            Assert.Equal(new[] { "CAM2", "Acme", "Mx-10", "10.0.0.5" }, new[] { renamed.Sysname, renamed.Manufacturer, renamed.Model, renamed.IP });
            Assert.Null(GalririoModelObjectClass.GetDataGalririoModelObject(element));
            // Deleting removes only the stored data; the element itself stays in the document
            // under the same id.
            Assert.Same(element, doc.GetElement(avi.ModelObjectId));
        }

        [Fact]
        public void AKitAssignmentIsListedForTheViewAndRemoved()
        {
            var doc = NewDocument().Document;
            var element = doc.AddElement(new FamilyInstance { OwnerViewId = doc.ActiveView.Id });
            // A second instance in the same view has no assignment, so Single checks that only
            // elements with stored data are listed.
            doc.AddElement(new FamilyInstance { OwnerViewId = doc.ActiveView.Id });

            RevitAssignmentClass.StoreData("", new EquipmentAssignmentClass { Description = "HDMI 2 m", Quantity = "4", Family = "" }, element);
            var assignments = new AssignmentsViewModel(doc, doc.ActiveView);
            EquipmentAssignmentClass listed = assignments.Assignments.Single();
            RevitAssignmentClass.RemoveAssignment(doc, doc.GetElement(listed.Id));
            // The list is refreshed by this call after removal. `listed`, taken before the
            // removal, still holds the old description, quantity and id.
            assignments.AssignmentsViewModelUpdate(doc, doc.ActiveView);

            Assert.Equal(new object[] { "HDMI 2 m", "4", element.Id }, new object[] { listed.Description, listed.Quantity, listed.Id });
            Assert.Empty(assignments.Assignments);
        }

        [Fact]
        public void AViewLinkIsReadAndRemoved()
        {
            var doc = NewDocument().Document;
            var line = doc.Create.NewDetailCurve(doc.ActiveView, Line.CreateBound(new XYZ(0, 0, 0), new XYZ(1, 0, 0)));
            Group group = GroupClass.MakeGroup(doc, "GALRIRIO_Device", new List<ElementId> { line.Id });
            var model = doc.AddElement(new FamilyInstance());

            // The sysname is stored with a trailing space, which is gone when it is read back.
            ViewSchemes.StoreViewSchemesData(group, "SW1 ", model.Id);
            GalririoViewConnect link = ViewSchemes.GetViewSchemesData(group);
            ViewSchemes.RemoveViewSchemesData(doc, group);

            Assert.Equal(new object[] { "SW1", model.Id }, new object[] { link.Sysname, link.ID });
            // After removal the group reads back an empty Sysname, not null.
            Assert.Equal("", ViewSchemes.GetViewSchemesData(group).Sysname);
        }
    }
}
