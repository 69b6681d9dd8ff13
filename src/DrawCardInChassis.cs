/*
 * Places a card drawing inside a chassis drawing on a Revit drafting view, then updates the stored
 * location of that card everywhere else. Each constructor reads the card's slot span from the
 * parameter database and reads the chassis "rowsxslots|H/V" layout from its Description. It gets
 * the chassis outer size from a per-manufacturer database and finds the chassis group and its top
 * edge on the views. It then draws a rectangle plus a name note in one transaction and groups them
 * with the card data. After that commit, cable notes and device groups are rewritten in their own
 * transactions, so the call order in the constructors matters.
 */
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.SQLite;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Color = Autodesk.Revit.DB.Color;
using Group = Autodesk.Revit.DB.Group;
using Transaction = Autodesk.Revit.DB.Transaction;
using MessageBox = System.Windows.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace TelneBex
{
    /// <summary>
    /// All the work happens inside the constructors, so creating an instance performs the whole
    /// placement; the instance only carries the UI application for the helper methods.
    /// </summary>
    class DrawCardInChassis
    {
        const double _inchToMm = 25.4;
        /// <summary>
        /// Feet to millimetres factor, 25.4 * 12 = 304.8, used by MmToFoot to turn database
        /// millimetres into Revit's internal feet.
        /// </summary>
        const double _footToMm = _inchToMm * 12;
        const double _blockWidth = 32;
        const double _connectorLength = 6;
        const double _rackUnit = 4.4;
        const double _unitSign = 2;

        /// <summary>
        /// Folder for the chassis size databases; the constructors add the chassis manufacturer and
        /// ".xml" to it to build the data source.
        /// </summary>
        static string _addressOfBases = @"C:\Users\Public\SharedLibrary";

        /// <summary>
        /// Set first in each constructor; every instance helper reads the active document and view
        /// through it, so none of them may run before that assignment.
        /// </summary>
        private UIApplication _uiapp;

        /// <summary>
        /// Only cleared by GetChassisGroup; inside the constructors the name chassis refers to
        /// their parameter, not to this field.
        /// </summary>
        private List<GalririoItem> chassis = new List<GalririoItem>();

        /// <summary>
        /// Находит исходное устройство(по имени)
        /// </summary>
        private Group GetChassisGroup(string frameName)
        {
            List<ViewDrafting> views = new List<ViewDrafting>();
            List<string> names = new List<string>();
            List<ElementId> frames = new List<ElementId>();
            Group chassisGroup = null;

            chassis.Clear();

            // The same view-scope rule is used after placement, so the chassis search and the
            // device update cover the same set of drafting views.
            if (Properties.Settings.Default.UseOnlyActiveDraftingView)
            {
                ViewDrafting currView = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                if (currView != null)
                {
                    views.Add(currView);
                }
            }
            else
            {
                // Every drafting view in the document, not just open ones, is searched when the
                // setting is off.
                views = new FilteredElementCollector(this._uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
            }

            foreach (var view in views)
            {
                // Frame group ids are pooled across all chosen views before any of them is
                // examined.
                List<ElementId> frameFilter = RalvazoItemsViewModel.GalririoItemsMethods.GetFrames(this._uiapp.ActiveUIDocument.Document, view);

                frames.AddRange(frameFilter);
            }

            foreach (var frame in frames)
            {
                Group group = (Group)this._uiapp.ActiveUIDocument.Document.GetElement(frame);
                GalririoItem avi = GroupClass.GetDataGalririoItem(group);

                // No break here, so when several chassis groups share the Sysname the last one
                // found wins; null is returned when none match.
                if (avi.Type.Equals("Chassis") && avi.Sysname == frameName)
                {
                    chassisGroup = group;
                }
            }

            return chassisGroup;
        }

        private DetailLine GetTopLine(Group chassisGroup)
        {
            // Only detail lines that are direct members of the chassis group are considered.
            List<DetailLine> detailLines = chassisGroup
                .GetMemberIds()
                .Select(id => _uiapp.ActiveUIDocument.Document.GetElement(id))
                .OfType<DetailLine>()
                .ToList();

            // Keeps lines that are horizontal (end Y values within 1e-6 feet) and not zero-length
            // (end X values differ by more than 1e-6).
            var matchingLines = detailLines
                .Where(dl =>
                {
                    var curve = dl.GeometryCurve;
                    XYZ point1 = curve.GetEndPoint(0);
                    XYZ point2 = curve.GetEndPoint(1);
                    return Math.Abs(point1.Y - point2.Y) < 1e-6 && Math.Abs(point1.X - point2.X) > 1e-6;
                })
                .ToList();

            // The highest horizontal line is taken as the chassis top edge. First() throws when
            // there is none, which reaches the constructor's general catch and is shown in the
            // dialog.
            var selectedLine = matchingLines
                .OrderByDescending(dl => dl.GeometryCurve.GetEndPoint(0).Y)
                .First();

            return selectedLine;
        }

        /// <summary>
        /// Interactive form: the user picks the card group on screen, and the row and slot give its
        /// position in the chassis, both counted from 1.
        /// </summary>
        public DrawCardInChassis(GalririoItem chassis, UIApplication uiapp, int row, int slot)
        {
            try
            {
                _uiapp = uiapp;

                Document doc = uiapp.ActiveUIDocument.Document;

                // Pressing Escape throws OperationCanceledException, which the outer catch
                // swallows without a message.
                Reference selectedItem = this._uiapp.ActiveUIDocument.Selection.PickObject(
                    ObjectType.Element,
                    "Select the device to insert");

                // The cast throws when the picked element is not a group, which leads to the
                // "wrong type" hint in the outer catch.
                Group insertGroup = (Group)this._uiapp.ActiveUIDocument.Document.GetElement(selectedItem.ElementId);
                GalririoItem actualItem = GroupClass.GetDataGalririoItem(insertGroup);

                double rowSlotCount = 0;
                try
                {
                    string value = SQLiteMethods.ReturnValue($"Data Source=C:\\Users\\Public\\SharedLibrary\\Parameters.sqlite3;Version=3", $"SELECT D.value FROM Devices as D,Parameters as P where upper(manufacturer) =  '{actualItem.Manufacturer.ToUpper().Replace("'", "''")}' AND upper(model) = '{actualItem.Model.ToUpper().Replace("'", "''")}' and D.parameter=P.id and P.parameter = 'Slot'");
                    rowSlotCount = Convert.ToDouble(value);
                    // Zero and any read or parse failure both stop the method before a transaction
                    // opens, so nothing in the model changes.
                    if(rowSlotCount == 0)
                    {
                        MessageBox.Show($"The value 'Slot' for {actualItem.Manufacturer} {actualItem.Model} doesn't exist in your database!\nUse Parameter 'Slot' in GALRIRIO Database Manager.");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"The value 'Slot' for {actualItem.Manufacturer} {actualItem.Model} doesn't exist in your database!\nUse Parameter 'Slot' in GALRIRIO Database Manager.");
                    return;
                }

                // Deletion, drawing and grouping share this single transaction, so an exception
                // before Commit undoes all of them together.
                using (Transaction tr = new Transaction(doc, "DrawLines"))
                {
                    tr.Start();

                    View aView = doc.ActiveView;
                    List<ElementId> cw = new List<ElementId>();
                    // Description "2x16|V" gives rows 2, slots 16, direction "V". With no "|" part
                    // the direction is empty and the horizontal layout is used. A non-matching
                    // description skips all drawing, and the transaction commits with no changes.
                    Match m = Regex.Match(chassis.Description, @"^(?<rows>\d+)x(?<slots>\d+)(?:\|(?<direction>[HV]))?$");

                    if (m.Success)
                    {
                        int rows = int.Parse(m.Groups["rows"].Value);
                        int slots = int.Parse(m.Groups["slots"].Value);
                        string direction = m.Groups["direction"].Value;

                        // Only "Device" items are drawn. Any other type still reaches the grouping
                        // step below, but with an empty id list.
                        if (actualItem.Type == "Device")
                        {
                            // Removes earlier card groups with the same Sysname in the active
                            // view, so moving a card replaces its old rectangle instead of
                            // duplicating it.
                            this.DeleteGroups(actualItem, tr);

                            // One row returns "Width?Height?Depth" so a single scalar query gives
                            // all three sizes, split on '?' below.
                            string chassisSize = SQLiteMethods.ReturnValue(
                                "Data Source=" + _addressOfBases 
                                + "\\" + chassis.Manufacturer + ".xml;Version=3",
                                "SELECT Width || '?' || Height || '?' || Depth from Full_Table " +
                                "WHERE upper(Manufacturer) =  '" + chassis.Manufacturer.ToUpper().Replace("'", "''") +
                                "' AND upper(Model) = '" + chassis.Model.ToUpper().Replace("'", "''") + "'");

                            string[] chassisSizes = chassisSize.Split('?');

                            // Stored sizes are divided by 10 before use as millimetres; a stored
                            // 4826 becomes 482.6 mm.
                            double chassisWidthMm = XmlConvert.ToDouble(chassisSizes[0]) / 10.0;
                            double chassisHeightMm = XmlConvert.ToDouble(chassisSizes[1]) / 10.0;
                            double chassisDepthMm = XmlConvert.ToDouble(chassisSizes[2]) / 10.0;

                            Group currentChassis = GetChassisGroup(chassis.Sysname);
                            // The bounding box gives the chassis right edge; the left edge is
                            // found by subtracting the chassis width from it.
                            BoundingBoxXYZ bb = currentChassis.get_BoundingBox(this._uiapp.ActiveUIDocument.Document.ActiveView);
                            DetailLine topLine = GetTopLine(currentChassis);
                            XYZ dlP1 = topLine.GeometryCurve.GetEndPoint(0);
                            XYZ dlP2 = topLine.GeometryCurve.GetEndPoint(1);
                            // Only the Y of this point is used, and both ends of the top line
                            // share that Y within tolerance.
                            XYZ maxXpoint = dlP1.X > dlP2.X ? dlP1 : dlP2;

                            // "V" means slots run left to right across the width and rows stack
                            // downward from the top edge.
                            if (direction == "V")
                            {

                                double cardWidth = MmToFoot(chassisWidthMm / slots);
                                double cardHeight = MmToFoot(chassisHeightMm / rows);

                                // Worked case: width 480 mm and 16 slots gives 30 mm cards, so
                                // slot 3 starts 60 mm right of the left edge (less a 1.5 mm
                                // shift). With height 100 mm and 2 rows, row 1 has its bottom 50
                                // mm below the top line.
                                XYZ P1 = new XYZ(bb.Max.X - MmToFoot(chassisWidthMm) -MmToFoot(1.5) + (slot - 1) * cardWidth, maxXpoint.Y - (cardHeight * row), 0);
                                XYZ P2 = new XYZ(P1.X, P1.Y + cardHeight, 0);
                                // The rectangle grows rightward by rowSlotCount card widths, so a
                                // 2-slot card covers slots 3 and 4.
                                XYZ P3 = new XYZ(P1.X + cardWidth * rowSlotCount, P1.Y + cardHeight, 0);
                                XYZ P4 = new XYZ(P1.X + cardWidth * rowSlotCount, P1.Y, 0);

                                cw.Add(CreateLine(doc, P1, P2, aView));
                                cw.Add(CreateLine(doc, P2, P3, aView));
                                cw.Add(CreateLine(doc, P3, P4, aView));
                                cw.Add(CreateLine(doc, P4, P1, aView));

                                // Font size comes from the row height in mm, shrunk for longer
                                // names: 100 mm / 2 rows = 50; a 10-character name gives 50 / 6 =
                                // 8.333, rounded to 8.33, then divided by 3, which is about 2.777.
                                double sizeText = chassisHeightMm / rows;
                                double sizeNew = Math.Round(sizeText / (actualItem.Sysname.Length * 0.6), 2) / 3;

                                // The note type is created inside the open transaction, so it is
                                // rolled back with the rest if placement fails.
                                TextNoteOptions angledText = CreateTextOptions(sizeNew, direction, this._uiapp.ActiveUIDocument.Document, tr);

                                // P1 and P3 are opposite corners, so their midpoint is the
                                // rectangle centre, and the note is centred on it.
                                TextNote tN = TextNote.Create(doc, aView.Id, new XYZ((P1.X + P3.X) / 2, (P1.Y + P3.Y) / 2, 0), actualItem.Sysname, angledText);

                                cw.Add(tN.Id);
                            }
                            else
                            {
                                // In the horizontal layout the roles swap: rows become columns
                                // across the width and slots stack downward in height.
                                double cardWidth = MmToFoot(chassisWidthMm / rows);
                                double cardHeight = MmToFoot(chassisHeightMm / slots);

                                // Worked case: width 480 mm and 4 rows gives 120 mm columns, so
                                // row 2 starts 120 mm right of the left edge. With height 160 mm
                                // and 8 slots, slot 3 starts 40 mm below the top line.
                                XYZ P1 = new XYZ(bb.Max.X - MmToFoot(chassisWidthMm) - MmToFoot(1.5) + (row - 1) * cardWidth, maxXpoint.Y - (cardHeight * (slot - 1)), 0);
                                // This rectangle extends downward by rowSlotCount slot heights,
                                // unlike the "V" case, which extends to the right.
                                XYZ P2 = new XYZ(P1.X, P1.Y - cardHeight * rowSlotCount, 0);
                                XYZ P3 = new XYZ(P1.X + cardWidth, P1.Y - cardHeight * rowSlotCount, 0);
                                XYZ P4 = new XYZ(P1.X + cardWidth, P1.Y, 0);

                                cw.Add(CreateLine(doc, P1, P2, aView));
                                cw.Add(CreateLine(doc, P2, P3, aView));
                                cw.Add(CreateLine(doc, P3, P4, aView));
                                cw.Add(CreateLine(doc, P4, P1, aView));

                                // Text size here follows column width rather than row height,
                                // using the same length-based shrink as the vertical case.
                                double sizeText = chassisWidthMm / rows;
                                double sizeNew = Math.Round(sizeText / (actualItem.Sysname.Length * 0.6), 2) / 3;

                                TextNoteOptions horizontalText = CreateTextOptions(sizeNew, direction, this._uiapp.ActiveUIDocument.Document, tr);

                                TextNote tN = TextNote.Create(doc, aView.Id, new XYZ((P1.X + P3.X) / 2, (P1.Y + P3.Y) / 2, 0), actualItem.Sysname, horizontalText);

                                cw.Add(tN.Id);
                            }
                        }

                        // For example "C1, Row 2, Slot 3". Cable notes and device groups are then
                        // updated with this same string.
                        string newLocation = string.Format("{0}, Row {1}, Slot {2}", chassis.Sysname, row, slot);
                        actualItem.Location = newLocation;

                        // The rectangle lines and the note are bound into one group carrying the
                        // item data, which later lookups such as DeleteGroups read back.
                        Group newGroup = GroupClass.MakeGroup(doc, "GALRIRIO_CardInChassis", cw);
                        GroupClass.StoreData(newGroup, actualItem);
                    }

                    tr.Commit();
                }

                // Called only after Commit because UpdateCables starts its own transactions, and
                // Revit does not allow a second one to start while another is open.
                UpdateCables(uiapp, actualItem.Sysname, actualItem.Location);

                // The view scope is rebuilt here with the same rule used in GetChassisGroup.
                List<ViewDrafting> views = new List<ViewDrafting>();

                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                {
                    ViewDrafting currView = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                    if (currView != null)
                    {
                        views.Add(currView);
                    }
                }
                else
                {
                    views = new FilteredElementCollector(this._uiapp.ActiveUIDocument.Document)
                        .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                }

                if (actualItem.Type == "Device")
                {
                    foreach (ViewDrafting view in views)
                    {
                        List<ElementId> devices = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(this._uiapp.ActiveUIDocument.Document, view);
                        // Passing the item as both old and new data rebuilds each matching device
                        // group with the updated Location, keeping it the same device.
                        ReconfigureGroups(devices, "GALRIRIO_Device", actualItem, actualItem);
                    }
                }

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
            catch (Exception ex)
            {
                // Any other failure, such as a missing chassis, no top line or a bad cast, is
                // reported here. Transactions not yet committed are rolled back when the using
                // block disposes them.
                TaskDialog.Show("Information", ex.Message + "\nPossibly you have chosen the entity with the wrong type");
            }

        }

        /// <summary>
        /// Non-interactive form: the card data comes in as avi, so no pick is made; after that the
        /// steps match the picking constructor.
        /// </summary>
        public DrawCardInChassis(GalririoItem chassis, UIApplication uiapp, int row, int slot, GalririoItem avi)
        {
            try
            {
                _uiapp = uiapp;
                Document doc = uiapp.ActiveUIDocument.Document;

                double rowSlotCount = 0;
                try
                {
                    // Same slot-span read as the picking constructor, with the same stop on zero
                    // or failure.
                    string value = SQLiteMethods.ReturnValue($"Data Source=C:\\Users\\Public\\SharedLibrary\\Parameters.sqlite3;Version=3", $"SELECT D.value FROM Devices as D,Parameters as P where upper(manufacturer) =  '{avi.Manufacturer.ToUpper().Replace("'", "''")}' AND upper(model) = '{avi.Model.ToUpper().Replace("'", "''")}' and D.parameter=P.id and P.parameter = 'Slot'");
                    rowSlotCount = Convert.ToDouble(value);
                    if (rowSlotCount == 0)
                    {
                        MessageBox.Show($"The value 'Slot' for {avi.Manufacturer} {avi.Model} doesn't exist in your database!\nUse Parameter 'Slot' in GALRIRIO Database Manager.");
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"The value 'Slot' for {avi.Manufacturer} {avi.Model} doesn't exist in your database!\nUse Parameter 'Slot' in GALRIRIO Database Manager.");
                    return;
                }

                using (Transaction tr = new Transaction(doc, "DrawLines"))
                {
                    tr.Start();

                    View aView = doc.ActiveView;
                    List<ElementId> cw = new List<ElementId>();
                    Match m = Regex.Match(chassis.Description, @"^(?<rows>\d+)x(?<slots>\d+)(?:\|(?<direction>[HV]))?$");

                    if (m.Success)
                    {
                        int rows = int.Parse(m.Groups["rows"].Value);
                        int slots = int.Parse(m.Groups["slots"].Value);
                        string direction = m.Groups["direction"].Value;

                        // avi is changed in place below: its Location is set and stored, so the
                        // caller's object also ends up with the new location.
                        if (avi.Type == "Device")
                        {
                            DeleteGroups(avi, tr);

                            string chassisSize = SQLiteMethods.ReturnValue(
                                "Data Source=" + _addressOfBases
                                + "\\" + chassis.Manufacturer + ".xml;Version=3",
                                "SELECT Width || '?' || Height || '?' || Depth from Full_Table " +
                                "WHERE upper(Manufacturer) =  '" + chassis.Manufacturer.ToUpper().Replace("'", "''") +
                                "' AND upper(Model) = '" + chassis.Model.ToUpper().Replace("'", "''") + "'");

                            string[] chassisSizes = chassisSize.Split('?');

                            double chassisWidthMm = XmlConvert.ToDouble(chassisSizes[0]) / 10.0;
                            double chassisHeightMm = XmlConvert.ToDouble(chassisSizes[1]) / 10.0;
                            double chassisDepthMm = XmlConvert.ToDouble(chassisSizes[2]) / 10.0;

                            Group currentChassis = GetChassisGroup(chassis.Sysname);
                            BoundingBoxXYZ bb = currentChassis.get_BoundingBox(this._uiapp.ActiveUIDocument.Document.ActiveView);
                            DetailLine topLine = GetTopLine(currentChassis);
                            XYZ dlP1 = topLine.GeometryCurve.GetEndPoint(0);
                            XYZ dlP2 = topLine.GeometryCurve.GetEndPoint(1);
                            XYZ maxXpoint = dlP1.X > dlP2.X ? dlP1 : dlP2;

                            if (direction == "V")
                            {
                                double cardWidth = MmToFoot(chassisWidthMm / slots);
                                double cardHeight = MmToFoot(chassisHeightMm / rows);

                                XYZ P1 = new XYZ(bb.Max.X - MmToFoot(chassisWidthMm)- MmToFoot(1.5) + (slot - 1) * cardWidth, maxXpoint.Y - (cardHeight * row), 0);
                                XYZ P2 = new XYZ(P1.X, P1.Y + cardHeight, 0);
                                XYZ P3 = new XYZ(P1.X + cardWidth * rowSlotCount, P1.Y + cardHeight, 0);
                                XYZ P4 = new XYZ(P1.X + cardWidth * rowSlotCount, P1.Y, 0);

                                cw.Add(CreateLine(doc, P1, P2, aView));
                                cw.Add(CreateLine(doc, P2, P3, aView));
                                cw.Add(CreateLine(doc, P3, P4, aView));
                                cw.Add(CreateLine(doc, P4, P1, aView));

                                double sizeText = chassisHeightMm / rows;
                                double sizeNew = Math.Round(sizeText / (avi.Sysname.Length * 0.6), 2) / 3;

                                TextNoteOptions angledText = CreateTextOptions(sizeNew, direction, this._uiapp.ActiveUIDocument.Document, tr);

                                TextNote tN = TextNote.Create(doc, aView.Id, new XYZ((P1.X + P3.X) / 2, (P1.Y + P3.Y) / 2, 0), avi.Sysname, angledText);

                                cw.Add(tN.Id);
                            }
                            else
                            {
                                double cardWidth = MmToFoot(chassisWidthMm / rows);
                                double cardHeight = MmToFoot(chassisHeightMm / slots);

                                XYZ P1 = new XYZ(bb.Max.X - MmToFoot(chassisWidthMm) - MmToFoot(1.5) + (row - 1) * cardWidth, maxXpoint.Y - (cardHeight * (slot - 1)), 0);
                                XYZ P2 = new XYZ(P1.X, P1.Y - cardHeight * rowSlotCount, 0);
                                XYZ P3 = new XYZ(P1.X + cardWidth, P1.Y - cardHeight * rowSlotCount, 0);
                                XYZ P4 = new XYZ(P1.X + cardWidth, P1.Y, 0);

                                cw.Add(CreateLine(doc, P1, P2, aView));
                                cw.Add(CreateLine(doc, P2, P3, aView));
                                cw.Add(CreateLine(doc, P3, P4, aView));
                                cw.Add(CreateLine(doc, P4, P1, aView));

                                double sizeText = chassisWidthMm / rows;
                                double sizeNew = Math.Round(sizeText / (avi.Sysname.Length * 0.6), 2) / 3;

                                TextNoteOptions horizontalText = CreateTextOptions(sizeNew, direction, this._uiapp.ActiveUIDocument.Document, tr);

                                TextNote tN = TextNote.Create(doc, aView.Id, new XYZ((P1.X + P3.X) / 2, (P1.Y + P3.Y) / 2, 0), avi.Sysname, horizontalText);

                                cw.Add(tN.Id);
                            }
                        }

                        string newLocation = string.Format("{0}, Row {1}, Slot {2}", chassis.Sysname, row, slot);
                        avi.Location = newLocation;

                        Group newGroup = GroupClass.MakeGroup(doc, "GALRIRIO_CardInChassis", cw);
                        GroupClass.StoreData(newGroup, avi);
                    }

                    tr.Commit();
                }

                // This runs after the drawing transaction has closed, for the same reason as in
                // the picking constructor.
                UpdateCables(uiapp, avi.Sysname, avi.Location);

                List<ViewDrafting> views = new List<ViewDrafting>();

                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                {
                    ViewDrafting currView = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                    if (currView != null)
                    {
                        views.Add(currView);
                    }
                }
                else
                {
                    views = new FilteredElementCollector(this._uiapp.ActiveUIDocument.Document)
                        .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                }

                if (avi.Type == "Device")
                {
                    foreach (ViewDrafting view in views)
                    {
                        List<ElementId> devices = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(this._uiapp.ActiveUIDocument.Document, view);
                        ReconfigureGroups(devices, "GALRIRIO_Device", avi, avi);
                    }
                }

            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
            catch (Exception ex)
            {
                TaskDialog.Show("Information", ex.Message + "\nPossibly you have chosen the entity with the wrong type");
            }

        }

        public static void UpdateCables(UIApplication uiapp, string cardName, string newLocation)
        {
            // Only cables in the active view are updated, whatever the drafting-view setting says.
            List<ElementId> cw = GalririoCablesViewModel.GalririoCablesMethods.GetCables(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView);

            foreach (ElementId ele in cw)
            {
                // This cast is outside the try, so a non-TextNote id would end the loop with an
                // exception.
                TextNote tN = (TextNote)uiapp.ActiveUIDocument.Document.GetElement(ele);

                try
                {
                    GalririoCable cbl = GroupClass.GetDataGalririoCable(tN);

                    // Both ends are checked separately, so a cable whose two ends share this card
                    // name gets both locations updated.
                    if (cbl.SysnameIn == cardName)
                    {
                        cbl.LocationIn = newLocation;
                    }

                    if (cbl.SysnameOut == cardName)
                    {
                        cbl.LocationOut = newLocation;
                    }

                    // Each cable is saved in its own transaction, even when neither end matched,
                    // and any failure for one cable is ignored so the rest still update.
                    using (Transaction tr = new Transaction(uiapp.ActiveUIDocument.Document, "ChangeData"))
                    {
                        tr.Start();

                        GroupClass.StoreDataGalririoCable(tN, cbl);

                        tr.Commit();
                    }
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// This creates a text note type at the requested size. While the name is already taken, it
        /// tries the names "GALRIRIO_Cardname_1", "_2" and so on until one is free, so each call can
        /// add a new type. Any other failure, such as a size Revit refuses, goes to the caller.
        /// </summary>
        private TextNoteOptions CreateTextOptions(double size, string configuration, Document doc, Transaction tr)
        {
            TextNoteType notetype = null;

            string baseName = "GALRIRIO_Cardname";
            string currentName = baseName;

            int n = 1;

            while(true)
            {
                // Checked before each try: only when the name already exists is a failed creation
                // treated as a name clash.
                bool taken = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Any(q => q.Name == currentName);
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, tr, currentName, size);

                    // The new type is found again by name so its id can be put in the options.
                    notetype = new FilteredElementCollector(doc)
                    .OfClass(typeof(TextNoteType)).Cast<TextNoteType>()
                    .FirstOrDefault(q => q.Name == currentName);
                }
                catch (Exception ex) when (taken)
                {
                    // The sequence tries the base name first, then _1, _2 and so on, looping until
                    // creation succeeds for a name that is taken or fails for a free one.
                    currentName = $"{baseName}_{n}";
                    n++;
                    continue;
                }

                break;
            }

            TextNoteOptions noteOption = new TextNoteOptions
            {
                HorizontalAlignment = HorizontalTextAlignment.Center,
                VerticalAlignment = VerticalTextAlignment.Middle,
                TypeId = notetype.Id
            };

            // 90 * π / 180 is π/2 radians, so the "V" case text reads up along the tall rectangle.
            TextNoteOptions verticalNoteOption = new TextNoteOptions
            {
                HorizontalAlignment = HorizontalTextAlignment.Center,
                VerticalAlignment = VerticalTextAlignment.Middle,
                Rotation = 90 * Math.PI / 180.0,
                TypeId = notetype.Id
            };

            // Only "V" gives the rotated options; "H" and the empty direction both get horizontal
            // text.
            return configuration == "V" ? verticalNoteOption : noteOption;
        }

        /// <summary>
        /// Must run inside an open transaction, because Document.Delete changes the model; the
        /// constructors call it inside theirs.
        /// </summary>
        public void DeleteGroups(GalririoItem avi, Transaction tr)
        {
            // Only card groups in the active view are searched.
            List<ElementId> cardsInChassis = RalvazoItemsViewModel.GalririoItemsMethods.GetCardsInChassis(this._uiapp.ActiveUIDocument.Document, this._uiapp.ActiveUIDocument.ActiveView);

            foreach (ElementId card in cardsInChassis)
            {
                Group insertGroup = (Group)this._uiapp.ActiveUIDocument.Document.GetElement(card);
                GalririoItem actualItem = GroupClass.GetDataGalririoItem(insertGroup);

                if (actualItem.Sysname == avi.Sysname)
                {
                    // Every match is deleted, so duplicates with the same Sysname are all removed.
                    _uiapp.ActiveUIDocument.Document.Delete(card);
                }
            }
        }

        /// <summary>
        /// Удаляет все элементы(группы) выбранного типа(Sysname)
        /// </summary>
        public static void DeleteGroups(GalririoItem avi, Transaction tr, UIApplication uiapp)
        {
            // Same matching as the instance version, but it takes the UI application as a
            // parameter, so it can run without an instance.
            List<ElementId> cardsInChassis = RalvazoItemsViewModel.GalririoItemsMethods.GetCardsInChassis(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView);

            foreach (ElementId card in cardsInChassis)
            {
                Group insertGroup = (Group)uiapp.ActiveUIDocument.Document.GetElement(card);
                GalririoItem actualItem = GroupClass.GetDataGalririoItem(insertGroup);

                if (actualItem.Sysname == avi.Sysname)
                {
                    uiapp.ActiveUIDocument.Document.Delete(card);
                }
            }
        }

        /// <summary>
        /// Переконфигурирует Соответсвующие группы: меняет на выбранной плите родное устройство avi на новое newAvi
        /// </summary>
        private void ReconfigureGroups(List<ElementId> groups, String groupName, GalririoItem avi, GalririoItem newAvi)
        {
            /// <param name="groups">Все группы одного типа(устройства, карты в корпусе)</param>
            /// <param name="groupName">Отображаемое имя группы в диспетчере Revit</param>
            /// <param name="avi">Группа для изменения</param>
            /// <param name="newAvi">Новые данные созданной группы</param>
            foreach (var group in groups)
            {
                // Stays empty for groups that do not match, which makes the second transaction
                // below do nothing.
                List<ElementId> elements = new List<ElementId>();

                // The first transaction only collects element ids through ChangeGroupLocation; the
                // new group is built in a separate transaction afterwards.
                using (Transaction tr = new Transaction(this._uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
                {
                    tr.Start();

                    Group insertGroup = (Group)this._uiapp.ActiveUIDocument.Document.GetElement(group);
                    GalririoItem actualItem = GroupClass.GetDataGalririoItem(insertGroup);

                    // Groups are matched by Sysname only, so every group of that name in the list
                    // is rebuilt.
                    if (actualItem.Sysname == avi.Sysname)
                    {
                        elements = GroupClass.ChangeGroupLocation(this._uiapp.ActiveUIDocument.Document, insertGroup, actualItem, newAvi).ToList();
                    }

                    tr.Commit();
                }

                // The new group is built from the ids the first step returned, and its type name
                // is set so it shows under groupName.
                using (Transaction tr = new Transaction(this._uiapp.ActiveUIDocument.Document, "Create new groups"))
                {
                    tr.Start();

                    if (elements.Count > 0)
                    {
                        Group newGroup = this._uiapp.ActiveUIDocument.Document.Create.NewGroup(elements);

                        newGroup.GroupType.Name = groupName;

                        // The new group stores newAvi, which now carries the updated Location.
                        GroupClass.StoreData(newGroup, newAvi);
                    }

                    tr.Commit();
                }
            }
        }

        private static double MmToFoot(double length)
        {
            // 30 mm / 304.8 gives about 0.0984 feet, the unit Revit geometry uses internally.
            return length / _footToMm;
        }

        public static double FeetToMillimeters(double feet)
        {
            // Handles the reverse conversion through the shared geometry helper.
            return Geometry.StaticGeometry.FootToMM(feet);
        }

        /// <summary>
        /// Создает линии отрисовки
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            // The bound line becomes a view-specific detail curve in the given view, and its id is
            // returned so the caller can group it.
            Line oLine = Line.CreateBound(P1, P2);
            DetailCurve oDetailCurve = doc.Create.NewDetailCurve(vd, oLine);
            return oDetailCurve.Id;
        }
    }


}
