/*
 * Draws a 2D elevation of a rack as detail lines and text notes in the active Revit view, then
 * bundles everything drawn into one group and passes the rack to the group for data storage. All
 * three constructors follow the same path: make sure two text note types exist, size the panel
 * from the rack's unit height and its width or depth, place the rectangle, add one tick and number
 * per unit, add the rack name and view label above, then group and commit. They differ only in how
 * the rectangle is anchored: a coordinate item given in millimetres, a point picked by the user,
 * or a bottom-right point given in feet.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TelneBex.Revit;
using TelneBex.Additional;

namespace TelneBex
{
    /// <summary>
    /// Holds no state of its own; constructing an instance does all the drawing, and the object is
    /// of no further use afterwards.
    /// </summary>
    class DrawRack
    {
        /// <summary>
        /// Inch unit used in Revit (1 foot = 12 inch)
        /// </summary>
        private const double _inchToMm = 25.4;
        /// <summary>
        /// Feet unit used in Revit
        /// </summary>
        private const double _footToMm = 12 * _inchToMm;
        /// <summary>
        /// Width of block
        /// </summary>
        private const double _blockWidth = 32;
        /// <summary>
        /// Length of connecter is static with 6 mm
        /// </summary>
        private const double _connectorLength = 6;
        /// <summary>
        /// RackUnit size (44 mm)
        /// </summary>
        private const double _rackUnit = 4.4;
        /// <summary>
        /// Length of the unit mark
        /// </summary>
        private const double _unitSign = 2;
        /// <summary>
        /// Anchors the rack's top-left corner at the item's X and Y, which are treated as
        /// millimetres and scaled by MmToFoot before use.
        /// </summary>
        public DrawRack(Additional.Rack rack, UIDocument uidoc, string view, Visio.GalririoItemCoordinates item)
        {

            //start a transaction
            var doc = uidoc.Document;
            // Every change is made inside this one transaction, so the whole rack becomes a single
            // undo step; an exception before Commit leaves the transaction uncommitted, and
            // disposing it at the end of the using block rolls the drawing back.
            using (Transaction t = new Transaction(doc, "DrawLines"))
            {
                //start a new transaction
                t.Start();
                View vd = doc.ActiveView;
                //created elements
                List<ElementId> elementIds = new List<ElementId>();

                //create textnote types and settings
                try
                {
                    // Whatever the creation call throws is discarded, so the lookup below is what
                    // decides whether drawing can go on.
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO2.5", 2.5);
                }
                catch (Exception e) { }
                // First() throws if no text note type carries exactly this name, which aborts the
                // whole drawing before any geometry is made.
                TextNoteType textNoteType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                // The larger 2.5 type is used only for the rack name and the view label above the
                // panel.
                opts.TypeId = textNoteType.Id;
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1.5", 1.5);
                }
                catch (Exception e) { }
                TextNoteType newTextnoteType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                TextNoteOptions optsRight = new TextNoteOptions();
                optsRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsRight.VerticalAlignment = VerticalTextAlignment.Middle;
                // The smaller 1.5 type, right aligned, is what the unit numbers use so their text
                // ends just left of the tick marks.
                optsRight.TypeId = newTextnoteType.Id;
                TextNoteOptions optsLeft = new TextNoteOptions();
                optsLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsLeft.TypeId = newTextnoteType.Id;
                TextNoteOptions optsCenter = new TextNoteOptions();
                optsCenter.HorizontalAlignment = HorizontalTextAlignment.Center;
                optsCenter.VerticalAlignment = VerticalTextAlignment.Middle;
                optsCenter.TypeId = newTextnoteType.Id;

                // Each unit counts as 4.4 before conversion, and width and depth are multiplied by
                // 0.1, so both directions shrink by the same factor of ten against a 44 mm unit;
                // for example Height 42 gives 184.8 / 304.8 ≈ 0.606 ft, and Width 600 gives 60 /
                // 304.8 ≈ 0.197 ft.
                double heightOfPanel = MmToFoot(Convert.ToInt32(rack.Height) * _rackUnit);
                double widthOfPanel = 0;

                // The comparison is exact and case-sensitive: only "Side" selects the depth, and
                // every other value, null included, draws the width.
                if (view == "Side")
                {
                    widthOfPanel = MmToFoot((Convert.ToInt32(rack.Depth) * 0.1));
                }
                else
                {
                    widthOfPanel = MmToFoot(Convert.ToInt32(rack.Width) * 0.1);
                }
                //We decide on the start point of the rack. In this case, the top left point
                XYZ P1 = new XYZ(MmToFoot(item.X), MmToFoot(item.Y), 0);
                // P2 is the bottom-left corner, P3 the top-right and P4 the bottom-right; if the
                // height or width comes out as zero, two corners coincide and the zero-length line
                // below makes Line.CreateBound throw.
                XYZ P2 = new XYZ(P1.X, P1.Y - heightOfPanel, 0);
                XYZ P3 = new XYZ(P2.X + widthOfPanel, P2.Y + heightOfPanel, 0);
                XYZ P4 = new XYZ(P2.X + widthOfPanel, P2.Y, 0);
                //Rack border outline
                elementIds.Add(CreateLine(doc, P2, P1, vd));
                // The four lines run left edge, top, right edge, bottom, and each returned id is
                // collected so the outline ends up in the group.
                elementIds.Add(CreateLine(doc, P1, P3, vd));
                elementIds.Add(CreateLine(doc, P3, P4, vd));
                elementIds.Add(CreateLine(doc, P4, P2, vd));
                //draw units
                for (int i = 0; i < Convert.ToInt32(rack.Height); i++)
                {
                    // Ticks start on the bottom edge (i = 0) and step up one unit each, so there
                    // are Height ticks and the top edge comes from the outline only; each number
                    // is placed 2 × _unitSign above its tick and left of it, so "01" sits inside
                    // the lowest unit and the count rises upward, formatted with two digits.
                    XYZ locationPointUnit = new XYZ(P2.X - MmToFoot(_unitSign), P2.Y + i * MmToFoot(_rackUnit), 0);
                    XYZ locationPointUnit2 = new XYZ(P2.X, P2.Y + i * MmToFoot(_rackUnit), 0);
                    //create line
                    elementIds.Add(CreateLine(doc, locationPointUnit, locationPointUnit2, vd));
                    //add U indexing
                    var txtUnit = TextNote.Create(doc, vd.Id, new XYZ(P2.X - MmToFoot(2 * _unitSign), P2.Y + MmToFoot(2 * _unitSign) + i * MmToFoot(_rackUnit), 0), (i + 1).ToString("D2"), optsRight);
                    elementIds.Add(txtUnit.Id);

                }
                // Both labels are centred horizontally on the panel, the rack name 7 and the view
                // string 3 (millimetres before scaling) above the top edge.
                TextNote groupName = TextNote.Create(doc, vd.Id, new XYZ((P2.X + P2.X + widthOfPanel) / 2, P2.Y + heightOfPanel + MmToFoot(7), 0), rack.Rackname, opts);
                elementIds.Add(groupName.Id);
                TextNote viewAngle = TextNote.Create(doc, vd.Id, new XYZ((P2.X + P2.X + widthOfPanel) / 2, P2.Y + heightOfPanel + MmToFoot(3), 0), view, opts);
                elementIds.Add(viewAngle.Id);
                //make group element
                Autodesk.Revit.DB.Group group = TelneBex.Revit.GroupClass.MakeGroup(doc, "GALRIRIO_Rack", elementIds);
                //store param.
                TelneBex.Revit.GroupClass.StoreData(group, rack);
                // Commit happens only after grouping and data storage, so a failure in either one
                // rolls back every line and note.
                t.Commit();
            }
        }
        /// <summary>
        /// Same drawing as the first constructor, but the top-left corner is whatever point the
        /// user picks in the view, already in feet.
        /// </summary>
        public DrawRack(Additional.Rack rack, UIDocument uidoc, string view)
        {

            //start a transaction
            var doc = uidoc.Document;
            using (Transaction t = new Transaction(doc, "DrawLines"))
            {
                //start a new transaction
                t.Start();
                View vd = doc.ActiveView;
                //created elements
                List<ElementId> elementIds = new List<ElementId>();

                //create textnote types and settings
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO2.5", 2.5);
                }
                catch (Exception e) { }
                TextNoteType textNoteType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                opts.TypeId = textNoteType.Id;
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1.5", 1.5);
                }
                catch (Exception e) { }
                TextNoteType newTextnoteType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                TextNoteOptions optsRight = new TextNoteOptions();
                optsRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsRight.VerticalAlignment = VerticalTextAlignment.Middle;
                optsRight.TypeId = newTextnoteType.Id;
                TextNoteOptions optsLeft = new TextNoteOptions();
                optsLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsLeft.TypeId = newTextnoteType.Id;
                TextNoteOptions optsCenter = new TextNoteOptions();
                optsCenter.HorizontalAlignment = HorizontalTextAlignment.Center;
                optsCenter.VerticalAlignment = VerticalTextAlignment.Middle;
                optsCenter.TypeId = newTextnoteType.Id;

                double heightOfPanel = MmToFoot(Convert.ToInt32(rack.Height) * _rackUnit);
                double widthOfPanel = 0;

                if (view == "Side")
                {
                    widthOfPanel = MmToFoot((Convert.ToInt32(rack.Depth) * 0.1));
                }
                else
                {
                    widthOfPanel = MmToFoot(Convert.ToInt32(rack.Width) * 0.1);
                }
                //We decide on the start point of the rack. In this case, the top left point
                XYZ P1 = uidoc.Selection.PickPoint("Select point");
                // PickPoint runs while the transaction is open; if the user cancels it, Revit
                // throws, and the transaction is disposed without Commit, so nothing is drawn.
                XYZ P2 = new XYZ(P1.X, P1.Y - heightOfPanel, 0);
                XYZ P3 = new XYZ(P2.X + widthOfPanel, P2.Y + heightOfPanel, 0);
                XYZ P4 = new XYZ(P2.X + widthOfPanel, P2.Y, 0);
                //Rack border outline
                elementIds.Add(CreateLine(doc, P2, P1, vd));
                elementIds.Add(CreateLine(doc, P1, P3, vd));
                elementIds.Add(CreateLine(doc, P3, P4, vd));
                elementIds.Add(CreateLine(doc, P4, P2, vd));
                //draw units
                for (int i = 0; i < Convert.ToInt32(rack.Height); i++)
                {
                    XYZ locationPointUnit = new XYZ(P2.X - MmToFoot(_unitSign), P2.Y + i * MmToFoot(_rackUnit), 0);
                    XYZ locationPointUnit2 = new XYZ(P2.X, P2.Y + i * MmToFoot(_rackUnit), 0);
                    //create line
                    elementIds.Add(CreateLine(doc, locationPointUnit, locationPointUnit2, vd));
                    //add U indexing
                    var txtUnit = TextNote.Create(doc, vd.Id, new XYZ(P2.X - MmToFoot(2 * _unitSign), P2.Y + MmToFoot(2 * _unitSign) + i * MmToFoot(_rackUnit), 0), (i + 1).ToString("D2"), optsRight);
                    elementIds.Add(txtUnit.Id);

                }
                TextNote groupName = TextNote.Create(doc, vd.Id, new XYZ((P2.X + P2.X + widthOfPanel) / 2, P2.Y + heightOfPanel + MmToFoot(7), 0), rack.Rackname, opts);
                elementIds.Add(groupName.Id);
                TextNote viewAngle = TextNote.Create(doc, vd.Id, new XYZ((P2.X + P2.X + widthOfPanel) / 2, P2.Y + heightOfPanel + MmToFoot(3), 0), view, opts);
                elementIds.Add(viewAngle.Id);
                //make group element
                Autodesk.Revit.DB.Group group = TelneBex.Revit.GroupClass.MakeGroup(doc, "GALRIRIO_Rack", elementIds);
                //store param.
                TelneBex.Revit.GroupClass.StoreData(group, rack);
                // Same commit rule as the first constructor: the group and the stored data are
                // part of the same undo step.
                t.Commit();
            }
        }
        /// <summary>
        /// Takes the bottom-right corner in feet and works the other corners out from it, so the
        /// point names differ from the other constructors: here P1 is bottom-left and P2 is
        /// top-right.
        /// </summary>
        public DrawRack(Additional.Rack rack, UIDocument uidoc, string view, XYZ P4)
        {
            //start a transaction
            var doc = uidoc.Document;
            using (Transaction t = new Transaction(doc, "DrawLines"))
            {
                //start a new transaction
                t.Start();
                View vd = doc.ActiveView;
                //created elements
                List<ElementId> elementIds = new List<ElementId>();

                //create textnote types and settings
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO2.5", 2.5);
                }
                catch (Exception e) { }
                TextNoteType textNoteType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                opts.TypeId = textNoteType.Id;
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1.5", 1.5);
                }
                catch (Exception e) { }
                TextNoteType newTextnoteType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                TextNoteOptions optsRight = new TextNoteOptions();
                optsRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsRight.VerticalAlignment = VerticalTextAlignment.Middle;
                optsRight.TypeId = newTextnoteType.Id;
                TextNoteOptions optsLeft = new TextNoteOptions();
                optsLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsLeft.TypeId = newTextnoteType.Id;
                TextNoteOptions optsCenter = new TextNoteOptions();
                optsCenter.HorizontalAlignment = HorizontalTextAlignment.Center;
                optsCenter.VerticalAlignment = VerticalTextAlignment.Middle;optsCenter.TypeId = newTextnoteType.Id;

                double heightOfPanel = MmToFoot(Convert.ToInt32(rack.Height) * _rackUnit);
                double widthOfPanel = 0;

                if (view == "Side")
                {
                    widthOfPanel = MmToFoot((Convert.ToInt32(rack.Depth) * 0.1));
                }
                else
                {
                    widthOfPanel = MmToFoot(Convert.ToInt32(rack.Width) * 0.1);
                }
                //We derive the corners of the rack from the given bottom right point
                XYZ topLeft = new XYZ(P4.X - widthOfPanel, P4.Y + heightOfPanel, 0);
                // topLeft.Y minus the height gives back P4.Y, so P1 shares the bottom edge with P4.
                XYZ P1 = new XYZ(topLeft.X, topLeft.Y - heightOfPanel, 0);
                // For example, with P4 = (1, 0), width 0.2 and height 0.6, topLeft is (0.8, 0.6),
                // P1 is (0.8, 0) and P2 is (1.0, 0.6).
                XYZ P2 = new XYZ(P1.X + widthOfPanel, P1.Y + heightOfPanel, 0);
                
                //Rack border outline
                elementIds.Add(CreateLine(doc, P1, topLeft, vd));
                // The order is again left edge, top, right edge, bottom, now traced through
                // topLeft and P2.
                elementIds.Add(CreateLine(doc, topLeft, P2, vd));
                elementIds.Add(CreateLine(doc, P2, P4, vd));
                elementIds.Add(CreateLine(doc, P4, P1, vd));
                //draw units
                for (int i = 0; i < Convert.ToInt32(rack.Height); i++)
                {
                    // Ticks and numbers are laid out from P1, which plays the bottom-left role
                    // that P2 has in the other constructors, so the result looks the same.
                    XYZ locationPointUnit = new XYZ(P1.X - MmToFoot(_unitSign), P1.Y + i * MmToFoot(_rackUnit), 0);
                    XYZ locationPointUnit2 = new XYZ(P1.X, P1.Y + i * MmToFoot(_rackUnit), 0);
                    //create line
                    elementIds.Add(CreateLine(doc, locationPointUnit, locationPointUnit2, vd));
                    //add U indexing
                    var txtUnit = TextNote.Create(doc, vd.Id, new XYZ(P1.X - MmToFoot(2 * _unitSign), P1.Y + MmToFoot(2 * _unitSign) + i * MmToFoot(_rackUnit), 0), (i + 1).ToString("D2"), optsRight);
                    elementIds.Add(txtUnit.Id);
                }
                // The labels are centred between P1.X and P1.X plus the width, which is the
                // horizontal middle of the panel.
                TextNote groupName = TextNote.Create(doc, vd.Id, new XYZ((P1.X + P1.X + widthOfPanel) / 2, P1.Y + heightOfPanel + MmToFoot(7), 0), rack.Rackname, opts);
                elementIds.Add(groupName.Id);
                TextNote viewAngle = TextNote.Create(doc, vd.Id, new XYZ((P1.X + P1.X + widthOfPanel) / 2, P1.Y + heightOfPanel + MmToFoot(3), 0), view, opts);
                elementIds.Add(viewAngle.Id);
                //make group element
                Autodesk.Revit.DB.Group group = TelneBex.Revit.GroupClass.MakeGroup(doc, "GALRIRIO_Rack", elementIds);
                //store param.
                TelneBex.Revit.GroupClass.StoreData(group, rack);
                // Everything drawn by this constructor is committed together with the group.
                t.Commit();
            }
        }
        /// <summary>
        /// Converts millimetres to Revit's internal feet by dividing by 304.8 (12 × 25.4); for
        /// example 4.4 becomes about 0.01444 ft.
        /// </summary>
        private static double MmToFoot(double length)
        {
            return length / _footToMm;
        }
        /// <summary>
        /// Makes a view-specific detail line between two points in the given view and returns its
        /// id, so the constructors can collect everything they draw for grouping.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            // CreateBound rejects endpoints that are closer than Revit's short-curve tolerance,
            // which is what happens when a rack dimension is zero.
            Line lineZ = Line.CreateBound(
               P1,
               P2);

            // Create detail lines in the active view
            DetailCurve myLine = doc.Create.NewDetailCurve(vd, lineZ);

            // Only the id is returned, because grouping needs ids rather than the curve objects.
            return myLine.Id;
        }
    }
}
