/*
 * Creates a chassis frame for a device after confirming that no chassis group with the same
 * Sysname exists in the drafting views being searched. The device's manufacturer and model are
 * used to look up its size and power in the SQLite table. The three sizes are parsed, divided by
 * 10, converted from millimetres to feet, and handed to DrawChassis together with the slot layout
 * and item data. A duplicate name or a failed lookup ends with a message box, and nothing is
 * drawn.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Windows;
using System.Windows.Forms;
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.SQLite;
using Group = Autodesk.Revit.DB.Group;
using Point = Autodesk.Revit.DB.Point;

namespace TelneBex
{
    public class DrawFrame
    {
        double _width;
        double _height;
        double _depth;

        string _ip;
        string _power;
        string _location;

        private double _rx;
        private double _ry;
        private double _rz;

        /// <summary>
        /// Neither option list is filled anywhere in this class, so both reach DrawChassis empty.
        /// </summary>
        readonly List<string> _hard_options = new List<string>();
        readonly List<string> _options = new List<string>();

        private string _fullModel;
        private string _selectedSYSNAME;
        private string _selectedMODEL;


        private readonly UIApplication _uiapp;

        /// <summary>
        /// 25.4 × 12 gives 304.8 millimetres per foot, the divisor used by MmToFoot.
        /// </summary>
        private const double _inchToMm = 25.4;
        private const double _footToMm = _inchToMm * 12;


        public DrawFrame(int slots, int rows, string slot_arrangement, Additional.Device dv, UIApplication uiapp, GalririoItem avi)
        {
            _uiapp = uiapp;
            bool RNs1;
            // The duplicate check runs before any database access; a match only shows a warning.
            FindExistedNames(avi.Sysname, out RNs1);
            if (RNs1)
            {
                System.Windows.MessageBox.Show("Frame " + avi.Sysname + " already exists. Please, choose another Sysname", "Attention!", System.Windows.MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                var vendor = dv.Manufacturer;
                var model = dv.Model;

                var size = new List<string>();

                try
                {
                    // The query concatenates the three columns with '?' so that a single scalar
                    // carries all sizes. Quotes are doubled so they stay inside the SQL literal,
                    // and upper() on both sides makes the match case-insensitive.
                    var s = SQLiteMethods.GetSizeSQLite(vendor, "SELECT Width || '?' || Height || '?' || Depth from Full_Table" +
                                                                              " WHERE upper(Manufacturer) =  '" + vendor.ToUpper().Replace("'", "''") + "'" +
                                                                              " AND upper(Model) = '" + model.ToUpper().Replace("'", "''") + "'");

                    size = s.Split('?').ToList();
                    // No earlier code assigns _power, so it is null on every construction and the
                    // power query always runs; the result is stored with a " W" suffix.
                    if (_power == null)
                    {
                        var pwr = SQLiteMethods.GetSizeSQLite(vendor,
                            "SELECT Power from Full_Table" +
                            " WHERE upper(Manufacturer) =  '" + vendor.ToUpper().Replace("'", "''") + "'" +
                            " AND upper(Model) = '" + model.ToUpper().Replace("'", "''") + "'");
                        _power = pwr.ToString() + " W";
                    }
                }
                catch (Exception e)
                {
                    var mes = e.Message;
                    // Any failure in either lookup, such as a missing row, ends the constructor
                    // here before any size is parsed or drawn.
                    System.Windows.MessageBox.Show("\nThe device doesn't exist in your database");
                    return;
                }

                // XmlConvert parses with the invariant format (a '.' decimal separator) whatever
                // the user's culture is; a result with fewer than three parts throws here, outside
                // the try.
                _width = System.Xml.XmlConvert.ToDouble(size[0]);
                _height = System.Xml.XmlConvert.ToDouble(size[1]);
                _depth = System.Xml.XmlConvert.ToDouble(size[2]);

                // Each size is divided by 10 and then by 304.8; for example, a width of 4826
                // becomes 482.6 and then about 1.583.
                DrawChassis DR = new DrawChassis(_uiapp.ActiveUIDocument, MmToFoot(_width / 10), MmToFoot(_height / 10),
                    MmToFoot(_depth / 10), _options, _hard_options, slots, rows, slot_arrangement, avi);
            }
        }


        private static double MmToFoot(double length)
        {
            return length / _footToMm;
        }
        /// <summary>
        /// RNs1 becomes true on the first chassis group whose Sysname matches.
        /// </summary>
        public void FindExistedNames(string sysname, out bool RNs1)
        {
            RNs1 = false;
            var list_of_drafting_view = new List<ViewDrafting>();
            var Sys_Names = new List<string>();
            var groups = new List<ElementId>();


            // With the setting on and an active view that is not a drafting view, no view is
            // searched and RNs1 stays false.
            if (Properties.Settings.Default.UseOnlyActiveDraftingView)
            {
                if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting view) list_of_drafting_view.Add(view);
            }
            else
            {
                list_of_drafting_view = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
            }


            foreach (var viewDrafting in list_of_drafting_view)
            {
                var gs = Additional.RalvazoItemsViewModel.GalririoItemsMethods.GetFrames(_uiapp.ActiveUIDocument.Document, viewDrafting);
                groups.AddRange(gs);
            }

            foreach (var e in groups)
            {
                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(e);
                GalririoItem avi = GroupClass.GetDataGalririoItem(group);

                if (avi.Type.Equals("Chassis"))
                {
                    // string.Equals is an ordinal, case-sensitive comparison, so names differing
                    // only in case are not treated as duplicates.
                    if (avi.Sysname.Equals(sysname))
                    {
                        RNs1 = true;
                        break;
                    }
                }
            }
        }
    }
}
