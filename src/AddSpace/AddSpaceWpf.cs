/*
 * Edits a device's input and output connector lists and redraws the device in Revit. The INs and
 * OUTs strings are drawn on the central canvas. Each list entry gets a row of buttons in the left
 * or right column, plus one extra row past the end. The button controls edit the shared lists,
 * build a new joined string and call RefreshBlock. RefreshBlock writes that string back to the
 * device and redraws the block and one column. OK draws the device into the Revit document at the
 * old group's position, deletes the old group, keeps the returned group and then reopens the
 * window modally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.CodeDom;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using TelneBex;
using TelneBex.Additional;
using TelneBex.Revit;
using Group = Autodesk.Revit.DB.Group;
using Connector = TelneBex.Additional.Connector;

namespace AddSpace
{
    /// <summary>
    /// Interaction logic for AddSpaceWpf.xaml
    /// </summary>
    public partial class AddSpaceWpf : Window
    {
        private string _leftConnector;
        private string _rightConnector;

        /// <summary>
        /// Starts empty. It is handed to every CanvasDrawAddSpace call, and outside the "Full"
        /// filter it decides which layers GetConnectors keeps.
        /// </summary>
        List<string> _typeOfSignal = new List<string>();
        private Device _dv = new Device();
        List<string> _lsc = new List<string>();
        List<string> _rsc = new List<string>();
        private static int height;
        static double length = 16;
        /// <summary>
        /// Each match is one connector entry: a layer up to the colon, a digit quantity after it,
        /// text after the underscore up to "(", then text up to an optional backslash.
        /// </summary>
        private Regex _connectorsRegex = new Regex(@"((.[^:]+)(:)(\d+)(_)((^$)|([^(]*))?([(])([^\\]+)?([\\])?)");
        double _formConstant = 0;
        List<string> _hos = new List<string>();
        List<string> _sos = new List<string>();
        private Group _gr;
        private UIApplication _uiapp;
        private const double _inchToMm = 25.4;
        /// <summary>
        /// Revit lengths are in feet; this factor (304.8) turns the chosen origin into millimetres
        /// before it goes to DrawDevice.
        /// </summary>
        private const double _footToMm = 304.79999999999995;

        public AddSpaceWpf(Device dv, List<string> lsc, List<string> rsc, List<string> hos, List<string> sos, string data2, Group group, UIApplication uiapp)
        {
            _dv = dv;

            _leftConnector = _dv.INs;
            _rightConnector = _dv.OUTs;
            // The lists are kept by reference, not copied, so the button controls edit these same
            // instances, and the caller's lists change with them.
            _lsc = lsc;
            _rsc = rsc;
            _uiapp = uiapp;
            _gr = group;

            _hos = hos;
            _sos = sos;

            this.InitializeComponent();

            CanvasClass.CanvasDrawAddSpace(_dv, BlockCanvas_AddSpace, _typeOfSignal);

            // LEFT SIDE

            for (int i = 0; i <= _lsc.Count(); i++)
            {
                // The loop runs up to Count inclusive, so there is one more row than entries; the
                // row at index Count has no entry and only allows adding. Rows sit 15 units apart
                // in list order, so a row's index in Children is the list index it edits.
                UC_AddS_BTN ucBtn = new UC_AddS_BTN(_dv, _lsc, i, _rsc);

                BlockCanvas_AddSpace_Left.Children.Add(ucBtn);
                System.Windows.Controls.Canvas.SetTop(ucBtn, (i * 15));
            }

            ///RIGHT SIDE

            for (int i = 0; i <= _rsc.Count(); i++)
            {
                UcAddsBtnRight ucBtnRight = new UcAddsBtnRight(_dv, _rsc, i, _lsc);

                BlockCanvasAddSpaceRight.Children.Add(ucBtnRight);
                System.Windows.Controls.Canvas.SetTop(ucBtnRight, (i * 15));
            }
        }

        /// <summary>
        /// "IN" as side writes connectors to INs, any other value writes OUTs. Only that side's
        /// button column is rebuilt, but the row count comes from ls, while the buttons are built
        /// over _lsc or _rsc, so ls is expected to be that same list.
        /// </summary>
        public void RefreshBlock(string connectors, List<string> ls, string side)
        {
            if (side == "IN")
            {
                _dv.INs = connectors;
            }
            else
            {
                _dv.OUTs = connectors;
            }

            CanvasClass.CanvasDrawAddSpace(_dv, BlockCanvas_AddSpace, _typeOfSignal);

            if (side == "IN")
            {
                // Clearing also removes the control whose click led here; fresh rows are built for
                // the current list contents.
                BlockCanvas_AddSpace_Left.Children.Clear();

                for (int i = 0; i <= ls.Count(); i++)
                {
                    UC_AddS_BTN ucBtn = new UC_AddS_BTN(_dv, _lsc, i, _rsc);

                    BlockCanvas_AddSpace_Left.Children.Add(ucBtn);
                    System.Windows.Controls.Canvas.SetTop(ucBtn, (i * 15));
                }
            }
            else
            {
                BlockCanvasAddSpaceRight.Children.Clear();

                for (int i = 0; i <= ls.Count(); i++)
                {
                    UcAddsBtnRight ucBtnRight = new UcAddsBtnRight(_dv, _rsc, i, _lsc);

                    BlockCanvasAddSpaceRight.Children.Add(ucBtnRight);
                    System.Windows.Controls.Canvas.SetTop(ucBtnRight, (i * 15));
                }
            }

        }

        private List<Connector> GetConnectors(string connectors, string filterType)
        {
            var result = new List<Connector>();
            if (_connectorsRegex.IsMatch(connectors))
            {
                MatchCollection matches = _connectorsRegex.Matches(connectors);
                foreach (Match value in matches)
                {

                    // Each match is run through the regex again to read its groups. For
                    // "AudioA:1_SPACE(SPACE\\", group 2 is "AudioA", group 4 is "1", group 6 is
                    // "SPACE" and group 10 is "SPACE".
                    var item = _connectorsRegex.Match(value.Value);
                    var connector = new Connector();
                    connector.Layer = item.Groups[2].Value;
                    connector.Quantity = item.Groups[4].Value;
                    connector.ConnectorInfo = item.Groups[6].Value;
                    connector.Description = item.Groups[10].Value;

                    // "Full" keeps every connector; any other filter keeps only connectors whose
                    // layer is in _typeOfSignal.
                    if (filterType == "Full")
                    {
                        result.Add(connector);
                    }
                    else
                    {
                        if (_typeOfSignal.Contains(connector.Layer))
                            result.Add(connector);
                    }
                }
            }

            return result;
        }

        private void BlockHeight(List<Connector> listIns, List<Connector> listOuts)
        {
            // Quantities come from the \d+ group, so they parse as integers unless a value is too
            // large for int.
            var connectorIn = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            var connectorOut = listOuts.Sum(x => Convert.ToInt32(x.Quantity));
            // The larger side sets the height at 4 per connector plus 8. Example: ins with
            // quantities 3 and 2 total 5, outs total 4, so height = 5 * 4 + 8 = 28.
            height = (connectorIn < connectorOut ? connectorOut * 4 + 8 : connectorIn * 4 + 8);
        }

        private void AddSpaceRotate_Click(object sender, RoutedEventArgs e)
        {

            // Swaps the device strings first, so the redraw below shows inputs and outputs
            // exchanged.
            string tempString = _dv.INs;

            _dv.INs = _dv.OUTs;
            _dv.OUTs = tempString;


            // Only the references are swapped, so the rebuilt rows and later edits work on the
            // exchanged lists.
            List<string> tempList = _lsc;
            List<string> tempList2 = _rsc;
            _lsc = tempList2;
            _rsc = tempList;


            CanvasClass.CanvasDrawAddSpace(_dv, BlockCanvas_AddSpace, _typeOfSignal);

            BlockCanvas_AddSpace_Left.Children.Clear();

            for (int i = 0; i <= _lsc.Count(); i++)
            {
                UC_AddS_BTN ucBtn = new UC_AddS_BTN(_dv, _lsc, i, _rsc);

                BlockCanvas_AddSpace_Left.Children.Add(ucBtn);
                System.Windows.Controls.Canvas.SetTop(ucBtn, (i * 15));
            }


            ///RIGHT SIDE

            BlockCanvasAddSpaceRight.Children.Clear();

            for (int i = 0; i <= _rsc.Count(); i++)
            {
                UcAddsBtnRight ucBtnRight = new UcAddsBtnRight(_dv, _rsc, i, _lsc);

                BlockCanvasAddSpaceRight.Children.Add(ucBtnRight);
                System.Windows.Controls.Canvas.SetTop(ucBtnRight, (i * 15));
            }
        }

        private void AddSpaceClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }


        private double MmToInches(double value)
        {
            // Example: 254 mm / 25.4 = 10 inches.
            return value / _inchToMm;
        }

        private void AddSpaceOK_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden while the document is changed and shown modally again at the
            // end, including after an error.
            Hide();

            try
            {
                // The group's bounding-box minimum corner is the default origin for the redraw.
                BoundingBoxXYZ bb = _gr.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                double minXRoom = bb.Min.X;
                double minYRoom = bb.Min.Y;
                double maxXRoom = bb.Max.X;
                double maxYRoom = bb.Max.Y;

                GalririoItem dataTempItem = GroupClass.GetDataGalririoItem(_gr);

                IList<ElementId> idElements = _gr.GetMemberIds();
                int counter = 0;
                // Looks for a detail line among the group's members to use as a more exact origin;
                // the first match ends the search.
                foreach (ElementId id in idElements)
                {
                    try
                    {
                        DetailLine line = _uiapp.ActiveUIDocument.Document.GetElement(id) as DetailLine;
                        // Members that are not detail lines are skipped, and a failure on one
                        // member is swallowed so the scan goes on.
                        if (line == null) continue;

                        counter++;
                        BoundingBoxXYZ detbb = line.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                        double minXDet = detbb.Min.X;
                        double maxXDet = detbb.Max.X;
                        double minYDet = detbb.Min.Y;
                        double maxYDet = detbb.Max.Y;
                        // A line whose X extent rounds to zero at 5 decimals is vertical. Its X
                        // and its top Y become the origin, so the redraw starts at the top of that
                        // line.
                        if (Math.Round(maxXDet,5) == Math.Round(minXDet,5))
                        {
                            minXRoom = minXDet;
                            minYRoom = maxYDet;
                            break;
                        }
                        
                    }
                    catch (Exception)
                    { }
                }
                // The origin goes to DrawDevice in millimetres, converted from feet.
                var drawDevice = new DrawDevice(_dv, _uiapp.ActiveUIDocument, new List<string>(), true, _hos, _sos, _footToMm * minXRoom, _footToMm * minYRoom);

                using (Transaction tr = new Transaction(_uiapp.ActiveUIDocument.Document, "DrawLine"))
                {
                    tr.Start();
                    // The old group is deleted in its own committed transaction once DrawDevice has
                    // drawn the replacement, so a failed redraw leaves it in place.
                    _uiapp.ActiveUIDocument.Document.Delete(_gr.Id);
                    tr.Commit();
                }
                
                // The new group replaces the field, so a later OK measures and deletes the new
                // group, not the deleted one.
                _gr = drawDevice.ReturnGroup();
            }
            catch (Exception err)
            {
                // Any failure in measuring, drawing or deleting is shown in a dialog, and the
                // window still reopens below.
                TaskDialog.Show("Information", err.Message);
            }

            ShowDialog();
            
        }
    }
}
