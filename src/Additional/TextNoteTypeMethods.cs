/*
 * Creates a text note style by duplicating the first TextNoteType in the document under styleName,
 * then setting its font, size and display flags. Duplicate changes the document, so the caller
 * must already have a transaction started. If the document has no text note type, nothing is
 * created.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace TelneBex.Additional
{
    public static class TextNoteTypeMethods
    {
        private const double _inchToMm = 25.4;
        private const double _footToMm = _inchToMm * 12;
        /// <summary>
        /// Converts millimetres to Revit's internal feet by dividing by 304.8; for example, size
        /// 2.5 gives about 0.0082.
        /// </summary>
        private static double MmToFoot(double length) 
        {
            return length / _footToMm;
        }
        public static void CreateTextNoteType(Document doc, Transaction tr, string styleName, double size)
        {
                TextNoteType textType =
                    new FilteredElementCollector(doc)
                        .OfClass(typeof(TextNoteType)).FirstElement() as TextNoteType; 
                if (textType != null) 
                {
                    var newTextNoteType = textType.Duplicate(styleName); 
                    if (newTextNoteType != null) 
                        {newTextNoteType.get_Parameter(BuiltInParameter.TEXT_TAB_SIZE).Set(0.5);
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_BACKGROUND).Set(1);
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_BOX_VISIBILITY).Set(0);
                        // Zero millimetres converts to zero feet, so the leader offset is zero.
                        newTextNoteType.get_Parameter(BuiltInParameter.LEADER_OFFSET_SHEET).Set(MmToFoot(0)); 
                        // An invalid element id leaves the leader with no arrowhead type.
                        newTextNoteType.get_Parameter(BuiltInParameter.LEADER_ARROWHEAD).Set(ElementId.InvalidElementId); 
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_FONT).Set("Arial Black"); 
                        // size is given in millimetres and stored in feet.
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_SIZE).Set(MmToFoot(size)); 
                        newTextNoteType.get_Parameter(BuiltInParameter.LINE_PEN).Set(10); 
                        // Bold, italic and underline are all switched off, and the width scale of
                        // 1 keeps normal character width.
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_STYLE_BOLD).Set(0); 
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_STYLE_ITALIC).Set(0); 
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_STYLE_UNDERLINE).Set(0); 
                        newTextNoteType.get_Parameter(BuiltInParameter.TEXT_WIDTH_SCALE).Set(1d); 
                        }
                }
        }
    
    }
}
