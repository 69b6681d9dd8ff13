/*
 * Draws a cable label in the active Revit view: a leader line from a given point to a rectangular
 * outline made of detail lines, with a text note inside, all collected into one group. Each of the
 * two constructors does the whole job inside a single transaction. It makes sure a text note type
 * named "GALRIRIO1.5" can be found and builds the geometry on the side of the point picked by the
 * type argument (and, in the first constructor, a mirror flag). It then passes the element ids to
 * GroupClass.MakeGroup and records the group with GroupClass.StoreData before committing. The
 * private CreateLine helper turns each pair of points into one detail curve and returns its id,
 * which the constructors append to a list in drawing order. The box width grows with the label's
 * character count, while its height stays fixed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using static TelneBex.Additional.Connectors;
using TelneBex.Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using GroupClass = TelneBex.Revit.GroupClass;

namespace TelneBex.Geometry
{
    /// <summary>
    /// Has no fields; constructing an instance is what creates the elements in the document, and
    /// the object keeps nothing afterwards.
    /// </summary>
    class Rectangle
    {
        /// <summary>
        /// Labels one connector. For type "OUT" the text is ciIn's Sysname and Description joined
        /// by a space; for any other type it is ciOut's. The mirror argument is only a starting
        /// value, because the checks on closestPoint.Index below can force it to true.
        /// </summary>
        public Rectangle(UIApplication uiapp, GalririoPoint closestPoint, bool mirror, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName)
        {
            // Collects the ids of every created element in drawing order, six lines and then the
            // text note, and becomes the group's contents.
            List<ElementId> list = new List<ElementId>();

            // All element creation, grouping and the StoreData call happen before Commit in this
            // one transaction, so an exception at any step leaves the constructor without
            // committing.
            using (Transaction transaction = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {
                transaction.Start();

                try
                {
                    // Any exception from creating the text type is ignored. The lookup below
                    // decides whether a type named "GALRIRIO1.5" is available.
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, transaction, "GALRIRIO1.5", 2);
                }
                catch (Exception)
                {
                }


                // First throws InvalidOperationException when no TextNoteType named "GALRIRIO1.5"
                // exists, which ends the constructor before any line is drawn. If several types
                // share the name, the first one the collector returns is used.
                TextNoteType textNoteType = new FilteredElementCollector(uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>()
                    .Where(q => q.Name == "GALRIRIO1.5")
                    .First();



                // Create the text note options

                TextNoteOptions tno = new TextNoteOptions();

                tno.HorizontalAlignment = HorizontalTextAlignment.Center;

                tno.VerticalAlignment = VerticalTextAlignment.Bottom;

                tno.TypeId = textNoteType.Id;

                // Left and bottom alignment are what the TextNote.Create calls below use: the note
                // sits above its insertion point and runs toward +X from it.
                TextNoteOptions tno2 = new TextNoteOptions();

                tno2.HorizontalAlignment = HorizontalTextAlignment.Left;

                tno2.VerticalAlignment = VerticalTextAlignment.Bottom;

                tno2.TypeId = textNoteType.Id;



                TextNoteOptions tno3 = new TextNoteOptions();

                tno3.HorizontalAlignment = HorizontalTextAlignment.Right;

                tno3.VerticalAlignment = VerticalTextAlignment.Bottom;

                tno3.TypeId = textNoteType.Id;



                // Half the box height: the outline reaches this far above and below the leader, so
                // the full height is twice 1.6 mm. textHeight2 has the same value and is used in
                // the mirrored OUT branch.
                double textHeight1 = StaticGeometry.MmToFoot(1.6);
                double textHeight2 = StaticGeometry.MmToFoot(1.6);
                // Index 0 with OUT, or index 1 with IN, switches mirroring on whatever the caller
                // passed; other combinations keep the argument. Example: index 0, type OUT, mirror
                // false becomes true, so the box is drawn 25 mm to the left instead of the right.
                if (closestPoint.Index == 0 && type == "OUT") mirror = true;
                if (closestPoint.Index == 1 && type == "IN") mirror = true;


                Group group;



                // Side of the point: OUT unmirrored and non-OUT mirrored go right (+X); the other
                // two go left (-X). The four branches differ in that sign, in which connector
                // supplies the label, and in which corner the text is measured from.
                if (type == "OUT")
                {



                    if ((!mirror))
                    {


                        // Width is one mm per character of the label plus 10 mm, switched to plus
                        // 15 mm once that first result passes 24 mm. Example: 12 characters give
                        // 22 mm and stay; 14 give exactly 24 and stay; 15 give 25, which exceeds
                        // 24, so the width becomes 30 mm.
                        double recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciIn.Sysname, ciIn.Description)).Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))
                        {
                            recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciIn.Sysname, ciIn.Description)).Length) + StaticGeometry.MmToFoot(15);
                        }

                        // end1 is the midpoint of the box's near edge, 25 mm right of the point at
                        // the same Y, and the leader runs from the point to here.
                        XYZ end1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y,

                            0);

                        // The points trace the outline: end2 near top, end3 far top, end4 far
                        // bottom, end5 near bottom, end6 back at end1.
                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight1,

                            0);



                        XYZ end3 = new XYZ(end1.X + recWidth,

                            end1.Y + textHeight1, 0);



                        XYZ end4 = new XYZ(end1.X + recWidth,

                            end1.Y - textHeight1, 0);



                        XYZ end5 = new XYZ(end1.X, end1.Y - textHeight1, 0);

                        XYZ end6 = new XYZ(end1.X, end1.Y, 0);



                        // ele1 is the leader; ele2 to ele6 walk the outline and close it at end1,
                        // so the box is six separate detail lines rather than one shape.
                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6,

                            uiapp.ActiveUIDocument.ActiveView);



                        // Text starts 1 mm inside the near (left) edge at leader height and, being
                        // left aligned, extends toward the far edge.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document,

                             uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(

                            end1.X + StaticGeometry.MmToFoot(1),

                            end1.Y, 0),

                             string.Format("{0} {1}", ciIn.Sysname, ciIn.Description), tno2);



                        // All seven ids must be in the list before MakeGroup runs; an element
                        // whose id is not added stays outside the group.
                        list.Add(ele1);

                        list.Add(ele2);

                        list.Add(ele3);

                        list.Add(ele4);

                        list.Add(ele5);

                        list.Add(ele6);
                        list.Add(textNote1.Id);

                    }
                    else
                    {


                        // Same width rule as the unmirrored branch, and the label still comes from
                        // ciIn.
                        double recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciIn.Sysname, ciIn.Description)).Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))
                        {
                            recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciIn.Sysname, ciIn.Description)).Length) + StaticGeometry.MmToFoot(15);
                        }


                        // Mirrored: everything extends toward -X, so end1 is 25 mm left of the
                        // point and end3 and end4 lie a further recWidth to the left.
                        XYZ end1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y,

                            0);

                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight2,

                            0);

                        XYZ end3 = new XYZ(end1.X - recWidth,

                            end1.Y + textHeight2, 0);

                        XYZ end4 = new XYZ(end1.X - recWidth,

                            end1.Y - textHeight2, 0);

                        XYZ end5 = new XYZ(end1.X, end1.Y - textHeight2, 0);

                        XYZ end6 = new XYZ(end1.X, end1.Y, 0);



                        // Same drawing order as the rightward branch, so the list layout, leader
                        // first and note last, is the same on both sides.
                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6,

                            uiapp.ActiveUIDocument.ActiveView);



                        // end4 is the leftmost corner here, so starting the left-aligned text at
                        // end4.X plus 1 mm keeps it inside the box's left end.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document,

                            uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(

                            end4.X + StaticGeometry.MmToFoot(1),

                            end1.Y, 0),

                            string.Format("{0} {1}", ciIn.Sysname, ciIn.Description), tno2);



                        list.Add(ele1);

                        list.Add(ele2);

                        list.Add(ele3);

                        list.Add(ele4);

                        list.Add(ele5);

                        list.Add(ele6);
                        list.Add(textNote1.Id);

                    }


                }
                else
                {

                    // Non-OUT types label ciOut and, unmirrored, draw to the left, the opposite of
                    // OUT.
                    if ((!mirror))
                    {

                        double recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciOut.Sysname, ciOut.Description)).Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))
                        {
                            recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciOut.Sysname, ciOut.Description)).Length) + StaticGeometry.MmToFoot(15);
                        }

                        // Leftward layout matching the mirrored OUT branch, using textHeight1,
                        // which equals textHeight2.
                        XYZ end1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y,

                             0);

                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight1,

                             0);



                        XYZ end3 = new XYZ(end1.X - recWidth,

                            end1.Y + textHeight1, 0);



                        XYZ end4 = new XYZ(end1.X - recWidth,

                            end1.Y - textHeight1, 0);



                        XYZ end5 = new XYZ(end1.X, end1.Y - textHeight1, 0);

                        XYZ end6 = new XYZ(end1.X, end1.Y, 0);



                        // Leader first, then the outline from the near edge around to end1.
                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6,

                            uiapp.ActiveUIDocument.ActiveView);





                        // Text is again measured from the leftmost corner end4, as in every
                        // leftward branch.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document,

                            uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(

                            end4.X + StaticGeometry.MmToFoot(1),

                            end1.Y, 0),

                            string.Format("{0} {1}", ciOut.Sysname, ciOut.Description), tno2);



                        list.Add(ele1);

                        list.Add(ele2);

                        list.Add(ele3);

                        list.Add(ele4);

                        list.Add(ele5);

                        list.Add(ele6);
                        list.Add(textNote1.Id);

                    }
                    else
                    {


                        // Mirrored non-OUT draws to the right, matching unmirrored OUT but with
                        // ciOut's label.
                        double recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciOut.Sysname, ciOut.Description)).Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))
                        {
                            recWidth = StaticGeometry.MmToFoot((string.Format("{0} {1}", ciOut.Sysname, ciOut.Description)).Length) + StaticGeometry.MmToFoot(15);
                        }






                        // end1 is 25 mm right of the point; the box then extends recWidth further
                        // right.
                        XYZ end1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y,

                         0);

                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight1,

                            0);



                        XYZ end3 = new XYZ(end1.X + recWidth,

                             end1.Y + textHeight1, 0);



                        XYZ end4 = new XYZ(end1.X + recWidth,

                            end1.Y - textHeight1, 0);



                        XYZ end5 = new XYZ(end1.X, end1.Y - textHeight1, 0);

                        XYZ end6 = new XYZ(end1.X, end1.Y, 0);



                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6,

                            uiapp.ActiveUIDocument.ActiveView);







                        // Rightward branch, so the text starts 1 mm from the near edge end1.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document,

                            uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(

                            end1.X + StaticGeometry.MmToFoot(1),

                            end1.Y, 0),

                            string.Format("{0} {1}", ciOut.Sysname, ciOut.Description), tno2);

                        list.Add(ele1);

                        list.Add(ele2);

                        list.Add(ele3);

                        list.Add(ele4);

                        list.Add(ele5);

                        list.Add(ele6);
                        list.Add(textNote1.Id);

                    }





                }

                // The group is made only after every line and the text exist, so it holds the
                // whole leader, box and label. It is then tagged under the
                // "GALRIRIO_AdvancedCabling" key with the cable name, so it can be found per
                // cable.
                group = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", list);

                // The group is stored under the same key in both constructors, with cableName as
                // the value tied to it, before the transaction is committed.
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, group);

                // Reached only if every create call above succeeded; until then the lines, text
                // and group are uncommitted.
                transaction.Commit();
            }
        }



        /// <summary>
        /// Second form: the label is the caller's text instead of a connector's Sysname and
        /// Description, and the box side follows type: OUT draws to the right, any other type to
        /// the left. The outline uses seven lines, its far edge split at the leader's height, and
        /// the text starts 2 mm inside the box.
        /// </summary>
        public Rectangle(UIApplication uiapp, GalririoPoint closestPoint, string direction,

             ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName, string text)

        {
            // Receives seven line ids and the note id, in drawing order, for the group.
            List<ElementId> list = new List<ElementId>();

            using (Transaction transaction = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {
                // The text type step, the lookup and all geometry share this one transaction, as
                // in the first constructor.
                transaction.Start();

                try
                {
                    // Uses the same type name and argument as the first constructor, so labels
                    // from both forms share one text type.
                    TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, transaction, "GALRIRIO1.5", 2);
                }
                catch (Exception)
                {
                }

                // First throws InvalidOperationException when no type has this name, leaving
                // before Commit.
                TextNoteType textNoteType = new FilteredElementCollector(uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>()
                    .Where(q => q.Name == "GALRIRIO1.5")
                    .First();

                // Create the text note options
                TextNoteOptions tno = new TextNoteOptions();
                tno.HorizontalAlignment = HorizontalTextAlignment.Center;
                tno.VerticalAlignment = VerticalTextAlignment.Bottom;
                tno.TypeId = textNoteType.Id;

                TextNoteOptions tno2 = new TextNoteOptions();
                tno2.HorizontalAlignment = HorizontalTextAlignment.Left;
                tno2.VerticalAlignment = VerticalTextAlignment.Bottom;
                tno2.TypeId = textNoteType.Id;

                TextNoteOptions tno3 = new TextNoteOptions();
                tno3.HorizontalAlignment = HorizontalTextAlignment.Right;
                tno3.VerticalAlignment = VerticalTextAlignment.Bottom;
                tno3.TypeId = textNoteType.Id;

                // 1.6 mm above and below the leader, the same box height as the first constructor.
                double textHeight1 = StaticGeometry.MmToFoot(1.6);
                double textHeight2 = StaticGeometry.MmToFoot(1.6);

                string textString = string.Empty;


                Group group;

                if (type == "OUT")
                {
                    if (direction == "Left")
                    {


                        // Same width rule as the first constructor, counting the characters of
                        // text: an empty text gives 10 mm, 20 characters give 35 mm. A null text
                        // throws here before any line is drawn.
                        double recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))
                        {
                            recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);
                        }

                        // end4 here is the midpoint of the far edge rather than a corner; end5 and
                        // end6 are the bottom corners, so the outline needs a seventh segment to
                        // get back to end1.
                        XYZ end1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight1, 0);
                        XYZ end3 = new XYZ(end1.X + recWidth, end1.Y + textHeight1, 0);
                        XYZ end4 = new XYZ(end1.X + recWidth, end1.Y, 0);
                        XYZ end5 = new XYZ(end1.X + recWidth, end1.Y - textHeight1, 0);
                        XYZ end6 = new XYZ(end1.X, end1.Y - textHeight1, 0);



                        // ele4 and ele5 split the far edge at the leader's height, and ele7 closes
                        // the outline from the bottom near corner up to end1.
                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele7 = CreateLine(uiapp.ActiveUIDocument.Document, end6, end1, uiapp.ActiveUIDocument.ActiveView);



                        // Text sits 2 mm inside the near edge, 1 mm further in than in the first
                        // constructor.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(end1.X + StaticGeometry.MmToFoot(2), end1.Y, 0), text, tno2);



                        // Eight ids in all: seven lines and then the note.
                        list.Add(ele1);
                        list.Add(ele2);
                        list.Add(ele3);
                        list.Add(ele4);
                        list.Add(ele5);
                        list.Add(ele6);
                        list.Add(ele7);
                        list.Add(textNote1.Id);
                    }
                    else
                    {


                        // Same width rule applied to text.
                        double recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))
                        {
                            recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);
                        }

                        // Rightward geometry again, with end1 25 mm right of the point, built with
                        // textHeight2.
                        XYZ end1 = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight2, 0);
                        XYZ end3 = new XYZ(end1.X + recWidth, end1.Y + textHeight2, 0);
                        XYZ end4 = new XYZ(end1.X + recWidth, end1.Y, 0);
                        XYZ end5 = new XYZ(end1.X + recWidth, end1.Y - textHeight2, 0);
                        XYZ end6 = new XYZ(end1.X, end1.Y - textHeight2, 0);



                        // Same seven-segment order: leader, near upper half, top, far edge in two
                        // halves, bottom, near lower half.
                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele7 = CreateLine(uiapp.ActiveUIDocument.Document, end6, end1, uiapp.ActiveUIDocument.ActiveView);



                        // Left-aligned text measured from the near edge end1.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(end1.X + StaticGeometry.MmToFoot(2), end1.Y, 0), text,

                            tno2);

                        // Every id goes into the list before grouping.
                        list.Add(ele1);
                        list.Add(ele2);
                        list.Add(ele3);
                        list.Add(ele4);
                        list.Add(ele5);
                        list.Add(ele6);
                        list.Add(ele7);
                        list.Add(textNote1.Id);
                    }





                }
                else
                {

                    // Non-OUT types build the box to the left of the point.
                    if (direction == "Left")
                    {


                        // Width follows the same character-count rule as the OUT branches.
                        double recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))
                        {
                            recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);
                        }


                        // end1 is 25 mm left of the point; end3 to end5 lie recWidth further left,
                        // and end4 is the far edge's midpoint.
                        XYZ end1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight1, 0);
                        XYZ end3 = new XYZ(end1.X - recWidth, end1.Y + textHeight1, 0);
                        XYZ end4 = new XYZ(end1.X - recWidth, end1.Y, 0);
                        XYZ end5 = new XYZ(end1.X - recWidth, end1.Y - textHeight1, 0);
                        XYZ end6 = new XYZ(end1.X, end1.Y - textHeight1, 0);


                        // Seven lines in the same order as the rightward branches, mirrored in X.
                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6, uiapp.ActiveUIDocument.ActiveView);
                        ElementId ele7 = CreateLine(uiapp.ActiveUIDocument.Document, end6, end1, uiapp.ActiveUIDocument.ActiveView);

                        // end4.X is the leftmost x of the box here, so the text starts 2 mm inside
                        // the left edge.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document,

                             uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(

                            end4.X + StaticGeometry.MmToFoot(2),

                            end1.Y, 0),

                             text, tno2);



                        // Ids are added in drawing order: leader, six outline segments, then the
                        // note.
                        list.Add(ele1);

                        list.Add(ele2);

                        list.Add(ele3);

                        list.Add(ele4);

                        list.Add(ele5);

                        list.Add(ele6);

                        list.Add(ele7);

                        list.Add(textNote1.Id);

                    }

                    else

                    {

                        // Same width rule, text length in mm plus 10, or plus 15 past 24 mm.
                        double recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(10);

                        if (recWidth > StaticGeometry.MmToFoot(24))

                        {

                            recWidth = StaticGeometry.MmToFoot(text.Length) + StaticGeometry.MmToFoot(15);

                        }

                        // Leftward points built with textHeight2, which equals textHeight1, so the
                        // outline matches the previous branch.
                        XYZ end1 = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y,

                            0);

                        XYZ end2 = new XYZ(end1.X, end1.Y + textHeight2,

                            0);

                        XYZ end3 = new XYZ(end1.X - recWidth,

                            end1.Y + textHeight2, 0);

                        XYZ end4 = new XYZ(end1.X - recWidth,

                            end1.Y, 0);

                        XYZ end5 = new XYZ(end1.X - recWidth,

                            end1.Y - textHeight2, 0);

                        XYZ end6 = new XYZ(end1.X, end1.Y - textHeight2, 0);



                        // Leader, then the outline segments that close back at end1.
                        ElementId ele1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, end1,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele2 = CreateLine(uiapp.ActiveUIDocument.Document, end1, end2,

                            uiapp.ActiveUIDocument.ActiveView);



                        ElementId ele3 = CreateLine(uiapp.ActiveUIDocument.Document, end2, end3,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele4 = CreateLine(uiapp.ActiveUIDocument.Document, end3, end4,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele5 = CreateLine(uiapp.ActiveUIDocument.Document, end4, end5,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele6 = CreateLine(uiapp.ActiveUIDocument.Document, end5, end6,

                            uiapp.ActiveUIDocument.ActiveView);

                        ElementId ele7 = CreateLine(uiapp.ActiveUIDocument.Document, end6, end1,

                            uiapp.ActiveUIDocument.ActiveView);



                        // Text is measured from the leftmost point end4, 2 mm inside the box.
                        TextNote textNote1 = TextNote.Create(uiapp.ActiveUIDocument.Document,

                            uiapp.ActiveUIDocument.ActiveView.Id,

                            new XYZ(

                            end4.X + StaticGeometry.MmToFoot(2),

                            end1.Y, 0),

                            text, tno2);



                        // All eight ids are collected before MakeGroup below.
                        list.Add(ele1);

                        list.Add(ele2);

                        list.Add(ele3);

                        list.Add(ele4);

                        list.Add(ele5);

                        list.Add(ele6);

                        list.Add(ele7);

                        list.Add(textNote1.Id);

                    }



                }



                // Both constructors group under the same key, so labels from either form are
                // recorded together and told apart by cableName.
                group = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", list);

                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, group);

                // Ends the transaction; any exception before this point leaves the using block
                // without committing.
                transaction.Commit();
            }
        }



        /// <summary>
        /// Returns the id of a single detail line from P1 to P2 in the view vd. It creates an
        /// element, so it must run inside an open transaction, as both constructors arrange.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)

        {

            // CreateBound throws when P1 and P2 are closer than Revit's short-curve tolerance,
            // which would end the calling constructor before Commit.
            Line ln = Line.CreateBound(P1, P2);

            // A detail curve belongs to the view vd and is shown only in that view.
            DetailCurve dc = doc.Create.NewDetailCurve(vd, ln);

            ElementId elId = dc.Id; return elId;

        }
    }

}
