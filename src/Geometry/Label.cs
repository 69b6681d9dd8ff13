/*
 * Places one left-aligned text note beside a cable connector point in the active view and records
 * it as a named group. The constructor does all the work inside a single transaction. It makes
 * sure a text note type exists and chooses which side of the point the text goes on from the
 * point's index, the IN/OUT type and the mirror flag. It then builds the text from one connector's
 * Sysname and Description. The note's id is collected into a list, grouped, and the group is
 * passed to GroupClass.StoreData under the cable name before the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using static TelneBex.Additional.Connectors;
using TelneBex.Additional;
using TelneBex.Revit;

namespace TelneBex.Geometry
{
    /// <summary>
    /// Has no state; constructing it is the whole operation, so each successful construction adds
    /// one grouped text note to the document.
    /// </summary>
    class Label
    {
        /// <summary>
        /// Starts and commits its own transaction on the active document, so it must be called
        /// while no other transaction is open; the note lands in whichever view is active.
        /// </summary>
        public Label(UIApplication uiapp, GalririoPoint closestPoint, bool mirror, ConnectorInfo ciIn, ConnectorInfo ciOut, string type, string cableName)
        {
            List<ElementId> ids = new List<ElementId>();
            using (Transaction t = new Transaction(uiapp.ActiveUIDocument.Document, "CreateTextType"))
            {
                t.Start();

                // Creation is attempted on every call and any exception is swallowed, so a failed
                // creation only surfaces when the lookup below finds no type.
                try
                {
                    Additional.TextNoteTypeMethods.CreateTextNoteType(uiapp.ActiveUIDocument.Document, t, "GALRIRIO1.5", 2);
                }
                catch (Exception)
                {
                }

                // First throws InvalidOperationException if no text note type has exactly this
                // name, which aborts the constructor before the commit.
                TextNoteType textNoteType = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                TextNoteOptions options = new TextNoteOptions();
                options.HorizontalAlignment = HorizontalTextAlignment.Center;
                options.VerticalAlignment = VerticalTextAlignment.Middle;
                options.TypeId = textNoteType.Id;
                TextNoteOptions options2 = new TextNoteOptions();
                options2.HorizontalAlignment = HorizontalTextAlignment.Left;
                options2.VerticalAlignment = VerticalTextAlignment.Middle;
                options2.TypeId = textNoteType.Id;
                TextNoteOptions options3 = new TextNoteOptions();
                options3.HorizontalAlignment = HorizontalTextAlignment.Right;
                options3.VerticalAlignment = VerticalTextAlignment.Middle;
                options3.TypeId = textNoteType.Id;
                // Offsets of 1.6 mm, in feet, used for the diagonal corner points built in each
                // branch.
                double dispX = StaticGeometry.MmToFoot(1.6);
                double dispY = StaticGeometry.MmToFoot(1.6);

                // Index 0 with OUT and index 1 with IN force the mirrored side; every other
                // combination keeps the caller's value, so the flag can only change from false to
                // true here.
                if (closestPoint.Index == 0 && type == "OUT")
                    mirror = true;
                if (closestPoint.Index == 1 && type == "IN")
                    mirror = true;

                // Any type other than exactly "OUT" takes the else branch, which labels with
                // ciOut; the OUT branch labels with ciIn.
                if (type == "OUT")
                {
                    if (mirror)
                    {
                        // Width treats the character count of "Sysname Description" as millimetres
                        // and adds a 10 mm margin; past 24 mm the margin becomes 15 mm. For
                        // example, 9 characters give 19 mm and keep it, while 20 characters give
                        // 30 mm, which exceeds 24 and becomes 35 mm.
                        double width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (width > StaticGeometry.MmToFoot(24))
                        {
                            width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }

                        // The anchor sits 25 mm left of the connector point and outV4 a further
                        // width to the left, so the text starts width + 24 mm left of the point;
                        // with width 19 mm it begins 43 mm left of it.
                        XYZ outV = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ outV2 = new XYZ(outV.X + dispX, outV.Y + dispY, 0);
                        XYZ outV3 = new XYZ(outV.X + dispX - width, outV.Y + dispY, 0);
                        XYZ outV4 = new XYZ(outV.X - width, outV.Y, 0);
                        XYZ outV5 = new XYZ(outV.X - width + dispX, outV.Y - dispY, 0);
                        XYZ outV6 = new XYZ(outV.X + dispX, outV.Y - dispY, 0);

                        TextNote textNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(outV4.X + StaticGeometry.MmToFoot(1), outV4.Y, 0),
                            String.Format("{0} {1}", ciIn.Sysname, ciIn.Description), options2);
                        ids.Add(textNote.Id);
                    }
                    else
                    {
                        double width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (width > StaticGeometry.MmToFoot(24))
                        {
                            width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciIn.Sysname, ciIn.Description).Length) + StaticGeometry.MmToFoot(15);
                        }

                        // Unmirrored OUT labels go to the right. The text starts 26 mm right of
                        // the connector point whatever its width, because the note is placed at
                        // OutInPoint rather than OutInPoint4.
                        XYZ OutInPoint = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ OutInPoint2 = new XYZ(OutInPoint.X - dispX, OutInPoint.Y + dispY, 0);
                        XYZ OutInPoint3 = new XYZ(OutInPoint.X - dispX + width, OutInPoint.Y + dispY, 0);
                        XYZ OutInPoint4 = new XYZ(OutInPoint.X + width, OutInPoint.Y, 0);
                        XYZ OutInPoint5 = new XYZ(OutInPoint.X + width - dispX, OutInPoint.Y - dispY, 0);
                        XYZ OutInPoint6 = new XYZ(OutInPoint.X - dispX, OutInPoint.Y - dispY, 0);

                        TextNote textNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(OutInPoint.X + StaticGeometry.MmToFoot(1), OutInPoint.Y, 0),
                            String.Format("{0} {1}", ciIn.Sysname, ciIn.Description), options2);
                        ids.Add(textNote.Id);
                    }
                }
                else
                {
                    if (!mirror)
                    {
                        double width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (width > StaticGeometry.MmToFoot(24))
                        {
                            width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }

                        // Unmirrored IN labels go to the left. The anchor is 25 mm left of the
                        // point and the text starts at InOutPoint4 plus 1 mm, width + 24 mm left
                        // of the point, so longer text starts further left.
                        XYZ InOutPoint = new XYZ(closestPoint.Point.X - StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ InOutPoint2 = new XYZ(InOutPoint.X - dispX, InOutPoint.Y + dispY, 0);
                        XYZ InOutPoint3 = new XYZ(InOutPoint.X - dispX - width, InOutPoint.Y + dispY, 0);
                        XYZ InOutPoint4 = new XYZ(InOutPoint.X - width, InOutPoint.Y, 0);
                        XYZ InOutPoint5 = new XYZ(InOutPoint.X - width - dispX, InOutPoint.Y - dispY, 0);
                        XYZ InOutPoint6 = new XYZ(InOutPoint.X - dispX, InOutPoint.Y - dispY, 0);

                        TextNote textNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(InOutPoint4.X + StaticGeometry.MmToFoot(1), InOutPoint4.Y, 0),
                                String.Format("{0} {1}", ciOut.Sysname, ciOut.Description), options2);

                        ids.Add(textNote.Id);
                    }
                    else
                    {
                        double width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(10);

                        if (width > StaticGeometry.MmToFoot(24))
                        {
                            width = StaticGeometry.MmToFoot(String.Format("{0} {1}", ciOut.Sysname, ciOut.Description).Length) + StaticGeometry.MmToFoot(15);
                        }

                        // Mirrored IN labels sit to the right, starting 26 mm right of the point
                        // as in the unmirrored OUT case.
                        XYZ OutOutPoint = new XYZ(closestPoint.Point.X + StaticGeometry.MmToFoot(25), closestPoint.Point.Y, 0);
                        XYZ OutOutPoint2 = new XYZ(OutOutPoint.X + dispX, OutOutPoint.Y + dispY, 0);
                        XYZ OutOutPoint3 = new XYZ(OutOutPoint.X + dispX + width, OutOutPoint.Y + dispY, 0);
                        XYZ OutOutPoint4 = new XYZ(OutOutPoint.X + width, OutOutPoint.Y, 0);
                        XYZ OutOutPoint5 = new XYZ(OutOutPoint.X + width + dispX, OutOutPoint.Y - dispY, 0);
                        XYZ OutOutPoint6 = new XYZ(OutOutPoint.X + dispX, OutOutPoint.Y - dispY, 0);

                        TextNote textNote = TextNote.Create(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView.Id, new XYZ(OutOutPoint.X + StaticGeometry.MmToFoot(1), OutOutPoint.Y, 0),
                                String.Format("{0} {1}", ciOut.Sysname, ciOut.Description), options2);
                        ids.Add(textNote.Id);
                    }
                }

                // The group holds only the single note collected above, and StoreData receives it
                // with the key and the cable name. Commit comes last, so the type, the note and
                // the group are saved together.
                Group gr = GroupClass.MakeGroup(uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", ids);
                GroupClass.StoreData("GALRIRIO_AdvancedCabling", cableName, gr);
                t.Commit();
            }
        }

        /// <summary>
        /// Draws a bound straight detail line between two points in the given view and returns its
        /// id; it opens no transaction, so one must already be started.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            Line revitline = Line.CreateBound(P1, P2);
            DetailCurve dt = doc.Create.NewDetailCurve(vd, revitline);

            return dt.Id;
        }
    }
}
