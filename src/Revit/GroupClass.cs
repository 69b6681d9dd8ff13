using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using TelneBex.Additional;
using TelneBex.Options;

namespace TelneBex.Revit
{
    static class GroupClass
    {
        /// <summary>
        ///  Создание группы
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="groupName"></param>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static Group MakeGroup(Document doc, string groupName, ICollection<ElementId> ids)
        {
            // Stays null when ids is empty or creation throws, so callers must check for null.
            Group group = null;

            try
            {
                // Revit cannot create a group from an empty id set, so an empty selection returns
                // null without a call.
                if (ids.Count > 0)
                {
                    group = doc.Create.NewGroup(ids);
                    // Renames the group type, which all instances of that type share, not just
                    // this group.
                    group.GroupType.Name = groupName;
                }

            }
            catch (Exception e)
            {
                // Errors are shown to the user and swallowed; the caller only sees a null result.
                MessageBox.Show("Error: " + e.Message);
            }

            return group;
        }

        /// <summary>
        /// Запись основных данных устройства
        /// </summary>
        /// <param name="group"></param>
        /// <param name="schemaName"></param>
        /// <param name="avi"></param>
        public static void StoreData(Group group, string schemaName, Device avi)
        {
            // The GUID is fixed inside the builder, so any schemaName reuses the same schema once
            // it is registered in the session.
            Schema schema = CreateGalririoItemSchema(schemaName);

            Entity oDevice = new Entity(schema);

            // The type tag is fixed to "Device" here, unlike the GalririoItem overload, which
            // copies avi.Type.
            oDevice.Set("GALRIRIOType", "Device");
            oDevice.Set("GALRIRIOSysname", avi.Sysname);
            oDevice.Set("GALRIRIOManufacturer", avi.Manufacturer);
            oDevice.Set("GALRIRIOModel", avi.Model);
            oDevice.Set("GALRIRIODescription", "");
            // Quantity is always stored as the string "1"; each group holds one unit.
            oDevice.Set("GALRIRIOQuantity", "1");
            oDevice.Set("GALRIRIOPower", avi.Power.ToString());
            // A null IP becomes empty. Entity.Set rejects null strings, so the other fields must
            // also be non-null.
            oDevice.Set("AVCADIP", avi.IP ?? string.Empty);
            oDevice.Set("GALRIRIOLocation", avi.Location);
            oDevice.Set("GALRIRIONote", "");

            group.SetEntity(oDevice);
        }

        /// <summary>
        /// Запись данных об экземпляре из группы IN GALRIRIO
        /// </summary>
        /// <param name="group"></param>
        /// <param name="avi"></param>
        public static void StoreData(Group group, GalririoItem avi)
        {
            // Always uses "GALRIRIO_Device" so GetDataGalririoItem can read back what is written
            // here.
            Schema schema = CreateGalririoItemSchema("GALRIRIO_Device");

            Entity oDevice = new Entity(schema);

            oDevice.Set("GALRIRIOType", avi.Type);
            oDevice.Set("GALRIRIOSysname", avi.Sysname);
            oDevice.Set("GALRIRIOManufacturer", avi.Manufacturer);
            oDevice.Set("GALRIRIOModel", avi.Model);
            oDevice.Set("GALRIRIODescription", avi.Description);
            oDevice.Set("GALRIRIOQuantity", "1");
            oDevice.Set("GALRIRIOPower", avi.Power.ToString());
            // Unlike the Device overload, IP is passed through without a null guard.
            oDevice.Set("AVCADIP", avi.IP);
            oDevice.Set("GALRIRIOLocation", avi.Location);
            oDevice.Set("GALRIRIONote", "");

            group.SetEntity(oDevice);
        }

