/*
 * Draws patch panel symbols as detail lines and text notes in the active Revit view, with one
 * group for each drawn row. The first constructor takes a PatchPanel and asks the user to pick a
 * start point. It then stacks Quantity rows downward from that point. The second constructor
 * rebuilds a PatchPanel by parsing a stored item's Sysname, Model and Description strings, then
 * draws one row at the item's millimetre coordinates. Both run every edit inside a single
 * transaction, create three text note types if needed and look them up by name, convert each
 * millimetre offset through MmToFoot, and attach the panel data to every group they create.
 */
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.Visio;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using Group = Autodesk.Revit.DB.Group;

namespace TelneBex
{
    /// <summary>
    /// Has no instance fields, so a constructor call does all the work and the object itself
    /// carries nothing afterwards.
    /// </summary>
    class DrawPatchPanel
    {
        /// <summary>
        /// Drawing offsets are written in millimetres, but Revit stores lengths in feet, so these
        /// constants give the conversion factor used by MmToFoot.
        /// </summary>
        const double _inchToMm = 25.4;
        /// <summary>
        /// Works out to 12 × 25.4 = 304.8 millimetres per foot.
        /// </summary>
        const double _footToMm = 1.0 * 12 * _inchToMm;

        const double _blockWidth = 32;
        /// <summary>
        /// Only half of this value (3 mm) is used, as the width of each connector box at the two
        /// ends of a row.
        /// </summary>
        const double _connectorLength = 6;
        const double _rackUnit = 4.4;
        /// <summary>
        /// Length in millimetres of the short stub line on the outer side of each connector box.
        /// </summary>
        const double _unitSign = 2;
        const double _connLine = 2;
        /// <summary>
        /// Vertical pitch in millimetres between stacked rows; row i is drawn i × 4 mm below the
        /// picked point.
        /// </summary>
        const double _betweenConnectors = 4;

