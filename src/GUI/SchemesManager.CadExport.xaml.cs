/*
 * Reads equipment groups, loose detail lines, cable groups and cable text notes from the active
 * Revit view and turns them into one flat list of coordinate records for a spreadsheet. Equipment
 * and cable groups are ungrouped inside transactions that are never committed, so their detail
 * lines and text notes can be measured and the groups come back afterwards. Each record gets a
 * position in millimetres, and device records also get connector offsets and option rows. Cable
 * groups are classified into marker shapes with a side, a direction and a connector, and cable
 * text notes become label records followed by their markers. The finished list and a list of
 * column names go to the spreadsheet exporter, and any error that reaches the outer catch ends the
 * export with a message box.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TelneBex.Additional;
using static TelneBex.Additional.GalririoCablesViewModel;
using static TelneBex.Additional.Connectors;
using TelneBex.Excel;
using TelneBex.Geometry;
using TelneBex.Options;
using TelneBex.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using DotNetKit.Windows.Controls;

namespace TelneBex.GUI
{
    /// <exclude />
    public partial class SchemesManager : Window
    {
        #region «ОБРАБОТКА СОБЫТИЙ НА ФОРМЕ»

        /// <summary>
        /// Runs the whole export synchronously on the click. Every length read from the document is
        /// multiplied by _footToMm when it is written into a record.
        /// </summary>
        private void ExportToCadRevitBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Holds every record of the export. Device records come first, each followed
                // directly by its option records, then the loose-line endpoints, then the cable
                // labels, each followed by its markers.
                var listCoordinates = new List<GalririoItemCoordinates>();
                var listCalculators = new List<GalririoItem>();

                // Collected once, before anything is ungrouped, and used again by the direction
                // search for cable markers further down. It holds the groups as they were when the
                // button was pressed.
                var listGroups = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView.Id).OfClass(typeof(Group)).Cast<Group>()
                    .ToList();
                var listGalririoItems = new List<GalririoItem>();

                foreach (var group in listGroups)
                {
                    // A group whose data cannot be read is skipped by the empty catch, so it
                    // produces no record.
                    try
                    {
                        // Only these five exact names are exported here. The marker search further
                        // down matches names with Contains instead.
                        if (group.Name == "GALRIRIO_Device" ||
                            group.Name == "GALRIRIO_Rack" ||
                            group.Name == "GALRIRIO_PatchPanel" ||
                            group.Name == "GALRIRIO_TerminationPanel" ||
                            group.Name == "GALRIRIO_Chassis")
                        {
                            var item = group.GetDataGalririoItem();
                            listGalririoItems.Add(item);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Records are chosen by item.Type, not by group name. An item whose Type matches
                // none of the five strings adds nothing.
                foreach (var item in listGalririoItems)
                {
                    if (item.Type == "Device")
                    {
                        // The group is looked up again by this id, so a device item without an id
                        // is skipped.
                        if (item.ID != null)
                        {
                            var listLines = new List<Element>();
                            var listTexts = new List<TextNote>();

                            var listFilters = new List<string>();
                            var listDescrs = new List<string>();

                            var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(item.ID);
                            // Disposing a started transaction without Commit rolls it back. The
                            // ungrouping therefore lasts only while the members are read, and
                            // afterwards the group is back in the document under the same id.
                            using (var transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "Ungroup Groups"))
                            {
                                transaction.Start();

                                // Of the member ids returned, only detail lines and text notes are
                                // kept. Any other element is ignored, and a member that fails to
                                // load is skipped by the empty catch.
                                var idsElement = group.UngroupMembers();
                                foreach (var idElement in idsElement)
                                {
                                    try
                                    {
                                        var element = _uiapp.ActiveUIDocument.Document.GetElement(idElement);

                                        if (element != null)
                                            if (element is DetailLine)
                                            {
                                                listLines.Add(element);
                                            }

                                        if (element != null)
                                            if (element is TextNote)
                                            {
                                                var text = element as TextNote;
                                                listTexts.Add(text);
                                            }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                // Ends the transaction before the using block would. In either
                                // case it is not committed, so the ungroup is undone.
                                transaction.Dispose();
                            }

                            var galririoItemCoordinates = new GalririoItemCoordinates();
                            List<string> connectorIn;
                            List<string> connectorOut;
                            List<GalririoPoint> ConnectorsInPoint;
                            List<GalririoPoint> ConnectorsOutPoint;
                            GalririoPoint Point00;
                            double Height;
                            double Width;
                            // Takes the group and its item and returns the input and output
                            // connector names, their points, a reference point Point00, and the
                            // block height and width. The two point lists feed the distance loops
                            // below.
                            GetConnectors(group, item, out connectorIn, out connectorOut, out ConnectorsInPoint, out ConnectorsOutPoint, out Point00, out Height, out Width);


                            // Each distance is the vertical gap between a connector and Point00,
                            // converted and rounded. With a factor of 304.8, a gap of 0.05 becomes
                            // 15.24 and is stored as 15. Math.Round rounds halves to even, so 12.5
                            // becomes 12 and 13.5 becomes 14.
                            var connectorsInDistances = new List<double>();
                            foreach (GalririoPoint ConnectorInPoint in ConnectorsInPoint)
                            {
                                var distance = Math.Abs(ConnectorInPoint.Point.Y - Point00.Point.Y) * _footToMm;
                                connectorsInDistances.Add(Math.Round(distance));
                            }
                            var connectorsOutDistances = new List<double>();
                            foreach (GalririoPoint ConnectorOutPoint in ConnectorsOutPoint)
                            {
                                var distance = Math.Abs(ConnectorOutPoint.Point.Y - Point00.Point.Y) * _footToMm;
                                connectorsOutDistances.Add(Math.Round(distance));
                            }

                            galririoItemCoordinates.ConnectorsIn = connectorIn;
                            galririoItemCoordinates.ConnectorsOut = connectorOut;
                            galririoItemCoordinates.ConnectorsInDistances = connectorsInDistances;
                            galririoItemCoordinates.ConnectorsOutDistances = connectorsOutDistances;

                            // Only lines whose ROOM_AREA value string is not null take part in
                            // choosing the outline.
                            listLines = listLines.Where(x => x.get_Parameter(BuiltInParameter.ROOM_AREA).AsValueString() != null).ToList();
                            // The outline is the line with the largest ROOM_AREA value. Commas
                            // become dots and spaces are dropped before invariant parsing, so "1
                            // 234,5" parses as 1234.5. If no line remains, ElementAt(0) throws and
                            // the outer catch ends the whole export.
                            var outline = listLines.OrderByDescending(name => double.Parse(name.get_Parameter(BuiltInParameter.ROOM_AREA).AsValueString().Replace(",", ".").Replace(" ", ""), CultureInfo.InvariantCulture)).ElementAt(0);

                            galririoItemCoordinates.Item = item;
                            // Uses the lower-left corner of the outline's bounding box in the
                            // active view, converted, then shifted by a fixed 16 in X and 4 in Y.
                            galririoItemCoordinates.X = outline.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.X * _footToMm + 16;
                            galririoItemCoordinates.Y = outline.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.Y * _footToMm + 4;

                            var listFiltersWithoutDuplicates = listFilters.Distinct().ToList();
                            galririoItemCoordinates.Filters = listFiltersWithoutDuplicates;

                            // Width and Height come straight from GetConnectors and are stored
                            // without conversion.
                            galririoItemCoordinates.BlockWidth = Width;
                            galririoItemCoordinates.BlockHeight = Height;

                            listCoordinates.Add(galririoItemCoordinates);

                            // The lookup by id succeeds again because the ungroup above was rolled
                            // back.
                            var restoredGroup = (Group)_uiapp.ActiveUIDocument.Document.GetElement(item.ID);

                            // Each hard option string becomes its own record of Type "Hard
                            // Option", with the device's manufacturer, Quantity "1" and empty text
                            // fields. These records get no X or Y and sit directly after the
                            // device record.
                            var hardOpt = restoredGroup.GetHardOptionsData();
                            var hardOptions = hardOpt.Value;
                            foreach (var hardOption in hardOptions)
                            {
                                var calculatorItem = new GalririoItem();
                                calculatorItem.Description = "";
                                calculatorItem.IP = "";
                                calculatorItem.Location = "";
                                calculatorItem.Manufacturer = galririoItemCoordinates.Item.Manufacturer;
                                calculatorItem.Note = "";
                                calculatorItem.Power = "";
                                calculatorItem.Quantity = "1";
                                calculatorItem.Sysname = "";
                                calculatorItem.Type = "Hard Option";
                                calculatorItem.Model = hardOption;

                                GalririoItemCoordinates calcItemWithCoordinates = new GalririoItemCoordinates();
                                calcItemWithCoordinates.Item = calculatorItem;
                                calcItemWithCoordinates.Filters = new List<string>();

                                listCoordinates.Add(calcItemWithCoordinates);
                            }

                            // Soft options follow the same rule as hard options, with Type "Soft
                            // Option", and come after all hard options of the same device.
                            var softOpt = restoredGroup.GetSoftOptionsData();
                            var softOptions = softOpt.Value;
                            foreach (var softOption in softOptions)
                            {
                                var calculatorItem = new GalririoItem();
                                calculatorItem.Description = "";
                                calculatorItem.IP = "";
                                calculatorItem.Location = "";
                                calculatorItem.Manufacturer = galririoItemCoordinates.Item.Manufacturer;
                                calculatorItem.Note = "";
                                calculatorItem.Power = "";
                                calculatorItem.Quantity = "1";
                                calculatorItem.Sysname = "";
                                calculatorItem.Type = "Soft Option";
                                calculatorItem.Model = softOption;

                                GalririoItemCoordinates calcItemWithCoordinates = new GalririoItemCoordinates();
                                calcItemWithCoordinates.Item = calculatorItem;
                                calcItemWithCoordinates.Filters = new List<string>();

                                listCoordinates.Add(calcItemWithCoordinates);
                            }


                        }
                    }

                    // Handled like a device up to the ungroup. A patch panel then takes its
                    // position from the panel width and reads its name texts, and has no
                    // connectors or options.
                    if (item.Type == "Patch Panel")
                    {
                        if (item.ID != null)
                        {
                            var listLines = new List<Element>();
                            var listTexts = new List<TextNote>();

                            var listFilters = new List<string>();
                            var listDescrs = new List<string>();

                            // Assumes the stored id still names a Group. The cast throws
                            // otherwise, and the outer catch stops the export.
                            var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(item.ID);
                            using (var transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "Ungroup Groups"))
                            {
                                transaction.Start();

                                var idsElement = group.UngroupMembers();
                                foreach (var idElement in idsElement)
                                {
                                    try
                                    {
                                        var element = _uiapp.ActiveUIDocument.Document.GetElement(idElement);

                                        if (element != null)
                                            if (element is DetailLine)
                                            {
                                                listLines.Add(element);
                                            }

                                        if (element != null)
                                            if (element is TextNote)
                                            {
                                                var text = element as TextNote;
                                                listTexts.Add(text);
                                            }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                transaction.Dispose();
                            }

                            var galririoItemCoordinates = new GalririoItemCoordinates();

                            // Every collected line is parsed here with no null check first. A line
                            // whose area value string is null makes Replace throw, which ends the
                            // export through the outer catch.
                            var outline =
                                listLines.OrderByDescending(
                                    name => double.Parse(name.get_Parameter(BuiltInParameter.ROOM_AREA).AsValueString().Replace(",", ".").Replace(" ", ""), CultureInfo.InvariantCulture)).ElementAt(0);

                            // X depends on the panel width, so the width is read before the
                            // position.
                            galririoItemCoordinates.PanelWidth = GetPanelWidth(group);

                            // X is shifted by 5 minus (PanelWidth − 8). A PanelWidth of 8 gives +5
                            // and 10 gives +3, so each extra unit of width moves the record one
                            // millimetre left. Y gets a fixed +1.5.
                            galririoItemCoordinates.X = outline.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.X * _footToMm + 5 - (galririoItemCoordinates.PanelWidth - 8);
                            galririoItemCoordinates.Y = outline.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.Y * _footToMm + 1.5;

                            // Sorting by the top edge of each text's bounding box, highest first,
                            // puts the texts in top-to-bottom order.
                            listTexts = listTexts.OrderByDescending(x => x.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Max.Y).ToList();
                            foreach (var listText in listTexts)
                            {
                                listDescrs.Add(listText.Text);
                            }

                            // Takes the second and fourth texts from the top with all line breaks
                            // removed. With fewer than four texts, ElementAt(3) throws and the
                            // outer catch stops the export.
                            string text1 = listDescrs.ElementAt(1).Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                            string text2 = listDescrs.ElementAt(3).Replace("\r\n", "").Replace("\r", "").Replace("\n", "");

                            // Appends the two texts to the item's own Sysname with "|||"
                            // separators, so "PP1" with texts "A" and "B" becomes "PP1|||A|||B".
                            // This changes the item object held in listGalririoItems itself.
                            item.Sysname = string.Format("{0}|||{1}|||{2}", item.Sysname, text1, text2);

                            galririoItemCoordinates.Item = item;

                            var listFiltersWithoutDuplicates = listFilters.Distinct().ToList();
                            galririoItemCoordinates.Filters = listFiltersWithoutDuplicates;

                            listCoordinates.Add(galririoItemCoordinates);
                        }
                    }

                    // Termination panels repeat the patch-panel steps with the same offsets and
                    // text picks, except that the panel width is read before the outline is
                    // chosen.
                    if (item.Type == "Termination Panel")
                    {
                        if (item.ID != null)
                        {
                            var listLines = new List<Element>();
                            var listTexts = new List<TextNote>();

                            var listFilters = new List<string>();
                            var listDescrs = new List<string>();

                            var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(item.ID);
                            using (var transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "Ungroup Groups"))
                            {
                                transaction.Start();

                                var idsElement = group.UngroupMembers();
                                foreach (var idElement in idsElement)
                                {
                                    try
                                    {
                                        var element = _uiapp.ActiveUIDocument.Document.GetElement(idElement);

                                        if (element != null)
                                            if (element is DetailLine)
                                            {
                                                listLines.Add(element);
                                            }

                                        if (element != null)
                                            if (element is TextNote)
                                            {
                                                var text = element as TextNote;
                                                listTexts.Add(text);
                                            }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }

                                transaction.Dispose();
                            }

                            var galririoItemCoordinates = new GalririoItemCoordinates();

                            galririoItemCoordinates.PanelWidth = GetPanelWidth(group);

                            // Parses every collected line without a null filter, the same as the
                            // patch-panel branch, so a missing area value ends the export.
                            var outline = listLines.OrderByDescending(name => double.Parse(name.get_Parameter(BuiltInParameter.ROOM_AREA).AsValueString().Replace(",", ".").Replace(" ", ""), CultureInfo.InvariantCulture)).ElementAt(0);

                            // Uses the same placement rule as patch panels: 5 minus (PanelWidth −
                            // 8) in X and +1.5 in Y, added after conversion.
                            galririoItemCoordinates.X = outline.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.X * _footToMm + 5 - (galririoItemCoordinates.PanelWidth - 8);
                            galririoItemCoordinates.Y = outline.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.Y * _footToMm + 1.5;

                            listTexts = listTexts.OrderByDescending(x => x.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Max.Y).ToList();
                            foreach (var listText in listTexts)
                            {
                                listDescrs.Add(listText.Text);
                            }

                            // Again the second and fourth texts from the top are used, so at least
                            // four text notes are needed.
                            string text1 = listDescrs.ElementAt(1).Replace("\r\n", "").Replace("\r", "").Replace("\n", "");
                            string text2 = listDescrs.ElementAt(3).Replace("\r\n", "").Replace("\r", "").Replace("\n", "");

                            // Changes the item's Sysname in place, with the same "|||" layout as
                            // patch panels.
                            item.Sysname = string.Format("{0}|||{1}|||{2}", item.Sysname, text1, text2);

                            galririoItemCoordinates.Item = item;

                            var listFiltersWithoutDuplicates = listFilters.Distinct().ToList();
                            galririoItemCoordinates.Filters = listFiltersWithoutDuplicates;

                            listCoordinates.Add(galririoItemCoordinates);
                        }
                    }

                    // Racks are neither ungrouped nor checked for a null id. Their position is the
                    // lower-left corner of the group's bounding box in the active view, with no
                    // offset.
                    if (item.Type == "Rack")
                    {
                        var galririoItemCoordinates = new GalririoItemCoordinates();

                        galririoItemCoordinates.Item = item;

                        var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(item.ID);

                        galririoItemCoordinates.X = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.X * _footToMm;
                        galririoItemCoordinates.Y = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.Y * _footToMm;

                        galririoItemCoordinates.Filters = new List<string>();

                        listCoordinates.Add(galririoItemCoordinates);
                    }

                    // Chassis are placed exactly like racks: the group's bounding-box corner, with
                    // no offset and no ungrouping.
                    if (item.Type == "Chassis")
                    {
                        var galririoItemCoordinates = new GalririoItemCoordinates();

                        galririoItemCoordinates.Item = item;

                        var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(item.ID);

                        galririoItemCoordinates.X = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.X * _footToMm;
                        galririoItemCoordinates.Y = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.Y * _footToMm;

                        galririoItemCoordinates.Filters = new List<string>();

                        listCoordinates.Add(galririoItemCoordinates);
                    }
                }

                // A second, wider collection of all non-type elements in the view, used to find
                // detail lines drawn outside any group.
                var elements = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView.Id).WhereElementIsNotElementType().Cast<Element>().ToList();

                // Numbers loose lines from 1. Only ungrouped detail lines advance it, so other
                // elements leave no gaps in the numbering.
                int counter = 1;

                foreach (Element element in elements)
                {
                    if (element is DetailLine)
                    {
                        // A GroupId of -1 is the invalid element id, which means the line belongs
                        // to no group.
                        if (element.GroupId.IntegerValue == -1)
                        {
                            var line = element as DetailLine;
                            var curve = line.GeometryCurve;

                            GalririoItemCoordinates galririoItemCoordinates = new GalririoItemCoordinates();
                            GalririoItem galririoItem = new GalririoItem();

                            galririoItem.Type = "Cable";
                            // Both ends share the zero-padded number, so the third loose line
                            // gives two records named "003". They are told apart by Description:
                            // "01" for the start point and "02" for the end point.
                            galririoItem.Sysname = counter.ToString("D3");
                            galririoItem.Description = "01";
                            galririoItem.Manufacturer = "";
                            galririoItem.Model = "";
                            galririoItem.Note = "";
                            galririoItem.Power = "";
                            galririoItem.Location = "";
                            galririoItem.IP = "";

                            galririoItemCoordinates.Item = galririoItem;

                            // The start record uses end point 0 of the curve, converted. The
                            // matching end record below uses end point 1.
                            galririoItemCoordinates.X = curve.GetEndPoint(0).X * _footToMm;
                            galririoItemCoordinates.Y = curve.GetEndPoint(0).Y * _footToMm;

                            galririoItemCoordinates.Filters = new List<string>();

                            listCoordinates.Add(galririoItemCoordinates);

                            GalririoItemCoordinates endCoordinates = new GalririoItemCoordinates();
                            GalririoItem endItem = new GalririoItem();

                            endItem.Type = "Cable";
                            endItem.Sysname = counter.ToString("D3");
                            endItem.Description = "02";
                            endItem.Manufacturer = "";
                            endItem.Model = "";
                            endItem.Note = "";
                            endItem.Power = "";
                            endItem.Location = "";
                            endItem.IP = "";

                            endCoordinates.Item = endItem;

                            endCoordinates.X = curve.GetEndPoint(1).X * _footToMm;
                            endCoordinates.Y = curve.GetEndPoint(1).Y * _footToMm;

                            endCoordinates.Filters = new List<string>();

                            listCoordinates.Add(endCoordinates);
                            // Advances only after both records of this line have been added.
                            counter++;
                        }
                    }
                }

                var featherArrows = new List<FeatherArrowInfo>();
                // A second rolled-back transaction ungroups cable groups only long enough to read
                // their lines and texts. Because of the using block, the rollback also happens if
                // anything inside throws.
                using (var t = new Transaction(_uiapp.ActiveUIDocument.Document, "GetFAS"))
                {
                    t.Start();
                    var groupIds = GalririoCablesMethods.GetCablesGroupsIds(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                    foreach (var groupid in groupIds)
                    {
                        var lines = new List<DetailLine>();
                        var texts = new List<TextNote>();
                        var cableGroup = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupid);
                        // The cable number is read before UngroupMembers, while the group still
                        // exists as a group.
                        var cableNumber = cableGroup.GetDataGalririoAdvancedCabling();
                        var ids = cableGroup.UngroupMembers();
                        foreach (var idElement in ids)
                        {
                            try
                            {
                                var member = _uiapp.ActiveUIDocument.Document.GetElement(idElement);

                                if (member != null)
                                    if (member is DetailLine)
                                    {
                                        lines.Add(member as DetailLine);
                                    }

                                if (member != null)
                                    if (member is TextNote)
                                    {
                                        texts.Add(member as TextNote);
                                    }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Sorts lines into colours by comparing each graphics style id with the
                        // three constants. Lines of any other style stay only in lines.
                        var blueLines = lines.Where(x => x.GraphicsStyleId == GalririoConstants.GALRIRIO_DRAFTING_LINE_BLUE).ToList();
                        var yellowLines = lines.Where(x => x.GraphicsStyleId == GalririoConstants.GALRIRIO_DRAFTING_LINE_YELLOW).ToList();
                        var greenLines = lines.Where(x => x.GraphicsStyleId == GalririoConstants.GALRIRIO_DRAFTING_LINE_GREEN).ToList();
                        // The flag is true only when the group has no text notes. A group with no
                        // texts is an "Arrow"; otherwise the shape is decided below.
                        var hasNoCableLabel = true;
                        if (texts.Count > 0)
                        {
                            hasNoCableLabel = false;
                        }

                        var featherArrowType = "";
                        if (hasNoCableLabel)
                        {
                            featherArrowType = "Arrow";
                        }
                        else
                        {
                            // With texts present, the shape defaults to "Feather", and any yellow
                            // line turns it into "Rectangle". Exactly four green lines whose first
                            // two run the same way along X then turn it into "Hexagon", even when
                            // yellow lines exist.
                            featherArrowType = "Feather";
                            if (yellowLines.Count > 0)
                            {
                                featherArrowType = "Rectangle";
                            }

                            if (greenLines.Count == 4)
                            {
                                // && binds tighter than ||, so this means either both of the first
                                // two green lines run right to left, or both run left to right. A
                                // line with equal X at both ends fails both tests.
                                if (greenLines[0].GeometryCurve.GetEndPoint(0).X > greenLines[0].GeometryCurve.GetEndPoint(1).X &&
                                    greenLines[1].GeometryCurve.GetEndPoint(0).X > greenLines[1].GeometryCurve.GetEndPoint(1).X ||
                                    greenLines[0].GeometryCurve.GetEndPoint(0).X < greenLines[0].GeometryCurve.GetEndPoint(1).X &&
                                    greenLines[1].GeometryCurve.GetEndPoint(0).X < greenLines[1].GeometryCurve.GetEndPoint(1).X)
                                {
                                    featherArrowType = "Hexagon";
                                }
                            }
                        }

                        var featherArrow = new FeatherArrowInfo();
                        featherArrow.CableName = cableNumber;
                        featherArrow.Type = featherArrowType;
                        // The start point and facing come from the first two collected lines,
                        // whatever their colour. A group with fewer than two lines throws here,
                        // the transaction rolls back and the outer catch stops the export.
                        var anchorCurve = lines[0].GeometryCurve;
                        var facingCurve = lines[1].GeometryCurve;

                        // StartX and StartY stay in model units here. They are converted only when
                        // the marker records are written.
                        featherArrow.StartX = anchorCurve.GetEndPoint(0).X;
                        featherArrow.StartY = anchorCurve.GetEndPoint(0).Y;

                        // POSITION
                        if (featherArrowType == "Feather")
                        {
                            // The Feather test is the reverse of the others. Start X greater than
                            // end X gives "Right", so equal X gives "Left", whereas the other
                            // three shapes give "Right" for equal X.
                            if (facingCurve.GetEndPoint(0).X > facingCurve.GetEndPoint(1).X)
                            {
                                featherArrow.Position = "Right";
                            }
                            else
                            {
                                featherArrow.Position = "Left";
                            }
                        }
                        else if (featherArrowType == "Arrow")
                        {
                            // Arrow, Rectangle and Hexagon share one rule: start X less than end X
                            // gives "Left", otherwise "Right".
                            if (facingCurve.GetEndPoint(0).X < facingCurve.GetEndPoint(1).X)
                            {
                                featherArrow.Position = "Left";
                            }
                            else
                            {
                                featherArrow.Position = "Right";
                            }
                        }
                        else if (featherArrowType == "Rectangle")
                        {
                            if (facingCurve.GetEndPoint(0).X < facingCurve.GetEndPoint(1).X)
                            {
                                featherArrow.Position = "Left";
                            }
                            else
                            {
                                featherArrow.Position = "Right";
                            }
                        }
                        else if (featherArrowType == "Hexagon")
                        {
                            if (facingCurve.GetEndPoint(0).X < facingCurve.GetEndPoint(1).X)
                            {
                                featherArrow.Position = "Left";
                            }
                            else
                            {
                                featherArrow.Position = "Right";
                            }
                        }

                        // DIRECTION
                        foreach (var group in listGroups)
                        {
                            // Skips cable groups so that a marker is matched only against
                            // equipment groups.
                            if (group.Name == "GALRIRIO_AdvancedCabling") continue;
                            var bbox = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                            // Tests the start point in plan at Z = 0 against the group's bounding
                            // box in the active view.
                            var isPointInside = StaticGeometry.IsPointInsideExtends3d(new XYZ(featherArrow.StartX, featherArrow.StartY, 0), bbox);
                            if (isPointInside)
                            {
                                // A start nearer the box's right edge gives "OUT", otherwise "IN".
                                // With Min.X 0 and Max.X 10, a StartX of 8 gives distances 8 and
                                // 2, so "OUT", and a start exactly in the middle gives "IN". The
                                // loop does not stop at a match, so a later containing group
                                // overwrites Direction and Connector.
                                if (Math.Abs(featherArrow.StartX - bbox.Min.X) > Math.Abs(featherArrow.StartX - bbox.Max.X))
                                {
                                    featherArrow.Direction = "OUT";
                                }
                                else
                                {
                                    featherArrow.Direction = "IN";
                                }

                                var blockItem = group.GetDataGalririoItem();

                                // Connector information is fetched only for devices whose name has
                                // no "Rack", for patch panels and for termination panels. Other
                                // containing groups set Direction but leave Connector unchanged.
                                if (group.Name.Contains("GALRIRIO_Device") && !group.Name.Contains("Rack"))
                                {
                                    featherArrow.Connector = StaticGeometry.GetConnectorInfo(_uiapp.ActiveUIDocument.Document, blockItem, group, new XYZ(featherArrow.StartX, featherArrow.StartY, 0));
                                }
                                else if (group.Name.Contains("GALRIRIO_PatchPanel"))
                                {
                                    featherArrow.Connector = StaticGeometry.GetConnectorInfo(_uiapp.ActiveUIDocument.Document, blockItem, group, new XYZ(featherArrow.StartX, featherArrow.StartY, 0));
                                }
                                else if (group.Name.Contains("GALRIRIO_TerminationPanel"))
                                {
                                    featherArrow.Connector = StaticGeometry.GetConnectorInfo(_uiapp.ActiveUIDocument.Document, blockItem, group, new XYZ(featherArrow.StartX, featherArrow.StartY, 0));
                                }
                            }
                        }

                        featherArrows.Add(featherArrow);
                    }

                    // Dispose without Commit restores every cable group ungrouped in this
                    // transaction.
                    t.Dispose();
                }

                // Each id is cast to TextNote outside the try, so an id of any other element type
                // throws into the outer catch and ends the export.
                var cableIds = GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                foreach (var cableId in cableIds)
                {
                    var textNote = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(cableId);
                    // If a note's cable data fails to load, or anything later fails for this
                    // cable, the empty catch skips it. Records already added for the cable stay in
                    // the list.
                    try
                    {
                        var cable = textNote.GetDataGalririoCable();
                        var coord = new GalririoItemCoordinates();
                        var labelItem = new GalririoItem();

                        // A marker belongs to this label when its group's cable number equals the
                        // label's CableNumber.
                        var cableArrows = featherArrows.Where(x => x.CableName == cable.CableNumber).ToList();
                        if (cableArrows.Count > 0)
                        {
                            // The label takes the shape of the first matching marker, or "Cable
                            // Label" when the cable has no markers.
                            labelItem.Type = cableArrows[0].Type;
                        }
                        else
                        {
                            labelItem.Type = "Cable Label";
                        }

                        labelItem.Sysname = cable.CableNumber;
                        // Both ends are packed into pipe-separated strings, the input end in
                        // Description and the output end in Model. Sysname "D1", connector "3",
                        // description "Port" and model "X" give "D1|3|Port|||X".
                        labelItem.Description = $"{cable.SysnameIn}|{cable.ConnectorIn}|{cable.DescriptionIn}|||{cable.ModelIn}";
                        labelItem.Manufacturer = "";
                        labelItem.Model = $"{cable.SysnameOut}|{cable.ConnectorOut}|{cable.DescriptionOut}|||{cable.ModelOut}";
                        labelItem.Note = "";
                        labelItem.Power = "";
                        labelItem.Location = "";
                        labelItem.IP = "";

                        coord.Item = labelItem;
                        // The label sits at the centre of the note's bounding box. With Min.X 1
                        // and Max.X 2 the centre is 1.5, which is then converted.
                        coord.X = _footToMm * (textNote.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.X +
                                textNote.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Max.X) /
                                2;
                        coord.Y = _footToMm * (textNote.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.Y +
                            textNote.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Max.Y) / 2;

                        coord.Filters = new List<string>();

                        listCoordinates.Add(coord);

                        // Adds markers in reverse order of discovery, directly after their label.
                        for (var i = cableArrows.Count - 1; i >= 0; i--)
                        {
                            var arrowCoord = new GalririoItemCoordinates();
                            var arrowItem = new GalririoItem();

                            arrowItem.Sysname = cable.CableNumber;
                            arrowItem.Type = "FeatherArrowInfo";
                            arrowItem.Description = cableArrows[i].Position;
                            arrowItem.Manufacturer = "";
                            arrowItem.Model = cableArrows[i].Direction;
                            // Joins the connector's Sysname and Description with a space. If
                            // Connector was never set and is null, this throws and the catch drops
                            // the remaining markers of this cable.
                            arrowItem.Note = cableArrows[i].Connector.Sysname + " " + cableArrows[i].Connector.Description;
                            arrowItem.Power = "";
                            arrowItem.Location = "";
                            arrowItem.IP = "";

                            arrowCoord.Item = arrowItem;
                            // Converts StartX and StartY here, since they were kept in model units
                            // when the marker was built.
                            arrowCoord.X = cableArrows[i].StartX * _footToMm;
                            arrowCoord.Y = cableArrows[i].StartY * _footToMm;

                            arrowCoord.Filters = new List<string>();

                            listCoordinates.Add(arrowCoord);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                // These names go to the exporter together with the records and the name
                // "Coordinates".
                var listPropNames = new List<string>();
                listPropNames.Add("Type");
                listPropNames.Add("Counter");
                listPropNames.Add("Sysname");
                listPropNames.Add("Manufacturer");
                listPropNames.Add("Model");
                listPropNames.Add("Description");
                listPropNames.Add("Filters");
                listPropNames.Add("X");
                listPropNames.Add("Y");
                listPropNames.Add("Location");
                listPropNames.Add("BlockWidth");
                listPropNames.Add("PanelWidth");
                listPropNames.Add("ConnectorsIns");
                listPropNames.Add("DistancesIns");
                listPropNames.Add("ConnectorsOuts");
                listPropNames.Add("DistancesOuts");
                listPropNames.Add("BlockHeight");
                listPropNames.Add("Note");
                // Called only after every record has been gathered, so any error earlier in the
                // handler means the exporter is never reached.
                Excel.Excel.ExportCoordinatesSpreadSheet(listCoordinates, listPropNames, "Coordinates");

            }
            catch (Exception ex)
            {
                // An error that reaches here ends the handler. The message and then the stack
                // trace are shown in two separate boxes.
                MessageBox.Show(ex.Message);
                MessageBox.Show(ex.StackTrace);
            }
        }
        #endregion
    }
}
