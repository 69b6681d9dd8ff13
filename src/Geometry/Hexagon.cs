/*
 * Draws a labelled cable marker into the active Revit view. The marker is a leader line from a
 * picked point to a six-sided outline, plus a text note inside it, all joined into one group. Each
 * constructor does all its work in one transaction: it makes sure the GALRIRIO1.5 text type
 * exists, picks the side of the point, creates seven detail lines and a text note, groups their
 * ids, and hands the group and cable name to GroupClass.StoreData before committing. The first
 * constructor builds its label from a ConnectorInfo and picks the side from type, mirror and the
 * point's Index; the second takes the label text ready-made and picks the side from a direction
 * string. CreateLine draws every edge for both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelneBex.Additional;
using static TelneBex.Additional.Connectors;
using Autodesk.Revit.DB;
using TelneBex.Revit;

namespace TelneBex.Geometry
{
    /// <summary>
    /// Keeps no fields; all its effect is the elements and the group its constructors leave in the
    /// document, so an instance carries nothing once built.
    /// </summary>
    class Hexagon
    {
        /// <summary>
        /// Picks the side from type, mirror and closestPoint.Index, labels with ciIn when type is
        /// "OUT" and with ciOut for any other type, then draws and groups the marker. It needs an
        /// active document and an active view that accepts detail curves and text notes.
        /// </summary>
        public Hexagon(Autodesk.Revit.UI.UIApplication uiapp, GalririoPoint closestPoint, bool mirror, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName)
        {
            // Collects the ids of the leader, the six outline edges and the text note, in drawing
            // order. Every branch below adds exactly eight, and MakeGroup receives them all.
            List<ElementId> lst = new List<ElementId>();

            // Everything from the text type check to the group happens in this one transaction. If
            // any step throws before Commit, disposing the started transaction rolls the whole
            // marker back, so no half-drawn outline is left.
            using (Transaction trans = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {
                trans.Start();

                try
                {
                    // Εξασφαλίζουμε πως υπάρχει ο κατάλογος GALRIRIO1.5
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, trans, "GALRIRIO1.5", 2.0);
                }
                catch (Exception)
                {
                    // Πιθανώς να υπάρχει. Αν όχι δεν είναι σοβαρό
                }

                // First() throws if no text type named "GALRIRIO1.5" exists. That can happen when the
                // creation attempt above failed quietly and the type was also not already there.
                TextNoteType tType = new FilteredElementCollector(uiapp.ActiveUIDocument.Document)
                .OfClass(typeof(TextNoteType))
                .Cast<TextNoteType>()
                .Where(q => (q.Name == "GALRIRIO1.5"))
                .First();

                TextNoteOptions textOptions = new TextNoteOptions();
                textOptions.HorizontalAlignment = HorizontalTextAlignment.Center;
                textOptions.VerticalAlignment = VerticalTextAlignment.Bottom;
                textOptions.TypeId = tType.Id;

                // These left- and bottom-aligned options are the ones every TextNote.Create call
                // below uses, so each label grows rightward from its insertion point.
                TextNoteOptions textOptionsLeft = new TextNoteOptions();
                textOptionsLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                textOptionsLeft.VerticalAlignment = VerticalTextAlignment.Bottom;
                textOptionsLeft.TypeId = tType.Id;

                TextNoteOptions textOptionsRight = new TextNoteOptions();
                textOptionsRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                textOptionsRight.VerticalAlignment = VerticalTextAlignment.Bottom;
                textOptionsRight.TypeId = tType.Id;

                // hor is the horizontal run of each slanted edge and ver is half the outline's
                // height. So the outline is 3.2 mm tall in millimetre terms, and each tip sticks
                // out 1.6 mm past the ends of the flat top and bottom edges.
                double hor = StaticGeometry.MmToFoot(1.6);
                double ver = StaticGeometry.MmToFoot(1.6);

                // These two checks can only switch mirror on, never off: Index 0 with "OUT", or
                // Index 1 with "IN", always gets the mirrored side whatever the caller passed. Any
                // other pair keeps the passed value. A type that is neither "OUT" nor "IN" goes to
                // the else branch below and is treated like "IN".
                if (closestPoint.Index == 0 && type == "OUT") mirror = true;
                if (closestPoint.Index == 1 && type == "IN") mirror = true;

                // The comparison is exact and case-sensitive, so "out" or null falls to the else
                // branch and is labelled from ciOut.
                if (type == "OUT")
                {
                    // An unmirrored OUT marker is built to the right of the point, with all X
                    // offsets added.
                    if (mirror == false)
                    {
                        // The outline length follows the label: its character count is passed to
                        // MmToFoot as millimetres, plus 10. Labels longer than 14 characters pass
                        // 24 and get 15 of padding instead. Example: 20 characters give 20 + 10 =
                        // 30, above 24, so length becomes 20 + 15 = 35; 8 characters stay at 18.
                        double length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24)) {
                            length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // center is the near tip, 25 mm along X from the picked point on the same
                        // Y. leftUp and leftDown sit hor past it, rightUp and rightDown at the
                        // full length, and right is the far tip at length + hor.
                        XYZ center = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X + hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X + length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X + length + hor, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X + length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X + hor, center.Y - ver, 0);

                        // d1 is the leader from the picked point to the near tip. d2 to d7 then go
                        // once round the outline (center, upper-left, upper-right, far tip,
                        // lower-right, lower-left, back to center), so it closes on itself.
                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // The label starts 2 mm past the near tip on the outline's centre line.
                        // Being left-aligned, it runs rightward over the outline toward the far
                        // tip.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(center.X + StaticGeometry.MmToFoot(2), center.Y, 0), String.Format("{0} {1}", ciIn.Sysname, ciIn.Description), textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                    else
                    {
                        // Same length rule as the unmirrored branch; only the direction of the X
                        // offsets changes below.
                        double length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24))
                        {
                            length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // A mirrored OUT marker is built 25 mm to the left, with every X offset
                        // subtracted. Here the point named right is the leftmost tip, and rightUp
                        // and rightDown are the far ends of the flat edges on the left side.
                        XYZ center = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X - hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X - length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X - length - hor, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X - length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X - hor, center.Y - ver, 0);

                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // The label is anchored 2 mm right of the leftmost tip rather than at
                        // center, so the left-aligned text runs from the far end back toward the
                        // leader.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(right.X + StaticGeometry.MmToFoot(2), right.Y, 0), String.Format("{0} {1}", ciIn.Sysname, ciIn.Description), textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                }
                else
                {
                    // For types other than "OUT" the sides are swapped: unmirrored draws left of
                    // the point, mirrored draws right, and the label comes from ciOut.
                    if (mirror == false)
                    {
                        // The length rule is applied to ciOut's Sysname and Description joined by
                        // a space. Empty or null values still leave that one space, giving length
                        // 1 + 10 = 11. A null ciOut makes the property access throw, and the
                        // transaction rolls back.
                        double length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24))
                        {
                            length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // This is the same leftward geometry as the mirrored OUT branch, so an
                        // unmirrored IN marker and a mirrored OUT marker at one point have the
                        // same shape and differ only in which connector supplies the label.
                        XYZ center = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X - hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X - length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X - hor - length, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X - length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X - hor, center.Y - ver, 0);

                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // Anchored at the leftmost tip plus 2 mm, as in every leftward branch.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(right.X + StaticGeometry.MmToFoot(2), right.Y, 0), String.Format("{0} {1}", ciOut.Sysname, ciOut.Description), textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                    else
                    {
                        // Same padding rule on the ciOut label.
                        double length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24))
                        {
                            length = StaticGeometry.MmToFoot(string.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // A mirrored non-OUT marker draws rightward, with the same geometry as the
                        // unmirrored OUT branch.
                        XYZ center = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X + hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X + length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X + hor + length, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X + length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X + hor, center.Y - ver, 0);

                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // Rightward outlines anchor the label 2 mm past center, the near tip, as
                        // in the unmirrored OUT branch.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(center.X + StaticGeometry.MmToFoot(2), center.Y, 0), String.Format("{0} {1}", ciOut.Sysname, ciOut.Description), textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                }

                // All eight elements become one group under this fixed name, so the marker moves
                // and deletes as a unit. MakeGroup runs before Commit, so the group belongs to the
                // same transaction as its members.
                Group g = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", lst);
                // The cable name is passed together with the new group, under the same key string
                // that named the group, to tie this marker to its cable.
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, g);
                // Commit is reached only after the group and stored data exist; an exception in
                // any step above skips it.
                trans.Commit();
            }
        }

        /// <summary>
        /// Draws the same marker as the first constructor, but the label is the given text and the
        /// side depends only on direction. Exactly "Left" draws the outline to the right of the
        /// point; anything else, including null or "left", draws it to the left. The type branches
        /// below build identical geometry and place the label the same way.
        /// </summary>
        public Hexagon(Autodesk.Revit.UI.UIApplication uiapp, GalririoPoint closestPoint, string direction, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName, string text)
        {
            // Receives the eight ids in the same order as in the first constructor.
            List<ElementId> lst = new List<ElementId>();

            // Same all-or-nothing transaction as the first constructor: nothing stays in the
            // document unless Commit below is reached.
            using (Transaction trans = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {
                trans.Start();
                
                // The open transaction is passed in. Any failure, for example when the type is
                // already present, is swallowed, so success here is never checked.
                try {
                    // Εξασφαλίζουμε πως υπάρχει ο κατάλογος GALRIRIO1.5
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, trans, "GALRIRIO1.5", 2.0);
                } catch (Exception) {
                    // Πιθανώς να υπάρχει. Αν όχι δεν είναι σοβαρό
                }
                
                // If no text type has exactly this name, First throws InvalidOperationException
                // and this constructor leaves before anything is drawn.
                TextNoteType tType = new FilteredElementCollector(uiapp.ActiveUIDocument.Document)
                .OfClass(typeof(TextNoteType))
                .Cast<TextNoteType>()
                .Where(q => (q.Name == "GALRIRIO1.5"))
                .First();

                TextNoteOptions textOptions = new TextNoteOptions();
                textOptions.HorizontalAlignment = HorizontalTextAlignment.Center;
                textOptions.VerticalAlignment = VerticalTextAlignment.Bottom;
                textOptions.TypeId = tType.Id;

                TextNoteOptions textOptionsLeft = new TextNoteOptions();
                textOptionsLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                textOptionsLeft.VerticalAlignment = VerticalTextAlignment.Bottom;
                textOptionsLeft.TypeId = tType.Id;

                TextNoteOptions textOptionsRight = new TextNoteOptions();
                textOptionsRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                textOptionsRight.VerticalAlignment = VerticalTextAlignment.Bottom;
                textOptionsRight.TypeId = tType.Id;

                // Same outline proportions as above: each tip sticks out hor past the flat edges,
                // and the outline is twice ver tall.
                double hor = StaticGeometry.MmToFoot(1.6);
                double ver = StaticGeometry.MmToFoot(1.6);

                // text must not be null, since its Length sizes the outline in every branch below.
                if (type == "OUT")
                {
                    // Only the exact, case-sensitive string "Left" takes this rightward branch.
                    if (direction == "Left")
                    {
                        // Length rule on text alone, with a jump at the boundary. A 14-character
                        // text gives 14 + 10 = 24, which is not above 24, so it stays 24. A
                        // 15-character text gives 25, which switches it to 15 + 15 = 30.
                        double length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24))
                        {
                            length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);
                        }
                        // Rightward geometry identical to the unmirrored OUT branch of the first
                        // constructor.
                        XYZ center = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X + hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X + length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X + length + hor, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X + length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X + hor, center.Y - ver, 0);

                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // Left-aligned from 2 mm past the near tip, so the text runs over the
                        // outline away from the leader.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(center.X + StaticGeometry.MmToFoot(2), center.Y, 0), text, textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                    else
                    {
                        // Same padding rule as the "Left" branch; only the side changes.
                        double length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24))
                        {
                            length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);
                        }
                        // Any other direction mirrors the "Left" branch above: the shape is built
                        // 25 mm to the left of the point, and "right" is its leftmost tip.
                        XYZ center = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X - hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X - length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X - hor - length, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X - length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X - hor, center.Y - ver, 0);

                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // Anchored 2 mm right of the leftmost tip, so the text runs back toward
                        // the leader.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(right.X + StaticGeometry.MmToFoot(2), right.Y, 0), text, textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                }
                else
                {
                    // Same comparison as for OUT, and the two direction branches below repeat the
                    // OUT ones point for point.
                    if (direction == "Left")
                    {
                        // Same length rule on text as in the OUT branches.
                        double length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24))
                        {
                            length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);
                        }
                        // "Left" draws the shape to the right of the point, as for OUT; the
                        // schematic export writes "Left" for a marker drawn that way.
                        XYZ center = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X + hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X + length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X + length + hor, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X + length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X + hor, center.Y - ver, 0);

                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // Same anchor as the rightward OUT branch: center plus 2 mm on the centre
                        // line.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(center.X + StaticGeometry.MmToFoot(2), center.Y, 0), text, textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                    else
                    {
                        // Same padding rule as every other branch.
                        double length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);
                        if (length > StaticGeometry.MmToFoot(24))
                        {
                            length = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);
                        }
                        // For the non-OUT type any other direction builds the shape to the left
                        // of the point. All X offsets are negated, and "right" is the leftmost tip.
                        XYZ center = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ leftUp = new XYZ(center.X - hor, center.Y + ver, 0);
                        XYZ rightUp = new XYZ(center.X - length, center.Y + ver, 0);
                        XYZ right = new XYZ(center.X - hor - length, center.Y, 0);
                        XYZ rightDown = new XYZ(center.X - length, center.Y - ver, 0);
                        XYZ leftDown = new XYZ(center.X - hor, center.Y - ver, 0);

                        ElementId d1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, center, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d2 = CreateLine(uiapp.ActiveUIDocument.Document, center, leftUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d3 = CreateLine(uiapp.ActiveUIDocument.Document, leftUp, rightUp, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d4 = CreateLine(uiapp.ActiveUIDocument.Document, rightUp, right, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d5 = CreateLine(uiapp.ActiveUIDocument.Document, right, rightDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d6 = CreateLine(uiapp.ActiveUIDocument.Document, rightDown, leftDown, uiapp.ActiveUIDocument.ActiveView);
                        ElementId d7 = CreateLine(uiapp.ActiveUIDocument.Document, leftDown, center, uiapp.ActiveUIDocument.ActiveView);
                        // Leftward anchor: the leftmost tip plus 2 mm.
                        TextNote newTextNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(right.X + StaticGeometry.MmToFoot(2), right.Y, 0), text, textOptionsLeft);

                        lst.Add(d1);
                        lst.Add(d2);
                        lst.Add(d3);
                        lst.Add(d4);
                        lst.Add(d5);
                        lst.Add(d6);
                        lst.Add(d7);
                        lst.Add(newTextNote.Id);
                    }
                }

                // Groups the eight elements under the same fixed name as the first constructor,
                // inside the still-open transaction.
                Group g = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", lst);
                // Passes the cable name with the group under that same key string, as in the first
                // constructor.
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, g);
                // Reached only if every line, the note, the group and the stored data were created
                // without an exception.
                trans.Commit();
            }
        }

        /// <summary>
        /// Draws one straight detail line from P1 to P2 in view vd and returns its id; a
        /// transaction must already be open on doc. Line.CreateBound throws if the points are
        /// closer than Revit's short-curve tolerance. The shortest edges drawn here are the 1.6 mm
        /// slants, and the leader is 25 mm long.
        /// </summary>
        ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            Line geomLine = Line.CreateBound(P1, P2);
            // NewDetailCurve makes the line view-specific, so it shows only in vd, which every
            // caller passes as the active view.
            DetailCurve lineElem = doc.Create.NewDetailCurve(vd, geomLine);

            return lineElem.Id;
        }
    }
}