        /// <summary>
        /// Draws panel.Quantity rows of the same panel, each row numbered from 01 upward, and puts
        /// each row in its own group carrying the panel's data.
        /// </summary>
        public DrawPatchPanel(PatchPanel panel, UIDocument uidoc, List<string> connectors, bool patch)
        {
            var doc = uidoc.Document;

            using (Transaction transaction = new Transaction(doc, "DrawLines"))
            {
                // Every element created below, including the text note types, belongs to this
                // transaction and is kept only when Commit runs at the end.
                transaction.Start();
                View view = doc.ActiveView;
                List<ElementId> select = new List<ElementId>();

                try
                {
                    // Any exception from creating the type is swallowed. The lookup that follows
                    // then finds the type by name whether it was just made or was already there.
                    TextNoteTypeMethods.CreateTextNoteType(doc, transaction, "GALRIRIO2.5", 2.5);
                }
                catch (Exception) { }
                // First throws InvalidOperationException if no text note type has this exact name,
                // for example when creation failed for another reason.
                TextNoteType TextNoteType25mm = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions textNote25mmOptions = new TextNoteOptions();
                textNote25mmOptions.HorizontalAlignment = HorizontalTextAlignment.Right;
                textNote25mmOptions.VerticalAlignment = VerticalTextAlignment.Bottom;
                textNote25mmOptions.TypeId = TextNoteType25mm.Id;

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, transaction, "GALRIRIO1.5", 1.5);
                }
                catch (Exception) { }
                TextNoteType TextNoteType15mm = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, transaction, "GALRIRIO1", 1);
                }
                catch (Exception) { }
                TextNoteType TextNoteType1mm = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1").First();
                TextNoteOptions mid = new TextNoteOptions();
                mid.HorizontalAlignment = HorizontalTextAlignment.Center;
                mid.VerticalAlignment = VerticalTextAlignment.Bottom;
                mid.TypeId = TextNoteType15mm.Id;
                TextNoteOptions left = new TextNoteOptions();
                left.HorizontalAlignment = HorizontalTextAlignment.Left;
                left.VerticalAlignment = VerticalTextAlignment.Bottom;
                left.TypeId = TextNoteType15mm.Id;
                TextNoteOptions right = new TextNoteOptions();
                right.HorizontalAlignment = HorizontalTextAlignment.Right;
                right.VerticalAlignment = VerticalTextAlignment.Bottom;
                right.TypeId = TextNoteType15mm.Id;

                // The row labels use the 1 mm type. Bottom vertical alignment places the text's
                // bottom edge at the insertion point, so text grows upward from the given Y.
                TextNoteOptions midBold = new TextNoteOptions();
                midBold.HorizontalAlignment = HorizontalTextAlignment.Center;
                midBold.VerticalAlignment = VerticalTextAlignment.Bottom;
                midBold.TypeId = TextNoteType1mm.Id;
                TextNoteOptions leftBold = new TextNoteOptions();
                leftBold.HorizontalAlignment = HorizontalTextAlignment.Left;
                leftBold.VerticalAlignment = VerticalTextAlignment.Bottom;
                leftBold.TypeId = TextNoteType1mm.Id;

                // Runs inside the open transaction. If the user cancels the pick, Revit throws an
                // OperationCanceledException, which leaves this method before Commit.
                XYZ upleftPoint = uidoc.Selection.PickPoint("Select point");
                // Read from the user settings and treated as millimetres, since it is only ever
                // passed through MmToFoot. It sets the length of the line between the two boxes.
                double patchPanelWidth = Properties.Settings.Default.PatchPanelWidth;

                // Quantity is a string. Convert.ToInt32 returns 0 for null, which draws no rows
                // but still commits. A non-numeric value throws FormatException.
                for (int i = 0; i < Convert.ToInt32(panel.Quantity); i+=1)
                {
                    // A new list for each row, so each group holds only that row's lines and
                    // notes.
                    select = new List<ElementId>();
                    // Moves each row down by i × 4 mm. For example, i = 3 gives 12 mm, which is 12
                    // / 304.8 ≈ 0.0394 ft below the picked point.
                    XYZ upleftPointCurrent = new XYZ(upleftPoint.X, upleftPoint.Y - i * MmToFoot(_betweenConnectors), 0);

                    // Along a row, with W as the panel width, the x offsets in mm are: 0 to 2 left
                    // stub, 2 to 5 left box, 5 to 5+W middle line, 5+W to 8+W right box, 8+W to
                    // 10+W right stub. Every box spans 1.5 mm above and below the row.
                    XYZ firstLinePointOne =
                        new XYZ(
                            upleftPointCurrent.X/*x*/,
                            upleftPointCurrent.Y/*y*/,
                            0);
                    XYZ firstLinePointTwo =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign)/*x*/,
                            upleftPointCurrent.Y/*y*/,
                            0);
                    // The left box's corners are (2, +1.5), (5, +1.5), (5, −1.5) and (2, −1.5) in
                    // mm relative to the row origin.
                    XYZ firstLineConnPointOnePoint =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign)/*x*/,
                            upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                            0);
                    XYZ secondLineConnPointOne =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2)/*x*/,
                            upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                            0);
                    XYZ secondLineConnPointTwo =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2)/*x*/,
                            upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                            0);
                    XYZ firstLineConnPointTwo =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign)/*x*/,
                            upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                            0);

                    // Lies on the left box's right edge at row height, so the middle line starts
                    // flush with the box.
                    XYZ secondLinePointOne =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2)/*x*/,
                            upleftPointCurrent.Y/*y*/,
                            0);

                    // With W = 100 mm, the right box starts at 105 mm and the row ends at 110 mm,
                    // which is about 0.361 ft.
                    XYZ thirdLinePointOne =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + patchPanelWidth)/*x*/,
                            upleftPointCurrent.Y/*y*/,
                            0);
                    XYZ thirdLineConnPointOne =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + patchPanelWidth)/*x*/,
                            upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                            0);
                    XYZ fourthLineConnPointOne =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + patchPanelWidth + _connectorLength / 2)/*x*/,
                            upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                            0);
                    XYZ fourthLineConnPointTwo =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + patchPanelWidth + _connectorLength / 2)/*x*/,
                            upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                            0);
                    XYZ thirdLineConnPointTwo =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + patchPanelWidth)/*x*/,
                            upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                            0);

                    XYZ fourthLinePointOne =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + patchPanelWidth + _connectorLength / 2)/*x*/,
                            upleftPointCurrent.Y/*y*/,
                            0);

                    XYZ fifthLinePointOne =
                        new XYZ(
                            upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + patchPanelWidth + _connectorLength / 2 + _unitSign)/*x*/,
                            upleftPointCurrent.Y/*y*/,
                            0);

                    // These six lines trace the left stub, then walk the left box's outline and
                    // return to (2, 0), closing the rectangle.
                    select.Add(CreateLine(doc, firstLinePointOne, firstLinePointTwo, view));
                    select.Add(CreateLine(doc, firstLinePointTwo, firstLineConnPointOnePoint, view));
                    select.Add(CreateLine(doc, firstLineConnPointOnePoint, secondLineConnPointOne, view));
                    select.Add(CreateLine(doc, secondLineConnPointOne, secondLineConnPointTwo, view));
                    select.Add(CreateLine(doc, secondLineConnPointTwo, firstLineConnPointTwo, view));
                    select.Add(CreateLine(doc, firstLineConnPointTwo, firstLinePointTwo, view));

                    // Joins the two boxes at row height. A width of zero would make both ends the
                    // same point, and Line.CreateBound rejects a curve that short.
                    select.Add(CreateLine(doc, secondLinePointOne, thirdLinePointOne, view));

                    // These five lines close the right box the same way, starting and ending at
                    // its left edge on the row.
                    select.Add(CreateLine(doc, thirdLinePointOne, thirdLineConnPointOne, view));
                    select.Add(CreateLine(doc, thirdLineConnPointOne, fourthLineConnPointOne, view));
                    select.Add(CreateLine(doc, fourthLineConnPointOne, fourthLineConnPointTwo, view));
                    select.Add(CreateLine(doc, fourthLineConnPointTwo, thirdLineConnPointTwo, view));
                    select.Add(CreateLine(doc, thirdLineConnPointTwo, thirdLinePointOne, view));

                    select.Add(CreateLine(doc, fourthLinePointOne, fifthLinePointOne, view));

                    // Centred over the middle line and raised 1 mm, so with bottom alignment the
                    // name sits just above that line.
                    TextNote textSysName = TextNote.Create(doc, view.Id, new XYZ((secondLinePointOne.X + thirdLinePointOne.X) / 2, upleftPointCurrent.Y + MmToFoot(1), 0), panel.Sysname, midBold);
                    select.Add(textSysName.Id);

                    // D2 pads to at least two digits, so row 1 shows "01" while row 12 shows "12".
                    // The same number is printed in the middle of both boxes.
                    int j = i + 1;
                    TextNote textLeftNumber = TextNote.Create(doc, view.Id, new XYZ((firstLinePointTwo.X + secondLinePointOne.X) / 2, upleftPointCurrent.Y, 0), j.ToString("D2"), midBold);
                    select.Add(textLeftNumber.Id);
                    TextNote textRightNumber = TextNote.Create(doc, view.Id, new XYZ((thirdLinePointOne.X + fourthLinePointOne.X) / 2, upleftPointCurrent.Y, 0), j.ToString("D2"), midBold);
                    select.Add(textRightNumber.Id);
                    // Anchored at x = 1.5 mm (midpoint of the 0–2 mm stub plus 0.5) and 1.2 mm
                    // below the row, left-aligned, so the label runs rightward under the left box.
                    TextNote textConnector = TextNote.Create(doc, view.Id, new XYZ((firstLinePointOne.X + firstLinePointTwo.X) / 2 + MmToFoot(0.5), upleftPointCurrent.Y - MmToFoot(1.2), 0), panel.Connector, leftBold);
                    select.Add(textConnector.Id);

                    // Groups only the current row's elements; StoreData then attaches the whole
                    // panel to the group, so every row's group gets the same panel data.
                    Group g = GroupClass.MakeGroup(doc, "GALRIRIO_PatchPanel", select);
                    GroupClass.StoreData(g, panel);
                }
                // Commits all rows and text note types together. An exception anywhere above skips
                // this, and the using block then disposes the transaction without committing it.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Rebuilds one row from a stored item. It takes its position from item.X and item.Y rather
        /// than a user pick, and takes the row number from the stored text.
        /// </summary>
        public DrawPatchPanel(GalririoItemCoordinates item, UIDocument uidoc)
        {
            Document doc = uidoc.Document;

            // Sysname must hold at least three "|||"-separated parts, such as "PP1|||07|||LC",
            // which gives name "PP1", number "07" and connector "LC". Fewer parts make ElementAt
            // throw ArgumentOutOfRangeException.
            var panelName = item.Sysname.Split(new[] { "|||" }, StringSplitOptions.None).ElementAt(0);
            var number = item.Sysname.Split(new[] { "|||" }, StringSplitOptions.None).ElementAt(1);
            var connector = item.Sysname.Split(new[] { "|||" }, StringSplitOptions.None).ElementAt(2);

            // Expects Model text such as "Width 600, Depth 300, Height 44". Groups 2, 5 and 8 hold
            // the three digit runs.
            Regex regex = new Regex(@"(Width )(\d+)(, )(Depth )(\d+)(, )(Height )(\d+)");
            Match match = regex.Match(item.Model);

            // If the pattern does not match, Groups[n].Value is an empty string, so the dimensions
            // become empty rather than causing a throw.
            string width = match.Groups[2].Value;
            string depth = match.Groups[5].Value;
            string height = match.Groups[8].Value;

            // Expects Description text such as "Size is 24, connectors type X". Group 2 is the
            // size, and group 4 takes the rest of the line after "connectors type ".
            Regex regex2 = new Regex(@"(Size is )(\d+)(, connectors type )(.+)");
            Match match2 = regex2.Match(item.Description);

            string size = match2.Groups[2].Value;
            string connectorsType = match2.Groups[4].Value;

            var patchPanel = new PatchPanel();
            patchPanel.Sysname = panelName;
            // The parsed size becomes Quantity, so the rebuilt panel's data keeps the original
            // count even though only one row is drawn here.
            patchPanel.Quantity = size;
            patchPanel.Connector = connector;
            // These two fields are set to fixed letters rather than parsed from the item.
            patchPanel.A = "A";
            patchPanel.B = "B";
            patchPanel.Depth = depth;
            patchPanel.Height = height;
            patchPanel.Width = width;
            patchPanel.Number = number;

            using (Transaction transaction = new Transaction(doc, "DrawLines"))
            {
                transaction.Start();
                View view = doc.ActiveView;
                List<ElementId> select = new List<ElementId>();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, transaction, "GALRIRIO2.5", 2.5);
                }
                catch (Exception) { }
                TextNoteType TextNoteType25mm = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions textNote25mmOptions = new TextNoteOptions();
                textNote25mmOptions.HorizontalAlignment = HorizontalTextAlignment.Right;
                textNote25mmOptions.VerticalAlignment = VerticalTextAlignment.Bottom;
                textNote25mmOptions.TypeId = TextNoteType25mm.Id;

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, transaction, "GALRIRIO1.5", 1.5);
                }
                catch (Exception) { }
                TextNoteType TextNoteType15mm = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, transaction, "GALRIRIO1", 1);
                }
                catch (Exception) { }
                TextNoteType TextNoteType1mm = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1").First();
                TextNoteOptions mid = new TextNoteOptions();
                mid.HorizontalAlignment = HorizontalTextAlignment.Center;
                mid.VerticalAlignment = VerticalTextAlignment.Bottom;
                mid.TypeId = TextNoteType15mm.Id;
                TextNoteOptions left = new TextNoteOptions();
                left.HorizontalAlignment = HorizontalTextAlignment.Left;
                left.VerticalAlignment = VerticalTextAlignment.Bottom;
                left.TypeId = TextNoteType15mm.Id;
                TextNoteOptions right = new TextNoteOptions();
                right.HorizontalAlignment = HorizontalTextAlignment.Right;
                right.VerticalAlignment = VerticalTextAlignment.Bottom;
                right.TypeId = TextNoteType15mm.Id;

                TextNoteOptions midBold = new TextNoteOptions();
                midBold.HorizontalAlignment = HorizontalTextAlignment.Center;
                midBold.VerticalAlignment = VerticalTextAlignment.Bottom;
                midBold.TypeId = TextNoteType1mm.Id;
                TextNoteOptions leftBold = new TextNoteOptions();
                leftBold.HorizontalAlignment = HorizontalTextAlignment.Left;
                leftBold.VerticalAlignment = VerticalTextAlignment.Bottom;
                leftBold.TypeId = TextNoteType1mm.Id;

                // Here the middle line's length comes from the item itself, in millimetres, not
                // from the user settings used by the other constructor.
                double panelWidth = item.PanelWidth;


                // The item's coordinates are millimetres, converted to feet to match Revit's
                // internal unit.
                XYZ upleftPoint = new XYZ(MmToFoot(item.X), MmToFoot(item.Y), 0);

                // Fixed at zero so the shared row formula below adds no downward offset.
                var i = 0;

                XYZ upleftPointCurrent = new XYZ(upleftPoint.X, upleftPoint.Y - i * MmToFoot(_betweenConnectors), 0);

                XYZ firstLinePointOne =
                    new XYZ(
                        upleftPointCurrent.X/*x*/,
                        upleftPointCurrent.Y/*y*/,
                        0);
                XYZ firstLinePointTwo =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign)/*x*/,
                        upleftPointCurrent.Y/*y*/,
                        0);
                XYZ firstLineConnPointOnePoint =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign)/*x*/,
                        upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                        0);
                XYZ secondLineConnPointOne =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2)/*x*/,
                        upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                        0);
                XYZ secondLineConnPointTwo =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2)/*x*/,
                        upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                        0);
                XYZ firstLineConnPointTwo =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign)/*x*/,
                        upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                        0);

                XYZ secondLinePointOne =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2)/*x*/,
                        upleftPointCurrent.Y/*y*/,
                        0);

                // Same layout as in the other constructor: with W = panelWidth, the right box
                // spans 5+W to 8+W mm and the row ends at 10+W mm.
                XYZ thirdLinePointOne =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + panelWidth)/*x*/,
                        upleftPointCurrent.Y/*y*/,
                        0);
                XYZ thirdLineConnPointOne =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + panelWidth)/*x*/,
                        upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                        0);
                XYZ fourthLineConnPointOne =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + panelWidth + _connectorLength / 2)/*x*/,
                        upleftPointCurrent.Y + MmToFoot(1.5)/*y*/,
                        0);
                XYZ fourthLineConnPointTwo =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + panelWidth + _connectorLength / 2)/*x*/,
                        upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                        0);
                XYZ thirdLineConnPointTwo =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + panelWidth)/*x*/,
                        upleftPointCurrent.Y - MmToFoot(1.5)/*y*/,
                        0);

                XYZ fourthLinePointOne =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + panelWidth + _connectorLength / 2)/*x*/,
                        upleftPointCurrent.Y/*y*/,
                        0);

                XYZ fifthLinePointOne =
                    new XYZ(
                        upleftPointCurrent.X + MmToFoot(_unitSign + _connectorLength / 2 + panelWidth + _connectorLength / 2 + _unitSign)/*x*/,
                        upleftPointCurrent.Y/*y*/,
                        0);

                select.Add(CreateLine(doc, firstLinePointOne, firstLinePointTwo, view));
                select.Add(CreateLine(doc, firstLinePointTwo, firstLineConnPointOnePoint, view));
                select.Add(CreateLine(doc, firstLineConnPointOnePoint, secondLineConnPointOne, view));
                select.Add(CreateLine(doc, secondLineConnPointOne, secondLineConnPointTwo, view));
                select.Add(CreateLine(doc, secondLineConnPointTwo, firstLineConnPointTwo, view));
                select.Add(CreateLine(doc, firstLineConnPointTwo, firstLinePointTwo, view));

                select.Add(CreateLine(doc, secondLinePointOne, thirdLinePointOne, view));

                select.Add(CreateLine(doc, thirdLinePointOne, thirdLineConnPointOne, view));
                select.Add(CreateLine(doc, thirdLineConnPointOne, fourthLineConnPointOne, view));
                select.Add(CreateLine(doc, fourthLineConnPointOne, fourthLineConnPointTwo, view));
                select.Add(CreateLine(doc, fourthLineConnPointTwo, thirdLineConnPointTwo, view));
                select.Add(CreateLine(doc, thirdLineConnPointTwo, thirdLinePointOne, view));

                select.Add(CreateLine(doc, fourthLinePointOne, fifthLinePointOne, view));

                // The sysname text here is the first part of the split Sysname, not the full
                // stored string.
                TextNote textSysName = TextNote.Create(doc, view.Id, new XYZ((secondLinePointOne.X + thirdLinePointOne.X) / 2, upleftPointCurrent.Y + MmToFoot(1), 0), patchPanel.Sysname, midBold);
                select.Add(textSysName.Id);

                // The number is printed exactly as parsed, with no D2 padding, so a stored "7"
                // shows as "7".
                TextNote textLeftNumber = TextNote.Create(doc, view.Id, new XYZ((firstLinePointTwo.X + secondLinePointOne.X) / 2, upleftPointCurrent.Y, 0), number, midBold);
                select.Add(textLeftNumber.Id);
                TextNote textRightNumber = TextNote.Create(doc, view.Id, new XYZ((thirdLinePointOne.X + fourthLinePointOne.X) / 2, upleftPointCurrent.Y, 0), number, midBold);
                select.Add(textRightNumber.Id);
                TextNote textConnector = TextNote.Create(doc, view.Id, new XYZ((firstLinePointOne.X + firstLinePointTwo.X) / 2 + MmToFoot(0.5), upleftPointCurrent.Y - MmToFoot(1.2), 0), patchPanel.Connector, leftBold);
                select.Add(textConnector.Id);

                // The group gets the rebuilt panel, so it carries the parsed fields in place of
                // the item it was drawn from.
                Group g = GroupClass.MakeGroup(doc, "GALRIRIO_PatchPanel", select);
                GroupClass.StoreData(g, patchPanel);

                transaction.Commit();
            }
        }

        /// <summary>
        /// Divides by 304.8. For example, 2 mm gives about 0.00656 ft and 4 mm gives about 0.0131
        /// ft.
        /// </summary>
        private static double MmToFoot(double length)
        {
            return length / _footToMm;
        }

        /// <summary>
        /// Draws one straight segment as a detail curve in the given view and returns its id for
        /// grouping. It must run while a transaction is open.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            // Needs two distinct points. Revit throws if the segment is shorter than its minimum
            // curve length.
            Line line = Line.CreateBound(P1, P2);
            // A detail curve belongs to this one view only, so the drawing appears only in the
            // view that was active when the constructor ran.
            Autodesk.Revit.DB.DetailCurve crv = doc.Create.NewDetailCurve(vd, line);
            return crv.Id;
        }
    }
}
