/*
 * Event handlers for a WPF window that works on Revit detail groups and drafting views. Most
 * handlers hide the window, let the user pick elements in Revit or use a child dialog, and then
 * reopen the window with ShowDialog. The group helpers change a group's stored item inside one
 * transaction and build a new group from the returned ids in a second one. The cable handlers pair
 * picked output and input connectors by index, name each cable from the text boxes, skip names
 * already present in drafting views, and draw end shapes and labels. The remaining handlers toggle
 * import check boxes and colour element lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using AddSpace;
using TelneBex.Additional;
using static TelneBex.Additional.GalririoCablesViewModel;
using TelneBex.Customization;
using TelneBex.Exceptions;
using TelneBex.Geometry;
using TelneBex.Options;
using TelneBex.Properties;
using TelneBex.Revit;
using TelneBex.SQLite;
using Forms = System.Windows.Forms;

namespace TelneBex
{
    /// <summary>
    ///     Логика взаимодействия для AADB.xaml
    /// </summary>
    public partial class AADB : Window
    {
        /// <summary>
        /// For each id, runs the same two transactions as ReconfigureGroup, one group after
        /// another. A group whose stored Sysname differs from oldItem.Sysname is left as it is and
        /// gets no new group, because its list stays empty. An empty groups list does nothing. The
        /// cast to Group throws if an id is not a group, and nothing here catches it.
        /// </summary>
        private void ReconfigureGroups(
            List<ElementId> groups, string groupName, GalririoItem oldItem, GalririoItem newItem)
        {
            foreach (var groupId in groups)
            {
                // Recreated for every group, so ids returned for one group never end up in the
                // next group's new group.
                var noChangingGroups = new List<ElementId>();
                // The first transaction is committed before the second one starts, so the new
                // group is built from ids that ChangeGroupSysname has already committed.
                using (var t_Group = new Transaction(_uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
                {
                    t_Group.Start();
                    Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupId);
                    GalririoItem galririoItemCheck = GroupClass.GetDataGalririoItem(group);
                    // The match uses Sysname alone. No other field of oldItem is compared.
                    if (galririoItemCheck.Sysname==oldItem.Sysname)
                    {
                        // The ids this call returns are the only input to the new-group step
                        // below. What they hold is decided inside GroupClass.
                        noChangingGroups = GroupClass
                        .ChangeGroupSysname(_uiapp.ActiveUIDocument.Document, group, galririoItemCheck, newItem).ToList();
                    }
                    t_Group.Commit();
                }
                using (var t_Group = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                {
                    t_Group.Start();
                    // When nothing was returned, the second transaction starts and commits without
                    // making any change.
                    if (noChangingGroups.Count > 0)
                    {
                        var newGroup =
                            _uiapp.ActiveUIDocument.Document.Create
                                .NewGroup(noChangingGroups);
                        // The new group's type name comes from groupName, and it stores newItem
                        // rather than the old item.
                        newGroup.GroupType.Name = groupName;
                        GroupClass.StoreData(newGroup, newItem);
                    }

                    t_Group.Commit();
                }
            }
        }
        /// <summary>
        /// Single-id form of ReconfigureGroups with the same two transactions and the same Sysname
        /// match. On a mismatch, the first transaction commits with no change and the second
        /// creates nothing.
        /// </summary>
        private void ReconfigureGroup(
            ElementId groupId, string groupName, GalririoItem oldItem, GalririoItem newItem)
        {
            var noChangingGroups = new List<ElementId>();
            using (var t_Group = new Transaction(_uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
            {
                t_Group.Start();
                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupId);
                GalririoItem galririoItemCheck = GroupClass.GetDataGalririoItem(group);
                if (galririoItemCheck.Sysname == oldItem.Sysname)
                {
                    noChangingGroups = GroupClass
                        .ChangeGroupSysname(_uiapp.ActiveUIDocument.Document, @group, galririoItemCheck, newItem)
                        .ToList();
                }
                t_Group.Commit();
            }
            using (var t_Group = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
            {
                t_Group.Start();
                if (noChangingGroups.Count > 0)
                {
                    var newGroup =
                        _uiapp.ActiveUIDocument.Document.Create
                            .NewGroup(noChangingGroups);
                    newGroup.GroupType.Name = groupName;
                    GroupClass.StoreData(newGroup, newItem);
                }

                t_Group.Commit();
            }
        }


        /// <summary>
        /// Divides by _footToMm. Revit geometry is in internal feet, so lengths compared with
        /// bounding boxes pass through here first. For example, the stub test below compares
        /// against MmToFoot(6), which is 6 / _footToMm.
        /// </summary>
        private static double MmToFoot(double length)
        {
            return length/_footToMm;
        }

        #region Schematics
        
        #region Edit in schematic
        /// <summary>
        /// Hides the window and asks the user to pick a device group. It reads the group's stored
        /// item and options, looks the device up in the database, and builds IN and OUT strings
        /// from the group's stub lines and text notes. It then opens AddSpaceWpf. Pressing Esc ends
        /// silently, other errors are shown, and the window reopens on every path.
        /// </summary>
        private void AddSpacesBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            try
            {
                // PickObject throws OperationCanceledException when the user cancels. The first
                // catch below swallows it.
                var reference = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element,
                    "Select the device to insert");
                // If the picked element is not a group, the cast throws and the general catch
                // shows the message with the wrong-type hint.
                var group = (Group) _uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                var galririoItem = GroupClass.GetDataGalririoItem(group);

                var listInToPrint = new List<string>();
                var listOutToPrint = new List<string>();

                var hardOptionsData = RevitOptionsClass.GetHardOptionsData(group);
                var softOptionsData = RevitOptionsClass.GetSoftOptionsData(group);

                // Take input\output connectors data from database
                _dv = SQLiteMethods.GetDeviceInfo(galririoItem.Manufacturer, "Full_Table", galririoItem.Manufacturer, galririoItem.Model);

                // The member ids are walked twice. The first pass collects text notes in
                // GetMemberIds order. The second pass matches stubs to those notes by the same
                // order, two notes per stub.
                var ids = group.GetMemberIds();
                var strings = new List<string>();
                foreach (var id in ids)
                {
                    try
                    {
                        var textNote = _uiapp.ActiveUIDocument.Document.GetElement(id) as TextNote;
                        if (textNote != null)
                        {
                            // Trimmed so surrounding whitespace does not reach the printed
                            // connector strings.
                            strings.Add(textNote.Text.Trim());
                        }
                    }
                    catch (Exception err)
                    {
                    }
                }
                
                BoundingBoxXYZ bb = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                double minX = bb.Min.X, maxX = bb.Max.X, minY = bb.Min.Y, maxY = bb.Max.Y;
                // n is the index into strings of the next unused pair of notes. The first stub
                // found uses strings[0] and strings[1], and the third uses strings[4] and
                // strings[5].
                int n = 0;
                foreach (var id in ids)
                {
                    try
                    {
                        //Find detail lines
                        var detailLine = _uiapp.ActiveUIDocument.Document.GetElement(id) as DetailLine;
                        // Text notes and any other members that are not detail lines are skipped
                        // in this pass.
                        if (detailLine == null)
                        {
                            continue;
                        }
                        BoundingBoxXYZ bbLine = detailLine.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                        double minXLine = bbLine.Min.X, maxXLine = bbLine.Max.X, minYLine = bbLine.Min.Y,
                            maxYLine = bbLine.Max.Y;

                        // The stub length is taken from the X extent of the line's bounding box.
                        var lineLength = maxXLine - minXLine;
                        var stubLength = MmToFoot(6);
                        // A line counts as a connector stub only when it is horizontal (equal min
                        // and max Y) and its length matches the 6-unit stub after both values are
                        // rounded to five decimals. The rounding absorbs tiny floating-point
                        // differences. Vertical lines and lines of any other length are ignored.
                        if (minYLine == maxYLine && Math.Round(lineLength,5) == Math.Round(stubLength,5))
                        {
                            // False for IN, True for OUT
                            try
                            {
                                var p = new Connectors.GalririoPoint { Point = new XYZ(minXLine, minYLine, 0) };
                                // IsNormalPosition is asked about the stub's left end. True puts
                                // the stub in the OUT list and false puts it in the IN list.
                                bool isNormalPosition = StaticGeometry.IsNormalPosition(_uiapp.ActiveUIDocument.Document, group, p.Point);
                                var nameType = "Temp";
                                if (isNormalPosition)
                                {
                                    p.Point = new XYZ(maxXLine, minYLine, 0);
                                    // Builds "Temp:1_" + first note + "(" + second note + a
                                    // trailing backslash. Notes "HDMI" and "1" give
                                    // "Temp:1_HDMI(1\". If there are fewer notes than needed,
                                    // ElementAt throws and the catch skips this stub.
                                    var toPrint = $"{nameType}:1_{strings.ElementAt(n)}({strings.ElementAt(n + 1)}{"\\"}";
                                    listOutToPrint.Add(toPrint);
                                }
                                else
                                {
                                    p.Point = new XYZ(minXLine, minYLine, 0);
                                    var toPrint = $"{nameType}:1_{strings.ElementAt(n)}({strings.ElementAt(n + 1)}{"\\"}";
                                    listInToPrint.Add(toPrint);
                                }

                                // n advances only after a successful add. A stub that failed
                                // therefore does not shift the note pairing for later stubs.
                                n = n + 2;
                            }
                            catch (Exception exception)
                            {
                                continue;
                            }
                        }

                    }
                    catch (Exception err)
                    {
                    }
                }

                // Location, Sysname and IP are copied from the group's stored item onto the record
                // returned by GetDeviceInfo.
                _dv.Location = galririoItem.Location;
                _dv.Sysname = galririoItem.Sysname;
                _dv.IP = galririoItem.IP;

                // "No" marks a side with no stubs. Otherwise the entries are joined with no
                // separator, because each already ends in a backslash: "Temp:1_A(1\Temp:1_B(2\".
                if (listInToPrint.Count == 0)
                {
                    _dv.INs = "No";
                }
                else
                {
                    _dv.INs = string.Join("", listInToPrint);
                }

                if (listOutToPrint.Count == 0)
                {
                    _dv.OUTs = "No";
                }
                else
                {
                    _dv.OUTs = string.Join("", listOutToPrint);
                }
                // AddSpaceWpf receives the joined strings through _dv and the separate lists as
                // well, together with the option values, the group and the application.
                var addSpace = new AddSpaceWpf(_dv, listInToPrint, listOutToPrint, hardOptionsData.Value,
                    softOptionsData.Value, "", group, _uiapp);
                // Modal call. This window stays hidden until AddSpaceWpf closes.
                addSpace.ShowDialog();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException err)
            {
            }
            catch (Exception err)
            {
                // Any other failure lands here, including an element that could not be cast to a
                // group. Only the exception message and a hint are shown.
                TaskDialog.Show("Information", err.Message + "\nPossibly you have chosen the entity with the wrong type");
            }

            // Reopens this window modally after the Hide at the start. It runs after both the
            // success path and the catches.
            ShowDialog();
        }

        /// <summary>
        /// Hides this window while MasksForm is open modally, then reopens it.
        /// </summary>
        private void MasksBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            var masksForm = new MasksForm(_uiapp);
            masksForm.ShowDialog();

            ShowDialog();
        }
        #endregion

        #region Draw cables
        /// <summary>
        /// Draws rectangle ends and number labels for cables between picked connectors. Outputs are
        /// picked first, then inputs, and the two lists are paired by position. Cable names come
        /// from the prefix, start number and suffix boxes. When the duplicate check box is ticked,
        /// names that already exist are skipped and reported together at the end.
        /// </summary>
        private void RectanglesButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            try
            {
                //Create a new lists for selection output and input connectors
                var selectionFilterConnectors = new SelectionFilterConnectors();
                var colorIn = new Color(0, 255, 40);
                var colorOut = new Color(255, 20, 255);
                var listSelectedFiltered = new List<ElementId>();
                // The same listSelectedFiltered is passed to both Select calls. Its first element
                // is later used to find the device group, and the whole list goes to
                // RemoveSelection.
                var listOut = Connectors.Select(selectionFilterConnectors, _uiapp, listSelectedFiltered,
                    "Select output connectors", colorOut, true);

                var listIn = Connectors.Select(selectionFilterConnectors, _uiapp, listSelectedFiltered,
                    "Select input connectors", colorIn, true);

                // The device group is found through the first selected detail line's GroupId. This
                // throws if the list is empty or that element is not a DetailLine, and the general
                // catch reports it.
                var detailLine = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(listSelectedFiltered.ElementAt(0));
                var groupId = detailLine.GroupId;
                var group = (Group)(_uiapp.ActiveUIDocument.Document.GetElement(groupId));
                var galririoItem = GroupClass.GetDataGalririoItem(group);

                // Only complete pairs are drawn. With 4 outputs and 3 inputs, 3 cables are made
                // and the 4th output is left alone.
                var pairCount = listIn.Count < listOut.Count ? listIn.Count : listOut.Count; 
                var connectorIndex = 0;
                List<string> existCables = new List<string>();
                List<string> alreadyExistCables = new List<string>();

                // With the box unticked, existCables stays empty and every generated name is
                // drawn.
                if (CheckDuplicatesCablesCheckBox.IsChecked == true)
                {
                    var viewDrafting = new List<ViewDrafting>();
                    // With the setting on, only the active view is scanned. If the active view is
                    // not a drafting view, the list stays empty and no duplicates are found.
                    if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                    {
                        if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting vd)
                        {
                            viewDrafting.Add(vd);
                        }
                    }
                    else
                    {
                        viewDrafting = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                           .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                    }

                    foreach (var vd in viewDrafting)
                    {
                        var galririoCables = GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, vd);
                        // Cable numbers from every scanned view go into one list. The duplicate
                        // test is an exact string match.
                        existCables.AddRange(galririoCables.Select(x => x.CableNumber).ToList());
                    }
                }

                while (connectorIndex < pairCount)
                {
                    // The start text is parsed again on every pass, and the result is padded to at
                    // least two digits. With prefix "C", start "7" and suffix "-A", index 0 gives
                    // "C07-A", index 5 gives "C12-A", and 100 stays "100". Non-numeric text throws
                    // a FormatException, which the general catch shows.
                    var number = (Convert.ToInt32(FeathArrStartNumber_TextBox.Text) + connectorIndex).ToString("D2");
                    var nameNumber = $"{FeathArrFirstPart_TextBox.Text}{number}{FeathArrSuffix_TextBox.Text}";

                    // A duplicate name is skipped, but the index still advances. That connector
                    // pair gets no cable, and the next pair uses the next number.
                    if (existCables.Contains(nameNumber))
                    {
                        alreadyExistCables.Add(nameNumber);
                    }
                    else
                    {
                        // The i-th input picked is joined to the i-th output picked.
                        var firstGalririoPoint = listIn.ElementAt(connectorIndex);
                        var secondGalririoPoint = listOut.ElementAt(connectorIndex);

                        //Draw rectangles in and out
                        var rectangleIn = new Geometry.Rectangle(_uiapp, firstGalririoPoint, false, firstGalririoPoint.CI,
                            secondGalririoPoint.CI, "IN", nameNumber);
                        var rectangleOut = new Geometry.Rectangle(_uiapp, secondGalririoPoint, false, firstGalririoPoint.CI,
                            secondGalririoPoint.CI, "OUT", nameNumber);

                        // The cable takes the output CI before the input CI, which is the reverse
                        // of the order used for the rectangles.
                        var galririoCable = new GalririoCable(nameNumber, secondGalririoPoint.CI, firstGalririoPoint.CI);

                        //Cable numbers

                        Boolean isStart = false;
                        Boolean isEnd = false;

                        
                        // The label flags are set from connector Index. For an output, Index 1
                        // sets isEnd, and for an input, Index 0 sets isStart. Each flag goes to
                        // that end's label.
                        if (secondGalririoPoint.Index == 1)
                        {
                            isEnd = true;
                        }
                        if (firstGalririoPoint.Index == 0)
                        {
                            isStart = true;
                        }

                        // The output end's label is placed at the Start location of the cable and
                        // the input end's label at the End location.
                        var cableOut =
                        new CreateLabelText(_uiapp.ActiveUIDocument, galririoCable, nameNumber,
                            isEnd,
                            secondGalririoPoint.Point, GalririoCable.LocationOnCable.Start);

                        var cableIn =
                        new CreateLabelText(_uiapp.ActiveUIDocument, galririoCable, nameNumber,
                            isStart, firstGalririoPoint.Point,
                            GalririoCable.LocationOnCable.End);
                        
                    }


                    connectorIndex++;
                }
                // All skipped duplicates are reported in one message after the loop, joined by
                // commas.
                if (alreadyExistCables.Count > 0)
                {
                    
                        MessageBox.Show(
                      $"Cables {string.Join(", ", alreadyExistCables)} already exist");
                }
                //remove selection
                Connectors.RemoveSelection(listSelectedFiltered, _uiapp);
            }

            catch (BlockConfiguratorAppliedException exc)
            {
                // This catch must come before the general Exception catch. C# rejects a specific
                // catch placed after a general one.
                TaskDialog.Show("Information",
                    "This operation cannot be continued because the device has been modified by the Block Configurator. Restore text elements and try again.");
            }
            catch (Exception err)
            {
                TaskDialog.Show("Information", err.Message);
            }
            ShowDialog();
        }

        /// <summary>
        /// Same flow as RectanglesButton_Click: same picks, pairing, naming and duplicate check.
        /// The only difference is that it draws Hexagon shapes at each end. Changes to naming or
        /// pairing need to be made in both handlers.
        /// </summary>
        private void ChamferedRectanglesButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            try
            {
                //Create a new lists for selection output and input connectors
                var selectionFilterConnectors = new SelectionFilterConnectors();
                var colorIn = new Color(0, 255, 40);    //green
                var colorOut = new Color(255, 20, 255);
                var listSelectedFiltered = new List<ElementId>();
                var listOut = Connectors.Select(selectionFilterConnectors, _uiapp, listSelectedFiltered,
                    "Select output connectors", colorOut, true);

                var listIn = Connectors.Select(selectionFilterConnectors, _uiapp, listSelectedFiltered,
                    "Select input connectors", colorIn, true);
                var detailLine = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(listSelectedFiltered.ElementAt(0));
                var groupId = detailLine.GroupId;
                var group = (Group)(_uiapp.ActiveUIDocument.Document.GetElement(groupId));
                var galririoItem = GroupClass.GetDataGalririoItem(group);
                // The count is the smaller of the two pick counts, so extra connectors on the
                // longer side get no cable.
                var pairCount = listIn.Count < listOut.Count ? listIn.Count : listOut.Count;
                var connectorIndex = 0;
                List<string> existCables = new List<string>();
                List<string> alreadyExistCables = new List<string>();
                if (CheckDuplicatesCablesCheckBox.IsChecked == true)
                {
                    var viewDrafting = new List<ViewDrafting>();
                    if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                    {
                        if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting vd)
                        {
                            viewDrafting.Add(vd);
                        }
                    }
                    else
                    {
                        viewDrafting = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                           .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                    }

                    foreach (var vd in viewDrafting)
                    {
                        var galririoCables = GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, vd);
                        existCables.AddRange(galririoCables.Select(x => x.CableNumber).ToList());
                    }
                }

                while (connectorIndex < pairCount)
                {
                    // Same name rule as the rectangle handler. Start "7" with index 3 and an empty
                    // prefix and suffix gives "10".
                    var number = (Convert.ToInt32(FeathArrStartNumber_TextBox.Text) + connectorIndex).ToString("D2");
                    var nameNumber = $"{FeathArrFirstPart_TextBox.Text}{number}{FeathArrSuffix_TextBox.Text}";
                    // A name already found in the scanned views is only recorded. The pair is not
                    // drawn, and the index still moves on.
                    if (existCables.Contains(nameNumber))
                    {
                        alreadyExistCables.Add(nameNumber);
                    }
                    else
                    {
                        var firstGalririoPoint = listIn.ElementAt(connectorIndex);
                        var secondGalririoPoint = listOut.ElementAt(connectorIndex);

                        //Draw hexagons in and out
                        var hexagonIn = new Hexagon(_uiapp, firstGalririoPoint, false, firstGalririoPoint.CI,
                            secondGalririoPoint.CI, "IN", nameNumber);
                        var hexagonOut = new Hexagon(_uiapp, secondGalririoPoint, false, firstGalririoPoint.CI,
                            secondGalririoPoint.CI, "OUT", nameNumber);

                        // The output CI comes first here, matching the rectangle handler.
                        var galririoCable = new GalririoCable(nameNumber, secondGalririoPoint.CI, firstGalririoPoint.CI);


                        Boolean isStart = false;
                        Boolean isEnd = false;


                        // The Index values here control only whether each end's label is flagged,
                        // just as in the rectangle handler.
                        if (secondGalririoPoint.Index == 1)
                        {
                            isEnd = true;
                        }
                        if (firstGalririoPoint.Index == 0)
                        {
                            isStart = true;
                        }
                        //Cable numbers
                        var cableOut =
                        new CreateLabelText(_uiapp.ActiveUIDocument, galririoCable, nameNumber,
                            isEnd,
                            secondGalririoPoint.Point, GalririoCable.LocationOnCable.Start);

                        var cableIn =
                        new CreateLabelText(_uiapp.ActiveUIDocument, galririoCable, nameNumber,
                            isStart, firstGalririoPoint.Point,  GalririoCable.LocationOnCable.End);
                    }
                    connectorIndex++;
                }

                // One message lists every skipped name.
                if (alreadyExistCables.Count > 0)
                {

                    MessageBox.Show(
                  $"Cables {string.Join(", ", alreadyExistCables)} already exist");
                }


                //remove selection
                Connectors.RemoveSelection(listSelectedFiltered, _uiapp);
            }

            catch (BlockConfiguratorAppliedException exc)
            {
                TaskDialog.Show("Information",
                    "This operation cannot be continued because the device has been modified by the Block Configurator. Restore text elements and try again.");
            }
            catch (Exception err)
            {
                // Errors from the picks, the group lookup or number parsing are shown here, and
                // the window then reopens.
                TaskDialog.Show("Information", err.Message);
            }
            ShowDialog();
        }
        #endregion

        #region Kits

        /// <summary>
        /// Hides this window while the Kits dialog is open modally, then reopens it.
        /// </summary>
        private void SubmitKitBtn_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            var kitsForm = new Kits(_uiapp);
            kitsForm.ShowDialog();
            ShowDialog();
        }
        #endregion

        #endregion
        #region ImportExcel

        /// <summary>
        /// Copies the master box's state to the fourteen SM import check boxes and to every
        /// CustomLayer in CustomLayerComboBox2. Only IsChecked == true counts as checked, so an
        /// indeterminate (null) state clears everything.
        /// </summary>
        private void SelectAllImportExcelSMCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (SelectAllImportExcelSMCheckBox.IsChecked == true)
            {
                VideoDigitalImportExcelSMCheckBox.IsChecked = true;
                AudioDigitalImportExcelSMCheckBox.IsChecked = true;
                VideoAnalogImportExcelSMCheckBox.IsChecked = true;

                AudioAnalogImportExcelSMCheckBox.IsChecked = true;
                NetworkImportExcelSMCheckBox.IsChecked = true;
                ControlImportExcelSMCheckBox.IsChecked = true;

                FibreImportExcelSMCheckBox.IsChecked = true;
                SyncImportExcelSMCheckBox.IsChecked = true;
                PowerSupplyImportExcelSMCheckBox.IsChecked = true;

                DataImportExcelSMCheckBox.IsChecked = true;
                PoeImportExcelSMCheckBox.IsChecked = true;
                RfImportExcelSMCheckBox.IsChecked = true;

                HybridImportExcelSMCheckBox.IsChecked = true;
                IntercomImportExcelSMCheckBox.IsChecked = true;

                // The selection flag is set on the CustomLayer items themselves, not on the combo
                // box. An item that is not a CustomLayer would make the foreach cast throw.
                foreach (CustomLayer customLayer in CustomLayerComboBox2.Items)
                {
                    customLayer.IsSelected = true;
                }
            }
            else
            {
                VideoDigitalImportExcelSMCheckBox.IsChecked = false;
                AudioDigitalImportExcelSMCheckBox.IsChecked = false;
                VideoAnalogImportExcelSMCheckBox.IsChecked = false;

                AudioAnalogImportExcelSMCheckBox.IsChecked = false;
                NetworkImportExcelSMCheckBox.IsChecked = false;
                ControlImportExcelSMCheckBox.IsChecked = false;

                FibreImportExcelSMCheckBox.IsChecked = false;
                SyncImportExcelSMCheckBox.IsChecked = false;
                PowerSupplyImportExcelSMCheckBox.IsChecked = false;

                DataImportExcelSMCheckBox.IsChecked = false;
                PoeImportExcelSMCheckBox.IsChecked = false;
                RfImportExcelSMCheckBox.IsChecked = false;

                HybridImportExcelSMCheckBox.IsChecked = false;
                IntercomImportExcelSMCheckBox.IsChecked = false;

                foreach (CustomLayer customLayer in CustomLayerComboBox2.Items)
                {
                    customLayer.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Same toggle as the SM version, but for the non-SM import check boxes and the CustomLayer
        /// items in CustomLayerComboBox1.
        /// </summary>
        private void SelectAllImportExcelCheckBox_Click(object sender, RoutedEventArgs e)
        {

            // A null (indeterminate) IsChecked falls to the else branch and clears all boxes.
            if (SelectAllImportExcelCheckBox.IsChecked == true)
            {
                VideoDigitalImportExcelCheckBox.IsChecked = true;
                AudioDigitalImportExcelCheckBox.IsChecked = true;
                VideoAnalogImportExcelCheckBox.IsChecked = true;

                AudioAnalogImportExcelCheckBox.IsChecked = true;
                NetworkImportExcelCheckBox.IsChecked = true;
                ControlImportExcelCheckBox.IsChecked = true;

                FibreImportExcelCheckBox.IsChecked = true;
                SyncImportExcelCheckBox.IsChecked = true;
                PowerSupplyImportExcelCheckBox.IsChecked = true;

                DataImportExcelCheckBox.IsChecked = true;
                PoeImportExcelCheckBox.IsChecked = true;
                RfImportExcelCheckBox.IsChecked = true;

                HybridImportExcelCheckBox.IsChecked = true;
                IntercomImportExcelCheckBox.IsChecked = true;

                foreach (CustomLayer customLayer in CustomLayerComboBox1.Items)
                {
                    customLayer.IsSelected = true;
                }
            }
            else
            {
                VideoDigitalImportExcelCheckBox.IsChecked = false;
                AudioDigitalImportExcelCheckBox.IsChecked = false;
                VideoAnalogImportExcelCheckBox.IsChecked = false;

                AudioAnalogImportExcelCheckBox.IsChecked = false;
                NetworkImportExcelCheckBox.IsChecked = false;
                ControlImportExcelCheckBox.IsChecked = false;

                FibreImportExcelCheckBox.IsChecked = false;
                SyncImportExcelCheckBox.IsChecked = false;
                PowerSupplyImportExcelCheckBox.IsChecked = false;

                DataImportExcelCheckBox.IsChecked = false;
                PoeImportExcelCheckBox.IsChecked = false;
                RfImportExcelCheckBox.IsChecked = false;

                HybridImportExcelCheckBox.IsChecked = false;
                IntercomImportExcelCheckBox.IsChecked = false;

                foreach (CustomLayer customLayer in CustomLayerComboBox1.Items)
                {
                    customLayer.IsSelected = false;
                }
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Hides this window while RenameSysnameAndIP_wpf is open modally, then reopens it.
        /// </summary>
        private void EditSysnamesAndIpsBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            var editSysnamesAndIps = new RenameSysnameAndIP_wpf(_uiapp);
            editSysnamesAndIps.ShowDialog();

            ShowDialog();
        }

        /// <summary>
        /// Opens BlockConfigurator modally. Any exception from creating or showing it is shown as a
        /// message, and this window reopens either way.
        /// </summary>
        private void MoveBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            try
            {
                var blockConfigurator = new BlockConfigurator(_uiapp);
                blockConfigurator.ShowDialog();
            }
            catch (Exception exception)
            {
                TaskDialog.Show("Information", exception.Message);
            }
            ShowDialog();

        }

        /// <summary>
        /// Colours the cut and projection lines of every listed element in the active view, all in
        /// one "Highlight" transaction. Being static, it takes the application as a parameter
        /// instead of using the instance field. Each id gets a fresh OverrideGraphicSettings, which
        /// replaces that element's earlier overrides in the view. An empty list commits with no
        /// change.
        /// </summary>
        public static void Selection(List<ElementId> listSelected, UIApplication _uiapp, Color color)
        {
            using (var t_Highlight = new Transaction(_uiapp.ActiveUIDocument.Document, "Highlight"))
            {
                t_Highlight.Start();
                foreach (var id in listSelected)
                {
                    var ogs = new OverrideGraphicSettings();
                    ogs.SetCutLineColor(color);
                    ogs.SetProjectionLineColor(color);
                    _uiapp.ActiveUIDocument.Document.ActiveView.SetElementOverrides(id, ogs);
                }
                t_Highlight.Commit();
            }
        }
    }
}
