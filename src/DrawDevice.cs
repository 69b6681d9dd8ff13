/*
 * Draws an equipment block in the active Revit view as detail lines and text notes, then bundles
 * them into a group that carries the device data. Each constructor opens one transaction and makes
 * sure two text note types exist. It then draws a rectangle from a top-left corner, a short stub
 * with two labels for each input row on the left and each output row on the right, and name,
 * maker, model and power captions. Finally it groups every created element, stores the device and
 * option lists on the group, and commits. The first constructor gets the corner from a mouse pick
 * after an optional name dialog, the second from millimetre coordinates, and the third also takes
 * size and per-row offsets from a stored item; all lengths are millimetres passed through
 * MmToFoot.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using TelneBex.Additional;
using TelneBex.Revit;
using UI = Autodesk.Revit.UI;
using Creation = Autodesk.Revit.Creation;
using TelneBex.Visio;

namespace TelneBex
{
    /// <summary>
    /// All drawing happens inside the constructors; afterwards an instance only hands out the group
    /// it made.
    /// </summary>
    class DrawDevice
    {
        /// <summary>
        /// Holds the group made by the constructors that take X and Y, for ReturnGroup and direct
        /// readers.
        /// </summary>
        public Group _group;
        private const double _inchToMm = 25.4;
        /// <summary>
        /// The 32 is only an initial value: each constructor overwrites it, from the settings or
        /// from the item, before any geometry uses it.
        /// </summary>
        private double _blockWidth = 32;  //Block Width in mm
        /// <summary>
        /// Static, so the reassignment in the first two constructors changes it for every instance
        /// at once.
        /// </summary>
        private static double connHeight = Properties.Settings.Default.SpaceHeight;  //Connector height in mm
        private static bool addSpace = Properties.Settings.Default.AddFirstLastSpace;
        /// <summary>
        /// MmToFoot divides every millimetre length by this before it becomes a Revit coordinate.
        /// </summary>
        private const double _footToMm = 0.3048 * 1000; //304.8mm = 1 feet
        /// <summary>
        /// Length in mm of each connector stub, drawn outward from the block edge.
        /// </summary>
        private const double _connectorLength = 6;
        private int setSuccessful = 0;
        public int GetResult()
        {
            return setSuccessful;
        }
        /// <summary>
        /// Interactive path: optionally lets the user confirm or edit the Sysname, then has them
        /// pick the block's top-left corner, draws the block, groups it and commits.
        /// </summary>
        public DrawDevice(Device dv, UIDocument uidoc, List<string> typesOfSignal, bool changeFilters, List<string> hoList, List<string> soList)
        {
            // Every curve and note below is created in this document and placed in the view that
            // is active when the transaction starts.
            var doc = uidoc.Document;
            _blockWidth = Properties.Settings.Default.BlockWidth;
            connHeight = Properties.Settings.Default.SpaceHeight;
            // With changeFilters false the name dialog runs first; with it true dv.Sysname is used
            // as it stands.
            if (changeFilters == false)
            {
                var enterSysname = new GUI.EnterSysname(dv.Sysname, uidoc.Application);
                enterSysname.ShowDialog();
                // Any result other than an accepted dialog (false or null) returns before the
                // transaction opens, so nothing is created and dv keeps its old name.
                if (enterSysname.DialogResult != true)
                    return;

                // Writes the edited name back into dv, so both the caller's device object and the
                // data stored on the group carry it.
                dv.Sysname = enterSysname.GetSysname();
            }

            // Everything below, from the text types to the group, is in this one transaction;
            // leaving the using block without Commit rolls all of it back.
            using (Transaction ts = new Transaction(doc, "DrawLine"))
            {
                ts.Start();
                // All lines and notes go into this view, so it has to be one that accepts detail
                // curves and text notes.
                View activeView = doc.ActiveView;
                // Collects the id of each created line and note so they can all be grouped at the
                // end.
                List<ElementId> elements = new List<ElementId>();
                // Any exception from creating the type is swallowed; what matters is the lookup on
                // the next line, which needs a type with exactly this name.
                try { TextNoteTypeMethods.CreateTextNoteType(doc, ts, "GALRIRIO2.5", 2.5); }  //create textType, if it already exists, nothing is changed
                catch (Exception ex) { string error = ex.Message; }
                // First throws if no TextNoteType has this name, which ends the constructor and
                // rolls back the transaction.
                var textType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                // Centred style in the 2.5 type, used only for the Sysname title above the block.
                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                opts.TypeId = textType.Id;

                // Second, smaller type shared by the connector labels and the manufacturer, model
                // and power captions.
                try { TextNoteTypeMethods.CreateTextNoteType(doc, ts, "GALRIRIO1.5", 1.5); }  //create textType, if it already exists, nothing is changed
                catch (Exception) { }
                var textType2 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                // Right-aligned, so the text ends at its anchor: input ConnectorInfo labels end 2
                // mm left of the block, and output descriptions end 1 mm inside the right edge.
                TextNoteOptions optsHorizRight = new TextNoteOptions();
                optsHorizRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsHorizRight.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizRight.TypeId = textType2.Id;

                // Left-aligned mirror of the above: input descriptions start 1 mm inside the left
                // edge, and output ConnectorInfo labels start 2 mm right of the right edge.
                TextNoteOptions optsHorizLeft = new TextNoteOptions();
                optsHorizLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsHorizLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizLeft.TypeId = textType2.Id;

                // Centred small style for the manufacturer and model inside the block and the
                // power figure under it.
                TextNoteOptions optsHorizCent = new TextNoteOptions();
                optsHorizCent.HorizontalAlignment = HorizontalTextAlignment.Center;
                optsHorizCent.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizCent.TypeId = textType2.Id;

                // Both lists are built by GetConnectors from the device's IN and OUT data with the
                // same typesOfSignal; the loops below treat an entry whose Description and
                // ConnectorInfo are both SPACE as a blank row.
                List<Additional.Connector> inputConnectors = BlockCalculations.GetConnectors(dv.INs, typesOfSignal);
                List<Additional.Connector> outputConnectors = BlockCalculations.GetConnectors(dv.OUTs, typesOfSignal);

                // Height in mm from BlockHeight over both lists; all rows are laid out downward
                // from the top edge of a block this tall.
                var blockHeight = BlockCalculations.BlockHeight(inputConnectors, outputConnectors);
                var spaceHeight = Properties.Settings.Default.SpaceHeight;
                var paddingTopBottom = Properties.Settings.Default.AddFirstLastSpace ? (spaceHeight - 4) : 0;  //4mm Inputs Top padding + 4mm outputs Bottom padding

                // The constant 8 mm is always added. Example: SpaceHeight 6 with AddFirstLastSpace
                // on gives 2 + 8 = 10 mm from the top edge to the first row; with it off, 8 mm.
                paddingTopBottom = paddingTopBottom + 4 + 4;

                // PickPoint throws OperationCanceledException if the user presses Escape; that
                // unwinds out of the using block and also rolls back the text types created above.
                XYZ topLeft = uidoc.Selection.PickPoint("Select point");
                // The pick is the top-left corner and start is the bottom-left, blockHeight mm
                // lower. Example: a 40 mm block lowers Y by 40 / 304.8 ≈ 0.131 ft.
                XYZ start = new XYZ(topLeft.X, topLeft.Y - MmToFoot(blockHeight), 0);
                // end is the top-right corner and end2 the bottom-right, both _blockWidth mm to
                // the right of start.
                XYZ end = new XYZ(start.X + MmToFoot(_blockWidth), start.Y + MmToFoot(blockHeight), 0);
                XYZ end2 = new XYZ(start.X + MmToFoot(_blockWidth), start.Y, 0);

                // The four edges go in the order left, top, right, bottom; each id goes into
                // elements so the outline joins the group.
                elements.Add(CreateLine(doc, start, topLeft, activeView));
                elements.Add(CreateLine(doc, topLeft, end, activeView));
                elements.Add(CreateLine(doc, end, end2, activeView));
                elements.Add(CreateLine(doc, end2, start, activeView));

                //Connectors
                int connNo = 0;

                // connNo counts rows on the input side, blank SPACE rows included, and fixes each
                // row's height; it is not an index into inputConnectors, since one entry can fill
                // several rows.
                for (int i = 0; i < inputConnectors.Count; i++)
                {
                    var connector = inputConnectors.ElementAt(i);
                    // Both fields have to equal SPACE. Such an entry draws nothing but still
                    // advances connNo, leaving a gap of spaceHeight, and its Quantity is ignored,
                    // so it always takes exactly one row.
                    if (connector.Description == "SPACE" && connector.ConnectorInfo == "SPACE")
                    {
                        connNo++;
                        continue;
                    }

                    // Draws Quantity rows for this entry; a Quantity of 0 draws nothing and takes
                    // no row.
                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {
                        // Row y is the top edge minus the padding minus connNo rows. Example:
                        // blockHeight 40, padding 8, spaceHeight 5 and connNo 2 give 40 - 8 - 10 =
                        // 22 mm above the bottom edge, with the stub running from 6 mm outside up
                        // to the left edge.
                        var s1 = new XYZ(start.X - MmToFoot(_connectorLength), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0);
                        var s2 = new XYZ(start.X, start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0);
                        elements.Add(CreateLine(doc, s1, s2, activeView));
                        // Entries with Quantity above 1 get a two-digit suffix per copy:
                        // Description Audio with Quantity 3 yields Audio 01, Audio 02 and Audio
                        // 03; from 100 up the suffix simply has three digits.
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            var number = (j + 1).ToString("D2");
                            // A blank or whitespace ConnectorInfo is shown as a dash, so the label
                            // note never gets empty text.
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            // Unlike ConnectorInfo, the dash replacement is written back into the
                            // connector object, so later reads of its Description see the dash
                            // too.
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var descriptionWithNumber = connector.Description + " " + number;
                            // ConnectorInfo sits 2 mm left of the block and 2 mm higher than the
                            // stub (paddingTopBottom - 2), so it reads above the stub line; the
                            // description sits 1 mm inside the block at the stub's own height.
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X - (MmToFoot(2.0)), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (connNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizRight);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0), descriptionWithNumber, optsHorizLeft);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        else
                        {
                            // A single connector gets the same two labels at the same spots, with
                            // the bare description and no number.
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X - (MmToFoot(2.0)), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (connNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizRight);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0), connector.Description, optsHorizLeft);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        // Advanced once per drawn copy, so every copy of a multi-quantity entry
                        // gets its own row.
                        connNo++;
                    }
                }

                // Output rows count from zero on their own, so both sides start at the same height
                // below the top edge and are laid out independently.
                int outConnNo = 0;
                for (int i = 0; i < outputConnectors.Count; i++)
                {
                    var connector = outputConnectors.ElementAt(i);
                    // Same SPACE rule as on the input side: one blank row and nothing drawn.
                    if (connector.Description == "SPACE" && connector.ConnectorInfo == "SPACE")
                    {
                        outConnNo++;
                        continue;
                    }

                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {
                        // Mirror of the input stub: from the right edge outward by
                        // _connectorLength, at the row height computed from outConnNo.
                        var s1 = new XYZ(start.X + MmToFoot(_blockWidth), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0);
                        var s2 = new XYZ(start.X + MmToFoot(_blockWidth) + MmToFoot(_connectorLength), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0);
                        elements.Add(CreateLine(doc, s1, s2, activeView));
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            var number = (j + 1).ToString("D2");
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var descriptionWithNumber = connector.Description + " " + number;
                            // On the output side ConnectorInfo is left-aligned 2 mm right of the
                            // edge and 2 mm above the stub; the numbered description is
                            // right-aligned 1 mm inside the right edge.
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ((start.X + MmToFoot(_blockWidth)) + MmToFoot(2.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (outConnNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizLeft);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) - MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0), descriptionWithNumber, optsHorizRight);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        else
                        {
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ((start.X + MmToFoot(_blockWidth)) + MmToFoot(2.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (outConnNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizLeft);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) - MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0), connector.Description, optsHorizRight);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        outConnNo++;
                    }
                }
                // The title is centred: (start.X + start.X + width) / 2 equals start.X + width /
                // 2. It sits 3 mm above the top edge in the 2.5 style; the settings width read
                // here matches _blockWidth, which was set from it at the top.
                var sysname = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y + MmToFoot(blockHeight + 3), 0), dv.Sysname, opts);
                elements.Add(sysname.Id);
                // Manufacturer sits 2 mm and model 4 mm below the top edge, inside the block, in
                // the small centred style.
                var manufacturer = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y + MmToFoot(blockHeight - 2), 0), dv.Manufacturer, optsHorizCent);
                elements.Add(manufacturer.Id);
                var model = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y + MmToFoot(blockHeight - 4), 0), dv.Model, optsHorizCent);
                elements.Add(model.Id);
                // Power goes 3 mm below the bottom edge, as dv.Power's ToString with a W unit
                // appended.
                var powerUsage = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y - MmToFoot(3), 0), dv.Power.ToString() + " W", optsHorizCent);
                elements.Add(powerUsage.Id);

                // Every line and note id collected above goes into one group, so the device block
                // moves and is deleted as a unit.
                Group mygroup = GroupClass.MakeGroup(doc, "GALRIRIO_Device", elements);

                // The device is stored on the group, and the hard and soft option lists are stored
                // under dv.Sysname, which by now holds any name entered in the dialog.
                GroupClass.StoreData(mygroup, "GALRIRIO_Device", dv);
                Options.RevitOptionsClass.StoreHardOptionsData(mygroup, dv.Sysname, hoList);
                Options.RevitOptionsClass.StoreSoftOptionsData(mygroup, dv.Sysname, soList);

                // Only this commit keeps the drawing; an exception anywhere above skips it.
                ts.Commit();
            }
        }
        /// <summary>
        /// Returns _group, which the constructors taking X and Y assign just before their commit.
        /// </summary>
        public Group ReturnGroup()
        {
            return _group;
        }

        /// <summary>
        /// Non-interactive variant with no name dialog and no pick: X and Y give the top-left
        /// corner in millimetres, and the finished group is kept in _group.
        /// </summary>
        public DrawDevice(Device dv, UIDocument uidoc, List<string> typesOfSignal, bool changeFilters, List<string> hoList, List<string> soList, double X, double Y)
        {
            var doc = uidoc.Document;
            _blockWidth = Properties.Settings.Default.BlockWidth;
            connHeight = Properties.Settings.Default.SpaceHeight;

            // Same single transaction as in the picking constructor; if it rolls back, _group
            // stays unset because the assignment comes just before the commit.
            using (Transaction ts = new Transaction(doc, "DrawLine"))
            {
                ts.Start();
                View activeView = doc.ActiveView;
                List<ElementId> elements = new List<ElementId>();
                try { TextNoteTypeMethods.CreateTextNoteType(doc, ts, "GALRIRIO2.5", 2.5); }  //create textType, if it already exists, nothing is changed
                catch (Exception ex) { string error = ex.Message; }
                // The text types and the four note styles are set up exactly as in the picking
                // constructor.
                var textType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                opts.TypeId = textType.Id;

                try { TextNoteTypeMethods.CreateTextNoteType(doc, ts, "GALRIRIO1.5", 1.5); }  //create textType, if it already exists, nothing is changed
                catch (Exception) { }
                var textType2 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                TextNoteOptions optsHorizRight = new TextNoteOptions();
                optsHorizRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsHorizRight.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizRight.TypeId = textType2.Id;

                TextNoteOptions optsHorizLeft = new TextNoteOptions();
                optsHorizLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsHorizLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizLeft.TypeId = textType2.Id;

                TextNoteOptions optsHorizCent = new TextNoteOptions();
                optsHorizCent.HorizontalAlignment = HorizontalTextAlignment.Center;
                optsHorizCent.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizCent.TypeId = textType2.Id;

                List<Additional.Connector> inputConnectors = BlockCalculations.GetConnectors(dv.INs, typesOfSignal);
                List<Additional.Connector> outputConnectors = BlockCalculations.GetConnectors(dv.OUTs, typesOfSignal);

                // Local copy of the width from the settings; the stub code below mixes this local
                // and the field, which hold the same value in this constructor.
                var blockWidth = _blockWidth;
                var blockHeight = BlockCalculations.BlockHeight(inputConnectors, outputConnectors);
                var spaceHeight = Properties.Settings.Default.SpaceHeight;
                var paddingTopBottom = Properties.Settings.Default.AddFirstLastSpace ? (spaceHeight - 4) : 0;  //4mm Inputs Top padding + 4mm outputs Bottom padding

                paddingTopBottom = paddingTopBottom + 4 + 4;

                // X and Y are millimetres converted to feet, e.g. X 304.8 gives 1 ft. P1 is the
                // top-left corner, and the rest of the rectangle is derived from it as in the
                // picking constructor.
                var P1 = new XYZ(MmToFoot(X), MmToFoot(Y), 0);
                var start = new XYZ(P1.X, P1.Y - MmToFoot(blockHeight), 0);
                var end = new XYZ(start.X + MmToFoot(blockWidth), start.Y + MmToFoot(blockHeight), 0);
                var end2 = new XYZ(start.X + MmToFoot(blockWidth), start.Y, 0);

                elements.Add(CreateLine(doc, start, P1, activeView));
                elements.Add(CreateLine(doc, P1, end, activeView));
                elements.Add(CreateLine(doc, end, end2, activeView));
                elements.Add(CreateLine(doc, end2, start, activeView));

                //Connectors
                int connNo = 0;

                // Input and output rows, SPACE gaps and labels follow the same layout rules as in
                // the picking constructor.
                for (int i = 0; i < inputConnectors.Count; i++)
                {
                    var connector = inputConnectors.ElementAt(i);
                    if (connector.Description == "SPACE" && connector.ConnectorInfo == "SPACE")
                    {
                        connNo++;
                        continue;
                    }

                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {
                        var s1 = new XYZ(start.X - MmToFoot(_connectorLength), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0);
                        var s2 = new XYZ(start.X, start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0);
                        elements.Add(CreateLine(doc, s1, s2, activeView));
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            var number = (j + 1).ToString("D2");
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var descriptionWithNumber = connector.Description + " " + number;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X - (MmToFoot(2.0)), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (connNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizRight);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0), descriptionWithNumber, optsHorizLeft);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        else
                        {
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X - (MmToFoot(2.0)), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (connNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizRight);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0), connector.Description, optsHorizLeft);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        connNo++;
                    }
                }

                int outConnNo = 0;
                for (int i = 0; i < outputConnectors.Count; i++)
                {
                    var connector = outputConnectors.ElementAt(i);
                    if (connector.Description == "SPACE" && connector.ConnectorInfo == "SPACE")
                    {
                        outConnNo++;
                        continue;
                    }

                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {
                        var s1 = new XYZ(start.X + MmToFoot(_blockWidth), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0);
                        var s2 = new XYZ(start.X + MmToFoot(blockWidth) + MmToFoot(_connectorLength), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0);
                        elements.Add(CreateLine(doc, s1, s2, activeView));
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            var number = (j + 1).ToString("D2");
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var descriptionWithNumber = connector.Description + " " + number;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) + MmToFoot(2.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (outConnNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizLeft);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) - MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0), descriptionWithNumber, optsHorizRight);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        else
                        {
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) + MmToFoot(2.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (outConnNo * MmToFoot(spaceHeight)), 0), connectorInfo, optsHorizLeft);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) - MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0), connector.Description, optsHorizRight);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        outConnNo++;
                    }
                }
                var sysname = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y + MmToFoot(blockHeight + 3), 0), dv.Sysname, opts);
                elements.Add(sysname.Id);
                var manufacturer = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y + MmToFoot(blockHeight - 2), 0), dv.Manufacturer, optsHorizCent);
                elements.Add(manufacturer.Id);
                var model = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y + MmToFoot(blockHeight - 4), 0), dv.Model, optsHorizCent);
                elements.Add(model.Id);
                var powerUsage = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(Properties.Settings.Default.BlockWidth))) / 2, start.Y - MmToFoot(3), 0), dv.Power.ToString() + " W", optsHorizCent);
                elements.Add(powerUsage.Id);

                // Grouping and data storage work as in the picking constructor, keyed by
                // dv.Sysname exactly as passed in.
                Group mygroup = GroupClass.MakeGroup(doc, "GALRIRIO_Device", elements);

                GroupClass.StoreData(mygroup, "GALRIRIO_Device", dv);
                Options.RevitOptionsClass.StoreHardOptionsData(mygroup, dv.Sysname, hoList);
                Options.RevitOptionsClass.StoreSoftOptionsData(mygroup, dv.Sysname, soList);

                // Assigned only after the group has its data, so ReturnGroup yields a fully tagged
                // group once the constructor returns.
                this._group = mygroup;

                ts.Commit();
            }
        }


        /// <summary>
        /// Redraws a block from a stored item: width, height, connector lists and per-row offsets
        /// come from item, while dv supplies the caption texts and the data stored on the group. X
        /// and Y are the top-left corner in millimetres.
        /// </summary>
        public DrawDevice(GalririoItemCoordinates item, Additional.Device dv, UIDocument uidoc, List<string> hoList, List<string> soList, double X, double Y)
        {
            var doc = uidoc.Document;
            // Taken from item, not from the settings, and used for both the outline and the
            // caption centring below.
            _blockWidth = item.BlockWidth;
            using (Transaction ts = new Transaction(doc, "DrawLine"))
            {
                ts.Start();
                View activeView = doc.ActiveView;
                List<ElementId> elements = new List<ElementId>();
                try { TextNoteTypeMethods.CreateTextNoteType(doc, ts, "GALRIRIO2.5", 2.5); }  //create textType, if it already exists, nothing is changed
                catch (Exception ex) { string error = ex.Message; }
                var textType = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions opts = new TextNoteOptions();
                opts.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts.VerticalAlignment = VerticalTextAlignment.Middle;
                opts.TypeId = textType.Id;

                try { TextNoteTypeMethods.CreateTextNoteType(doc, ts, "GALRIRIO1.5", 1.5); }  //create textType, if it already exists, nothing is changed
                catch (Exception) { }
                var textType2 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                TextNoteOptions optsHorizRight = new TextNoteOptions();
                optsHorizRight.HorizontalAlignment = HorizontalTextAlignment.Right;
                optsHorizRight.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizRight.TypeId = textType2.Id;

                TextNoteOptions optsHorizLeft = new TextNoteOptions();
                optsHorizLeft.HorizontalAlignment = HorizontalTextAlignment.Left;
                optsHorizLeft.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizLeft.TypeId = textType2.Id;

                TextNoteOptions optsHorizCent = new TextNoteOptions();
                optsHorizCent.HorizontalAlignment = HorizontalTextAlignment.Center;
                optsHorizCent.VerticalAlignment = VerticalTextAlignment.Middle;
                optsHorizCent.TypeId = textType2.Id;

                // The ConnectorsIn strings are joined with no separator into one string for
                // GetConnectors, and an empty list is passed as the typesOfSignal argument.
                List<Additional.Connector> inputConnectors = BlockCalculations.GetConnectors(String.Join("", item.ConnectorsIn), new List<string>());
                List<Additional.Connector> outputConnectors = BlockCalculations.GetConnectors(String.Join("", item.ConnectorsOut), new List<string>());

                var blockWidth = _blockWidth;
                // Height comes straight from item instead of BlockHeight, so it has to agree with
                // the stored distances for the stubs to land inside the block.
                var blockHeight = item.BlockHeight;
                var spaceHeight = Properties.Settings.Default.SpaceHeight;
                var paddingTopBottom = Properties.Settings.Default.AddFirstLastSpace ? (spaceHeight - 4) : 0;  //4mm Inputs Top padding + 4mm outputs Bottom padding

                paddingTopBottom = paddingTopBottom + 4 + 4;

                // The millimetre-to-feet corner conversion is the same as in the second
                // constructor.
                var P1 = new XYZ(MmToFoot(X), MmToFoot(Y), 0);
                var start = new XYZ(P1.X, P1.Y - MmToFoot(blockHeight), 0);
                var end = new XYZ(start.X + MmToFoot(blockWidth), start.Y + MmToFoot(blockHeight), 0);
                var end2 = new XYZ(start.X + MmToFoot(blockWidth), start.Y, 0);

                elements.Add(CreateLine(doc, start, P1, activeView));
                elements.Add(CreateLine(doc, P1, end, activeView));
                elements.Add(CreateLine(doc, end, end2, activeView));
                elements.Add(CreateLine(doc, end2, start, activeView));

                //Connectors
                int connNo = 0;

                // No SPACE check here, so every drawn row takes its own stored offset.
                for (int i = 0; i < inputConnectors.Count; i++)
                {
                    var connector = inputConnectors.ElementAt(i);
                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {
                        // The offset is indexed per drawn row connNo, so ConnectorsInDistances
                        // needs one item per row, each copy of an entry included, or indexing
                        // throws. Example: height 40 and distance 10 give a stub 30 mm above the
                        // bottom edge.
                        var s1 = new XYZ(start.X - MmToFoot(_connectorLength), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsInDistances[connNo]), 0);
                        var s2 = new XYZ(start.X, start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsInDistances[connNo]), 0);
                        elements.Add(CreateLine(doc, s1, s2, activeView));
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            var number = (j + 1).ToString("D2");
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var descriptionWithNumber = connector.Description + " " + number;
                            // The ConnectorInfo label sits 2 mm above the stub (distance - 2) and
                            // the description at the stub's own height; with distance 10 on a 40
                            // mm block, that is 32 and 30 mm above the bottom edge.
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X - (MmToFoot(2.0)), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsInDistances[connNo] - 2), 0), connectorInfo, optsHorizRight);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsInDistances[connNo]), 0), descriptionWithNumber, optsHorizLeft);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        else
                        {
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X - (MmToFoot(2.0)), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsInDistances[connNo] - 2), 0), connectorInfo, optsHorizRight);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsInDistances[connNo]), 0), connector.Description, optsHorizLeft);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        connNo++;
                    }
                }

                // Output rows index ConnectorsOutDistances from zero, independently of how many
                // input rows were drawn.
                int outConnNo = 0;
                for (int i = 0; i < outputConnectors.Count; i++)
                {
                    var connector = outputConnectors.ElementAt(i);

                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {

                        // ConnectorsOutDistances must likewise have one value per drawn output
                        // row.
                        var s1 = new XYZ(start.X + MmToFoot(_blockWidth), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsOutDistances[outConnNo]), 0);
                        var s2 = new XYZ(start.X + MmToFoot(_blockWidth) + MmToFoot(_connectorLength), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsOutDistances[outConnNo]), 0);
                        elements.Add(CreateLine(doc, s1, s2, activeView));
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            var number = (j + 1).ToString("D2");
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var descriptionWithNumber = connector.Description + " " + number;
                            // Same 2 mm lift as on the input side, with mirrored alignment
                            // measured from the right edge.
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) + MmToFoot(2.0), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsOutDistances[outConnNo] - 2), 0), connectorInfo, optsHorizLeft);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) - MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsOutDistances[outConnNo]), 0), descriptionWithNumber, optsHorizRight);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        else
                        {
                            var connectorInfo = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            var textNote = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) + MmToFoot(2.0), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsOutDistances[outConnNo] - 2), 0), connectorInfo, optsHorizLeft);
                            var textNote2 = TextNote.Create(doc, activeView.Id, new XYZ(start.X + MmToFoot(_blockWidth) - MmToFoot(1.0), start.Y + MmToFoot(blockHeight) - MmToFoot(item.ConnectorsOutDistances[outConnNo]), 0), connector.Description, optsHorizRight);
                            elements.Add(textNote.Id);
                            elements.Add(textNote2.Id);
                        }
                        outConnNo++;
                    }
                }
                // Captions are centred on item's width, so they line up with this block's outline
                // rather than the settings width.
                var sysname = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(blockWidth))) / 2, start.Y + MmToFoot(blockHeight + 3), 0), dv.Sysname, opts);
                elements.Add(sysname.Id);
                var manufacturer = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(blockWidth))) / 2, start.Y + MmToFoot(blockHeight - 2), 0), dv.Manufacturer, optsHorizCent);
                elements.Add(manufacturer.Id);
                var model = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(blockWidth))) / 2, start.Y + MmToFoot(blockHeight - 4), 0), dv.Model, optsHorizCent);
                elements.Add(model.Id);
                var powerUsage = TextNote.Create(doc, activeView.Id, new XYZ((start.X + (start.X + MmToFoot(blockWidth))) / 2, start.Y - MmToFoot(3), 0), dv.Power.ToString() + " W", optsHorizCent);
                elements.Add(powerUsage.Id);

                Group mygroup = GroupClass.MakeGroup(doc, "GALRIRIO_Device", elements);

                GroupClass.StoreData(mygroup, "GALRIRIO_Device", dv);
                // Options are keyed by item.Sysname here, while the title text and the stored
                // device come from dv.
                Options.RevitOptionsClass.StoreHardOptionsData(mygroup, item.Sysname, hoList);
                Options.RevitOptionsClass.StoreSoftOptionsData(mygroup, item.Sysname, soList);

                this._group = mygroup;
                ts.Commit();
            }
        }

        /// <summary>
        /// Converts millimetres to Revit's internal feet by dividing by 304.8; e.g. the 6 mm stub
        /// becomes about 0.0197 ft. Negative lengths stay negative, which the callers use for
        /// downward offsets.
        /// </summary>
        private static double MmToFoot(double length)
        {
            return length / _footToMm;
        }

        /// <summary>
        /// Creates a bounded line from P1 to P2, places it as a view-specific detail curve in vd
        /// and returns its id for grouping. It has to run inside an open transaction, and
        /// Line.CreateBound throws when the points are closer than Revit's short-curve tolerance,
        /// so a zero width or height fails here.
        /// </summary>
        private ElementId CreateLine(Autodesk.Revit.DB.Document doc, XYZ P1, XYZ P2, View vd)
        {
            Line geomLine = Line.CreateBound(P1, P2);

            DetailCurve modelCurve = doc.Create.NewDetailCurve(vd, geomLine);
            return modelCurve.Id;
        }

    }
}
