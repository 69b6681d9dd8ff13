// Part of a plain stand-in for Revit's API, used to compile and test the add-in without Revit; it is not Revit itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        internal Application() { }

        /// <summary>
        /// Always 2022 in this stub, whereas Revit reports the version of the application that is
        /// running.
        /// </summary>
        public string VersionNumber => "2022";
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Document
    {
        readonly DB.Document document;

        internal Document(DB.Document document) { this.document = document; }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            if (view == null || geometryCurve == null) throw new Exceptions.ArgumentNullException("NewDetailCurve got a null argument.");
            DetailCurve curve = geometryCurve is Line line ? new DetailLine(line) : new DetailCurve(geometryCurve);
            curve.OwnerViewId = view.Id;
            curve.GraphicsStyleId = document.Elements.OfType<GraphicsStyle>().First().Id;
            return document.AddElement(curve);
        }

        public Group NewGroup(ICollection<ElementId> elementIds)
        {
            if (elementIds == null) throw new Exceptions.ArgumentNullException("elementIds");
            if (elementIds.Count == 0) throw new Exceptions.ArgumentException("A group needs at least one element.");
            var members = elementIds.Distinct().Select(id => document.GetElement(id)
                ?? throw new Exceptions.ArgumentException("Element " + id + " is not in the document.")).ToList();
            if (members.Any(m => m.GroupId != ElementId.InvalidElementId))
                throw new Exceptions.ArgumentException("An element is already a member of a group.");

            int n = 1;
            while (document.Elements.OfType<GroupType>().Any(t => t.Name == "Group " + n)) n++;
            var groupType = document.AddElement(new GroupType { Name = "Group " + n });
            return document.AddGroup(groupType, members);
        }
    }
}

namespace Autodesk.Revit.DB
{
    using Autodesk.Revit.ApplicationServices;

    public class Document
    {
        readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        readonly Units units = new Units();
        int nextId = 1;

        /// <summary>
        /// Revit's Document has no public constructor. This stub builds an empty document holding
        /// one text note type and one line style, which TextNote.Create and NewDetailCurve rely on.
        /// </summary>
        public Document()
        {
            Create = new Creation.Document(this);
            Application = new Application();
            AddElement(new TextNoteType { Name = "Text" });
            AddElement(new GraphicsStyle { Name = "Lines" });
        }

        public string PathName { get; set; } = "";
        public View ActiveView { get; set; }
        public Application Application { get; }
        public Creation.Document Create { get; }

        internal IEnumerable<Element> Elements => elements.Values.OrderBy(e => e.Id.IntegerValue).ToList();

        // Puts an element made outside the document (a view, a family instance) into it.
        public T AddElement<T>(T element) where T : Element
        {
            if (element.Document != null) throw new Exceptions.ArgumentException("The element already belongs to a document.");
            element.Id = new ElementId(nextId++);
            element.Document = this;
            elements.Add(element.Id, element);
            return element;
        }

        public Element GetElement(ElementId id) =>
            id != null && elements.TryGetValue(id, out var element) ? element : null;

        // Removes the element; a deleted group takes its members with it, as in Revit.
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var element = GetElement(elementId) ?? throw new Exceptions.ArgumentException("Element " + elementId + " is not in the document.");
            var deleted = new List<ElementId> { elementId };
            elements.Remove(elementId);
            if (element is Group group)
                foreach (var id in group.Members)
                    if (GetElement(id) != null) deleted.AddRange(Delete(id));
            if (GetElement(element.GroupId) is Group owner) owner.Members.Remove(elementId);
            return deleted;
        }

        public Units GetUnits() => units;

