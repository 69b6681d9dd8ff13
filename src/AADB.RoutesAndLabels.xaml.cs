/*
 * Event handlers for the AADB window that let the user pick connectors and route lines in Revit,
 * then draw detail lines along the route or place cable labels between connector pairs. Each
 * pick-driven handler hides the window, runs Revit selection prompts, makes its model changes
 * inside a transaction, clears the connector highlighting with Connectors.RemoveSelection and
 * reopens the window modally. For routing, GetXYZ follows joined detail lines into an ordered
 * point list, DistinctList thins it, and each input/output pair gets a copy of that path bent to
 * the connectors' Y values. For labels, cable numbers are built from the prefix, start-number and
 * suffix text boxes and can be checked against cables already on drafting views.
 * GetFirstAvailableButton_Click proposes the next start number, and the remaining handlers save a
 * setting, open a link, show element ids or load an Excel file.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;
using TelneBex.Additional;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using TelneBex.Revit;
using Autodesk.Revit.ApplicationServices;
using System.Windows;
using Autodesk.Revit.Exceptions;
using System.Windows.Shapes;
using TelneBex.Exceptions;
using static TelneBex.Additional.Connectors;
using TelneBex.Properties;
using System.IO;
using Microsoft.Win32;

namespace TelneBex
{
    /// <summary>
    /// Логика взаимодействия для AADB.xaml
    /// </summary>
    public partial class AADB : Window
    {
        private void LinesAlongRouteBTN_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden so the user can click in the Revit view; ShowDialog at the end
            // brings it back as a modal dialog.
            Hide();
            // Connectors.Select adds the ids of highlighted elements here, so RemoveSelection can
            // clear that highlighting after success, cancel or error.
            List<ElementId> containerIds = new List<ElementId>();
            try
            {

                SelectionFilterConnectors selectionFilterConnectors = new SelectionFilterConnectors();

                Color inputColor = new Color(0, 255, 40);
                Color outputColor = new Color(255, 20, 255);

                // Outputs are picked before inputs, each set highlighted in its own colour so the
                // user can tell them apart while picking.
                List<GalririoPoint> outputPoints = Connectors.Select(selectionFilterConnectors, _uiapp, containerIds, "Select output connectors", outputColor, true);
                List<GalririoPoint> inputPoints = Connectors.Select(selectionFilterConnectors, _uiapp, containerIds, "Select input connectors", inputColor, true);

                //Запрос выбора основной линии трассы и перевод всех её чанков в List XYZ
                SelectionMainRouteLine selectionFilterMainRouteLine = new SelectionMainRouteLine();
                Reference reference = _uiapp.ActiveUIDocument.Selection.PickObject(
                    ObjectType.Element,
                    selectionFilterMainRouteLine,
                    "Select the main route line");
                DetailLine element = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                // The picked line is only a starting point; GetXYZ extends it through joined
                // detail lines into one ordered polyline of points.
                List<XYZ> mainPointsList = GetXYZ(element);
                mainPointsList = DistinctList(mainPointsList);
                // Both lists are sorted from top to bottom by Y, so the i-th highest input is
                // paired with the i-th highest output.
                inputPoints = inputPoints.OrderByDescending(x => x.Point.Y).ToList();
                outputPoints = outputPoints.OrderByDescending(x => x.Point.Y).ToList();
                CurveArray curveArray = new CurveArray();

                // All segments for all pairs are created in one transaction, so an exception
                // before Commit leaves the model without any of them.
                using (Transaction trans = new Transaction(_uiapp.ActiveUIDocument.Document, "DrawLines"))
                {
                    trans.Start();

                    // Only as many pairs as the shorter list are drawn; any extra connectors on
                    // the longer side are ignored.
                    int minCount = inputPoints.Count < outputPoints.Count ? inputPoints.Count : outputPoints.Count;
                    for (int i = 0; i < minCount; i++)
                    {
                        GalririoPoint input = inputPoints.ElementAt(i);
                        GalririoPoint output = outputPoints.ElementAt(i);
                        // A pair is skipped when either connector sits at the same X and Y as the
                        // first route point, compared exactly and ignoring Z.
                        if ((input.Point.X != mainPointsList.ElementAt(0).X || input.Point.Y != mainPointsList.ElementAt(0).Y) && (output.Point.X != mainPointsList.ElementAt(0).X || output.Point.Y != mainPointsList.ElementAt(0).Y))
                        {
                            List<XYZ> localPointsList = mainPointsList;

                            // The route is reversed when the input is at least as far from its
                            // first point as from its last, so the path starts at the end nearest
                            // the input.
                            if (input.Point.DistanceTo(mainPointsList.ElementAt(0)) >= input.Point.DistanceTo(mainPointsList.ElementAt(mainPointsList.Count - 1)))
                            {
                                localPointsList.Reverse();
                            }

                            List<XYZ> galririoPoints = new List<XYZ>();

                            // The first two points keep the route's X but take the input's Y, and
                            // the last two take the output's Y, giving horizontal runs at each
                            // connector height. Example: route (0,5),(2,5),(2,1),(4,1) with input
                            // Y 10 and output Y 3 gives (0,10),(2,10),(2,3),(4,3). With three
                            // points the middle one matches jj == 1 first and takes the input's Y.
                            for (int jj = 0; jj < localPointsList.Count; jj++)
                            {
                                if (jj == 0)
                                {
                                    galririoPoints.Add(new XYZ(localPointsList.ElementAt(jj).X, inputPoints.ElementAt(i).Point.Y, 0));
                                }
                                else if (jj == 1)
                                {
                                    galririoPoints.Add(new XYZ(localPointsList.ElementAt(jj).X, inputPoints.ElementAt(i).Point.Y, 0)
                                    );
                                }
                                else if (jj == localPointsList.Count - 2)
                                {
                                    galririoPoints.Add(new XYZ(localPointsList.ElementAt(jj).X, outputPoints.ElementAt(i).Point.Y, 0));
                                }
                                else if (jj == localPointsList.Count - 1)
                                {
                                    galririoPoints.Add(new XYZ(localPointsList.ElementAt(jj).X, outputPoints.ElementAt(i).Point.Y, 0));
                                }
                                else
                                {
                                    // Interior points are copied unchanged, Z included, while the
                                    // adjusted end points are placed at Z 0.
                                    galririoPoints.Add(localPointsList.ElementAt(jj));
                                }
                            }

                            Guid guid = Guid.NewGuid();
                            // Each consecutive pair of points becomes one detail line.
                            for (int ii = 0; ii < galririoPoints.Count; ii++)
                            {
                                try
                                {
                                    XYZ point1 = galririoPoints.ElementAt(ii);
                                    XYZ point2 = galririoPoints.ElementAt(ii + 1);

                                    // A failure on one segment, such as two points too close for
                                    // Line.CreateBound, is caught below so the remaining segments
                                    // are still attempted.
                                    ElementId lineId = CreateLine(_uiapp.ActiveUIDocument.Document, point1, point2, _uiapp.ActiveUIDocument.Document.ActiveView);

                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Pressing Escape during any pick lands here, so cancelling is quiet apart from
                // clearing the highlighting.
                Additional.Connectors.RemoveSelection(containerIds, _uiapp);
            }
            catch (BlockConfiguratorAppliedException)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Information", "This operation cannot be continued because the device has been modified by the Block Configurator. Restore text elements and try again.");
            }
            catch (Exception ex)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Information", ex.Message);
            }

            Additional.Connectors.RemoveSelection(containerIds, _uiapp);
            ShowDialog();
        }
        /// <summary>
        /// Creates a straight detail curve in the given view and returns its id; it needs an open
        /// transaction and a view that accepts detail lines.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ start, XYZ end, View view)
        {
            Autodesk.Revit.DB.Line line = Autodesk.Revit.DB.Line.CreateBound(start, end);
            DetailCurve geometryLine = doc.Create.NewDetailCurve(view, line);
            return geometryLine.Id;
        }

        /// <summary>
        /// Keeps the first occurrence of each X/Y position and drops later points at the same
        /// position, compared exactly and regardless of Z, so order is preserved. Example:
        /// (0,0,0),(1,0,0),(0,0,5) gives (0,0,0),(1,0,0).
        /// </summary>
        private List<XYZ> DistinctList(List<XYZ> ls)
        {
            List<XYZ> filteredList = new List<XYZ>();
            foreach (XYZ point in ls)
            {
                var samePoints = filteredList.Where(x => x.X == point.X && x.Y == point.Y).ToList();

                if (samePoints.Count == 0)
                {
                    filteredList.Add(point);
                }
            }
            return filteredList;
        }
        /// <summary>
        /// Builds the route's points in order from the far start of a chain of joined detail lines
        /// to its far end.
        /// </summary>
        private List<XYZ> GetXYZ(DetailLine dl)
        {
            List<XYZ> ls = new List<XYZ>();
            ls.Add(dl.GeometryCurve.GetEndPoint(0));
            // Walks backward from end 0, prepending each adjoining ungrouped detail line's start
            // point; the loop stops when no such neighbour is found. A neighbour is followed only
            // where its end 1 meets this end 0, and only once, so a line drawn the other way or a
            // closed loop of lines ends the walk.
            List<ElementId> passed = new List<ElementId> { dl.Id };
            // GetAdjoinedCurveElements(0) lists the curve elements joined at end 0; this walk adds
            // points at the front of the list.
            while (dl.GetAdjoinedCurveElements(0) != null)
            {
                ISet<ElementId> adjoinedStart0 = dl.GetAdjoinedCurveElements(0);
                bool stepped = false;
                foreach (ElementId c in adjoinedStart0)
                {
                    Element el = _uiapp.ActiveUIDocument.Document.GetElement(c);

                    if (el is DetailLine)
                    {
                        DetailLine detailLine = (DetailLine)el;
                        // An IntegerValue of -1 is an invalid element id, so only lines outside
                        // any group are followed.
                        if (detailLine.GroupId.IntegerValue == -1 && !passed.Contains(detailLine.Id) &&
                            detailLine.GeometryCurve.GetEndPoint(1).IsAlmostEqualTo(dl.GeometryCurve.GetEndPoint(0)))
                        {
                            ls.Insert(0, detailLine.GeometryCurve.GetEndPoint(0));
                            stepped = true;
                            dl = detailLine;
                            passed.Add(dl.Id);
                        }
                    }
                }
                if (stepped == false)
                {
                    break;
                }
            }
            // dl is now the line where the backward walk stopped, and the forward walk along end 1
            // continues from it.
            ls.Add(dl.GeometryCurve.GetEndPoint(1));
            // The visited set is restarted for the walk in the other direction.
            passed = new List<ElementId> { dl.Id };
            while (dl.GetAdjoinedCurveElements(1) != null)
            {
                ISet<ElementId> adjoinedEnd1 = dl.GetAdjoinedCurveElements(1);
                bool stepped = false;
                foreach (ElementId c in adjoinedEnd1)
                {
                    Element el = _uiapp.ActiveUIDocument.Document.GetElement(c);
                    if (el is DetailLine)
                    {
                        DetailLine detailLine = (DetailLine)el;
                        if (detailLine.GroupId.IntegerValue == -1 && !passed.Contains(detailLine.Id) &&
                            detailLine.GeometryCurve.GetEndPoint(0).IsAlmostEqualTo(dl.GeometryCurve.GetEndPoint(1)))
                        {
                            // Forward steps append each neighbour's end 1, so points stay ordered
                            // along the route.
                            ls.Add(detailLine.GeometryCurve.GetEndPoint(1));
                            stepped = true;
                            dl = detailLine;
                            passed.Add(dl.Id);
                        }
                    }
                }
                if (stepped == false)
                {
                    break;
                }
            }
            // Repeated points collected by the two walks are removed by Distinct before the list
            // is returned.
            return ls.Distinct().ToList();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            try
            {
                SelectionMainRouteLine selectionFilterMainRouteLine = new SelectionMainRouteLine();
                Reference reference = _uiapp.ActiveUIDocument.Selection.PickObject(
                    ObjectType.Element,
                    selectionFilterMainRouteLine,
                    "Select the main route line");
                DetailLine element = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                // The transaction is started and committed around building a PolyLine from the
                // picked line's ends raised by 1 in Y plus two fixed points.
                using (Transaction trans = new Transaction(_uiapp.ActiveUIDocument.Document, "DrawLines"))
                {
                    trans.Start();
                    Polyline p = new Polyline();
                    List<XYZ> points = new List<XYZ>();
                    points.Add(new XYZ(element.GeometryCurve.GetEndPoint(0).X, element.GeometryCurve.GetEndPoint(0).Y + 1, 0));
                    points.Add(new XYZ(element.GeometryCurve.GetEndPoint(1).X, element.GeometryCurve.GetEndPoint(1).Y + 1, 0));
                    points.Add(new XYZ(2, 2, 2));
                    points.Add(new XYZ(3, 3, 3));
                    PolyLine polyline = PolyLine.Create(points);

                
                    trans.Commit();
                }
                Curve c = element.GeometryCurve;
                IList<XYZ> ss = c.Tessellate();
                // Shows the picked route line's element id.
                MessageBox.Show(element.Id.ToString());
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            { }
            catch (Exception err)
            {
                TaskDialog.Show("Information", err.Message);
            }
            ShowDialog();
        }
        /// <summary>
        /// Creates a Start label at each output connector and an End label at its paired input
        /// connector, numbering cables from the text boxes.
        /// </summary>
        private void AddLabelsBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            List<ElementId> containerIds = new List<ElementId>();
            try
            {
                SelectionFilterConnectors selectionFilterConnectors = new SelectionFilterConnectors();

                Color inputColor = new Color(0, 255, 40);
                Color outputColor = new Color(255, 20, 255);

                List<GalririoPoint> outputPoints = Connectors.Select(selectionFilterConnectors, _uiapp, containerIds, "Select output connectors", outputColor, true);
                List<GalririoPoint> inputPoints = Connectors.Select(selectionFilterConnectors, _uiapp, containerIds, "Select input connectors", inputColor, true);
                // The first highlighted id is treated as a detail line whose group supplies the
                // stored item data, so the first connector picked must belong to a group.
                DetailLine detailLine = (DetailLine)_uiapp.ActiveUIDocument.Document.GetElement(containerIds.ElementAt(0));
                ElementId groupId = detailLine.GroupId;
                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupId);
                GalririoItem galririoItem = GroupClass.GetDataGalririoItem(group);
                // As in the line drawing, only as many pairs as the shorter list are labelled.
                int minCount = inputPoints.Count < outputPoints.Count ? inputPoints.Count : outputPoints.Count;

                List<string> notCreatedCables = new List<string>();
                List<string> existsGalririoCableNumbers = new List<string>();
                // The duplicate check gathers every existing cable number first, so each new
                // number is then tested with a list lookup.
                if (CheckDuplicatesCablesCheckBox.IsChecked == true)
                {
                    List<ViewDrafting> viewsDrafting = new List<ViewDrafting>();
                    // With this setting on, only the active view is searched, and if that view is
                    // not a drafting view nothing is searched and no duplicates are found.
                    if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                    {
                        ViewDrafting viewDrafting = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                        if (viewDrafting != null)
                        {
                            viewsDrafting.Add(viewDrafting);
                        }
                    }
                    else
                    {
                        viewsDrafting = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                    }
                    foreach (ViewDrafting viewDrafting in viewsDrafting)
                    {
                        ObservableCollection<GalririoCable> galririoCables = Additional.GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, viewDrafting);
                        existsGalririoCableNumbers.AddRange(galririoCables.Select(x => x.CableNumber).ToList());
                    }
                }
                for (int i = 0; i < minCount; i++)
                {
                    // The index is the start number plus the pair position, padded to two digits:
                    // start 7 gives 07, 08 and so on, while 100 stays 100. Text that is not an
                    // integer makes Convert.ToInt32 throw, which the general catch shows as a
                    // message.
                    string cableIndex = (Convert.ToInt32(FeathArrStartNumber_TextBox.Text) + i).ToString("D2");
                    // Example: prefix W-, index 07 and suffix A give W-07A.
                    string cableNumber = String.Format("{0}{1}{2}", FeathArrFirstPart_TextBox.Text, cableIndex, FeathArrSuffix_TextBox.Text);
                    // A duplicate is skipped but still uses up its index, so the next pair gets
                    // the following number.
                    if (existsGalririoCableNumbers.Contains(cableNumber))
                    {
                        notCreatedCables.Add(cableNumber);
                        continue;
                    }
                    GalririoPoint input = inputPoints.ElementAt(i);
                    GalririoPoint output = outputPoints.ElementAt(i);
                    GalririoCable galririoCable = new GalririoCable(cableNumber, output.CI, input.CI);

                    bool isStart = false;
                    bool isEnd = false;
                    // output.Index of 1 sets the flag passed to the Start label, and input.Index
                    // of 0 sets the flag passed to the End label.
                    if (output.Index == 1) isEnd = true;
                    if (input.Index == 0) isStart = true;

                    // The label objects are not kept; each one gets the cable, its number, a flag,
                    // the connector point and the text Start or End.
                    CreateLabelText labelStart = new CreateLabelText(_uiapp.ActiveUIDocument, galririoCable, cableNumber, isEnd, output.Point, "Start");
                    CreateLabelText labelEnd = new CreateLabelText(_uiapp.ActiveUIDocument, galririoCable, cableNumber, isStart, input.Point, "End");
                }
                if (notCreatedCables.Count > 0)
                {
                    // output a message indicating that some cables were not crated
                    MessageBox.Show(string.Format("Cables {0} already exist", string.Join(", ", notCreatedCables)));
                }

                Additional.Connectors.RemoveSelection(containerIds, _uiapp);
            }
            catch (BlockConfiguratorAppliedException)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Information", "This operation cannot be continued because the device has been modified by the Block Configurator. Restore text elements and try again.");
            }
            catch (Exception ex)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Information", ex.Message);
            }
            Additional.Connectors.RemoveSelection(containerIds, _uiapp);
            ShowDialog();
        }
        /// <summary>
        /// Finds the highest number among existing cables that have the current prefix and suffix
        /// and puts that number plus one in the start-number box.
        /// </summary>
        private void GetFirstAvailableButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string prefix = FeathArrFirstPart_TextBox.Text;
                string startNumberStr = FeathArrStartNumber_TextBox.Text;
                string suffix = FeathArrSuffix_TextBox.Text;
                List<ViewDrafting> viewsDrafting = new List<ViewDrafting>();
                // The same view scope as the duplicate check in AddLabelsBTN_Click is used, so
                // both see the same set of cables.
                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                {
                    ViewDrafting viewDrafting = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                    if (viewDrafting != null)
                    {
                        viewsDrafting.Add(viewDrafting);
                    }
                }
                else
                {
                    viewsDrafting = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                }
                List<string> existsGalririoCableNumbers = new List<string>();
                foreach (ViewDrafting viewDrafting in viewsDrafting)
                {
                    ObservableCollection<GalririoCable> galririoCables = Additional.GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, viewDrafting);
                    existsGalririoCableNumbers.AddRange(galririoCables.Select(x => x.CableNumber).ToList());
                }
                // The part between prefix and suffix must parse as an integer to count; with no
                // match the default of 0 yields 1. Example: W-07A, W-12A, X-03A and W-abA with
                // prefix W- and suffix A give 7 and 12, so the box shows 13.
                int maxAvailableNumber = existsGalririoCableNumbers
                .Where(s => s.StartsWith(prefix) && s.EndsWith(suffix))
                .Select(s => s.Substring(prefix.Length, s.Length - prefix.Length - suffix.Length))
                .Where(m => int.TryParse(m, out _))
                .Select(m => int.Parse(m))
                .DefaultIfEmpty(0)
                .Max();
                // The result is written without zero padding; AddLabelsBTN_Click adds the padding
                // when it builds the numbers.
                FeathArrStartNumber_TextBox.Text = (maxAvailableNumber + 1).ToString();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }


        }
        /// <summary>
        /// Reports the id of any picked element; the window is not hidden first, and cancelling the
        /// pick is ignored.
        /// </summary>
        private void ShowElementIdBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Reference selectedElement = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select the device to insert");
                MessageBox.Show(string.Format("ReferenceId={0}", selectedElement.ElementId));
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            { }
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // Process.Start with the link's absolute URI lets the shell open it with the default
            // handler.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
        }

        private void CheckDuplicatesCablesCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void CheckDuplicatesCablesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is saved to user settings straight away, so it persists between
            // sessions.
            Properties.Settings.Default.CheckTheDuplicatedCabels = CheckDuplicatesCablesCheckBox.IsChecked.Value;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Lets the user pick an .xlsx file, keeps its path in _excelFile and reloads the Excel
        /// view model for the active document and view; cancelling the dialog changes nothing.
        /// </summary>
        private void ExternalSourcesExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.DefaultExt = ".xlsx";
                dlg.Filter = "Excel documents (.xlsx)|*.xlsx";

                bool? result = dlg.ShowDialog();
                string inputFile = "";
                if (result == true)
                {
                    // Open document 
                    inputFile = dlg.FileName;
                    _excelFile = inputFile;
                    this._excelItemViewModel.ExcelItemUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, inputFile);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }
    }
}
