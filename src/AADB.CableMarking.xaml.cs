/*
 * Handles the buttons of a window that numbers cables and labels them in the active Revit view.
 * Each action hides the window, lets the user pick elements in the model, and reopens it as a
 * modal dialog when the work ends or fails. Cable marking takes a picked detail line and follows
 * joined detail lines from each end until an end lies inside a schematic device's bounding box. It
 * then places start and end labels for that cable. The feather and arrow actions pair picked
 * output and input connectors by index, build numbered names from the form, optionally skip names
 * already used, and draw symbols and labels for each pair.
 */
using TelneBex.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelneBex.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelneBex.Additional;

using Result = Autodesk.Revit.UI.Result;
using System.Dynamic;

namespace TelneBex
{
    /// <summary>
    /// Interaction logic for AADB.xaml
    /// </summary>
    public partial class AADB : Window
    {
        /// <summary>
        /// Marks one cable per picked line, again and again, until the user cancels or the next
        /// name is already taken. The number goes up only when a device was found at both ends of
        /// the line.
        /// </summary>
        private void MarkCablesBTN_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden so the user can pick in the Revit view. Both catch blocks fall
            // through to ShowDialog at the end, so the window comes back after a cancel or an
            // error as well.
            Hide();

            try
            {
                // Empty or non-numeric text makes Convert.ToInt32 throw a FormatException before
                // any pick. The outer catch reports it, and the window reopens.
                int startNumber = Convert.ToInt32(StartNumberTextBox.Text);

                // This loop has no exit condition of its own. It ends when the next number already
                // exists, or when any exception reaches the outer catch, which reports all but a
                // cancel. Cancelling PickObject with Esc throws OperationCanceledException, so that
                // is the normal way out.
                while (true)
                {
                    // For example, prefix "W", number 7 and postfix "-A" give "W07-A". D2 pads to
                    // at least two digits, so 123 stays "123".
                    string name = string.Format(
                                    "{0}{1}{2}",
                                    PrefixTextBox.Text,
                                    startNumber.ToString("D2"),
                                    PostfixTextBox.Text);
                    // If this stays false, the next pass reuses the same name, so a line that
                    // reaches a device at one end or none does not use up a number.
                    bool isCableMarked = false;

                    // Existing cables are read again on every pass, so labels placed in earlier
                    // passes count in the duplicate test.
                    var galririoCables = Additional.GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.Document.ActiveView);
                    List<string> galririoCablesNumbers = galririoCables.Select(x => x.CableNumber).ToList();
                    // The check comes before the pick, so a name that already exists ends the loop
                    // with a message instead of another prompt.
                    if (galririoCablesNumbers.Contains(name))
                    {
                        MessageBox.Show(string.Format("{0} already exists", name));
                        break;
                    }

                    // Pressing Esc here throws OperationCanceledException. The outer catch
                    // swallows it silently, and that ends the session.
                    Reference selectedDetLine = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select the line");
                    // If the picked element is not a DetailLine, the cast throws
                    // InvalidCastException. The outer catch shows its message and ends the loop.
                    DetailLine detailLine = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(selectedDetLine.ElementId);
                    string selectedSymbolName = RevitSchemaClass.GetDataGALRIRIOCableBind(detailLine);

                    // Scans the curve elements of the active view for another detail line that
                    // holds the same bind value as the picked one. Lines whose data cannot be read
                    // are skipped by the inner catch.
                    var allElementsInView = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.Document.ActiveView.Id).WherePasses(new ElementClassFilter(typeof(CurveElement)));
                    foreach (Element element in allElementsInView)
                    {
                        var detLine = element as DetailLine;
                        if (detLine == null) continue;
                        try
                        {
                            string bindSymbolName = RevitSchemaClass.GetDataGALRIRIOCableBind(detLine);
                            if (bindSymbolName == selectedSymbolName && detailLine.Id != detLine.Id)
                            {
                                DetailLine otherDetLine = detLine;
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }

                    var curve = detailLine.GeometryCurve;

                    // These start as the picked line and move along joined lines during the walks.
                    // They are declared outside the device loop, so a walk made for one device
                    // carries over to the later devices in that loop.
                    DetailLine startCurve = detailLine;
                    DetailLine endCurve = detailLine;
                    // Lines each walk has passed; a walk never steps onto one again, so a line
                    // drawn the other way or a closed loop can't turn it back forever.
                    List<ElementId> passedStart = new List<ElementId> { detailLine.Id };
                    List<ElementId> passedEnd = new List<ElementId> { detailLine.Id };

                    var connectorStart = new ConnectorInfo();
                    var connectorEnd = new ConnectorInfo();

                    var schematicIDs = RalvazoItemsViewModel.GalririoItemsMethods.GetSchematicDevices(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);

                    foreach (ElementId id in schematicIDs)
                    {
                        // The cast assumes every schematic id is a Group. Any other element type
                        // throws and is reported by the outer catch.
                        var device = (Group)_uiapp.ActiveUIDocument.Document.GetElement(id);
                        // Both start as the current device. Inside a walk they are set to each
                        // device tested, so after a matching break they hold the device whose box
                        // contains the reached point.
                        Group deviceStart = device;
                        Group deviceEnd = device;
                        var activeView = _uiapp.ActiveUIDocument.Document.ActiveView;

                        BoundingBoxXYZ boundingBox = device.get_BoundingBox(activeView);
                        bool isStartPointInBoundingBox = Geometry.StaticGeometry.IsPointInsideExtends3d(curve.GetEndPoint(0), boundingBox);
                        bool isEndPointInBoundingBox = Geometry.StaticGeometry.IsPointInsideExtends3d(curve.GetEndPoint(1), boundingBox);

                        bool isStartPointStart = false;
                        bool isEndPointEnd = false;

                        // A device is considered only when the picked line itself starts or ends
                        // inside its box. For example, a line with both ends in open space skips
                        // every device, and nothing is labelled for it.
                        if (!isStartPointInBoundingBox && !isEndPointInBoundingBox) continue;

                        // Here the end of the line lies in this device but its start does not. The
                        // walk follows lines joined at end 0 and tests them against all devices,
                        // not only this one.
                        if (!isStartPointInBoundingBox)
                        {
                            while (!isStartPointInBoundingBox)
                            {
                                var adjoinedPointsStart = startCurve.GetAdjoinedCurveElements(0);
                                // A free end with nothing joined, or with no line left to step
                                // onto, stops the walk. The start then stays unresolved and no
                                // start label is placed.
                                if (adjoinedPointsStart.Count == 0) break;
                                DetailLine stepFromStart = startCurve;

                                foreach (var adjPoint in adjoinedPointsStart)
                                {
                                    var element = _uiapp.ActiveUIDocument.Document.GetElement(adjPoint);

                                    // The exact type comparison drops other curve kinds joined at
                                    // this end, such as arcs or model lines.
                                    if (element.GetType() != typeof(DetailLine)) continue;
                                    DetailLine detLine = (DetailLine)element;

                                    // Only lines created in the same phase as the current one are
                                    // followed.
                                    if (startCurve.CreatedPhaseId != detLine.CreatedPhaseId) continue;
                                    if (passedStart.Contains(detLine.Id)) continue;
                                    passedStart.Add(detLine.Id);

                                    // The first eligible neighbour is taken at once. Other
                                    // branches at the same junction are not explored, even when
                                    // this step finds no device.
                                    startCurve = detLine;

                                    // Tests the newly reached line against every device.
                                    // deviceStart ends as the last device tested, which is the
                                    // matching one when the break fires.
                                    foreach (ElementId scheId in schematicIDs)
                                    {
                                        var scheme = (Group)_uiapp.ActiveUIDocument.Document.GetElement(scheId);
                                        deviceStart = scheme;
                                        var galririoItem = GroupClass.GetDataGalririoItem(scheme);
                                        var schemeBoundingBox = scheme.get_BoundingBox(activeView);
                                        // Only end 0 of the reached line is tested. The chain
                                        // counts as reaching a device when that point falls inside
                                        // the device's box.
                                        isStartPointInBoundingBox = Geometry.StaticGeometry.IsPointInsideExtends3d(startCurve.GeometryCurve.GetEndPoint(0), schemeBoundingBox);
                                        if (isStartPointInBoundingBox) break;
                                    }
                                    if (isStartPointInBoundingBox) break;
                                }
                                // If no neighbour passed the filters, startCurve did not change.
                                // The walk stops here instead of looping on the same line.
                                if (startCurve == stepFromStart) break;
                            }
                        }
                        if (!isEndPointInBoundingBox)
                        {
                            while (!isEndPointInBoundingBox)
                            {
                                var adjoinedPointsEnd = endCurve.GetAdjoinedCurveElements(1);
                                if (adjoinedPointsEnd.Count == 0) break;
                                DetailLine stepFromEnd = endCurve;
                                foreach (var adjPoint in adjoinedPointsEnd)
                                {
                                    var element = _uiapp.ActiveUIDocument.Document.GetElement(adjPoint);

                                    if (element.GetType() != typeof(DetailLine)) continue;
                                    DetailLine detLine = (DetailLine)element;

                                    if (endCurve.CreatedPhaseId != detLine.CreatedPhaseId) continue;
                                    if (passedEnd.Contains(detLine.Id)) continue;
                                    passedEnd.Add(detLine.Id);

                                    endCurve = detLine;

                                    foreach (ElementId scheId in schematicIDs)
                                    {
                                        var scheme = (Group)_uiapp.ActiveUIDocument.Document.GetElement(scheId);
                                        deviceEnd = scheme;
                                        var galririoItem = GroupClass.GetDataGalririoItem(scheme);
                                        var schemeBoundingBox = scheme.get_BoundingBox(activeView);
                                        isEndPointInBoundingBox = Geometry.StaticGeometry.IsPointInsideExtends3d(endCurve.GeometryCurve.GetEndPoint(1), schemeBoundingBox);
                                        if (isEndPointInBoundingBox) break;
                                    }
                                    if (isEndPointInBoundingBox) break;
                                }
                                if (endCurve == stepFromEnd) break;
                            }
                        }

                        // Connector data and the position flag are taken at the point actually
                        // reached, which may lie on a walked line rather than on the picked one.
                        // The "Start" argument tells IsNormalPosition which end is being judged.
                        if (isStartPointInBoundingBox)
                        {
                            var galririoItem = GroupClass.GetDataGalririoItem(deviceStart);
                            connectorStart = Geometry.StaticGeometry.GetConnectorInfo(_uiapp.ActiveUIDocument.Document, galririoItem, deviceStart, startCurve.GeometryCurve.GetEndPoint(0));
                            isStartPointStart = Geometry.StaticGeometry.IsNormalPosition(_uiapp.ActiveUIDocument.Document, deviceStart, startCurve.GeometryCurve.GetEndPoint(0), "Start");
                        }
                        if (isEndPointInBoundingBox)
                        {
                            var galririoItem = GroupClass.GetDataGalririoItem(deviceEnd);
                            connectorEnd = Geometry.StaticGeometry.GetConnectorInfo(_uiapp.ActiveUIDocument.Document, galririoItem, deviceEnd, endCurve.GeometryCurve.GetEndPoint(1));
                            isEndPointEnd = Geometry.StaticGeometry.IsNormalPosition(_uiapp.ActiveUIDocument.Document, deviceEnd, endCurve.GeometryCurve.GetEndPoint(1), "End");
                        }

                        // The cable is built even when only one end resolved, and the other end
                        // keeps its previous connector value.
                        var cable = new Additional.GalririoCable(name, connectorStart, connectorEnd);

                        // A label is placed for each resolved end on its own. A one-sided match
                        // therefore still places a label, and the loop goes on to the next device.
                        if (isStartPointInBoundingBox)
                        {
                            var label = new CreateLabelText(_uiapp.ActiveUIDocument, cable, name, isStartPointStart, startCurve.GeometryCurve.GetEndPoint(0), "Start");
                        }
                        if (isEndPointInBoundingBox)
                        {
                            var label = new CreateLabelText(_uiapp.ActiveUIDocument, cable, name, isEndPointEnd, endCurve.GeometryCurve.GetEndPoint(1), "End");
                        }

                        // Both flags are plain bools, so & gives the same result as &&. Once both
                        // ends are labelled, the device loop stops and the cable counts as marked.
                        if (isStartPointInBoundingBox & isEndPointInBoundingBox)
                        {
                            isCableMarked = true;
                            break;
                        }
                    }
                    if (isCableMarked)
                    {
                        // For example, after "W07-A" is marked, the next pass builds "W08-A". If
                        // no cable was marked, it builds "W07-A" again.
                        startNumber += 1;
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Exception err)
            {
                TaskDialog.Show("Information", err.Message);
            }

            ShowDialog();
        }

        private void UnitsQuantityTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void RackDepthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void CustomRackWidthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void Quantity_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void NumberOfUnits_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void DepthOfRack_TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void TerminationPanelHeightTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void DepthOfTerm_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void StartNumberTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void StartNumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the typed characters whenever IsTextAllowed rejects
            // them. The same rule applies to the other PreviewTextInput handlers in this window.
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void TerminationPanelHeightTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void DepthOfTerm_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void Quantity_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void AddAdvancedBTN_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Lets the user pick input and then output connectors of one device, and redraws that
        /// device with the chosen connectors changed. The device is found through the first picked
        /// element.
        /// </summary>
        private void ChangeConnectorsBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            try
            {                
                SelectionFilterConnectors selectionFilterConnectors = new SelectionFilterConnectors();

                // These two colours highlight the input and output picks so the user can tell the
                // two sets apart while picking.
                Color colorStart = new Color(0, 255, 40);
                Color colorEnd = new Color(255, 20, 255);

                List<ElementId> selectedIds = new List<ElementId>();

                // Inputs are picked before outputs, and element 0 of selectedIds therefore comes
                // from the input pick if it picked anything.
                List<Additional.Connector> connectorsFrom = Connectors.Select(selectionFilterConnectors, _uiapp, selectedIds, "Select input connectors", colorStart);
                List<Additional.Connector> connectorsTo = Connectors.Select(selectionFilterConnectors, _uiapp, selectedIds, "Select output connectors", colorEnd);

                // ElementAt(0) throws when nothing was picked, and the outer catch reports it. The
                // picked element must be a DetailLine for the cast to succeed.
                DetailLine mainDetailLine = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(selectedIds.ElementAt(0));
                ElementId groupId = mainDetailLine.GroupId;

                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupId);

                GalririoItem galririoItem = GroupClass.GetDataGalririoItem(group);

                // Hard and soft options are read from the same group that holds the picked line,
                // and both are passed to the redraw.
                var hardOptions = RevitOptionsClass.GetHardOptionsData(group);
                var softOptions = RevitOptionsClass.GetSoftOptionsData(group);

                // The redraw runs only when at least one connector was picked. A cancel inside it
                // is swallowed here, so the selection is still cleared afterwards.
                if (connectorsFrom.Count != 0 || connectorsTo.Count != 0)
                {
                    try
                    {
                        DrawDeviceChangeConnectors drawDevice = new DrawDeviceChangeConnectors(galririoItem, _uiapp.ActiveUIDocument, connectorsFrom, connectorsTo, hardOptions.Value, softOptions.Value);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                    }
                }
                Connectors.RemoveSelection(selectedIds, _uiapp);
            }
            catch (Exceptions.BlockConfiguratorAppliedException)
            {
                // The window reports this exception with a fixed message instead of the exception
                // text.
                TaskDialog.Show("Information", "This operation cannot be continued because the device has been modified by the Block Configurator. Restore text elements and try again.");
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Information", ex.Message);
            }

