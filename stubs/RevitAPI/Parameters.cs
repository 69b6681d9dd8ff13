// Part of a plain stand-in for Revit's API, used to compile and test the add-in without Revit; it is not Revit itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    // Only the names the add-in uses; the add-in also compares with (ParameterType)159 and (ParameterType)172.
    public enum ParameterType { Invalid = 0, Text = 1, Integer = 2, Length = 3, Area = 4, Volume = 5, Angle = 6, YesNo = 7 }

    /// <summary>
    /// Members here are numbered from zero, whereas Revit's BuiltInParameter values are negative
    /// integers, so a cast or stored number does not match Revit's.
    /// </summary>
    public enum BuiltInParameter
    {
        TEXT_TAB_SIZE, TEXT_BACKGROUND, TEXT_BOX_VISIBILITY, LEADER_OFFSET_SHEET, LEADER_ARROWHEAD, TEXT_FONT, TEXT_SIZE,
        LINE_PEN, TEXT_STYLE_BOLD, TEXT_STYLE_ITALIC, TEXT_STYLE_UNDERLINE, TEXT_WIDTH_SCALE, ROOM_AREA,
    }

    public class Definition
    {
        public Definition(string name, ParameterType parameterType) { Name = name; ParameterType = parameterType; }

        public string Name { get; }
        public ParameterType ParameterType { get; }
    }

    /// <summary>
    /// Revit gives Parameter no public constructor, since parameters there are only read from
    /// elements; this stub lets one be built directly with a chosen storage type and read-only
    /// flag.
    /// </summary>
    public class Parameter
    {
        object value;

        // A parameter with StorageType.None takes the storage type of the first value set.
        public Parameter(Definition definition, StorageType storageType, bool isReadOnly = false)
        {
            Definition = definition; StorageType = storageType; IsReadOnly = isReadOnly;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; private set; }
        public bool IsReadOnly { get; }

        public string AsString() => StorageType == StorageType.String ? (string)value : null;
        public double AsDouble() => StorageType == StorageType.Double && value != null ? (double)value : 0;
        public int AsInteger() => StorageType == StorageType.Integer && value != null ? (int)value : 0;

        /// <summary>
        /// Gives the raw stored value in the current culture without units, where Revit formats a
        /// measured value in the document's display units, with rounding and a unit symbol. Text
        /// from this stub therefore differs from Revit's for lengths, areas and angles.
        /// </summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.Double: return AsDouble().ToString(CultureInfo.CurrentCulture);
                case StorageType.Integer: return AsInteger().ToString(CultureInfo.CurrentCulture);
                case StorageType.String: return AsString();
                case StorageType.ElementId: return value?.ToString();
                default: return null;
            }
        }

        public bool Set(double value) => Store(StorageType.Double, value);
        public bool Set(int value) => Store(StorageType.Integer, value);
        public bool Set(string value) => Store(StorageType.String, value);
        public bool Set(ElementId value) => Store(StorageType.ElementId, value);

        bool Store(StorageType type, object newValue)
        {
            if (IsReadOnly) throw new Exceptions.InvalidOperationException("The parameter " + Definition.Name + " is read-only.");
            if (StorageType == StorageType.None) StorageType = type;
            if (StorageType != type) return false;
            value = newValue;
            return true;
        }

        internal Parameter Copy() => (Parameter)MemberwiseClone();
    }

    public class ParameterSet : IEnumerable
    {
        readonly List<Parameter> parameters = new List<Parameter>();

        public bool Insert(Parameter item)
        {
            if (parameters.Contains(item)) return false;
            parameters.Add(item);
            return true;
        }

        public IEnumerator GetEnumerator() => parameters.GetEnumerator();
    }

    public class ForgeTypeId
    {
        public ForgeTypeId(string typeId) { TypeId = typeId; }

        public string TypeId { get; }

        public override bool Equals(object obj) => obj is ForgeTypeId other && other.TypeId == TypeId;
        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;
        public override string ToString() => TypeId;

        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        public static ForgeTypeId Length { get; } = new ForgeTypeId("spec:length");
        public static ForgeTypeId Area { get; } = new ForgeTypeId("spec:area");
        public static ForgeTypeId Volume { get; } = new ForgeTypeId("spec:volume");
        public static ForgeTypeId Angle { get; } = new ForgeTypeId("spec:angle");
        public static ForgeTypeId Slope { get; } = new ForgeTypeId("spec:slope");
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("unit:feet");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("unit:millimeters");
        public static ForgeTypeId SquareFeet { get; } = new ForgeTypeId("unit:squareFeet");
        public static ForgeTypeId SquareMeters { get; } = new ForgeTypeId("unit:squareMeters");
        public static ForgeTypeId CubicFeet { get; } = new ForgeTypeId("unit:cubicFeet");
        public static ForgeTypeId CubicMeters { get; } = new ForgeTypeId("unit:cubicMeters");
        public static ForgeTypeId Radians { get; } = new ForgeTypeId("unit:radians");
        public static ForgeTypeId Degrees { get; } = new ForgeTypeId("unit:degrees");
    }

    public static class UnitUtils
    {
        // Each unit as (dimension, size in SI units: metres, square metres, cubic metres, radians).
        static readonly Dictionary<ForgeTypeId, (string dimension, double size)> units = new Dictionary<ForgeTypeId, (string, double)>
        {
            [UnitTypeId.Feet] = ("length", 0.3048),
            [UnitTypeId.Millimeters] = ("length", 0.001),
            [UnitTypeId.SquareFeet] = ("area", 0.3048 * 0.3048),
            [UnitTypeId.SquareMeters] = ("area", 1),
            [UnitTypeId.CubicFeet] = ("volume", 0.3048 * 0.3048 * 0.3048),
            [UnitTypeId.CubicMeters] = ("volume", 1),
            [UnitTypeId.Radians] = ("angle", 1),
            [UnitTypeId.Degrees] = ("angle", Math.PI / 180),
        };

        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId)
        {
            if (currentUnitTypeId == null || desiredUnitTypeId == null) throw new Exceptions.ArgumentNullException("unit");
            if (!units.TryGetValue(currentUnitTypeId, out var from) || !units.TryGetValue(desiredUnitTypeId, out var to) || from.dimension != to.dimension)
                throw new Exceptions.ArgumentException("Cannot convert from " + currentUnitTypeId + " to " + desiredUnitTypeId + ".");
            return value * from.size / to.size;
        }

        // To Revit's internal unit of the unit's dimension: feet, square feet, cubic feet or radians.
        public static double ConvertToInternalUnits(double value, ForgeTypeId sourceUnitTypeId)
        {
            if (sourceUnitTypeId == null) throw new Exceptions.ArgumentNullException("sourceUnitTypeId");
            if (!units.TryGetValue(sourceUnitTypeId, out var from))
                throw new Exceptions.ArgumentException("Cannot convert from " + sourceUnitTypeId + ".");
            var internalUnits = new[] { UnitTypeId.Feet, UnitTypeId.SquareFeet, UnitTypeId.CubicFeet, UnitTypeId.Radians };
            return Convert(value, sourceUnitTypeId, internalUnits.First(u => units[u].dimension == from.dimension));
        }
    }

    public class FormatOptions
    {
        readonly ForgeTypeId unitTypeId;

        public FormatOptions(ForgeTypeId unitTypeId) { this.unitTypeId = unitTypeId; }

        public ForgeTypeId GetUnitTypeId() => unitTypeId;
    }

    // A document's display units; a new document uses millimetres, square and cubic metres, and degrees.
    public class Units
    {
        readonly Dictionary<ForgeTypeId, FormatOptions> formats = new Dictionary<ForgeTypeId, FormatOptions>
        {
            [SpecTypeId.Length] = new FormatOptions(UnitTypeId.Millimeters),
            [SpecTypeId.Area] = new FormatOptions(UnitTypeId.SquareMeters),
            [SpecTypeId.Volume] = new FormatOptions(UnitTypeId.CubicMeters),
            [SpecTypeId.Angle] = new FormatOptions(UnitTypeId.Degrees),
            [SpecTypeId.Slope] = new FormatOptions(UnitTypeId.Degrees),
        };

        internal Units() { }

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
            formats.TryGetValue(specTypeId, out var options) ? options : throw new Exceptions.ArgumentException("Unknown spec " + specTypeId + ".");
    }
}
