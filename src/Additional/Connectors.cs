/*
 * Lets the user pick connector detail lines by rectangle again and again, toggling a colored
 * highlight on each picked line in the active view, and returns what is still highlighted when the
 * user cancels. Both Select overloads run the same loop. Each picked line is resolved to its
 * group, and one of its endpoints is chosen against the group's bounding box and passed to
 * StaticGeometry.GetConnectorInfo. The line's override color is then toggled in its own
 * transaction. The first overload collects Connector objects; the second collects GalririoPoint
 * records holding the endpoint, its index and the connector info. The caller's listSelected tracks
 * highlighted line ids, so RemoveSelection can later paint them back to black.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelneBex.Customization;
using TelneBex.Exceptions;
using TelneBex.Geometry;
using TelneBex.Revit;
using System.Collections.Generic;
using View = Autodesk.Revit.DB.View;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;
namespace TelneBex.Additional
{
    //all connectors
    public static class Connectors
    {
        /// <summary>
        /// Selects connectors and sets highlighting on/off
        /// </summary>
        public static List<Connector> Select(SelectionFilterConnectors sf, UIApplication _uiapp,
            List<ElementId> listSelected, string text, Color color)
        {
            // Grows and shrinks as lines are toggled on and off, so at the end it holds only the
            // connectors picked for highlighting.
            List<Connector> connectors =new List<Connector>();
            // Each round is one rectangle pick. The loop ends only when Revit raises
            // OperationCanceledException, which happens when the user cancels the pick, for
            // example with Esc.
            while (true)
            {
                try
                {
                    IList<Element> eSelection =
                        _uiapp.ActiveUIDocument.Selection.PickElementsByRectangle(sf, text); 
                    foreach (var e in eSelection) 
                    {
                        // SelectionFilterConnectors admits only DetailLine elements, so the cast
                        // matches what the pick returns. The line must sit in a group, because the
                        // group is looked up by its GroupId.
                        var dl = (DetailLine)e; 
                        var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(dl.GroupId);
                        var isTextHidden = CheckIfTextIsHidden.IsTextHidden(group, _uiapp);
                        if (isTextHidden)
                        {
                            // Paints back to black every line highlighted so far through
                            // listSelected before the exception leaves this method.
                            RemoveSelection(listSelected, _uiapp);
                            throw new BlockConfiguratorAppliedException();
                        }
                        var item = GroupClass.GetDataGalririoItem(group); 
                        var bb = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView); 
                        // Endpoint 1 is the default. Example with Min (0,0) and Max (10,5), so lt
                        // is (0,5): if endpoint 0 is (1,5), it is 9 from Max and 1 from lt, and 9
                        // > 1 picks endpoint 0. If endpoint 0 is (9,5), 1 is not greater than 9,
                        // so endpoint 1 stays.
                        var nearPoint = 1; 
                        var lt = new XYZ(bb.Min.X, bb.Max.Y, 0); 
                        var rb = bb.Max; 
                        if (dl.GeometryCurve.GetEndPoint(0).DistanceTo(rb) 
                            > dl.GeometryCurve.GetEndPoint(0).DistanceTo(lt))
                        {
                            nearPoint = 0;
                        }
                        ConnectorInfo ci =  //get info from point
                            StaticGeometry.GetConnectorInfo(_uiapp.ActiveUIDocument.Document,
                                item, group, dl.GeometryCurve.GetEndPoint(nearPoint));
                        //Applying highlight
                        using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Highlight")) 
                        {
                            t.Start();
                            var fillColor = new Color(0x00, 0x00, 0x00); 
                            var overrides = new OverrideGraphicSettings(); 
                            var ogs = _uiapp.ActiveUIDocument.Document.ActiveView.
                                GetElementOverrides(dl.Id); 
                            // No valid projection line color override means the line is not
                            // highlighted yet, so it is switched on.
                            if (ogs == null || !ogs.ProjectionLineColor.IsValid) 
                            {
                                overrides.SetProjectionLineColor(color); 
                                listSelected.Add(dl.Id);
                                // The element id is stored so that a later pick of the same line
                                // can find and remove this connector.
                                connectors.Add( new Connector(ci){Id = e.Id});
                            }                   
                            else if (ogs.ProjectionLineColor.Red == color.Red && 
                                     ogs.ProjectionLineColor.Green == color.Green && 
                                     ogs.ProjectionLineColor.Blue == color.Blue) 
                            {
                                // Switching off paints the line black rather than clearing the
                                // override.
                                overrides.SetProjectionLineColor(fillColor); 
                                listSelected.Remove(dl.Id);
                                connectors.RemoveAll(x=>x.Id == dl.Id);
                            }
                            else 
                            {
                                overrides.SetProjectionLineColor(color); 
                                listSelected.Add(dl.Id);
                                connectors.Add( new Connector(ci){Id = e.Id});
                            }
                            // Writes settings that carry only the chosen projection line color,
                            // then commits, so each line's change is committed on its own.
                            _uiapp.ActiveUIDocument.Document.ActiveView.SetElementOverrides(dl.Id, overrides); 
                            t.Commit();
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Cancelling is the normal way to finish; the collected connectors are
                    // returned.
                    break;
                }
            }
            return connectors;
        }
        public static List<GalririoPoint> Select(SelectionFilterConnectors sf, UIApplication _uiapp,
            List<ElementId> listSelected, string text, Color color, bool xyz)
        {
            List<GalririoPoint> points = new List<GalririoPoint>();
            while (true)
            {
                try
                {
                    IList<Element> eSelection =
                        _uiapp.ActiveUIDocument.Selection.PickElementsByRectangle(sf, text);
                    foreach (var e in eSelection)
                    {
                        var dl = (DetailLine)e; 
                        var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(dl.GroupId);
                        var isTextHidden = CheckIfTextIsHidden.IsTextHidden(group, _uiapp);
                        if (isTextHidden)
                        {
                            RemoveSelection(listSelected, _uiapp);
                            throw new BlockConfiguratorAppliedException();
                        }
                        var item = GroupClass.GetDataGalririoItem(group); 
                        var bb = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView); 
                        var nearPoint = 1; 
                        var lt = new XYZ(bb.Min.X, bb.Max.Y, 0); 
                        var rb = bb.Max; 
                        if (dl.GeometryCurve.GetEndPoint(0).DistanceTo(rb)
                            > dl.GeometryCurve.GetEndPoint(0).DistanceTo(lt))
                        {
                            nearPoint = 0;
                        }
                        ConnectorInfo ci =  
                            StaticGeometry.GetConnectorInfo(_uiapp.ActiveUIDocument.Document,
                            item, group, dl.GeometryCurve.GetEndPoint(nearPoint));
                        // Becomes false only in the switch-off branch, and decides whether a new
                        // point is added below.
                        var highlighted = true;
                        using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Highlight"))
                        {
                            t.Start();
                            var fillColor = new Color(0x00, 0x00, 0x00);
                            var overrides = new OverrideGraphicSettings(); 
                            var ogs = _uiapp.ActiveUIDocument.Document.ActiveView.GetElementOverrides(dl.Id); 
                            if (ogs == null || !ogs.ProjectionLineColor.IsValid) 
                            {
                                overrides.SetProjectionLineColor(color); 
                            listSelected.Add(dl.Id);
                            }               
                            else if (ogs.ProjectionLineColor.Red == color.Red && 
                                     ogs.ProjectionLineColor.Green == color.Green &&
                                     ogs.ProjectionLineColor.Blue == color.Blue)
                            {
                                overrides.SetProjectionLineColor(fillColor); 
                                listSelected.Remove(dl.Id);
                                // Drops the point of this line, as the first overload drops its
                                // connector.
                                points.RemoveAll(x => x.Point.IsAlmostEqualTo(dl.GeometryCurve.GetEndPoint(nearPoint)));
                                highlighted = false;
                            }
                            else 
                            {
                                overrides.SetProjectionLineColor(color); 
                                listSelected.Add(dl.Id);
                            }
                            _uiapp.ActiveUIDocument.Document.ActiveView.SetElementOverrides(dl.Id, overrides); 
                            t.Commit();
                        }
                        // Appended only for a pick that highlights the line.
                        var galririoPoint = new GalririoPoint(); 
                        galririoPoint.Point = dl.GeometryCurve.GetEndPoint(nearPoint); 
                        // Records which endpoint of the line was used, 0 or 1, as chosen by the
                        // bounding-box test above.
                        galririoPoint.Index = nearPoint; 
                        galririoPoint.CI = ci; 
                        if (highlighted) points.Add(galririoPoint);
                    }
                }
                catch (OperationCanceledException)
                {
                    break;
                }
            }
            return points;
        }
        /// <summary>
        /// Resets the highlighting of the selected lines.
        /// </summary>
        public static void RemoveSelection(List<ElementId> listSelected, UIApplication _uiapp)
        {
            // All lines are reset inside a single transaction.
            using (Transaction t =
                new Transaction(_uiapp.ActiveUIDocument.Document, "Highlight"))
            {
                t.Start();
                // Every id is painted black, whatever its current color. The list is only read
                // here and is not cleared.
                foreach (var id in listSelected) 
                {
                    var fillColor = new Color(0x00, 0x00, 0x00); 
                    var oGSBlack = new OverrideGraphicSettings(); 
                    oGSBlack.SetProjectionLineColor(fillColor); 
                    _uiapp.ActiveUIDocument.Document.ActiveView.SetElementOverrides(id, oGSBlack);

                }
                t.Commit();
            }
        }
        /// <summary>
        /// Carries one picked connector endpoint: its position, which end of the detail line it is
        /// (0 or 1), and the info read at that point.
        /// </summary>
        public class GalririoPoint
        {
            public XYZ Point { get; set; }
            public int Index { get; set; }
            public ConnectorInfo CI { get; set; }

            public GalririoPoint()
            {

            }
            /// <summary>
            /// Builds a point on the Z = 0 plane. Index stays 0 and CI stays null until they are
            /// set.
            /// </summary>
            public GalririoPoint(double x, double y)
            {
                Point = new XYZ(x, y, 0);
            }
        }
    }
}
