using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace TelneBex.Revit
{
    public static class RevitSchemaClass
    {
        /// <summary>
        /// Создание схемы для записи кабельной (но не GALRIRIO!!) таблицы
        /// </summary>
        /// <param name="schemaName">Имя схемы получается через <Class.funcName>.ShemaName</param>
        /// <returns></returns>
        private static Schema CreateCableBindSchema(string schemaName)
        {
            //cable
            SchemaBuilder builder = new SchemaBuilder(Guid.Parse("738BDFC9-9414-4724-95A5-681C62B3D793"));

            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Vendor);
            builder.SetVendorId("GALRIRIO");

            builder.AddSimpleField("GALRIRIOCableBind", typeof(string));

            builder.SetSchemaName(schemaName);

            Schema schema = null;

            try
            {
                // Finish throws if this GUID is already registered, so the existing schema is
                // looked up by name instead.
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
        /// Получение номера кабеля из линии
        /// </summary>
        /// <param name="dl"></param>
        /// <returns></returns>
        public static string GetDataGALRIRIOCableBind(DetailLine dl)
        {
            Schema schema = CreateCableBindSchema("GALRIRIO_CableBind");

            // A line without this entity yields an invalid entity: it has no cable number.
            Entity entity = dl.GetEntity(schema);
            if (!entity.IsValid()) return "";

            string result = entity.Get<string>(schema.GetField("GALRIRIOCableBind")).Trim();

            return result;
        }

        /// <summary>
        /// Запись свойств кабеля для линии
        /// </summary>
        /// <param name="schemaName"></param>
        /// <param name="cableNumber"></param>
        /// <param name="dl"></param>
        public static void StoreData(string schemaName, string cableNumber, DetailLine dl)
        {
            // The schemaName argument is ignored; the name is always "GALRIRIO_CableBind" so reads
            // and writes agree.
            Schema schema = CreateCableBindSchema("GALRIRIO_CableBind");

            Entity entity = new Entity(schema);

            entity.Set("GALRIRIOCableBind", cableNumber);

            dl.SetEntity(entity);
        }
    }

}
