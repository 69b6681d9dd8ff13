// Part of a plain stand-in for Revit's API, used to compile and test the add-in without Revit; it is not Revit itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor }

    public class Field
    {
        internal Field(string name, Type valueType, bool isArray)
        {
            Name = name; ValueType = valueType; IsArray = isArray;
        }

        internal string Name { get; }
        internal Type ValueType { get; }
        internal bool IsArray { get; }

        internal object DefaultValue =>
            IsArray ? Activator.CreateInstance(typeof(List<>).MakeGenericType(ValueType))
            : ValueType == typeof(string) ? ""
            : ValueType == typeof(ElementId) ? ElementId.InvalidElementId
            : ValueType.IsValueType ? Activator.CreateInstance(ValueType) : null;

        // Arrays are kept as a List<ValueType> of their own, so callers never share a list with an entity.
        internal object Stored(object value) =>
            IsArray ? Activator.CreateInstance(typeof(List<>).MakeGenericType(ValueType), value) : value;
    }

    public class Schema
    {
        // One registry for the process, as Revit has one for its session.
        static readonly List<Schema> registry = new List<Schema>();

        readonly List<Field> fields;

        internal Schema(Guid guid, string schemaName, List<Field> fields)
        {
            GUID = guid; SchemaName = schemaName; this.fields = fields;
        }

        public Guid GUID { get; }
        public string SchemaName { get; }

        public Field GetField(string fieldName) => fields.FirstOrDefault(f => f.Name == fieldName);

        public static Schema Lookup(Guid guid)
        {
            lock (registry) return registry.FirstOrDefault(s => s.GUID == guid);
        }

        public static IList<Schema> ListSchemas()
        {
            lock (registry) return registry.ToList();
        }

        internal static void Register(Schema schema)
        {
            lock (registry)
            {
                if (registry.Any(s => s.GUID == schema.GUID))
                    throw new Exceptions.InvalidOperationException("A schema with GUID " + schema.GUID + " is already registered.");
                registry.Add(schema);
            }
        }
    }

    public class SchemaBuilder
    {
        readonly Guid guid;
        readonly List<Field> fields = new List<Field>();
        string schemaName;

        public SchemaBuilder(Guid guid) { this.guid = guid; }

        /// <summary>
        /// Access levels and the vendor id are ignored in this stub, so reads and writes are never
        /// restricted. Revit enforces them for other add-ins.
        /// </summary>
        public void SetReadAccessLevel(AccessLevel readAccessLevel) { }
        public void SetWriteAccessLevel(AccessLevel writeAccessLevel) { }
        public void SetVendorId(string vendorId) { }
        public void SetSchemaName(string name) { schemaName = name; }

        public void AddSimpleField(string fieldName, Type fieldType) => AddField(new Field(fieldName, fieldType, false));
        public void AddArrayField(string fieldName, Type fieldType) => AddField(new Field(fieldName, fieldType, true));

        /// <summary>
        /// This stub accepts any non-empty field name and any value type. Revit accepts only a
        /// fixed set of value types and names that are valid identifiers.
        /// </summary>
        void AddField(Field field)
        {
            if (string.IsNullOrEmpty(field.Name) || field.ValueType == null) throw new Exceptions.ArgumentNullException("field");
            if (fields.Any(f => f.Name == field.Name)) throw new Exceptions.ArgumentException("Field " + field.Name + " is already defined.");
            fields.Add(field);
        }

        public Schema Finish()
        {
            if (string.IsNullOrEmpty(schemaName)) throw new Exceptions.InvalidOperationException("The schema has no name.");
            var schema = new Schema(guid, schemaName, fields.ToList());
            Schema.Register(schema);
            return schema;
        }
    }

    public class Entity
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }

        public Entity(Schema schema)
        {
            Schema = schema ?? throw new Exceptions.ArgumentNullException("schema");
        }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public void Set<FieldType>(string fieldName, FieldType value)
        {
            var field = FieldOf(fieldName);
            if (value == null) throw new Exceptions.ArgumentNullException("value");
            var accepted = field.IsArray ? typeof(IList<>).MakeGenericType(field.ValueType) : field.ValueType;
            if (!accepted.IsInstanceOfType(value))
                throw new Exceptions.ArgumentException("Field " + field.Name + " does not hold values of type " + typeof(FieldType).Name + ".");
            values[field.Name] = field.Stored(value);
        }

        public FieldType Get<FieldType>(Field field)
        {
            CheckField(field);
            var value = values.TryGetValue(field.Name, out var stored) ? field.Stored(stored) : field.DefaultValue;
            if (value is FieldType typed) return typed;
            throw new Exceptions.ArgumentException("Field " + field.Name + " does not hold values of type " + typeof(FieldType).Name + ".");
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in values) copy.values[pair.Key] = Schema.GetField(pair.Key).Stored(pair.Value);
            return copy;
        }

        Field FieldOf(string fieldName)
        {
            if (!IsValid()) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            return Schema.GetField(fieldName) ?? throw new Exceptions.ArgumentException("The schema has no field " + fieldName + ".");
        }

        void CheckField(Field field)
        {
            if (!IsValid()) throw new Exceptions.InvalidOperationException("The entity is not valid.");
            if (field == null) throw new Exceptions.ArgumentNullException("field");
            if (Schema.GetField(field.Name) != field) throw new Exceptions.ArgumentException("The field does not belong to the entity's schema.");
        }
    }
}
