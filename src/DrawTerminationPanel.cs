/*
 * Draws a termination panel schematic in Revit's active view as detail lines and text notes, all
 * inside one transaction, and gathers the created elements into groups tagged with panel data. One
 * constructor takes a TerminationPanel and a point the user picks, then draws one row per
 * connector, each row lower than the last by a fixed spacing. The other constructor rebuilds a
 * single row from a GalririoItemCoordinates record by parsing its Sysname, Model and Description
 * strings. Both make sure three text note types exist first, turn every millimetre offset into
 * feet through MmToFoot, and draw each segment with CreateLine.
 */
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.Visio;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TelneBex
{
    /// <summary>
    /// The object keeps no drawing state; the work happens inside the constructors, so creating an
    /// instance is what draws the panel.
    /// </summary>
    class DrawTerminationPanel
    {
        private const double _inchToMm = 25.4;
        /// <summary>
        /// 12 × 25.4 = 304.8 mm per foot, the divisor MmToFoot uses to reach Revit's internal foot
        /// units.
        /// </summary>
        private const double _footToMm = 12 * _inchToMm;
        private const double _blockWidth = 32; //end block width

        private const double _connectorLength = 6.0; // modul length
        private const double _rackUnit = 4.4; //1U distance from connectors
        /// <summary>
        /// Horizontal offset in mm from the row origin to the left edge of the first box, which is
        /// also the length of the lead-in stub.
        /// </summary>
        private const double _unitSign = 2.0;
        private const double _connLine = 2.0; //the length of connector line
        /// <summary>
        /// Vertical step in mm between connector rows, so row i sits i × 4 mm below the picked
        /// point.
        /// </summary>
        private const double _betweenConnectors = 4.0;

        /// <summary>
        /// Draws every connector of the panel as its own row. The active view must accept detail
        /// curves, and the user is asked to pick the insertion point while the transaction is open.
        /// </summary>
        public DrawTerminationPanel(TerminationPanel panel, UIDocument uidoc)
        {
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            using (Transaction tran = new Transaction(doc, "DrawLines"))
            {
                // The transaction is started before the text types are created, because both type
                // creation and element creation change the document.
                tran.Start();
                var view = doc.ActiveView;
                List<ElementId> lines = new List<ElementId>();

                //create text type
                try
                {
                    // Any exception from type creation is swallowed, so the name lookup below
                    // decides the outcome. If no type with that name exists, First throws, the
                    // transaction is disposed without Commit, and Revit rolls everything back.
                    TextNoteTypeMethods.CreateTextNoteType(doc, tran, "GALRIRIO2.5", 2.5);
                }
                catch (Exception) { }
                // The name match is exact and case-sensitive, and must equal the name passed to
                // CreateTextNoteType just above.
                var textTypePanel = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                var optionsPanel = new TextNoteOptions();
                optionsPanel.HorizontalAlignment = HorizontalTextAlignment.Center;
                optionsPanel.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsPanel.TypeId = textTypePanel.Id;
                TextNoteType textTypeNbA;

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, tran, "GALRIRIO1.5", 1.5);
                }
                catch (Exception) { }
                textTypeNbA = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, tran, "GALRIRIO1", 1);
                }
                catch (Exception) { }
                // The 1-size type is the one the drawing below uses, through optionsNb1 and
                // optionsNb2.
                var textTypeNb = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1").First();

                //next numbers
                var optionsNb = new TextNoteOptions();
                optionsNb.HorizontalAlignment = HorizontalTextAlignment.Right;
                optionsNb.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNb.TypeId = textTypeNbA.Id;

                //next numbers under letters
                var optionsNbA = new TextNoteOptions();
                optionsNbA.HorizontalAlignment = HorizontalTextAlignment.Left;
                optionsNbA.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNbA.TypeId = textTypeNbA.Id;

                //next letters
                var optionsLt = new TextNoteOptions();
                optionsLt.HorizontalAlignment = HorizontalTextAlignment.Center;
                optionsLt.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsLt.TypeId = textTypeNbA.Id;

                //next numbers A and B signs
                var optionsNb1 = new TextNoteOptions();
                // Centred style shared by the panel name label and both row numbers.
                optionsNb1.HorizontalAlignment = HorizontalTextAlignment.Center;
                optionsNb1.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNb1.TypeId = textTypeNb.Id;

                //next numbers 2 A and B 
                var optionsNb2 = new TextNoteOptions();
                // Right-aligned style for the connector letter, so the text ends at its anchor
                // point just left of the first box.
                optionsNb2.HorizontalAlignment = HorizontalTextAlignment.Right;
                optionsNb2.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNb2.TypeId = textTypeNb.Id;

                //panel buttons start and finish points
                double panelWidth = Properties.Settings.Default.TerminationPanelWidth;

                // If the user cancels the pick, Revit throws and nothing is committed. The Z of
                // the picked point is ignored, because every point below uses Z = 0.
                XYZ pt1 = uidoc.Selection.PickPoint("Select point");

                // A panel with no connectors draws nothing, but the empty transaction still
                // commits.
                for (int i = 0; i < panel.Connectors.Count; i++)
                {
                    // A fresh list for each row means each group holds only that row's elements.
                    lines = new List<ElementId>();
                    //first line point for first group
                    XYZ P1 = new XYZ((pt1).X, (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0); //X0
                    //second line point
                    XYZ P2 = new XYZ((pt1).X + MmToFoot(_unitSign),
                        (pt1).Y  - (i * MmToFoot(_betweenConnectors)), 0);
                    //third line point
                    XYZ P3 = new XYZ((pt1).X + MmToFoot(_unitSign),
                        (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    //fourth line point
                    XYZ P4 = new XYZ((pt1).X + MmToFoot(5),
                        (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    // P2 to P6 outline a 3 × 3 mm box spanning x+2 to x+5 mm and y±1.5 mm, with
                    // P1–P2 as a 2 mm stub into it. For example, with i = 2 every Y is shifted
                    // down by 8 mm, which is 8 / 304.8 ≈ 0.0262 ft.
                    XYZ P5 = new XYZ((pt1).X + MmToFoot(5),
                        (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    XYZ P6 = new XYZ((pt1).X + MmToFoot(_unitSign),
                        (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    XYZ P7 = new XYZ((pt1).X + MmToFoot(5),
                        (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);

                    //SECOND GROUP


                    XYZ A1 = new XYZ((pt1).X + MmToFoot(5 + panelWidth),
                        (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);
                    // The second 3 × 3 mm box starts panelWidth mm to the right of the first. With
                    // panelWidth = 20 it spans x+25 to x+28 mm, and A8 ends the outgoing stub at
                    // x+30 mm.
                    XYZ A2 = new XYZ((pt1).X + MmToFoot(5 + panelWidth),
                        (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    XYZ A3 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3),
                        (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    XYZ A4 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3),
                        (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    XYZ A5 = new XYZ((pt1).X + MmToFoot(5 + panelWidth),
                        (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                    XYZ A6 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3),
                        (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);
                    XYZ A8 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3 + 2),
                        (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);

                    // The left edge of the box is drawn as two halves meeting at P2, the point
                    // where the stub joins it.
                    lines.Add(CreateLine(doc, P1, P2, view));
                    lines.Add(CreateLine(doc, P2, P3, view));
                    lines.Add(CreateLine(doc, P3, P4, view));
                    lines.Add(CreateLine(doc, P4, P5, view));
                    lines.Add(CreateLine(doc, P5, P6, view));
                    lines.Add(CreateLine(doc, P6, P2, view));

                    // If panelWidth is 0, P7 and A1 coincide and Line.CreateBound throws, because
                    // the segment is too short.
                    lines.Add(CreateLine(doc, P7, A1, view));
                    lines.Add(CreateLine(doc, A1, A2, view));
                    lines.Add(CreateLine(doc, A2, A3, view));
                    lines.Add(CreateLine(doc, A3, A4, view));
                    lines.Add(CreateLine(doc, A4, A5, view));
                    lines.Add(CreateLine(doc, A5, A1, view));

                    // The outgoing 2 mm stub leaves from the middle of the second box's right
                    // edge.
                    lines.Add(CreateLine(doc, A6, A8, view));

                    //add text of panel
                    TextNote labelPanel = TextNote.Create(doc, view.Id,
                    new XYZ((P7.X + A1.X) / 2, (pt1).Y + MmToFoot(1) - (i * MmToFoot(_betweenConnectors)), 0),
                    panel.Sysname, optionsNb1);
                    // The panel name is placed 1 mm above the midpoint of the connecting line and
                    // is repeated on every row.
                    lines.Add(labelPanel.Id);

                    //add number of panel (first - second connector equals the same numbers)
                    TextNote labelNb1 = TextNote.Create(doc, view.Id,
                    new XYZ((P2.X + P7.X) / 2, (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0),
                    (i + 1).ToString("D2"), optionsNb1);
                    // The label is centred in the first box, at x+3.5 mm. Format D2 pads to two
                    // digits, so row 0 reads "01", while row 99 reads "100" unpadded.
                    lines.Add(labelNb1.Id);


                    //add second number of panel (second - fourth A&B connector equals the same numbers)
                    TextNote labelNb2 = TextNote.Create(doc, view.Id,
                    new XYZ((A1.X + A6.X) / 2, (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0),
                    (i + 1).ToString("D2"), optionsNb1);
                    // The same number is centred in the second box, halfway between A1 and A6.
                    lines.Add(labelNb2.Id);

                    //add connector letter
                    TextNote letter = TextNote.Create(doc, view.Id,
                    new XYZ((P1.X + P2.X) / 2 + MmToFoot(0.5), (pt1).Y - MmToFoot(1.2) - (i * MmToFoot(_betweenConnectors)), 0),
                        panel.Connectors.ElementAt(i), optionsNb2);
                    // The connector name for row i sits 1.2 mm below the row line and ends about
                    // x+1.5 mm from the origin, left of the box.
                    lines.Add(letter.Id);

                    // A group is made on every pass from this row's ids in lines, and
                    // each group is tagged with the panel data.
                    var group = GroupClass.MakeGroup(doc, "GALRIRIO_TerminationPanel", lines);

                    GroupClass.StoreData(group, panel);
                }
                // Commit happens once, after all rows are drawn, so an exception in any row
                // discards every row.
                tran.Commit();
            }
        }
        /// <summary>
        /// Sysname must hold at least three parts separated by "|||", or ElementAt throws. For
        /// example, "P1|||05|||A" gives panel name "P1", number "05" and code "A".
        /// </summary>
        public DrawTerminationPanel(GalririoItemCoordinates item, UIDocument uidoc)
        {
            Autodesk.Revit.DB.Document doc = uidoc.Document;

            string panelName = item.Sysname.Split(new string[] { "|||" }, StringSplitOptions.None).ElementAt(0);
            string number = item.Sysname.Split(new string[] { "|||" }, StringSplitOptions.None).ElementAt(1);
            string code = item.Sysname.Split(new string[] { "|||" }, StringSplitOptions.None).ElementAt(2);

            // The regex expects text such as "Width 600, Depth 300, Height 44", where groups 2, 5
            // and 8 are the three numbers. If there is no match, each group's Value is an empty
            // string, so the dimensions are stored as "".
            Regex regexm = new Regex(@"(Width )(\d+)(, )(Depth )(\d+)(, )(Height )(\d+)");
            Match mat = regexm.Match(item.Model);

            string WidthM = mat.Groups[2].Value;
            string DepthM = mat.Groups[5].Value;
            string HeightM = mat.Groups[8].Value;

            // For "Connectors: A, B" group 2 is "A, B". Because "." stops at a newline, only the
            // rest of that line is captured. With no match the value is "", and splitting it
            // yields a single empty name.
            Regex regexc = new Regex(@"(Connectors: )(.+)");
            Match matc = regexc.Match(item.Description);
            string connectors = matc.Groups[2].Value;

            TerminationPanel panel = new TerminationPanel();
            panel.Sysname = panelName;
            // Each name is trimmed, so "A, B" as the panel data writes it becomes "A" and "B".
            panel.Connectors = connectors.Split(',').Select(c => c.Trim()).ToList();
            // A and B are fixed strings here rather than values parsed from the item.
            panel.A = "A";
            panel.B = "B";

            panel.Depth = DepthM;
            panel.Height = HeightM;
            panel.Width = WidthM;
            // These parsed values are only stored on the group through StoreData; the drawing
            // below uses panelName, number and code.
            panel.Number = number;

            using (Transaction tran = new Transaction(doc, "DrawLines"))
            {
                tran.Start();
                var view = doc.ActiveView;
                List<ElementId> lines = new List<ElementId>();

                //create text type
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, tran, "GALRIRIO2.5", 2.5);
                }
                catch (Exception) { }
                var textTypePanel = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                var optionsPanel = new TextNoteOptions();
                optionsPanel.HorizontalAlignment = HorizontalTextAlignment.Center;
                optionsPanel.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsPanel.TypeId = textTypePanel.Id;

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, tran, "GALRIRIO1.5", 1.5);
                }
                catch (Exception) { }
                var textTypeNbA = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, tran, "GALRIRIO1", 1);
                }
                catch (Exception) { }
                var textTypeNb = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1").First();

                //next numbers
                var optionsNb = new TextNoteOptions();
                optionsNb.HorizontalAlignment = HorizontalTextAlignment.Right;
                optionsNb.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNb.TypeId = textTypeNbA.Id;

                //next numbers under letters
                var optionsNbA = new TextNoteOptions();
                optionsNbA.HorizontalAlignment = HorizontalTextAlignment.Left;
                optionsNbA.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNbA.TypeId = textTypeNbA.Id;

                //next letters
                var optionsLt = new TextNoteOptions();
                optionsLt.HorizontalAlignment = HorizontalTextAlignment.Center;
                optionsLt.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsLt.TypeId = textTypeNbA.Id;

                //next numbers A and B signs
                var optionsNb1 = new TextNoteOptions();
                optionsNb1.HorizontalAlignment = HorizontalTextAlignment.Center;
                optionsNb1.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNb1.TypeId = textTypeNb.Id;

                //next numbers 2 A and B 
                var optionsNb2 = new TextNoteOptions();
                optionsNb2.HorizontalAlignment = HorizontalTextAlignment.Right;
                optionsNb2.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsNb2.TypeId = textTypeNb.Id;

                //panel buttons start and finish points
                double panelWidth = item.PanelWidth;
                // The item's X and Y are taken as millimetres and converted to feet; this path has
                // no user pick.
                XYZ pt1 = new XYZ(MmToFoot(item.X), MmToFoot(item.Y), 0);


                // i is fixed at 0, so every row offset below is zero and a single row is drawn at
                // the stored point.
                int i = 0;
                //first line point for first group
                XYZ P1 = new XYZ((pt1).X, (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0); //X0
                //second line point
                XYZ P2 = new XYZ((pt1).X + MmToFoot(_unitSign),
                    (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);
                //third line point
                XYZ P3 = new XYZ((pt1).X + MmToFoot(_unitSign),
                    (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                //fourth line point
                XYZ P4 = new XYZ((pt1).X + MmToFoot(5),
                    (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ P5 = new XYZ((pt1).X + MmToFoot(5),
                    (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ P6 = new XYZ((pt1).X + MmToFoot(_unitSign),
                    (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ P7 = new XYZ((pt1).X + MmToFoot(5),
                    (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);

                //SECOND GROUP


                XYZ A1 = new XYZ((pt1).X + MmToFoot(5 + panelWidth),
                    (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ A2 = new XYZ((pt1).X + MmToFoot(5 + panelWidth),
                    (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ A3 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3),
                    (pt1).Y + MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ A4 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3),
                    (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ A5 = new XYZ((pt1).X + MmToFoot(5 + panelWidth),
                    (pt1).Y - MmToFoot(1.5) - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ A6 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3),
                    (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);
                XYZ A8 = new XYZ((pt1).X + MmToFoot(5 + panelWidth + 3 + 2),
                    (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0);

                lines.Add(CreateLine(doc, P1, P2, view));
                lines.Add(CreateLine(doc, P2, P3, view));
                lines.Add(CreateLine(doc, P3, P4, view));
                lines.Add(CreateLine(doc, P4, P5, view));
                lines.Add(CreateLine(doc, P5, P6, view));
                lines.Add(CreateLine(doc, P6, P2, view));

                lines.Add(CreateLine(doc, P7, A1, view));
                lines.Add(CreateLine(doc, A1, A2, view));
                lines.Add(CreateLine(doc, A2, A3, view));
                lines.Add(CreateLine(doc, A3, A4, view));
                lines.Add(CreateLine(doc, A4, A5, view));
                lines.Add(CreateLine(doc, A5, A1, view));

                lines.Add(CreateLine(doc, A6, A8, view));

                //add text of panel
                TextNote labelPanel = TextNote.Create(doc, view.Id,
                new XYZ((P7.X + A1.X) / 2, (pt1).Y + MmToFoot(1) - (i * MmToFoot(_betweenConnectors)), 0),
                panel.Sysname, optionsNb1);
                lines.Add(labelPanel.Id);

                //add number of panel (first - second connector equals the same numbers)
                TextNote labelNb1 = TextNote.Create(doc, view.Id,
                new XYZ((P2.X + P7.X) / 2, (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0),
                number, optionsNb1);
                // The number from Sysname is drawn as given, with no D2 padding.
                lines.Add(labelNb1.Id);


                //add second number of panel (second - fourth A&B connector equals the same numbers)
                TextNote labelNb2 = TextNote.Create(doc, view.Id,
                new XYZ((A1.X + A6.X) / 2, (pt1).Y - (i * MmToFoot(_betweenConnectors)), 0),
                number, optionsNb1);
                lines.Add(labelNb2.Id);

                //add connector letter
                TextNote letter = TextNote.Create(doc, view.Id,
                new XYZ((P1.X + P2.X) / 2 + MmToFoot(0.5), (pt1).Y - MmToFoot(1.2) - (i * MmToFoot(_betweenConnectors)), 0),
                    code, optionsNb2);
                // The third Sysname part takes the place the connector name has in the other
                // constructor.
                lines.Add(letter.Id);

                // A single group holds the whole row, including its text notes.
                var group = GroupClass.MakeGroup(doc, "GALRIRIO_TerminationPanel", lines);

                GroupClass.StoreData(group, panel);
                tran.Commit();
            }
        }
        /// <summary>
        /// Example: 4 mm / 304.8 ≈ 0.01312 ft.
        /// </summary>
        private static double MmToFoot(double length) //mm to feet 
        {
            return length / _footToMm;
        }
        /// <summary>
        /// Creates a bound line between the two points and adds it as a detail curve in the given
        /// view. CreateBound throws when the points are closer than Revit's short-curve tolerance,
        /// and NewDetailCurve needs a view that supports detail curves. The returned id is what the
        /// constructors collect for grouping.
        /// </summary>
        private ElementId CreateLine(Autodesk.Revit.DB.Document doc, XYZ P1, XYZ P2, View vd)
        {
            //Create line
            Line line = Line.CreateBound(P1, P2);
            DetailCurve dtCurve = doc.Create.NewDetailCurve(vd, line);
            return dtCurve.Id;
        }
    }
}