            ShowDialog();
        }

        /// <summary>
        /// Pairs output and input connectors by pick order and gives each pair a numbered cable
        /// name. For each pair it draws a feather symbol at both ends and places start and end
        /// labels.
        /// </summary>
        private void AddFeathersBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            try
            {
                SelectionFilterConnectors selectionFilterConnectors = new SelectionFilterConnectors();

                Color colorStart = new Color(0, 255, 40);
                Color colorEnd = new Color(255, 20, 255);

                List<ElementId> selectedIds = new List<ElementId>();

                // Outputs are picked first and inputs second, so element 0 of selectedIds comes
                // from the output pick if it picked anything. The true flag makes Select return
                // points with their position, connector info and index.
                List<Connectors.GalririoPoint> connectorsOutput = Connectors.Select(selectionFilterConnectors, _uiapp, selectedIds, "Select output connectors", colorEnd, true);
                List<Connectors.GalririoPoint> connectorsInput = Connectors.Select(selectionFilterConnectors, _uiapp, selectedIds, "Select input connectors", colorStart, true);

                DetailLine mainDetailLine = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(selectedIds.ElementAt(0));
                ElementId groupId = mainDetailLine.GroupId;

                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupId);

                GalririoItem galririoItem = GroupClass.GetDataGalririoItem(group);

