/*
 * Stores device data on Revit elements through extensible storage and reads it back as
 * GalririoItem records. Each method gets its schema from CreateSchemaGalririoModelObject, which
 * builds the fixed-GUID schema once per session and afterwards looks up the registered one by
 * name. Listing scans chosen views for elements that carry an entity. Renaming and deleting
 * rewrite or drop that entity inside their own transactions, while StoreDataGalririoModelObject
 * writes without one and relies on the caller's. Failures on single elements while scanning are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using static TelneBex.Views.ModelViews;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;

namespace TelneBex.Additional
{
    public static class GalririoModelObjectClass
    {
        /// <summary>
        /// Builds a new entity with all ten fields and attaches it to the element, replacing any
        /// entity of the same schema. Revit requires an open transaction for SetEntity, and
        /// RenameGalririoModelObjects provides one.
        /// </summary>
        public static void StoreDataGalririoModelObject(Element group, string schemaName, Device device)
        {
            var schema = CreateSchemaGalririoModelObject(schemaName);
            var entity = new Entity(schema);

            // Type, quantity, description and note are fixed values, so rewriting an element
            // discards whatever those fields held before.
            entity.Set("GALRIRIOType", "Device");
            entity.Set("GALRIRIOSysname", device.Sysname);
            entity.Set("GALRIRIOManufacturer", device.Manufacturer ?? "");
            entity.Set("GALRIRIOModel", device.Model ?? "");
            entity.Set("GALRIRIODescription", "");
            entity.Set("GALRIRIOQuantity", "1");
            // Power is written as text with ToString and parsed back in
            // RenameGalririoModelObjects.
            entity.Set("GALRIRIOPower", device.Power.ToString());
            entity.Set("AVCADIP", device.IP ?? "");
            entity.Set("GALRIRIOLocation", device.Location ?? "");
            entity.Set("GALRIRIONote", "");

            group.SetEntity(entity);
        }

        /// <summary>
        /// The GUID identifies the schema. When Finish throws InvalidOperationException because a
        /// schema with that GUID is already registered, the catch returns the registered schema
        /// whose name matches schemaName, or null if none matches. Read access is public; write
        /// access is limited to the vendor id set here.
        /// </summary>
        public static Schema CreateSchemaGalririoModelObject(string schemaName)
        {
            var schemaBuilder = new SchemaBuilder(new Guid("966e8855-2a01-4072-82e2-c5ee87a4cbaf"));
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId("GALRIRIO");

            schemaBuilder.AddSimpleField("GALRIRIOType", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIOSysname", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIOManufacturer", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIOModel", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIODescription", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIOQuantity", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIOPower", typeof(string));
            schemaBuilder.AddSimpleField("AVCADIP", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIOLocation", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIONote", typeof(string));

            schemaBuilder.SetSchemaName(schemaName);
            Schema schema = null;

            try
            {
                schema = schemaBuilder.Finish();
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // This lookup goes by name only, so a schema registered under a different name is
                // not found and null is returned.
                var schemas = Schema.ListSchemas();
                foreach (Schema sch in schemas)
                {
                    if (sch.SchemaName == schemaName)
                    {
                        schema = sch;
                        break;
                    }
                }
            }

            return schema;
        }

        /// <summary>
        /// Returns null for an element without an entity of this schema; otherwise copies each
        /// stored field and the element id into a new item.
        /// </summary>
        public static GalririoItem GetDataGalririoModelObject(Element group)
        {
            // Always reads with the schema name "GalririoModelObjects", whatever name was used
            // when storing.
            var schema = CreateSchemaGalririoModelObject("GalririoModelObjects");
            var entity = group.GetEntity(schema);

            // An element without stored data gives back an entity whose Schema is null, not a null
            // reference, hence the second check.
            if (entity != null && entity.Schema != null)
            {
                var avi = new GalririoItem();
                avi.Type = entity.Get<string>(schema.GetField("GALRIRIOType"));
                avi.Sysname = entity.Get<string>(schema.GetField("GALRIRIOSysname"));
                avi.Manufacturer = entity.Get<string>(schema.GetField("GALRIRIOManufacturer"));
                avi.Model = entity.Get<string>(schema.GetField("GALRIRIOModel"));
                avi.Description = entity.Get<string>(schema.GetField("GALRIRIODescription"));
                avi.Quantity = entity.Get<string>(schema.GetField("GALRIRIOQuantity"));
                avi.Power = entity.Get<string>(schema.GetField("GALRIRIOPower"));
                avi.IP = entity.Get<string>(schema.GetField("AVCADIP"));
                avi.Location = entity.Get<string>(schema.GetField("GALRIRIOLocation"));
                avi.Note = entity.Get<string>(schema.GetField("GALRIRIONote"));
                avi.ID = group.Id;
                // ID and ModelObjectId both hold the element's own id.
                avi.ModelObjectId = group.Id;

                return avi;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Collects the stored items from every element in the views whose ids appear in avc,
        /// keeping only the first item per Sysname across all those views.
        /// </summary>
        public static List<GalririoItem> GetGalririoModelObjects(Document doc, View view, List<GalririoDraftingView> avc)
        {
            var views = from Element e in new FilteredElementCollector(doc).OfClass(typeof(View)) select e as View;
            var items = new List<GalririoItem>();

            var viewIds = from x in avc select x.ID;
            foreach (View v in views)
            {
                // Views outside avc are skipped, so an empty avc yields an empty list.
                if (!viewIds.Contains(v.Id)) continue;

                var collector = new FilteredElementCollector(doc, v.Id).WhereElementIsNotElementType();

                foreach (Element e in collector)
                {
                    // An element that throws while being read is skipped, so the scan goes on.
                    try
                    {
                        var avi = GetDataGalririoModelObject(e);

                        if (avi != null)
                        {
                            var sysnames = from j in items select j.Sysname;
                            // Duplicate sysnames are dropped, so an element shown in several
                            // views, or two elements sharing one sysname, appear once.
                            if (!sysnames.Contains(avi.Sysname)) items.Add(avi);
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// Visits every view and renames at most one matching element per view before moving to the
        /// next view. A renamed element no longer matches oldSysname, so a later view can rename
        /// another element that still holds it.
        /// </summary>
        public static void UpdateModelObjectSysname(Document doc, string oldSysname, string newSysname)
        {
            var views = from Element e in new FilteredElementCollector(doc).OfClass(typeof(View)) select e as View;

            foreach (View v in views)
            {
                var collector = new FilteredElementCollector(doc, v.Id).WhereElementIsNotElementType();

                foreach (Element e in collector)
                {
                    try
                    {
                        var avi = GetDataGalririoModelObject(e);

                        if (avi != null)
                        {
                            if (avi.Sysname == oldSysname)
                            {
                                avi.Sysname = newSysname;
                                RenameGalririoModelObjects(doc, v, newSysname, avi.ModelObjectId, avi);
                                // break leaves only the element loop of the current view.
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the stored entity; the element itself stays in the document. Any failure,
        /// such as a missing element, is swallowed.
        /// </summary>
        public static void DeleteGalririoModelObjects(Document doc, View view, ElementId elementId)
        {
            try
            {
                var element = doc.GetElement(elementId);
                var schema = CreateSchemaGalririoModelObject("GalririoModelObjects");
                using (var transaction = new Transaction(doc, "REMOVEGalririoModelObjects"))
                {
                    transaction.Start();
                    element.DeleteEntity(schema);
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Zooms the active view to the element and makes it the only selected element; errors are
        /// ignored.
        /// </summary>
        public static void HighlightGalririoModelObjects(UIApplication uiapp, View view, ElementId elementId)
        {
            try
            {
                var ids = new List<ElementId>();
                ids.Add(elementId);
                uiapp.ActiveUIDocument.ShowElements(ids);
                uiapp.ActiveUIDocument.Selection.SetElementIds(ids);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Rewrites the element's entity with the new sysname and carries over manufacturer, model,
        /// power, IP and location from avi. Description and note come back empty, and quantity
        /// comes back as "1".
        /// </summary>
        public static void RenameGalririoModelObjects(Document doc, View view, string newSysname, ElementId elementId, GalririoItem avi)
        {
            try
            {
                var element = doc.GetElement(elementId);

                if (avi != null)
                {
                    var schema = CreateSchemaGalririoModelObject("GalririoModelObjects");
                    // Power goes back through a string-to-double parse, the reverse of the
                    // ToString in StoreDataGalririoModelObject.
                    var device = new Device()
                    {
                        Sysname = newSysname,
                        Manufacturer = avi.Manufacturer,
                        Model = avi.Model,
                        Power = SQLite.SQLiteMethods.GetDouble(avi.Power, 0),
                        IP = avi.IP,
                        Location = avi.Location
                    };

                    // Delete and store share one transaction. If either throws before Commit,
                    // disposing the transaction rolls it back and the error message is shown.
                    using (var transaction = new Transaction(doc, "RenameGalririoModelObject"))
                    {
                        transaction.Start();
                        element.DeleteEntity(schema);
                        StoreDataGalririoModelObject(element, "GalririoModelObjects", device);
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Information", ex.Message);
            }
        }
    }
}
