/*
 * Draws an arrow out of detail lines in the active Revit view beside a connector point, groups
 * those lines, and passes the group with a cable name to GroupClass.StoreData. Each constructor
 * opens one transaction, ensures two named text note types exist, and chooses one of four arrow
 * outlines. The outline depends on whether type is exactly "OUT", and on either a mirror flag
 * (corrected by closestPoint.Index) or a direction string. Each outline is seven segments made by
 * CreateLine, whose ids are grouped, stored and then committed. Lines must exist before MakeGroup
 * runs, and everything must happen between Start and Commit.
 */
using static TelneBex.Additional.Connectors;
using TelneBex.Additional;
using TelneBex.Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace TelneBex.Geometry
{
    /// <summary>
    /// Holds no fields, so all the work happens while an instance is constructed. Building an Arrow
    /// is the drawing action, and the object keeps nothing useful afterwards.
    /// </summary>
    internal class Arrow
    {
        /// <summary>
        /// Creator.
        /// </summary>
        public Arrow(
            UIApplication uiapp, GalririoPoint closestPoint, bool mirror, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName) 
        {
            // Collects the id of every detail line drawn below, in drawing order, for MakeGroup at
            // the end.
            List<ElementId> tags = new();
            // One transaction covers the text types, the lines, the group and the stored data. If
            // any step throws before Commit, leaving the using block disposes the uncommitted
            // transaction and Revit rolls all of it back.
            using (Transaction trans = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {

                // Start has to come first because CreateTextNoteType, NewDetailCurve and the
                // grouping all modify the document.
                trans.Start();
                try
                {
                    // Creation is attempted on every call and any exception is swallowed. Whether
                    // the type is usable is decided only by the lookup that follows.
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, trans, "GALRIRIO1.5", 2.0);
                }
                catch (Exception ex) { }
                // First throws InvalidOperationException when no TextNoteType has exactly this
                // name. That aborts the constructor and rolls the transaction back.
                TextNoteType t15 = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, trans, "GALRIRIO2", 2.0);
                }
                catch (Exception ex) { }
                TextNoteType t2 = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2").First();

                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                opts.TypeId = t15.Id;

                TextNoteOptions optsLeft = new TextNoteOptions();
                optsLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsLeft.TypeId = t15.Id;

                TextNoteOptions optsRight = new TextNoteOptions();
                optsRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsRight.VerticalAlignment = VerticalTextAlignment.Middle;
                optsRight.TypeId = t15.Id;

                // Head size in millimetre values converted by MmToFoot: tipShift 1.5, headDepth
                // 1.6 and headHalfHeight 1.6. Every head outline is therefore 3.2 mm tall, from
                // -1.6 to +1.6 in Y around the center.
                double tipShift = StaticGeometry.MmToFoot(1.5);
                double headDepth = StaticGeometry.MmToFoot(1.6);
                double headHalfHeight = StaticGeometry.MmToFoot(1.6);

                // These checks can only switch mirror on, never off. For example, Index 0 with
                // "OUT" and Index 1 with "IN" always mirror, while Index 1 with "OUT" keeps
                // whatever the caller passed.
                if (closestPoint.Index == 0 && type == "OUT")
                    mirror = true;
                if (closestPoint.Index == 1 && type == "IN")
                    mirror = true;

                // Assigned once, after whichever of the four branches has filled tags.
                Group group1;

                // The comparison is exact and case-sensitive, so any other value, such as "out" or
                // null, takes the IN branches.
                if (type == "OUT")
                {
                    // Unmirrored OUT: the shaft runs 25 mm in +X from the connector point to
                    // center1. The tip H13 sits 1.5 mm further out, so the arrow ends 26.5 mm from
                    // the point and points away from it.
                    if (!mirror)
                    {
                        //Center
                        XYZ center1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        // Relative to center1, in mm: H11 (-1.6, +1.6), H12 (-0.1, +1.6), H13
                        // (+1.5, 0), H14 (-0.1, -1.6), H15 (-1.6, -1.6). The resulting outline is
                        // a chevron whose notch is center1 itself.
                        XYZ H11 = new XYZ(center1.X - headDepth, center1.Y + headHalfHeight, 0);
                        XYZ H12 = new XYZ(center1.X - headDepth + tipShift, center1.Y + headHalfHeight, 0);
                        XYZ H13 = new XYZ(center1.X + tipShift, center1.Y, 0);
                        XYZ H14 = new XYZ(center1.X + tipShift - headDepth, center1.Y - headHalfHeight, 0);
                        XYZ H15 = new XYZ(center1.X - headDepth, center1.Y - headHalfHeight, 0);

                        // The shaft is drawn first, then the head as a closed loop center1, H11,
                        // H12, H13, H14, H15 and back to center1. Each call adds one detail curve
                        // to the active view.
                        ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                        // The seven ids go into tags in the same order the segments were drawn.
                        tags.Add(l1);
                        tags.Add(l2);
                        tags.Add(l3);
                        tags.Add(l4);
                        tags.Add(l5);
                        tags.Add(l6);
                        tags.Add(l7);
                    }
                    else
                    {
                        //Center
                        XYZ center1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        // Mirrored OUT: every X offset is negated, so center1 lies 25 mm in -X and
                        // the tip H13 lies at -26.5 mm. The arrow points away from the connector
                        // toward -X.
                        XYZ H11 = new XYZ(center1.X + headDepth, center1.Y + headHalfHeight, 0);
                        XYZ H12 = new XYZ(center1.X + headDepth - tipShift, center1.Y + headHalfHeight, 0);
                        XYZ H13 = new XYZ(center1.X - tipShift, center1.Y, 0);
                        XYZ H14 = new XYZ(center1.X - tipShift + headDepth, center1.Y - headHalfHeight, 0);
                        XYZ H15 = new XYZ(center1.X + headDepth, center1.Y - headHalfHeight, 0);

                        // Same seven-segment sequence as the unmirrored case, just with the
                        // mirrored vertices.
                        ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                        tags.Add(l1);
                        tags.Add(l2);
                        tags.Add(l3);
                        tags.Add(l4);
                        tags.Add(l5);
                        tags.Add(l6);
                        tags.Add(l7);
                    }
                }
                else
                {
                    // Unmirrored IN: center1 lies 25 mm in -X and is itself the tip. The arms
                    // trail back to -1.6 and -3.1 mm, with the notch H13 at -1.5 mm, so the head
                    // points in +X toward the connector.
                    if (!mirror)
                    {
                        XYZ center1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        // Worked example with the connector at X = 0 mm: center1 = -25, H11 =
                        // -26.6, H12 = -28.1, H13 = -26.5, H14 = -28.1 and H15 = -26.6 in X. Y
                        // goes +1.6, +1.6, 0, -1.6, -1.6.
                        XYZ H11 = new XYZ(center1.X - headDepth, center1.Y + headHalfHeight, 0);
                        XYZ H12 = new XYZ(center1.X - headDepth - tipShift, center1.Y + headHalfHeight, 0);
                        XYZ H13 = new XYZ(center1.X - tipShift, center1.Y, 0);
                        XYZ H14 = new XYZ(center1.X - headDepth - tipShift, center1.Y - headHalfHeight, 0);
                        XYZ H15 = new XYZ(center1.X - headDepth, center1.Y - headHalfHeight, 0);

                        ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                        tags.Add(l1);
                        tags.Add(l2);
                        tags.Add(l3);
                        tags.Add(l4);
                        tags.Add(l5);
                        tags.Add(l6);
                        tags.Add(l7);
                    }
                    else
                    {
                        // Mirrored IN: center1 lies 25 mm in +X and is the tip. The arms reach
                        // +26.6 and +28.1 mm and the notch sits at +26.5, so the head points in -X
                        // back toward the connector.
                        XYZ center1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ H11 = new XYZ(center1.X + headDepth, center1.Y + headHalfHeight, 0);
                        XYZ H12 = new XYZ(center1.X + headDepth + tipShift, center1.Y + headHalfHeight, 0);
                        XYZ H13 = new XYZ(center1.X + tipShift, center1.Y, 0);
                        XYZ H14 = new XYZ(center1.X + headDepth + tipShift, center1.Y - headHalfHeight, 0);
                        XYZ H15 = new XYZ(center1.X + headDepth, center1.Y - headHalfHeight, 0);

                        ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                        tags.Add(l1);
                        tags.Add(l2);
                        tags.Add(l3);
                        tags.Add(l4);
                        tags.Add(l5);
                        tags.Add(l6);
                        tags.Add(l7);
                    }
                    
                }
                // The group name is fixed, and every arrow built here receives the same name. This
                // call must stay after all CreateLine calls and before Commit.
                group1 = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", tags);
                // Receives the same name string, the caller's cableName and the new group. What
                // StoreData keeps is decided inside GroupClass.
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, group1);
                // Commit is reached only when no earlier call threw. The text types, lines, group
                // and stored data then become permanent together.
                trans.Commit();
            }
        }

        /// <summary>
        /// Works like the first constructor, but orientation comes from the direction string
        /// instead of the mirror flag. closestPoint.Index is not consulted here and nothing is
        /// forced, so only the exact value "Right" versus anything else matters.
        /// </summary>
        public Arrow(
            UIApplication uiapp, GalririoPoint closestPoint, string direction, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName)
        {
            // Same id collection as in the first constructor, consumed by MakeGroup below.
            List<ElementId> tags = new();
            using (Transaction trans = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {

                trans.Start();
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, trans, "GALRIRIO1.5", 2.0);
                }
                catch (Exception ex) { }
                // Same lookup as in the first constructor: First throws and rolls the transaction
                // back if the type is absent.
                TextNoteType t15 = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, trans, "GALRIRIO2", 2.0);
                }
                catch (Exception ex) { }
                TextNoteType t2 = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2").First();

                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                opts.TypeId = t15.Id;

                TextNoteOptions optsLeft = new TextNoteOptions();
                optsLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsLeft.TypeId = t15.Id;

                TextNoteOptions optsRight = new TextNoteOptions();
                optsRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsRight.VerticalAlignment = VerticalTextAlignment.Middle;
                optsRight.TypeId = t15.Id;

                // Same head dimensions as the first constructor: 1.5 mm tip shift and a 3.2 mm
                // tall head.
                double tipShift = StaticGeometry.MmToFoot(1.5);
                double headDepth = StaticGeometry.MmToFoot(1.6);
                double headHalfHeight = StaticGeometry.MmToFoot(1.6);
                Group group1;

                // Exact match again, so anything other than "OUT" is drawn by the IN branches.
                if (type == "OUT")
                {
                    
                        // "Right" with OUT gives the same outline as the first constructor's
                        // unmirrored OUT: center1 at +25 mm and tip at +26.5 mm, pointing in +X.
                        if (direction == "Right")
                        {
                            //Center
                            XYZ center1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                            XYZ H11 = new XYZ(center1.X - headDepth, center1.Y + headHalfHeight, 0);
                            XYZ H12 = new XYZ(center1.X - headDepth + tipShift, center1.Y + headHalfHeight, 0);
                            XYZ H13 = new XYZ(center1.X + tipShift, center1.Y, 0);
                            XYZ H14 = new XYZ(center1.X + tipShift - headDepth, center1.Y - headHalfHeight, 0);
                            XYZ H15 = new XYZ(center1.X - headDepth, center1.Y - headHalfHeight, 0);

                            ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                            tags.Add(l1);
                            tags.Add(l2);
                            tags.Add(l3);
                            tags.Add(l4);
                            tags.Add(l5);
                            tags.Add(l6);
                            tags.Add(l7);
                        }
                        else
                        {
                            //Center
                            XYZ center1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                            // Any other direction with OUT also puts center1 at +25 mm. The head
                            // offsets are positive in X, though: H11 +1.6, H12 +3.1, H13 +1.5, H14
                            // +3.1, H15 +1.6, so the tip is center1 and the head points in -X.
                            XYZ H11 = new XYZ(center1.X + headDepth, center1.Y + headHalfHeight, 0);
                            XYZ H12 = new XYZ(center1.X + headDepth + tipShift, center1.Y + headHalfHeight, 0);
                            XYZ H13 = new XYZ(center1.X + tipShift, center1.Y, 0);
                            XYZ H14 = new XYZ(center1.X + headDepth + tipShift, center1.Y - headHalfHeight, 0);
                            XYZ H15 = new XYZ(center1.X + headDepth, center1.Y - headHalfHeight, 0);

                            ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                            ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                            tags.Add(l1);
                            tags.Add(l2);
                            tags.Add(l3);
                            tags.Add(l4);
                            tags.Add(l5);
                            tags.Add(l6);
                            tags.Add(l7);
                        }
                }
                else
                {
                   // "Right" with IN gives the first constructor's unmirrored IN outline: center1
                   // at -25 mm as the tip, pointing in +X.
                   if(direction == "Right")
                    {
                        XYZ center1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ H11 = new XYZ(center1.X - headDepth, center1.Y + headHalfHeight, 0);
                        XYZ H12 = new XYZ(center1.X - headDepth - tipShift, center1.Y + headHalfHeight, 0);
                        XYZ H13 = new XYZ(center1.X - tipShift, center1.Y, 0);
                        XYZ H14 = new XYZ(center1.X - headDepth - tipShift, center1.Y - headHalfHeight, 0);
                        XYZ H15 = new XYZ(center1.X - headDepth, center1.Y - headHalfHeight, 0);

                        ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                        tags.Add(l1);
                        tags.Add(l2);
                        tags.Add(l3);
                        tags.Add(l4);
                        tags.Add(l5);
                        tags.Add(l6);
                        tags.Add(l7);
                    }
                    else
                    {
                        // Any other direction with IN: center1 lies at -25 mm and the vertices
                        // match the mirrored OUT outline. The tip H13 is at -26.5 mm, so the head
                        // points in -X.
                        XYZ center1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ H11 = new XYZ(center1.X + headDepth, center1.Y + headHalfHeight, 0);
                        XYZ H12 = new XYZ(center1.X + headDepth - tipShift, center1.Y + headHalfHeight, 0);
                        XYZ H13 = new XYZ(center1.X - tipShift, center1.Y, 0);
                        XYZ H14 = new XYZ(center1.X + headDepth - tipShift, center1.Y - headHalfHeight, 0);
                        XYZ H15 = new XYZ(center1.X + headDepth, center1.Y - headHalfHeight, 0);

                        ElementId l1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l2 = CreateLine(uiapp.ActiveUIDocument.Document, center1, H11, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l3 = CreateLine(uiapp.ActiveUIDocument.Document, H11, H12, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l4 = CreateLine(uiapp.ActiveUIDocument.Document, H12, H13, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l5 = CreateLine(uiapp.ActiveUIDocument.Document, H13, H14, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l6 = CreateLine(uiapp.ActiveUIDocument.Document, H14, H15, uiapp.ActiveUIDocument.ActiveView);
                        ElementId l7 = CreateLine(uiapp.ActiveUIDocument.Document, H15, center1, uiapp.ActiveUIDocument.ActiveView);

                        tags.Add(l1);
                        tags.Add(l2);
                        tags.Add(l3);
                        tags.Add(l4);
                        tags.Add(l5);
                        tags.Add(l6);
                        tags.Add(l7);
                        tags.Add(l1);
                        tags.Add(l2);
                        tags.Add(l3);
                        tags.Add(l4);
                        tags.Add(l5);
                        tags.Add(l6);
                        tags.Add(l7);
                    }
                }
                // Groups every id collected in tags under the same fixed name as the first
                // constructor, again before Commit.
                group1 = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", tags);
                // Links the new group to cableName the same way the first constructor does.
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, group1);
                // Reached only when the lookups, line creation and grouping all succeeded.
                // Otherwise the using block rolls the work back.
                trans.Commit();
            }
        }

        /// <summary>
        /// Create line.
        /// </summary>
        private ElementId CreateLine(
          Document doc,
          XYZ P1,
          XYZ P2,
          View vd)
        {
            // CreateBound throws when the two points are closer than the application's short-curve
            // tolerance. The shortest segment drawn here is H11 to H12, at 1.5 mm.
            Line geomLine = Line.CreateBound(P1, P2);

            // The curve exists only in the given view. This needs the open transaction and throws
            // when the view does not accept detail curves, such as a 3D view.
            DetailCurve dc = doc.Create.NewDetailCurve(vd, geomLine);
            // Only the id is returned, which is all the constructors need to collect the segments
            // for MakeGroup.
            return dc.Id;
        }
    }
}