        /// <summary>
        /// Запись данных о стойке IN GALRIRIO
        /// </summary>
        /// <param name="group"></param>
        /// <param name="rack"></param>
        public static void StoreData(Group group, Rack rack)
        {
            Schema schema = CreateGalririoItemSchema("GALRIRIO_Device");

            Entity oDevice = new Entity(schema);

            oDevice.Set("GALRIRIOType", "Rack");
            oDevice.Set("GALRIRIOSysname", rack.Rackname);
            oDevice.Set("GALRIRIOManufacturer", "");
            oDevice.Set("GALRIRIOModel", rack.View);
            // For example, width 600, height 42 and depth 800 give "Rack, width 600, 42 units,
            // depth 800".
            oDevice.Set("GALRIRIODescription", String.Format("Rack, width {0}, {1} units, depth {2}", rack.Width, rack.Height, rack.Depth));
            oDevice.Set("GALRIRIOQuantity", "1");
            oDevice.Set("GALRIRIOPower", "");
            oDevice.Set("AVCADIP", "");
            oDevice.Set("GALRIRIOLocation", "");
            oDevice.Set("GALRIRIONote", "");

            group.SetEntity(oDevice);
        }

        /// <summary>
        /// Запись данных о патч панели IN GALRIRIO
        /// </summary>
        /// <param name="group"></param>
        /// <param name="pp"></param>
        public static void StoreData(Group group, PatchPanel pp)
        {
            Schema schema = CreateGalririoItemSchema("GALRIRIO_Device");

            Entity oDevice = new Entity(schema);

            oDevice.Set("GALRIRIOType", "Patch Panel");
            oDevice.Set("GALRIRIOSysname", pp.Sysname);
            oDevice.Set("GALRIRIOManufacturer", "");
            oDevice.Set("GALRIRIOModel", String.Format("Width {0}, Depth {1}, Height {2}", pp.Width, pp.Depth, pp.Height));
            // Quantity goes into the description text, while the stored quantity field stays "1".
            oDevice.Set("GALRIRIODescription", String.Format("Size is {0}, connectors type {1}", pp.Quantity, pp.Connector));
            oDevice.Set("GALRIRIOQuantity", "1");
            oDevice.Set("GALRIRIOPower", "");
            oDevice.Set("AVCADIP", "");
            oDevice.Set("GALRIRIOLocation", "");
            oDevice.Set("GALRIRIONote", "");

            group.SetEntity(oDevice);
        }

        /// <summary>
        /// Запись данных о терминальной панели IN GALRIRIO
        /// </summary>
        /// <param name="group"></param>
        /// <param name="pp"></param>
        public static void StoreData(Group group, TerminationPanel pp)
        {
            Schema schema = CreateGalririoItemSchema("GALRIRIO_Device");

            Entity oDevice = new Entity(schema);

            oDevice.Set("GALRIRIOType", "Termination Panel");
            oDevice.Set("GALRIRIOSysname", pp.Sysname);
            oDevice.Set("GALRIRIOManufacturer", "");
            oDevice.Set("GALRIRIOModel", String.Format("Width {0}, Depth {1}, Height {2}", pp.Width, pp.Depth, pp.Height));
            // For example, connectors {"XLR", "BNC"} give "Connectors: XLR, BNC".
            oDevice.Set("GALRIRIODescription", String.Format("Connectors: {0}", String.Join(", ", pp.Connectors)));
            oDevice.Set("GALRIRIOQuantity", "1");
            oDevice.Set("GALRIRIOPower", "");
            oDevice.Set("AVCADIP", "");
            oDevice.Set("GALRIRIOLocation", "");
            oDevice.Set("GALRIRIONote", "");

            group.SetEntity(oDevice);
        }

        /// <summary>
        /// Изменение Sysname группы GALRIRIO Revit
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="gr"></param>
        /// <param name="aviOld"></param>
        /// <param name="aviNew"></param>
        public static ICollection<ElementId> ChangeGroupSysname(Document doc, Group gr, GalririoItem aviOld, GalririoItem aviNew)
        {
            // Ungrouping dissolves the group, so the caller gets the member ids back to regroup
            // them.
            ICollection<ElementId> members = gr.UngroupMembers();

            foreach (ElementId id in members)
            {
                Element el = doc.GetElement(id);

                // Exact type match, so subclasses of TextNote are skipped.
                if (el.GetType() == typeof(TextNote))
                {
                    TextNote tn = (TextNote)doc.GetElement(el.Id);
                    // Only notes whose trimmed text equals the old sysname exactly are replaced;
                    // other labels keep their text.
                    if(tn.Text.Trim() == aviOld.Sysname)
                    {
                        tn.Text = aviNew.Sysname;
                    }
                }
            }

            return members;
        }

