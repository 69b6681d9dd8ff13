/*
 * Draws a labelled cable marker into the active view. The marker has a horizontal stem from a
 * connector point, a closed six-segment outline with one pointed and one notched end, and a
 * left-aligned text note showing a connector's Sysname and Description. Each constructor does the
 * whole job inside one transaction it opens itself: it makes sure the "GALRIRIO1.5" text type
 * exists and fetches it, chooses side and label, computes the outline vertices, and creates seven
 * detail lines through CreateLine plus one note. It then groups the eight element ids, passes the
 * group to GroupClass.StoreData with the cable name and commits. The caller must be in a context
 * where a new transaction may start on the active document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using static TelneBex.Additional.Connectors;
using TelneBex.Revit;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace TelneBex.Geometry
{
    /// <summary>
    /// Nothing is stored in fields; building an instance is what draws the marker, and the object
    /// holds no state once its constructor returns.
    /// </summary>
    internal class Feather
    {
               /// <summary>
               /// Chooses the marker's side from type and a mirror flag. For "OUT" the label comes
               /// from ciIn and the pointed end faces away from the connector point; for any other
               /// type the label comes from ciOut and the pointed end faces back toward it.
               /// Unmirrored "OUT" and mirrored non-"OUT" put the marker 25 to the right of the
               /// point, and the other two cases put it 25 to the left.
               /// </summary>
               public Feather(UIApplication uiapp, GalririoPoint closestPoint, bool mirror, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName)
        {

            // Collects the ids to group in drawing order: stem, six outline segments, then the
            // note, giving eight entries in every branch.
            List<ElementId> FeatherLineList = new List<ElementId>();

            // Every element below is created inside this single transaction, so the lines, note
            // and group are committed together at the end; if anything throws before Commit, the
            // using block disposes the started transaction without committing it.
            using (Transaction transaction = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {

                transaction.Start();
                // Any exception from creating the text type is ignored. The lookup below then
                // depends on a type named "GALRIRIO1.5" already being in the document.
                try
                {
                 TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, transaction, "GALRIRIO1.5", 2);
                }
                catch (Exception e)
                {
                   
                }
           
                // First throws InvalidOperationException when no text note type has exactly this
                // name, which aborts the constructor before any line is drawn.
                TextNoteType textNoteType = new FilteredElementCollector(uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>()
                    .Where(q => q.Name == "GALRIRIO1.5")
                    .First();


                TextNoteOptions tnOptions2 = new TextNoteOptions();
                tnOptions2.HorizontalAlignment = HorizontalTextAlignment.Center;
                tnOptions2.VerticalAlignment = VerticalTextAlignment.Top;
                tnOptions2.TypeId = textNoteType.Id;

                // Left-aligned, top-anchored options carrying the fetched type; every
                // TextNote.Create call in both constructors passes these, so each label starts at
                // its anchor point and runs rightward from it.
                TextNoteOptions tnOptions1 = new TextNoteOptions();
                tnOptions1.HorizontalAlignment = HorizontalTextAlignment.Left;
                tnOptions1.VerticalAlignment = VerticalTextAlignment.Top;
                tnOptions1.TypeId = textNoteType.Id;

                TextNoteOptions tnOptions = new TextNoteOptions();
                tnOptions.HorizontalAlignment = HorizontalTextAlignment.Right;
                tnOptions.VerticalAlignment = VerticalTextAlignment.Top;
                tnOptions.TypeId = textNoteType.Id;

                // halfHeight sets how far the outline's top and bottom edges sit above and below
                // the stem line, and pointInset sets how far the corners are shifted sideways from
                // the tip or the notch; both take the same value.
                double halfHeight = StaticGeometry.MmToFoot(1.6);
                double pointInset = StaticGeometry.MmToFoot(1.6);

                // closestPoint.Index can force mirroring on but never off: index 0 with "OUT" or
                // index 1 with "IN" mirrors regardless of the argument, and any other index or
                // type leaves the caller's mirror value as it was.
                if (closestPoint.Index == 0 && type == "OUT")
                    mirror = true;

                if (closestPoint.Index == 1 && type == "IN")
                    mirror = true;


                // Only the exact, case-sensitive string "OUT" takes this branch; "IN" and every
                // other value, null included, fall to the else branch that labels from ciOut.
                if (type == "OUT")
                {
                    if (!mirror)
                    {

                        // Outline length comes from label length: MmToFoot of the character count
                        // plus MmToFoot(10), raised to plus MmToFoot(15) once that passes
                        // MmToFoot(24). An 8-character label gives 8 + 10 = 18, kept; a
                        // 20-character label gives 30, above 24, so 20 + 15 = 35. The switch
                        // happens past 14 characters, so lengths jump from 24 to 30.
                        double w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // B sits 25 right of the connector point at the same Y and Z = 0. The
                        // outline runs B, Bu (pointInset left, halfHeight up), Bt along the top,
                        // the tip Bm at B.X + w1 on the stem line, Bm2 below, Bl and back to B.
                        // Because B lies right of Bu and Bl, the end nearest the stem is notched
                        // and Bm points away.
                        XYZ B = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X- pointInset, B.Y + halfHeight, 0);
                        XYZ Bt = new XYZ(B.X - pointInset+ w1, B.Y + halfHeight, 0);
                        XYZ Bm = new XYZ(B.X  +w1, B.Y, 0);
                        XYZ Bm2 = new XYZ(B.X +w1 -pointInset, B.Y- halfHeight, 0);
                        XYZ Bl = new XYZ(B.X - pointInset, B.Y - halfHeight, 0);

                        // The stem starts at closestPoint.Point with that point's own Z, while
                        // every computed vertex has Z = 0; the seven segments chain end to end so
                        // the outline closes back at B.
                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);

                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);

                        // The note anchors 1 right of B on the stem line, at the notched left end,
                        // with its top edge on that line given the Top alignment, so the text
                        // extends rightward toward the tip.
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(B.X+ StaticGeometry.MmToFoot(1), B.Y, 0), ciIn.Sysname + " " + ciIn.Description, tnOptions1);
   
                        // Ids are added only after every element exists, and MakeGroup later
                        // receives them in this order.
                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);
                        FeatherLineList.Add(note.Id);
                       


                    }
                    else
                    {
                       

                        // Mirror image of the branch above: same width rule and same ciIn label,
                        // with everything reflected to the left of the connector point.
                        double w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // B sits 25 left of the point. Bu and Bl are pushed right by pointInset,
                        // so the end at B is again a notch, while Bt, Bm2 and the tip Bm at B.X -
                        // w1 lie further left, keeping the tip pointing away from the connector.
                        XYZ B = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X + pointInset, B.Y + halfHeight, 0);
                        XYZ Bt = new XYZ(B.X + pointInset - w1, B.Y + halfHeight, 0);
                        XYZ Bm = new XYZ(B.X - w1, B.Y, 0);
                        XYZ Bm2 = new XYZ(B.X - w1 + pointInset, B.Y - halfHeight, 0);
                        XYZ Bl = new XYZ(B.X + pointInset, B.Y - halfHeight, 0);

                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);
                        // Left-aligned text grows rightward, so the anchor moves to the far left
                        // end, 1 right of the tip Bm, and the label runs back toward B inside the
                        // outline.
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(Bm.X + StaticGeometry.MmToFoot(1), Bm.Y, 0), ciIn.Sysname + " " + ciIn.Description, tnOptions1);

                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);
                        FeatherLineList.Add(note.Id);

                    }

                }
                else
                {
                    // Non-"OUT" unmirrored: the label now comes from ciOut and the marker sits to
                    // the left of the connector point.
                    if (!mirror)
                    {

                        double w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // Bu and Bl are pulled left of B by pointInset, so B itself becomes the
                        // tip pointing toward the connector, and the far end notches inward at Bm
                        // with Bt and Bm2 a further pointInset beyond it.
                        XYZ B = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X - pointInset, B.Y + halfHeight, 0);
                        XYZ Bt = new XYZ(B.X  - pointInset - w1, B.Y + halfHeight, 0);
                        XYZ Bm = new XYZ(B.X - w1, B.Y, 0);
                        XYZ Bm2 = new XYZ(B.X -w1 - pointInset, B.Y - halfHeight, 0);
                        XYZ Bl = new XYZ(B.X - pointInset, B.Y - halfHeight, 0);

                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);

                        // The anchor again goes to the outline's left end, 1 right of the notch
                        // point Bm.
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(Bm.X + StaticGeometry.MmToFoot(1), Bm.Y, 0), ciOut.Sysname + " " + ciOut.Description, tnOptions1);

                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);
                        FeatherLineList.Add(note.Id);

                    }
                    else
                    {
                        // Non-"OUT" mirrored, reached with index 1 and "IN" or with a true mirror
                        // argument: same ciOut label, reflected to the right of the point.
                        double w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        // B sits 25 right; Bu and Bl lie right of B, so B is the tip facing the
                        // connector, and the notch Bm at B.X + w1 has Bt and Bm2 a further
                        // pointInset out.
                        XYZ B = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X + pointInset, B.Y + halfHeight, 0);
                        XYZ Bt = new XYZ(B.X + pointInset + w1, B.Y + halfHeight, 0);
                        XYZ Bm = new XYZ(B.X + w1, B.Y, 0);
                        XYZ Bm2 = new XYZ(B.X + w1 + pointInset, B.Y - halfHeight, 0);
                        XYZ Bl = new XYZ(B.X + pointInset, B.Y - halfHeight, 0);

                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);
                        // B is the left end in this shape, so the note anchors 1 right of the tip
                        // B.
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(B.X + StaticGeometry.MmToFoot(1), B.Y, 0), ciOut.Sysname + " " + ciOut.Description, tnOptions1);

                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);
                        FeatherLineList.Add(note.Id);
                    }

                }



                // Groups the stem, the outline and the text under the name
                // "GALRIRIO_AdvancedCabling".
                Autodesk.Revit.DB.Group group = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", FeatherLineList);
                // StoreData receives the group just made along with the same fixed name and the
                // caller's cableName; it needs the group from the line above, so the two calls
                // cannot be swapped.
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, group);

                // Commit makes the lines, note and group permanent; before this line none of them
                // persist outside the transaction.
                transaction.Commit();

            }

        }

        /// <summary>
        /// Draws the same marker as the other constructor, but side and label are fixed by type and
        /// a direction string, with no mirror flag and no use of closestPoint.Index. "OUT" always
        /// puts the marker 25 to the right of the point and anything else 25 to the left. Within
        /// each, "Left" and any other direction, null included, swap both which connector's text is
        /// shown and which end carries the tip.
        /// </summary>
        public Feather(UIApplication uiapp, GalririoPoint closestPoint, string direction, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName)
        {
            List<ElementId> FeatherLineList = new List<ElementId>();

            using (Transaction transaction = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {

                // Same pattern as the first constructor: errors from creating the type are
                // ignored, and the First call below throws if the type is still absent.
                transaction.Start();
                try
                {
                 TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, transaction, "GALRIRIO1.5", 2);
                }
                catch (Exception e)
                {
                   
                }
           
                TextNoteType textNoteType = new FilteredElementCollector(uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>()
                    .Where(q => q.Name == "GALRIRIO1.5")
                    .First();


                TextNoteOptions tnOptions2 = new TextNoteOptions();
                tnOptions2.HorizontalAlignment = HorizontalTextAlignment.Center;
                tnOptions2.VerticalAlignment = VerticalTextAlignment.Top;
                tnOptions2.TypeId = textNoteType.Id;

                TextNoteOptions tnOptions1 = new TextNoteOptions();
                tnOptions1.HorizontalAlignment = HorizontalTextAlignment.Left;
                tnOptions1.VerticalAlignment = VerticalTextAlignment.Top;
                tnOptions1.TypeId = textNoteType.Id;

                TextNoteOptions tnOptions = new TextNoteOptions();
                tnOptions.HorizontalAlignment = HorizontalTextAlignment.Right;
                tnOptions.VerticalAlignment = VerticalTextAlignment.Top;
                tnOptions.TypeId = textNoteType.Id;

                double halfHeight = StaticGeometry.MmToFoot(1.6);
                double pointInset = StaticGeometry.MmToFoot(1.6);


                if (type == "OUT")
                {
                    // "OUT" with "Left": label from ciOut, with Bu and Bl right of B, making B a
                    // tip facing the connector and the notch at the far right end. This is the
                    // same shape as the first constructor's mirrored non-"OUT" case.
                    if (direction == "Left")
                    {

                        double w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        XYZ B = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X + pointInset, B.Y + halfHeight, 0);                     
                        XYZ Bt = new XYZ(B.X + pointInset+w1, B.Y + halfHeight, 0);                        
                        XYZ Bm = new XYZ(B.X  +w1, B.Y, 0);                    
                        XYZ Bm2 = new XYZ(B.X  +w1+ pointInset, B.Y - halfHeight, 0);
                        XYZ Bl = new XYZ(B.X+ pointInset, B.Y - halfHeight, 0);

                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);

                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);

                        // B is the outline's left end here, so the note starts 1 right of it.
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(B.X + StaticGeometry.MmToFoot(1), B.Y, 0), ciOut.Sysname + " " + ciOut.Description, tnOptions1);

                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);
                        FeatherLineList.Add(note.Id);


                    }
                    else
                    {
                        // "OUT" with any other direction: label from ciIn, and Bu and Bl are
                        // pulled left of B. The end at B is notched and Bm is a tip pointing away,
                        // the same shape as the first constructor's unmirrored "OUT" case.
                        double w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }

                        XYZ B = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X - pointInset, B.Y + halfHeight, 0);
                        XYZ Bt = new XYZ(B.X - pointInset + w1, B.Y + halfHeight, 0);
                        XYZ Bm = new XYZ(B.X + w1, B.Y, 0);
                        XYZ Bm2 = new XYZ(B.X + w1 - pointInset, B.Y - halfHeight, 0);
                        XYZ Bl = new XYZ(B.X - pointInset, B.Y - halfHeight, 0);

                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);

                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);

                        // B is again the left end, so the anchor stays 1 right of it.
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(B.X + StaticGeometry.MmToFoot(1), B.Y, 0), ciIn.Sysname + " " + ciIn.Description, tnOptions1);

                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);

                        FeatherLineList.Add(note.Id);
                    }
                }
                else
                {
                    // Non-"OUT" with "Left": marker to the left of the point, label from ciIn. Bu
                    // and Bl sit right of B, giving a notch at B and a tip at Bm pointing away,
                    // the same shape as the first constructor's mirrored "OUT" case.
                    if (direction == "Left")
                    {
                        double w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciIn.Sysname + " " + ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }

                        XYZ B = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X + pointInset, B.Y + halfHeight, 0);
                        XYZ Bt = new XYZ(B.X + pointInset - w1, B.Y + halfHeight, 0);
                        XYZ Bm = new XYZ(B.X - w1, B.Y, 0);
                        XYZ Bm2 = new XYZ(B.X - w1 + pointInset, B.Y - halfHeight, 0);
                        XYZ Bl = new XYZ(B.X + pointInset, B.Y - halfHeight, 0);

                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);
                        // Bm is the left end of this shape, so the note anchors 1 right of it.
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(Bm.X + StaticGeometry.MmToFoot(1), Bm.Y, 0), ciIn.Sysname + " " + ciIn.Description, tnOptions1);

                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);
                        FeatherLineList.Add(note.Id);

                    }
                    else
                    {

                        // Non-"OUT" with any other direction: label from ciOut, with Bu and Bl
                        // left of B, so B is the tip facing the connector and Bm the notch. This
                        // matches the first constructor's unmirrored non-"OUT" case.
                        double w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (w1 > StaticGeometry.MmToFoot(24))
                        {
                            w1 = StaticGeometry.MmToFoot((ciOut.Sysname + " " + ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }
                        XYZ B = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ Bu = new XYZ(B.X - pointInset, B.Y + halfHeight, 0);
                        XYZ Bt = new XYZ(B.X - pointInset - w1, B.Y + halfHeight, 0);
                        XYZ Bm = new XYZ(B.X - w1, B.Y, 0);
                        XYZ Bm2 = new XYZ(B.X - w1 - pointInset, B.Y - halfHeight, 0);
                        XYZ Bl = new XYZ(B.X - pointInset, B.Y - halfHeight, 0);

                        ElementId feather1 = CreateLine(uiapp.ActiveUIDocument.Document, closestPoint.Point, B, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather2 = CreateLine(uiapp.ActiveUIDocument.Document, B, Bu, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather3 = CreateLine(uiapp.ActiveUIDocument.Document, Bu, Bt, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather4 = CreateLine(uiapp.ActiveUIDocument.Document, Bt, Bm, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather5 = CreateLine(uiapp.ActiveUIDocument.Document, Bm, Bm2, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather6 = CreateLine(uiapp.ActiveUIDocument.Document, Bm2, Bl, uiapp.ActiveUIDocument.ActiveView);
                        ElementId feather7 = CreateLine(uiapp.ActiveUIDocument.Document, Bl, B, uiapp.ActiveUIDocument.ActiveView);
                        TextNote note = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(Bm.X + StaticGeometry.MmToFoot(1), Bm.Y, 0), ciOut.Sysname + " " + ciOut.Description, tnOptions1);

                        FeatherLineList.Add(feather1);
                        FeatherLineList.Add(feather2);
                        FeatherLineList.Add(feather3);
                        FeatherLineList.Add(feather4);
                        FeatherLineList.Add(feather5);
                        FeatherLineList.Add(feather6);
                        FeatherLineList.Add(feather7);

                        FeatherLineList.Add(note.Id);

                    }

                }


                // Same grouping and StoreData call as the first constructor under the same fixed
                // name, both before Commit, so a throw in either leaves nothing committed.
                Autodesk.Revit.DB.Group group = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", FeatherLineList);
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, group);

                transaction.Commit();

            }

        }

        /// <summary>
        /// Draws one straight detail line from P1 to P2 in view vd and returns only its id. Detail
        /// curves belong to a single view, so the marker appears only in the view passed, which
        /// both constructors set to the active view. The call needs an open transaction, which both
        /// constructors provide.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            // CreateBound throws for coincident or too-close endpoints, so shrinking pointInset or
            // halfHeight toward zero would make the short slanted segments fail.
            Line line = Line.CreateBound(P1, P2);
            DetailCurve detailCurve = doc.Create.NewDetailCurve(vd, line);

            return detailCurve.Id;
        }

    }


}
