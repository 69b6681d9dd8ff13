/*
 * Keeps a three-string record of family, description and quantity on Revit elements through
 * extensible storage. Each public method first rebuilds the schema with CreateSchema, which
 * registers it or, when registration throws, picks up an already registered schema of the same
 * name. GetAssignments reads the record through GetData from every non-type element in a view and
 * keeps those that yield one. The two StoreData overloads write the record and RemoveAssignment
 * deletes it. Writing and deleting change the element, which the Revit API permits only inside an
 * open transaction.
 */
using TelneBex.Additional;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelneBex.Assignments {
  public static class RevitAssignmentClass {
    /// <summary>
    /// Создает схему данных для записи Assignment
    /// </summary>
    /// <returns></returns>
    private static Autodesk.Revit.DB.ExtensibleStorage.Schema CreateSchema(string schemaName) {
      // The fixed GUID identifies the schema, so every call builds the same definition and all
      // methods share one stored record per element.
      var schemaBuilder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(new Guid("7d129162-75f3-4755-944c-ac32e2d3ff90"));
      schemaBuilder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
      // Any add-in may read the fields, but writing is limited to add-ins with the vendor id set
      // on the next line.
      schemaBuilder.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor);
      schemaBuilder.SetVendorId("GALRIRIO");

      //Создание полей
      schemaBuilder.AddSimpleField("GALRIRIOAssignmentFamily", typeof(string));
      schemaBuilder.AddSimpleField("GALRIRIOAssignmentDescription", typeof(string));
      schemaBuilder.AddSimpleField("GALRIRIOAssignmentQuantity", typeof(string));
      schemaBuilder.SetSchemaName(schemaName);

      // Регистрация схемы
      Autodesk.Revit.DB.ExtensibleStorage.Schema schema = null;
      try {
        schema = schemaBuilder.Finish();
      } catch (Autodesk.Revit.Exceptions.InvalidOperationException) {
        // When Finish throws, the schema is found by name, not by GUID. If no name matches, the
        // method returns null and the caller fails on its first use of the schema.
        IList<Autodesk.Revit.DB.ExtensibleStorage.Schema> schemas = Autodesk.Revit.DB.ExtensibleStorage.Schema.ListSchemas();
        foreach (var sm in schemas) {
          if (sm.SchemaName == schemaName) {
            schema = sm;
            break;
          }
        }
      }

      return schema;
    }
    public static ObservableCollection<EquipmentAssignmentClass> GetAssignments(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.View view) {

      try {
        // Collects every element visible in the view, not only the annotated ones. Revit iterates
        // no collector without a filter, so element types, which no view shows, are filtered out.
        var collector = new Autodesk.Revit.DB.FilteredElementCollector(doc, view.Id).WhereElementIsNotElementType();
        var ids = collector.ToList().Select(v => v.Id).ToList();
        var assignments = new ObservableCollection<EquipmentAssignmentClass>();

        foreach (var id in ids) {
          var el = doc.GetElement(id);

          try {
            // An element without the record, or any other failure in GetData, throws here and the
            // empty catch drops that element, so the result holds only elements that carry the
            // record.
            var assignment = GetData(el);
            // The stored record holds no element id, so the id is copied from the element after
            // reading.
            assignment.Id = el.Id;
            assignments.Add(assignment);
          } catch (Exception) { }
        }

        return assignments;
      } catch {
        // Any failure outside the per-element loop yields an empty collection instead of an
        // exception.
        return new ObservableCollection<EquipmentAssignmentClass>();
      }

    }


    public static EquipmentAssignmentClass GetData(Autodesk.Revit.DB.Element el) {

      var schema = CreateSchema("GALRIRIO_Assignment");
      var entity = el.GetEntity(schema);
      EquipmentAssignmentClass eac = new EquipmentAssignmentClass();

      // Each field is trimmed, so a value stored with surrounding spaces comes back without them.
      // If a field holds null, Trim throws, and GetAssignments then skips the element like one
      // with no record.
      eac.Family = entity.Get<string>(schema.GetField("GALRIRIOAssignmentFamily")).Trim();
      eac.Description = entity.Get<string>(schema.GetField("GALRIRIOAssignmentDescription")).Trim();
      eac.Quantity = entity.Get<string>(schema.GetField("GALRIRIOAssignmentQuantity")).Trim();
      return eac;

    }

    public static void RemoveAssignment(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Element el) {

      Autodesk.Revit.DB.ExtensibleStorage.Schema schema = CreateSchema("GALRIRIO_Assignment");
      Autodesk.Revit.DB.ExtensibleStorage.Entity entity = el.GetEntity(schema);
      // Deletes only this schema's record; other extensible-storage entities on the element stay.
      el.DeleteEntity(schema);
    }



    /// <summary>
    /// The schemaName argument is ignored. Data is always written under "GALRIRIO_Assignment",
    /// which is the name GetData reads.
    /// </summary>
    public static void StoreData(string schemaName, EquipmentAssignmentClass eac, Autodesk.Revit.DB.Element el) {

      var schema = CreateSchema("GALRIRIO_Assignment");
      // SetEntity below replaces any record of this schema already on the element, so a write
      // fully overwrites the old record instead of merging with it.
      var entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
      entity.Set("GALRIRIOAssignmentFamily", eac.Family);
      entity.Set("GALRIRIOAssignmentDescription", eac.Description);

      entity.Set("GALRIRIOAssignmentQuantity", eac.Quantity);
      el.SetEntity(entity);



    }

    public static void StoreData(string schemaName, Assignment eac, Autodesk.Revit.DB.Element el) {

      var schema = CreateSchema("GALRIRIO_Assignment");
      var entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
      entity.Set("GALRIRIOAssignmentFamily", eac.Family);
      // Manufacturer, model and description are joined with single spaces: "Acme", "X1" and
      // "Amplifier" give "Acme X1 Amplifier". An empty part leaves a double or edge space, and
      // GetData trims only the edges.
      entity.Set("GALRIRIOAssignmentDescription", eac.Manufacturer + " " + eac.Model + " " + eac.Description);
      // This overload always stores the quantity "1".
      entity.Set("GALRIRIOAssignmentQuantity", "1");
      el.SetEntity(entity);



    }
  }
}
