/*
 * Keeps a link record on a Revit Group through extensible storage: a string Sysname and an
 * ElementId. Each public method first obtains the schema from CreateViewSchemesSchema, which
 * builds it or falls back to an already registered schema of the same name. Store and Remove
 * change the element, so the caller must have a transaction started, as DeleteConnection_Click
 * does. Get catches every failure and returns a record with an empty Sysname and a null ID, which
 * callers use to skip groups.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;

namespace TelneBex.Views
{
    public static class ViewSchemes
    {
        /// <summary>
        /// Builds the schema with a fixed GUID, read access for everyone and write access
        /// restricted to the vendor id set below.
        /// </summary>
        private static Schema CreateViewSchemesSchema(string schemaName)
        {
            SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid("fd4d5677-76c1-474c-b898-2bd86a8babe3"));
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
            schemaBuilder.SetVendorId("GALRIRIO");
            // These field names are reused verbatim in the Set and GetField calls below, so a name
            // must change in every place at once or stored data can no longer be read.
            schemaBuilder.AddSimpleField("GALRIRIOSysname", typeof(string));
            schemaBuilder.AddSimpleField("GALRIRIOViewSchemes", typeof(ElementId));
            schemaBuilder.SetSchemaName(schemaName);

            Schema schema = null;
            try
            {
                schema = schemaBuilder.Finish();
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                IList<Schema> existingSchemas = Schema.ListSchemas();
                foreach (Schema existingSchema in existingSchemas)
                {
                    if (existingSchema.SchemaName == schemaName)
                    {
                        schema = existingSchema;
                        break;
                    }
                }
            }

            return schema;
        }

        public static void StoreViewSchemesData(Group group, string sysname, ElementId id)
        {
            Schema schema = CreateViewSchemesSchema("GALRIRIOViewSchema");

            // Fields are filled by name, and each value's type must match the type declared for
            // that field: string and ElementId.
            Entity entity = new Entity(schema);
            entity.Set("GALRIRIOSysname", sysname);
            entity.Set("GALRIRIOViewSchemes", id);

            // An element holds one entity per schema, so storing again on the same group replaces
            // its earlier link.
            group.SetEntity(entity);
        }

        public static GalririoViewConnect GetViewSchemesData(Group group)
        {
            GalririoViewConnect galririoViewConnect = new GalririoViewConnect();

            try
            {
                Schema schema = CreateViewSchemesSchema("GALRIRIOViewSchema");

                // Any failure from here on, such as the group having no entity of this schema,
                // falls to the catch below.
                Entity entity = group.GetEntity(schema);

                // Trimming makes a whitespace-only Sysname empty, so callers skip it like a
                // missing record.
                galririoViewConnect.Sysname = entity.Get<string>(schema.GetField("GALRIRIOSysname")).Trim();
                galririoViewConnect.ID = entity.Get<ElementId>(schema.GetField("GALRIRIOViewSchemes"));

                return galririoViewConnect;
            }
            catch (System.Exception)
            {
                galririoViewConnect.Sysname = "";
                galririoViewConnect.ID = null;
                return galririoViewConnect;
            }
        }

        /// <summary>
        /// Removes this schema's entity from the group. The caller must already have a transaction
        /// started.
        /// </summary>
        public static void RemoveViewSchemesData(Document doc, Group gr)
        {
            Schema schema = CreateViewSchemesSchema("GALRIRIOViewSchema");
            Entity entity = gr.GetEntity(schema);

            // Remove the entity from the group element
            gr.DeleteEntity(schema);
        }
    }
}
