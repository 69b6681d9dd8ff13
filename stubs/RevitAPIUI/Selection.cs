// Part of a plain stand-in for Revit's API, used to compile and test the add-in without Revit; it is not Revit itself.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
    }

    // What the user picks is queued beforehand; a Pick* call with nothing left to take acts as Esc.
    public class Selection
    {
        readonly Document document;
        List<ElementId> selected = new List<ElementId>();

        internal Selection(Document document) { this.document = document; }

        public Queue<XYZ> PointsToPick { get; } = new Queue<XYZ>();
        public Queue<Reference> ObjectsToPick { get; } = new Queue<Reference>();
        public Queue<IList<Reference>> ObjectListsToPick { get; } = new Queue<IList<Reference>>();
        public Queue<IList<Element>> RectanglesToPick { get; } = new Queue<IList<Element>>();

        public void SetElementIds(ICollection<ElementId> elementIds) => selected = elementIds.ToList();

        public XYZ PickPoint(string statusPrompt) => Take(PointsToPick);

        public Reference PickObject(ObjectType objectType, string statusPrompt) => Take(ObjectsToPick);

        // Picks of elements the filter refuses are ignored, as Revit does not let the user pick them.
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            while (true)
            {
                var reference = Take(ObjectsToPick);
                if (selectionFilter.AllowElement(document.GetElement(reference.ElementId))) return reference;
            }
        }

        public IList<Reference> PickObjects(ObjectType objectType) => Take(ObjectListsToPick).ToList();

        public IList<Element> PickElementsByRectangle(ISelectionFilter filter, string statusPrompt) =>
            Take(RectanglesToPick).Where(filter.AllowElement).ToList();

        static T Take<T>(Queue<T> picks)
        {
            if (picks.Count == 0) throw new Exceptions.OperationCanceledException("The user cancelled the operation.");
            return picks.Dequeue();
        }
    }
}
