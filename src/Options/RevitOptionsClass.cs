/*
 * Stores two parallel records on Revit groups through extensible storage: a hard-options record
 * and a soft-options record, each a sysname string plus a list of strings. Each kind has its own
 * store, get and remove methods, and these rebuild that kind's schema on every call with a
 * distinct GUID and schema name. Because of this a group can carry both records at once, and
 * writing one leaves the other intact. The get methods are extension methods on Group and turn any
 * failure, including a group with no record, into a pair of an empty sysname and an empty list.
 * Store and remove change the group, so they need an open Revit transaction.
 */
using TelneBex.Assignments;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneBex.Options {
  public static class RevitOptionsClass {
    /// <summary>
    /// Создает схему данных для опций hard
    /// </summary>
    /// <returns></returns>
    private static Autodesk.Revit.DB.ExtensibleStorage.Schema CreateHardOptionsSchema(string schemaName) {
      // This GUID differs from the soft-options schema's GUID, which keeps the two records apart
      // on the same group.
      var schemaBuilder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(new Guid("4ab990aa-fa8e-404c-a103-97f516f85cd4"));
      schemaBuilder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
      schemaBuilder.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor);
      schemaBuilder.SetVendorId("GALRIRIO");

      //Создание полей
      schemaBuilder.AddSimpleField("GALRIRIOSysname", typeof(string));
      // An array field holds the option list; Entity.Set and Get work with it as IList<string>.
      schemaBuilder.AddArrayField("GALRIRIOHardOptions", typeof(string));
      schemaBuilder.SetSchemaName(schemaName);

      // Регистрация схемы
      Autodesk.Revit.DB.ExtensibleStorage.Schema schema = null;
      try {
        schema = schemaBuilder.Finish();
      } catch (Autodesk.Revit.Exceptions.InvalidOperationException) {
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

    /// <summary>
    /// Сохранение опций Hard в группу
    /// </summary>
    /// <param name="group"></param>
    /// <param name="sysname"></param>
    /// <param name="ls"></param>
    public static void StoreHardOptionsData(Autodesk.Revit.DB.Group group, string sysname, List<string> ls) {
      var schema = CreateHardOptionsSchema("GALRIRIOHardOptionsSchema");
      var entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
      entity.Set("GALRIRIOSysname", sysname);
      // The explicit IList<string> type argument matches the array field's declared form; the
      // caller's list is passed as that interface.
      entity.Set<IList<string>>("GALRIRIOHardOptions", ls);
      // Replaces any earlier hard-options record on the group; the soft-options record is
      // untouched.
      group.SetEntity(entity);
    }

    /// <summary>
    /// Извлечение опций Hard из группы
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public static KeyValuePair<string, List<string>> GetHardOptionsData(this Autodesk.Revit.DB.Group group) {
      try {
        var schema = CreateHardOptionsSchema("GALRIRIOHardOptionsSchema");
        var entity = group.GetEntity(schema);
        // The sysname is trimmed, but the option strings are returned as stored.
        string sysname = entity.Get<string>(schema.GetField("GALRIRIOSysname")).Trim();
        // ToList gives the caller a separate List, so changing it alters nothing stored until
        // StoreHardOptionsData writes again.
        var ls = entity.Get<IList<string>>(schema.GetField("GALRIRIOHardOptions")).ToList();
        return new KeyValuePair<string, List<string>>(sysname, ls);
      } catch (Exception) {
        // A group without the record lands here too, so this empty pair cannot be told apart from
        // a stored record with an empty sysname and empty list.
        string sysname = "";
        var ls = new List<string>();
        return new KeyValuePair<string, List<string>>(sysname, ls);
      }
    }

    /// <summary>
    /// Удаление ластройки HardOptions из Группы
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="gr"></param>
    public static void RemoveHardOption(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Group gr) {

      Autodesk.Revit.DB.ExtensibleStorage.Schema schema = CreateHardOptionsSchema("GALRIRIOHardOptionsSchema");
      Autodesk.Revit.DB.ExtensibleStorage.Entity entity = gr.GetEntity(schema);
      // Removes only the hard-options record; any soft-options record on the group stays.
      gr.DeleteEntity(schema);
    }

    //софт опции______________________________________________________________________________________________________________

    /// <summary>
    /// Создает схему данных для опций soft
    /// </summary>
    /// <returns></returns>
    private static Autodesk.Revit.DB.ExtensibleStorage.Schema CreateSoftOptionsSchema(string schemaName) {
      // Own GUID and, below, own field names, so the soft-options record never collides with the
      // hard-options schema.
      var schemaBuilder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(new Guid("2374c3f8-3146-44a8-a9fb-5757a6f9521e"));
      schemaBuilder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
      schemaBuilder.SetWriteAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Vendor);
      schemaBuilder.SetVendorId("GALRIRIO");

      //Создание полей
      schemaBuilder.AddSimpleField("GALRIRIOSysname", typeof(string));
      schemaBuilder.AddArrayField("GALRIRIOSoftOptions", typeof(string));
      schemaBuilder.SetSchemaName(schemaName);

      // Регистрация схемы
      Autodesk.Revit.DB.ExtensibleStorage.Schema schema = null;
      try {
        schema = schemaBuilder.Finish();
      } catch (Autodesk.Revit.Exceptions.InvalidOperationException) {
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

    /// <summary>
    /// Сохранение опций Soft в группу
    /// </summary>
    /// <param name="group"></param>
    /// <param name="sysname"></param>
    /// <param name="ls"></param>
    public static void StoreSoftOptionsData(Autodesk.Revit.DB.Group group, string sysname, List<string> ls) {
      var schema = CreateSoftOptionsSchema("GALRIRIOSoftOptionsSchema");
      var entity = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
      entity.Set("GALRIRIOSysname", sysname);
      // The list is written whole, replacing any previously stored soft list.
      entity.Set<IList<string>>("GALRIRIOSoftOptions", ls);
      // Overwrites only the soft-options record on the group.
      group.SetEntity(entity);
    }

    /// <summary>
    /// Извлечение опций Soft из группы
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public static KeyValuePair<string, List<string>> GetSoftOptionsData(this Autodesk.Revit.DB.Group group) {
      try {
        var schema = CreateSoftOptionsSchema("GALRIRIOSoftOptionsSchema");
        var entity = group.GetEntity(schema);
        string sysname = entity.Get<string>(schema.GetField("GALRIRIOSysname")).Trim();
        // Options come back in stored order as a new List.
        var ls = entity.Get<IList<string>>(schema.GetField("GALRIRIOSoftOptions")).ToList();
        return new KeyValuePair<string, List<string>>(sysname, ls);
      } catch (Exception) {
        // A missing record or any read error gives the empty pair, as in GetHardOptionsData.
        string sysname = "";
        var ls = new List<string>();
        return new KeyValuePair<string, List<string>>(sysname, ls);
      }
    }

    /// <summary>
    /// Удаление ластройки SoftOptions из Группы
    /// </summary>
    /// <param name="doc"></param>
    /// <param name="gr"></param>
    public static void RemoveSoftOption(Autodesk.Revit.DB.Document doc, Autodesk.Revit.DB.Group gr) {

      Autodesk.Revit.DB.ExtensibleStorage.Schema schema = CreateSoftOptionsSchema("GALRIRIOSoftOptionsSchema");
      Autodesk.Revit.DB.ExtensibleStorage.Entity entity = gr.GetEntity(schema);
      // Deletes just the soft-options record.
      gr.DeleteEntity(schema);
    }
  }
}
