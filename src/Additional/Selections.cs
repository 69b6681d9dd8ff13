/*
 * Selection filters that decide which elements a Revit pick may return. Each filter rejects every
 * reference, so only whole elements can be picked. They differ in which elements pass: short
 * connector detail lines, grouped text notes, groups, any detail line, or a mix of these that
 * depends on a user setting.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using TelneBex.Geometry;

namespace TelneBex.Additional
{
    class Selections
    {
    }
    public class SelectionFilterConnectors : ISelectionFilter
    {
        const double _inchToMm = 25.4;
        const double _footToMm = _inchToMm * 12;
        public bool AllowElement(Element elem)
        {
            if (elem is DetailLine)
            {
                 DetailLine detailLine = (DetailLine)elem; 
                 Curve curve = detailLine.GeometryCurve; 
                // Because && binds tighter than ||, a line passes if its rounded converted length
                // is 6 at any angle, or if it is 2 and both endpoints have exactly the same Y. For
                // example, a rounded length of 2 on a sloped line is rejected.
                if (System.Math.Round(StaticGeometry.FootToMM(curve.Length)) == 6 || 
                    System.Math.Round(StaticGeometry.FootToMM(curve.Length)) == 2 && 
                    curve.GetEndPoint(0).Y == curve.GetEndPoint(1).Y) 
                {
                    return true;
                }
                else return false;
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
    public class SelectionFilterTextNotes : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // A GroupId of -1 is the invalid id, so only text notes that belong to a group pass.
            if (elem is TextNote text && text.GroupId.IntegerValue != -1)
            {
                return true;
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
    public class SelectionFilterGroups : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            if (elem is Group)
            {
                return true;
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
    public class SelectionFilterGroupsAndDetailLines : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            // With the setting on, every group and ungrouped text notes pass. With it off, text
            // notes never pass and groups named GALRIRIO_AdvancedCabling are excluded.
            if (Properties.Settings.Default.CopyCableLabelsAndFeathers)
            {
                // Ungrouped detail lines pass whether the setting is on or off.
                if (elem is Group || 
                    elem is DetailLine dl && dl.GroupId.IntegerValue == -1 || 
                    elem is TextNote text && text.GroupId.IntegerValue == -1)
                { return true; }
            }
            else
            {
                // The group-name test applies only to groups; the || lets any ungrouped detail
                // line through on its own.
                if (elem is Group gr && 
                    gr.Name != "GALRIRIO_AdvancedCabling" 
                    || elem is DetailLine d && d.GroupId.IntegerValue == -1)
                    return true;
            }
            return false;
        }
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
    public class SelectionMainRouteLine : ISelectionFilter
    {
        const double _inchToMm = 25.4;
        const double _footToMm = _inchToMm * 12;
        public bool AllowElement(Element elem)
        {
            // Any detail line passes, grouped or not, with no length check.
            if (elem is DetailLine)
            {
                return true;
            }
            else return false;
        }
        public bool AllowReference(Reference refer, XYZ pos)
        {
            return false;
        }
    }
}