                // Only complete pairs are drawn, and extra picks on the longer side are ignored.
                // For example, 5 outputs and 3 inputs give 3 cables.
                int counter = connectorsInput.Count < connectorsOutput.Count ? connectorsInput.Count : connectorsOutput.Count;

                List<string> allCablesNamesFromDraftingViews = new List<string>();
                List<string> duplicates = new List<string>();
                // With the box checked, existing cable numbers are gathered from drafting views.
                // The setting limits this to the active view when that view is a drafting view;
                // otherwise the list stays empty and nothing is flagged.
                if (CheckDuplicatesCablesCheckBox.IsChecked == true)
                {
                    List<ViewDrafting> docDraftingViews = new List<ViewDrafting>();
                    if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                    {
                        if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting vDraft) docDraftingViews.Add(vDraft);
                    }
                    else
                    {
                        docDraftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                    }

                    foreach (var dView in docDraftingViews)
                    {
                        var galririoCables = Additional.GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, dView);
                        allCablesNamesFromDraftingViews.AddRange(galririoCables.Select(x => x.CableNumber).ToList());
                    }
                }

                for (int i = 0; i < counter; i++)
                {
                    // The start number is parsed again for each pair and offset by the pair index.
                    // For example, start "9", pair 2, prefix "C" and an empty suffix give "C11".
                    string cableIndex = (Convert.ToInt32(FeathArrStartNumber_TextBox.Text) + i).ToString("D2");
                    string cableNumber = string.Format(
                                    "{0}{1}{2}",
                                    FeathArrFirstPart_TextBox.Text,
                                    cableIndex,
                                    FeathArrSuffix_TextBox.Text);
                    // A taken name skips its pair, but the index still advances. The skipped
                    // number is therefore not reused for the next pair.
                    if (allCablesNamesFromDraftingViews.Contains(cableNumber))
                    {
                        duplicates.Add(cableNumber);
                        continue;
                    }

                    Connectors.GalririoPoint input = connectorsInput.ElementAt(i);
                    Connectors.GalririoPoint output = connectorsOutput.ElementAt(i);

                    // Each end gets its own symbol, marked "IN" or "OUT", and both symbols receive
                    // the connector info of both ends.
                    var feath1 = new Geometry.Feather(_uiapp, input, false, input.CI, output.CI, "IN", cableNumber);
                    var feath2 = new Geometry.Feather(_uiapp, output, false, input.CI, output.CI, "OUT", cableNumber);

                    // The cable runs from the output connector to the input connector.
                    var cable = new Additional.GalririoCable(cableNumber, output.CI, input.CI);

                    // The flag passed with the start label comes from the output connector's index
                    // being 1. The flag passed with the end label comes from the input connector's
                    // index being 0.
                    bool isStart = false;
                    bool isEnd = false;
                    if (output.Index == 1) isEnd = true;
                    if (input.Index == 0) isStart = true;
                    var labelStart = new CreateLabelText(_uiapp.ActiveUIDocument, cable, cableNumber, isEnd, output.Point, "Start");
                    var labelEnd = new CreateLabelText(_uiapp.ActiveUIDocument, cable, cableNumber, isStart, input.Point, "End");
                }
                // Skipped names are reported together in one message after all pairs are drawn.
                if (duplicates.Count > 0)
                {
                    MessageBox.Show(string.Format("Cables {0} already exist", string.Join(", ", duplicates)));
                }
                Connectors.RemoveSelection(selectedIds, _uiapp);
            }
            catch (Exceptions.BlockConfiguratorAppliedException)
            {
                TaskDialog.Show("Information", "This operation cannot be continued because the device has been modified by the Block Configurator. Restore text elements and try again.");
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Information", ex.Message);
            }

            ShowDialog();
        }

        /// <summary>
        /// Works the same way as the feather action, with the same pairing, numbering and duplicate
        /// rules, but draws arrow symbols at the two ends instead.
        /// </summary>
        private void AddArrowsBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            try
            {
                SelectionFilterConnectors selectionFilterConnectors = new SelectionFilterConnectors();

                Color colorStart = new Color(0, 255, 40);
                Color colorEnd = new Color(255, 20, 255);

                List<ElementId> selectedIds = new List<ElementId>();

                List<Connectors.GalririoPoint> connectorsOutput = Connectors.Select(selectionFilterConnectors, _uiapp, selectedIds, "Select output connectors", colorEnd, true);
                List<Connectors.GalririoPoint> connectorsInput = Connectors.Select(selectionFilterConnectors, _uiapp, selectedIds, "Select input connectors", colorStart, true);

                DetailLine mainDetailLine = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(selectedIds.ElementAt(0));
                ElementId groupId = mainDetailLine.GroupId;

                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupId);

                GalririoItem galririoItem = GroupClass.GetDataGalririoItem(group);

                // As with feathers, the shorter pick list sets how many cables are drawn.
                int counter = connectorsInput.Count < connectorsOutput.Count ? connectorsInput.Count : connectorsOutput.Count;

                List<string> allCablesNamesFromDraftingViews = new List<string>();
                List<string> duplicates = new List<string>();
                if (CheckDuplicatesCablesCheckBox.IsChecked == true)
                {
                    List<ViewDrafting> docDraftingViews = new List<ViewDrafting>();
                    if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                    {
                        if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting vDrafting) docDraftingViews.Add(vDrafting);
                    }
                    else
                    {
                        docDraftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                    }

                    foreach (var dView in docDraftingViews)
                    {
                        var galririoCables = Additional.GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, dView);
                        allCablesNamesFromDraftingViews.AddRange(galririoCables.Select(x => x.CableNumber).ToList());
                    }
                }

                for (int i = 0; i < counter; i++)
                {
                    string cableIndex = (Convert.ToInt32(FeathArrStartNumber_TextBox.Text) + i).ToString("D2");
                    string cableNumber = string.Format(
                                    "{0}{1}{2}",
                                    FeathArrFirstPart_TextBox.Text,
                                    cableIndex,
                                    FeathArrSuffix_TextBox.Text);
                    if (allCablesNamesFromDraftingViews.Contains(cableNumber))
                    {
                        duplicates.Add(cableNumber);
                        continue;
                    }

                    Connectors.GalririoPoint input = connectorsInput.ElementAt(i);
                    Connectors.GalririoPoint output = connectorsOutput.ElementAt(i);

                    // One arrow is drawn at the input point marked "IN" and one at the output
                    // point marked "OUT", both carrying the cable number.
                    var arr1 = new Geometry.Arrow(_uiapp, input, false, input.CI, output.CI, "IN", cableNumber);
                    var arr2 = new Geometry.Arrow(_uiapp, output, false, input.CI, output.CI, "OUT", cableNumber);

                    var cable = new Additional.GalririoCable(cableNumber, output.CI, input.CI);

                    bool isStart = false;
                    bool isEnd = false;
                    // The flags are taken from the connector indexes in the same way as in the
                    // feather action.
                    if (output.Index == 1) isEnd = true;
                    if (input.Index == 0) isStart = true;
                    var labelStart = new CreateLabelText(_uiapp.ActiveUIDocument, cable, cableNumber, isEnd, output.Point, "Start");
                    var labelEnd = new CreateLabelText(_uiapp.ActiveUIDocument, cable, cableNumber, isStart, input.Point, "End");
                }
                if (duplicates.Count > 0)
                {
                    MessageBox.Show(string.Format("Cables {0} already exist", string.Join(", ", duplicates)));
                }
                Connectors.RemoveSelection(selectedIds, _uiapp);
            }
            catch (Exceptions.BlockConfiguratorAppliedException)
            {
                TaskDialog.Show("Information", "This operation cannot be continued because the device has been modified by the Block Configurator. Restore text elements and try again.");
            }
            catch (Exception ex)
            {
                TaskDialog.Show("Information", ex.Message);
            }

            ShowDialog();
        }

        private void FeathArrStartNumber_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // This filters typing only in the start number box that both the feather and arrow
            // actions parse. An empty box still makes Convert.ToInt32 throw there, and the message
            // is shown.
            e.Handled = !IsTextAllowed(e.Text);
        }
    }
}