        /// <summary>
        /// Изменение Location группы GALRIRIO Revit
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="gr"></param>
        /// <param name="aviOld"></param>
        /// <param name="aviNew"></param>
        public static ICollection<ElementId> ChangeGroupLocation(Document doc, Group gr, GalririoItem aviOld, GalririoItem aviNew)
        {
            // Same ungroup-and-return pattern as ChangeGroupSysname, so the caller must regroup.
            ICollection<ElementId> members = gr.UngroupMembers();

            foreach (ElementId id in members)
            {
                Element el = doc.GetElement(id);

                if (el.GetType() == typeof(TextNote))
                {
                    TextNote tn = (TextNote)doc.GetElement(el.Id);
                    // The match is on trimmed text, so a label that only contains the location
                    // inside longer text is not changed.
                    if(tn.Text.Trim() == aviOld.Location)
                    {
                        tn.Text = aviNew.Location;
                    }
                }
            }

            return members;
        }

        /// <summary>
        /// Rebuilds each group matching avi's Sysname as a new group with newAvi's data and the
        /// given hard and soft options; groups without Galririo data are not skipped by the first
        /// check. Placing a device in a rack and renaming devices both regroup through it.
        /// </summary>
        public static void ReconfigureGroups(Document doc, List<ElementId> groups, String groupName, GalririoItem avi, GalririoItem newAvi, List<string> hoList, List<string> soList)
        {
            foreach (var g in groups)
            {
                var gr = (Group)doc.GetElement(g);
                var item = GroupClass.GetDataGalririoItem(gr);

                // Comprobamos que ese group es un dispositivo de tipo galririo.
                if (item != null)
                {
                    // Si es un galririo group, comprobamos el sysname.
                    if (item.Sysname != avi.Sysname)
                    {
                        continue;
                    }
                }

                // Lista de ids que forman un grupo nuevo
                List<ElementId> elementIdsNew = new List<ElementId>();

                // The group is reread inside the transaction because deleting a stale element fails.
                using (var t = new Transaction(doc, "Change Galririo Item"))
                {

                    t.Start();

                    // Hago una segunda comprobación porque si no da error al borrar.
                    var gr2 = (Group)doc.GetElement(g);
                    var rereadItem = GroupClass.GetDataGalririoItem(gr2);

                    if (rereadItem.Sysname == avi.Sysname)
                    {
                        // Cambiamos el sysname y borramos el group.
                        elementIdsNew = GroupClass.ChangeGroupSysname(doc, gr2, rereadItem, newAvi).ToList();

                        // Lo dejamos aqui ya que se guarda en un transaction distinto al añadir puntos de conexión.
                    }

                    t.Commit();
                }

                // Creamos un grupo nuevo
                using (var t = new Transaction(doc, "Create new groups"))
                {
                    t.Start();
                    // The regroup runs in its own transaction after the old group is dissolved; groups that
                    // did not match leave the id list empty.
                    if (elementIdsNew.Count > 0)
                    {
                        var grNew = doc.Create.NewGroup(elementIdsNew);
                        grNew.GroupType.Name = groupName;
                        GroupClass.StoreData(grNew, newAvi);

                        // Comprobamos si existen dispositivos de red para añadir o eliminar hard opciones del dispositivo.
                        if (hoList.Count > 0)
                        {
                            RevitOptionsClass.StoreHardOptionsData(grNew, newAvi.Sysname, hoList);
                        }
                        if (soList.Count > 0)
                        {
                            RevitOptionsClass.StoreSoftOptionsData(grNew, newAvi.Sysname, soList);
                        }

                    }
                    t.Commit();
                }
            }
        }

