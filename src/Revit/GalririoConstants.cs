using Autodesk.Revit.DB;

namespace TelneBex.Revit
{
    /// <summary>
    /// The drafting line styles that cable markers are told apart by: a marker with a yellow line is a
    /// rectangle, one with four green lines a hexagon; blue is the third style. Nothing in this code
    /// creates or names these styles, so their ids are not known here, and InvalidElementId matches
    /// no line of a Revit document.
    /// </summary>
    public static class GalririoConstants
    {
        public static readonly ElementId GALRIRIO_DRAFTING_LINE_BLUE = ElementId.InvalidElementId;
        public static readonly ElementId GALRIRIO_DRAFTING_LINE_YELLOW = ElementId.InvalidElementId;
        public static readonly ElementId GALRIRIO_DRAFTING_LINE_GREEN = ElementId.InvalidElementId;
    }
}