        internal Group AddGroup(GroupType groupType, IList<Element> members)
        {
            var ownerViewId = members.Count > 0 ? members[0].OwnerViewId : ElementId.InvalidElementId;
            var group = AddElement(new Group(groupType, members.Select(m => m.Id)) { OwnerViewId = ownerViewId });
            foreach (var member in members) member.GroupId = group.Id;
            return group;
        }
    }

    /// <summary>
    /// Document changes in this stub need no started transaction, unlike Revit, which throws when a
    /// document is modified outside one. The name argument is not kept.
    /// </summary>
    public class Transaction : IDisposable
    {
        enum Status { Uninitialized, Started, Committed, RolledBack }

        Status status;

        public Transaction(Document document, string name)
        {
            if (document == null) throw new Exceptions.ArgumentNullException("document");
        }

        public void Start()
        {
            if (status == Status.Started) throw new Exceptions.InvalidOperationException("The transaction has already been started.");
            status = Status.Started;
        }

        public void Commit()
        {
            if (status != Status.Started) throw new Exceptions.InvalidOperationException("The transaction has not been started.");
            status = Status.Committed;
        }

        /// <summary>
        /// Rolling back here only marks the status, so elements added or deleted in the meantime
        /// stay as they are. Revit undoes the transaction's changes instead.
        /// </summary>
        public void Dispose()
        {
            if (status == Status.Started) status = Status.RolledBack;
        }
    }

    public abstract class ElementFilter
    {
        internal ElementFilter() { }

        internal abstract bool Passes(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        readonly Type type;

        public ElementClassFilter(Type type) { this.type = type; }

        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        readonly Document document;
        readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();
        // As in Revit, a collector (even one of a view) must have a filter applied before it is iterated.
        bool filtered;

        public FilteredElementCollector(Document document)
        {
            this.document = document ?? throw new Exceptions.ArgumentNullException("document");
        }

        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            if (!(document.GetElement(viewId) is View)) throw new Exceptions.ArgumentException("viewId is not a view of this document.");
            filters.Add(e => e.OwnerViewId == viewId);
        }

        public FilteredElementCollector OfClass(Type type)
        {
            filters.Add(type.IsInstanceOfType);
            filtered = true;
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            filters.Add(e => !(e is ElementType));
            filtered = true;
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            filters.Add(filter.Passes);
            filtered = true;
            return this;
        }

        public Element FirstElement() => this.FirstOrDefault();

        public IEnumerator<Element> GetEnumerator() => filtered
            ? document.Elements.Where(e => filters.All(f => f(e))).GetEnumerator()
            : throw new Exceptions.InvalidOperationException("The collector does not have a filter applied. Extraction or iteration of elements is not permitted without a filter.");

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CopyPasteOptions
    {
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Only the transform's origin is used here, as a plain offset, and the options are
        /// ignored. Revit applies the whole transform, rotation included.
        /// </summary>
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementsToCopy,
            View destinationView, Transform additionalTransform, CopyPasteOptions options)
        {
            if (sourceView == null || elementsToCopy == null || destinationView == null)
                throw new Exceptions.ArgumentNullException("CopyElements got a null argument.");
            var offset = additionalTransform?.Origin ?? new XYZ();
            return elementsToCopy.Select(id => CopyOne(sourceView, id, destinationView, offset).Id).ToList();
        }

        static Element CopyOne(View sourceView, ElementId id, View destinationView, XYZ offset)
        {
            var source = sourceView.Document.GetElement(id) ?? throw new Exceptions.ArgumentException("Element " + id + " is not in the document.");
            var document = destinationView.Document;
            if (source is Group group)
            {
                // The copy is a new instance of the same group type, so it keeps the group's name.
                var members = group.Members.Select(m => CopyOne(sourceView, m, destinationView, offset)).ToList();
                var copyOfGroup = document.AddGroup(group.GroupType, members);
                copyOfGroup.CopyDataFrom(group);
                return copyOfGroup;
            }
            var copy = source.Copy();
            copy.Move(offset);
            if (source.OwnerViewId == sourceView.Id) copy.OwnerViewId = destinationView.Id;
            return document.AddElement(copy);
        }
    }
}