        /// <summary>
        /// For each edited row, every group of the view that holds the old Sysname is regrouped
        /// with the new Sysname and IP and its own hard and soft options, and the view's cable ends
        /// that name an old Sysname take the new one, as the Schemes Manager's rename does. The
        /// groups are read before any change, so names can be swapped.
        /// </summary>
        public static void RenameItems(Document doc, Autodesk.Revit.DB.View view, List<GalririoItem> oldItems, IList<GalririoItem> items)
        {
            var groups = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(doc, view)
                .Select(id => (Group)doc.GetElement(id)).ToDictionary(g => g, g => g.GetDataGalririoItem());
            var names = new Dictionary<string, string>();

            for (int i = 0; i < oldItems.Count; i++)
            {
                GalririoItem item = items[i];
                if (item.Sysname == oldItems[i].Sysname && item.IP == oldItems[i].IP) continue;
                names[oldItems[i].Sysname] = item.Sysname;

                foreach (var pair in groups.Where(x => x.Value.Sysname == oldItems[i].Sysname))
                {
                    GalririoItem newItem = RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(pair.Value);
                    newItem.Sysname = item.Sysname;
                    newItem.IP = item.IP;
                    ReconfigureGroups(doc, new List<ElementId> { pair.Key.Id }, pair.Key.Name, pair.Value, newItem,
                        pair.Key.GetHardOptionsData().Value, pair.Key.GetSoftOptionsData().Value);
                }
            }

            using (Transaction t = new Transaction(doc, "ChangeData"))
            {
                t.Start();
                foreach (ElementId id in GalririoCablesViewModel.GalririoCablesMethods.GetCables(doc, view))
                {
                    // A note with no cable data is skipped.
                    try
                    {
                        TextNote tn = (TextNote)doc.GetElement(id);
                        GalririoCable cable = tn.GetDataGalririoCable();
                        if (names.ContainsKey(cable.SysnameIn)) cable.SysnameIn = names[cable.SysnameIn];
                        if (names.ContainsKey(cable.SysnameOut)) cable.SysnameOut = names[cable.SysnameOut];
                        StoreDataGalririoCable(tn, cable);
                    }
                    catch (Exception) { }
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Создание схемы для экземпляров GALRIRIO (не кабелей!, это осталось взглядом в прошлое на память)
        /// </summary>
        /// <param name="schemaName"></param>
        /// <returns></returns>
        private static Schema CreateGalririoItemSchema(string schemaName)
        {
            // All GALRIRIO item schemas share this GUID, so changing the field list would not
            // match data already stored under it.
            SchemaBuilder builder = new SchemaBuilder(Guid.Parse("A7358FC4-9C44-42bd-B824-0503197987DE"));

            builder.SetReadAccessLevel(AccessLevel.Public);
            // Only the add-in with vendor id "GALRIRIO" can write these entities, while anyone can
            // read them.
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("GALRIRIO");

            builder.AddSimpleField("GALRIRIOType", typeof(string));
            builder.AddSimpleField("GALRIRIOSysname", typeof(string));
            builder.AddSimpleField("GALRIRIOManufacturer", typeof(string));
            builder.AddSimpleField("GALRIRIOModel", typeof(string));
            builder.AddSimpleField("GALRIRIODescription", typeof(string));
            builder.AddSimpleField("GALRIRIOQuantity", typeof(string));
            builder.AddSimpleField("GALRIRIOPower", typeof(string));
            builder.AddSimpleField("AVCADIP", typeof(string));
            builder.AddSimpleField("GALRIRIOLocation", typeof(string));
            builder.AddSimpleField("GALRIRIONote", typeof(string));

            builder.SetSchemaName(schemaName);

            Schema schema = null;

            try
            {
                // Finish throws when a schema with this GUID already exists in the session.
                schema = builder.Finish();
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                // Falls back to a lookup by name. If no loaded schema has this name, null is
                // returned and later Entity construction fails.
                var schemasList = Schema.ListSchemas();
                foreach (Schema sh in schemasList)
                {
                    if (sh.SchemaName == schemaName)
                    {
                        schema = sh;
                        break;
                    }
                }
            }

            return schema;
        }

        /// <summary>
        /// Создание схемы для хранения типа кабеля в группе передачи кабелей (он же premade cable)
        /// </summary>
        /// <param name="schemaName"></param>
        /// <returns></returns>
        private static Schema CreateAdvancedCablingSchema(string schemaName)
        {
            // A separate GUID keeps premade-cable data apart from the item schema on the same
            // group.
            SchemaBuilder builder = new SchemaBuilder(Guid.Parse("243F186B-1E9B-4ce6-B132-BE7E0FB9E3B3"));

            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("GALRIRIO");

            builder.AddSimpleField("GALRIRIOAdvancedCable", typeof(string));


            builder.SetSchemaName(schemaName);

            Schema schema = null;

            try
            {
                schema = builder.Finish();
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException)
            {
                var schemasList = Schema.ListSchemas();
                foreach (Schema sh in schemasList)
                {
                    if (sh.SchemaName == schemaName)
                    {
                        schema = sh;
                        break;
                    }
                }
            }

            return schema;
        }

        /// <summary>
        /// Получение данных экземпляра из группы GALRIRIO
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static GalririoItem GetDataGalririoItem(this Group group)
        {
            Schema schema = CreateGalririoItemSchema("GALRIRIO_Device");

            // If the group has no entity for this schema, the returned entity is invalid and the
            // Get calls below throw.
            Entity entity = group.GetEntity(schema);

            GalririoItem avi = new GalririoItem();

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

            // Stores the element id so later edits can find the group again.
            avi.ID = group.Id;

            return avi;
        }

        /// <summary>
        /// Создание схемы для хранения данных о кабеле
        /// </summary>
        /// <param name="schemaName"></param>
        /// <returns></returns>
        private static Schema CreateGalririoCableSchema(string schemaName)
        {
            SchemaBuilder builder = new SchemaBuilder(Guid.Parse("3C2B2EC4-5398-4b7d-AB5D-C4E1B96ECFFB"));

            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("GALRIRIO");

            builder.AddSimpleField("GALRIRIOCableName", typeof(string));

            builder.AddSimpleField("GALRIRIOSysnameOut", typeof(string));
            builder.AddSimpleField("GALRIRIOConnectorOut", typeof(string));
            builder.AddSimpleField("GALRIRIODescriptionOut", typeof(string));
            builder.AddSimpleField("GALRIRIOLocationOut", typeof(string));
            builder.AddSimpleField("GALRIRIOModelOut", typeof(string));

            builder.AddSimpleField("GALRIRIOSysnameIn", typeof(string));
            builder.AddSimpleField("GALRIRIOConnectorIn", typeof(string));
            builder.AddSimpleField("GALRIRIODescriptionIn", typeof(string));
            builder.AddSimpleField("GALRIRIOLocationIn", typeof(string));
            builder.AddSimpleField("GALRIRIOModelIn", typeof(string));

            builder.AddSimpleField("GALRIRIOCableType", typeof(string));
            builder.AddSimpleField("GALRIRIOCableLength", typeof(string));

            builder.SetSchemaName(schemaName);

            // An already registered schema is looked up first, as Finish throws for it.
            Schema schema = Schema.Lookup(Guid.Parse("3C2B2EC4-5398-4b7d-AB5D-C4E1B96ECFFB")) ?? builder.Finish();

            return schema;
        }

        /// <summary>
        /// Запись кабельных данных
        /// </summary>
        /// <param name="tn"></param>
        /// <param name="cable"></param>
        public static void StoreDataGalririoCable(TextNote tn, GalririoCable cable)
        {
            Schema schema = CreateGalririoCableSchema("GALRIRIO_CableItem");

            Entity eCable = new Entity(schema);

            eCable.Set("GALRIRIOCableName", cable.CableNumber);
            eCable.Set("GALRIRIOSysnameOut", cable.SysnameOut);
            eCable.Set("GALRIRIOConnectorOut", cable.ConnectorOut);
            eCable.Set("GALRIRIODescriptionOut", cable.DescriptionOut);
            eCable.Set("GALRIRIOLocationOut", cable.LocationOut);
            eCable.Set("GALRIRIOModelOut", cable.ModelOut);
            eCable.Set("GALRIRIOSysnameIn", cable.SysnameIn);
            eCable.Set("GALRIRIOConnectorIn", cable.ConnectorIn);
            eCable.Set("GALRIRIODescriptionIn", cable.DescriptionIn);
            eCable.Set("GALRIRIOLocationIn", cable.LocationIn);
            eCable.Set("GALRIRIOModelIn", cable.ModelIn);
            // Cable type and length are written empty; only the read side exposes them.
            eCable.Set("GALRIRIOCableType", "");
            eCable.Set("GALRIRIOCableLength", "");

            tn.SetEntity(eCable);
        }

        /// <summary>
        /// Извлечение из базы кабельных данных
        /// </summary>
        /// <param name="tn"></param>
        /// <returns></returns>
        public static GalririoCable GetDataGalririoCable(this TextNote tn)
        {
            Schema schema = CreateGalririoCableSchema("GALRIRIO_CableItem");

            Entity entity = tn.GetEntity(schema);

            GalririoCable cable = new GalririoCable();

            // Every field is trimmed on read, so stored padding never reaches callers.
            cable.CableNumber = entity.Get<string>(schema.GetField("GALRIRIOCableName")).Trim();

            cable.SysnameOut = entity.Get<string>(schema.GetField("GALRIRIOSysnameOut")).Trim();
            cable.ConnectorOut = entity.Get<string>(schema.GetField("GALRIRIOConnectorOut")).Trim();
            cable.DescriptionOut = entity.Get<string>(schema.GetField("GALRIRIODescriptionOut")).Trim();
            cable.LocationOut = entity.Get<string>(schema.GetField("GALRIRIOLocationOut")).Trim();
            cable.ModelOut = entity.Get<string>(schema.GetField("GALRIRIOModelOut")).Trim();

            cable.SysnameIn = entity.Get<string>(schema.GetField("GALRIRIOSysnameIn")).Trim();
            cable.ConnectorIn = entity.Get<string>(schema.GetField("GALRIRIOConnectorIn")).Trim();
            cable.DescriptionIn = entity.Get<string>(schema.GetField("GALRIRIODescriptionIn")).Trim();
            cable.LocationIn = entity.Get<string>(schema.GetField("GALRIRIOLocationIn")).Trim();
            cable.ModelIn = entity.Get<string>(schema.GetField("GALRIRIOModelIn")).Trim();

            cable.CableType = entity.Get<string>(schema.GetField("GALRIRIOCableType")).Trim();
            cable.CableLength = entity.Get<string>(schema.GetField("GALRIRIOCableLength")).Trim();

            return cable;
        }

        /// <summary>
        /// Получение типа кабеля (premade cable) для передачи кабелей из группы
        /// </summary>
        /// <param name="gr"></param>
        /// <returns></returns>
        public static string GetDataGalririoAdvancedCabling(this Group gr)
        {
            Schema schema = CreateAdvancedCablingSchema("GALRIRIO_AdvancedCabling");

            Entity entity = gr.GetEntity(schema);

            // Trimmed, so comparisons against cable titles ignore surrounding spaces.
            string result = entity.Get<string>(schema.GetField("GALRIRIOAdvancedCable")).Trim();

            return result;
        }

        /// <summary>
        /// Запись типа кабеля (premade cable) для передачи кабелей для группы
        /// </summary>
        /// <param name="schemaName"></param>
        /// <param name="cableTitle"></param>
        /// <param name="group"></param>
        public static void StoreData(string schemaName, string cableTitle, Group group)
        {
            // The schema name comes from the caller, but the GUID is fixed, so a differing name
            // only matters when the fallback lookup runs.
            Schema schema = CreateAdvancedCablingSchema(schemaName);

            Entity entity = new Entity(schema);

            entity.Set("GALRIRIOAdvancedCable", cableTitle);

            group.SetEntity(entity);
        }

    }
}
