// Part of a plain stand-in for Revit's API, used to compile and test the add-in without Revit; it is not Revit itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();

        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class WorksetId
    {
        internal WorksetId(int id) { IntegerValue = id; }

        internal int IntegerValue { get; }

        public override bool Equals(object obj) => obj is WorksetId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;

        public static bool operator ==(WorksetId a, WorksetId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(WorksetId a, WorksetId b) => !(a == b);
    }

    public class Element
    {
        Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        Dictionary<BuiltInParameter, Parameter> builtInParameters = new Dictionary<BuiltInParameter, Parameter>();
        string name = "";

        internal Element() { }

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
        // The view that owns a view-specific element (detail lines, text notes, their groups).
        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;
        /// <summary>
        /// Always InvalidElementId in this stub, whereas in Revit it is the phase in which a phased
        /// element was created.
        /// </summary>
        public ElementId CreatedPhaseId { get; } = ElementId.InvalidElementId;
        public WorksetId WorksetId { get; } = new WorksetId(0);
        public ParameterSet Parameters { get; private set; } = new ParameterSet();

        public virtual string Name
        {
            get => name;
            set => name = value ?? throw new Exceptions.ArgumentNullException("Name");
        }

        public virtual Location Location => null;

        public virtual BoundingBoxXYZ get_BoundingBox(View view) => null;

        public bool IsHidden(View view) => view != null && view.Hides(Id);

        /// <summary>
        /// This stub returns a parameter for any built-in id, making an empty one on first request.
        /// Revit returns null when the element has no such parameter.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (!builtInParameters.TryGetValue(parameterId, out var parameter))
                builtInParameters[parameterId] = parameter = new Parameter(new Definition(parameterId.ToString(), ParameterType.Invalid), StorageType.None);
            return parameter;
        }

        public Entity GetEntity(Schema schema)
        {
            if (schema == null) throw new Exceptions.ArgumentNullException("schema");
            return entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            if (entity == null) throw new Exceptions.ArgumentNullException("entity");
            if (!entity.IsValid()) throw new Exceptions.ArgumentException("The entity is not valid.");
            entities[entity.Schema.GUID] = entity.Copy();
        }

        public bool DeleteEntity(Schema schema)
        {
            if (schema == null) throw new Exceptions.ArgumentNullException("schema");
            return entities.Remove(schema.GUID);
        }

        // A detached deep copy: no id, no document, no group; the caller adds it to a document.
        internal virtual Element Copy()
        {
            var copy = (Element)MemberwiseClone();
            copy.Id = ElementId.InvalidElementId;
            copy.Document = null;
            copy.GroupId = ElementId.InvalidElementId;
            copy.CopyDataFrom(this);
            return copy;
        }

        internal void CopyDataFrom(Element source)
        {
            entities = source.entities.ToDictionary(e => e.Key, e => e.Value.Copy());
            builtInParameters = source.builtInParameters.ToDictionary(p => p.Key, p => p.Value.Copy());
            Parameters = new ParameterSet();
            foreach (Parameter p in source.Parameters) Parameters.Insert(p.Copy());
        }

        internal virtual void Move(XYZ offset) { }
    }

    public class ElementType : Element
    {
        internal ElementType() { }

        public ElementType Duplicate(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new Exceptions.ArgumentException("The name must not be empty.");
            if (Document.Elements.Any(e => e.GetType() == GetType() && e.Name == name))
                throw new Exceptions.ArgumentException("The name \"" + name + "\" is already in use for this element type.");
            var copy = (ElementType)Copy();
            copy.Name = name;
            return Document.AddElement(copy);
        }
    }

    public class GroupType : ElementType
    {
        internal GroupType() { }
    }

    public class TextNoteType : ElementType
    {
        internal TextNoteType() { }
    }

    // A line style; the document holds a default one, which new detail curves take.
    internal class GraphicsStyle : Element
    {
        internal GraphicsStyle() { }
    }

    public class Group : Element
    {
        internal readonly List<ElementId> Members;

        internal Group(GroupType groupType, IEnumerable<ElementId> members)
        {
            GroupType = groupType;
            Members = members.ToList();
        }

        public GroupType GroupType { get; }

        public override string Name
        {
            get => GroupType.Name;
            set => GroupType.Name = value;
        }

        public IList<ElementId> GetMemberIds() => Members.ToList();

        // Removes only the group: its members stay, ungrouped.
        public ICollection<ElementId> UngroupMembers()
        {
            var ids = Members.ToList();
            foreach (var id in ids)
                if (Document.GetElement(id) is Element member) member.GroupId = ElementId.InvalidElementId;
            Members.Clear();
            Document.Delete(Id);
            return ids;
        }

        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var boxes = Members.Select(id => Document.GetElement(id)?.get_BoundingBox(view)).Where(b => b != null).ToList();
            return BoundingBoxXYZ.Around(boxes.SelectMany(b => new[] { b.Min, b.Max }));
        }
    }

    public enum HorizontalTextAlignment { Left, Center, Right }

    public enum VerticalTextAlignment { Top, Middle, Bottom }

    public class TextNoteOptions
    {
        public HorizontalTextAlignment HorizontalAlignment { get; set; }
        public VerticalTextAlignment VerticalAlignment { get; set; }
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        public double Rotation { get; set; }
    }

    public class TextNote : Element
    {
        string text;

        TextNote() { }

        public XYZ Coord { get; private set; }
        public double Width { get; set; }

        public string Text
        {
            get => text;
            set => text = value ?? throw new Exceptions.ArgumentNullException("Text");
        }

        /// <summary>
        /// The alignment and rotation in options are not applied here, unlike Revit, which lays out
        /// and turns the note with them.
        /// </summary>
        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            if (document == null || viewId == null || position == null || text == null || options == null)
                throw new Exceptions.ArgumentNullException("TextNote.Create got a null argument.");
            if (!(document.GetElement(viewId) is View))
                throw new Exceptions.ArgumentException("viewId is not a view of this document.");
            if (!(document.GetElement(options.TypeId) is TextNoteType))
                throw new Exceptions.ArgumentException("options.TypeId is not a text note type of this document.");
            return document.AddElement(new TextNote { Text = text, Coord = position, OwnerViewId = viewId });
        }

        /// <summary>
        /// The box here is the insertion point alone, of zero size, whereas in Revit it covers the
        /// note's text.
        /// </summary>
        public override BoundingBoxXYZ get_BoundingBox(View view) => BoundingBoxXYZ.Around(new[] { Coord });

        internal override void Move(XYZ offset) => Coord = Coord.Add(offset);
    }

    public abstract class Location
    {
        internal Location() { }
    }

    public class LocationCurve : Location
    {
        internal LocationCurve(Curve curve) { Curve = curve; }

        public Curve Curve { get; }
    }

    public class CurveElement : Element
    {
        internal CurveElement(Curve curve) { GeometryCurve = curve; }

        public Curve GeometryCurve { get; private set; }
        public ElementId GraphicsStyleId { get; internal set; }

        public override Location Location => new LocationCurve(GeometryCurve);

        public override BoundingBoxXYZ get_BoundingBox(View view) => BoundingBoxXYZ.Around(GeometryCurve.Tessellate());

        // Curve elements of the same view that touch this element's end point 0 or 1.
        public ISet<ElementId> GetAdjoinedCurveElements(int end)
        {
            var point = GeometryCurve.GetEndPoint(end);
            return new HashSet<ElementId>(Document.Elements.OfType<CurveElement>()
                .Where(c => c.Id != Id && c.OwnerViewId == OwnerViewId &&
                            (c.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(point) || c.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(point)))
                .Select(c => c.Id));
        }

        internal override void Move(XYZ offset) => GeometryCurve = GeometryCurve.Moved(offset);
    }

    public class DetailCurve : CurveElement
    {
        internal DetailCurve(Curve curve) : base(curve) { }
    }

    public class DetailLine : DetailCurve
    {
        internal DetailLine(Line line) : base(line) { }
    }

    public class FamilyInstance : Element
    {
        public FamilyInstance() { }
    }

    public class View : Element
    {
        readonly Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        readonly HashSet<ElementId> hidden = new HashSet<ElementId>();

        internal View() { }

        public string Title => Name;

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            overrides.TryGetValue(elementId, out var settings) ? settings.Copy() : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) =>
            overrides[elementId] = overrideGraphicSettings.Copy();

        public void HideElements(ICollection<ElementId> elementIdSet) => hidden.UnionWith(elementIdSet);

        public void UnhideElements(ICollection<ElementId> elementIdSet) => hidden.ExceptWith(elementIdSet);

        internal bool Hides(ElementId id) => hidden.Contains(id);
    }

    public class ViewDrafting : View
    {
        public ViewDrafting() { }
    }

    public class Color
    {
        readonly byte red, green, blue;

        Color() { }

        public Color(byte red, byte green, byte blue)
        {
            this.red = red; this.green = green; this.blue = blue;
            IsValid = true;
        }

        internal static Color Invalid => new Color();

        public bool IsValid { get; }
        public byte Red => IsValid ? red : throw new Exceptions.InvalidOperationException("The color is not valid.");
        public byte Green => IsValid ? green : throw new Exceptions.InvalidOperationException("The color is not valid.");
        public byte Blue => IsValid ? blue : throw new Exceptions.InvalidOperationException("The color is not valid.");
    }

    public class OverrideGraphicSettings
    {
        Color cutLineColor = Color.Invalid;

        public Color ProjectionLineColor { get; private set; } = Color.Invalid;

        public OverrideGraphicSettings SetProjectionLineColor(Color color)
        {
            ProjectionLineColor = color;
            return this;
        }

        public OverrideGraphicSettings SetCutLineColor(Color color)
        {
            cutLineColor = color;
            return this;
        }

        internal OverrideGraphicSettings Copy() => (OverrideGraphicSettings)MemberwiseClone();
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }

        public ElementId ElementId { get; }
    }

    public class ElementSet
    {
    }
}
