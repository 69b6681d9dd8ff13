/*
 * Imports a schematic from an Excel workbook into the active Revit document by walking the rows
 * returned by Visio.GetVisioData twice. The first pass draws each row by its Type: cable points
 * are joined into polylines, option rows are attached to their device, and connector markers use
 * the two rows at their Counter. The second pass reads each row's Location and places it into a
 * rack unit or a chassis row and slot, with sizes and slot data from SQLite databases. Per-row
 * exceptions are collected in failedRows and shown together at the end, and lists of handled
 * Sysnames stop repeated drawing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TelneBex;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelneBex.Additional;
using static TelneBex.Additional.RalvazoItemsViewModel;
using static TelneBex.Additional.Connectors;
using TelneBex.Geometry;
using TelneBex.Revit;
using TelneBex.SQLite;
using Microsoft.Win32;
using ElementId = Autodesk.Revit.DB.ElementId;
using Group = Autodesk.Revit.DB.Group;
using UIApplication = Autodesk.Revit.UI.UIApplication;
using XYZ = Autodesk.Revit.DB.XYZ;
using TelneBex.Visio;
using Transaction = Autodesk.Revit.DB.Transaction;
using System.Xml;
using DataTable = System.Data.DataTable;

namespace TelneBex
{
    /// <summary>
    /// Логика взаимодействия для AADB.xaml
    /// </summary>
    public partial class AADB : Window
    {

        /// <summary>
        /// Every step below runs synchronously inside this click handler, in list order, so the
        /// rows are drawn one after another before the summary message appears.
        /// </summary>
        private void VisioExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog offers only .xlsx files; if it is cancelled, result is false or null,
                // and the handler ends without touching the document or showing any message.
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.DefaultExt = ".xlsx";
                fileDialog.Filter = "Excel documents (.xlsx)|*.xlsx";
                bool? result = fileDialog.ShowDialog();
                string filename = "";
                List<GalririoItemCoordinates> galririoItemCoordinates;
                if (result == true)
                {
                    filename = fileDialog.FileName;
                    // Counter values are later used as positions in this same list through
                    // ElementAt, so filtering or reordering the list would make those lookups pick
                    // the wrong rows.
                    galririoItemCoordinates = Visio.Visio.GetVisioData(filename);


                    List<string> drawnCables = new List<string>();
                    int counter = 0;

                    // Sysnames of Hexagon, Rectangle and Rounded markers that have already been
                    // drawn. The list is shared by those types, so a Sysname drawn as one kind
                    // also stops later rows of either kind that carry the same name.
                    List<string> featherNotes = new List<string>();
                    // Rows that failed in either pass, named in the closing message.
                    List<string> failedRows = new List<string>();

                    // Each row is checked against every Type test in turn rather than through an
                    // else-if chain; because the tests compare whole strings, a row can match only
                    // one branch. A continue inside a branch skips the remaining tests and the
                    // counter increment for that row.
                    foreach (GalririoItemCoordinates item in galririoItemCoordinates)
                    {
                        try
                        {
                            //Rack

                            if (item.Type == "Rack")
                            {
                                // Example: "Rack A, width 600, 42 units, depth 1000" gives Width
                                // 600 from group 4, Height 42 from group 6 and Depth 1000 from
                                // group 10, and group 11 stays unmatched. Group 11 captures any
                                // single character that follows the depth digits.
                                Regex regex = new Regex(@"(.+)(, )(width )(\d+)(, )(\d+)( units)(, )(depth )(\d+)(.)?");

                                Match match = regex.Match(item.Description);

                                Additional.Rack rackInfo = new Additional.Rack();
                                rackInfo.Rackname = item.Sysname;
                                rackInfo.Width = match.Groups[4].Value;
                                rackInfo.Height = match.Groups[6].Value;
                                // Any character after the depth, not only an inch mark, sends the
                                // depth through this branch, where it is multiplied by _inchToMm
                                // and stored as text.
                                if (match.Groups[11].Success)
                                {
                                    rackInfo.Depth = (SQLiteMethods.GetDouble(match.Groups[10].Value, 0) * _inchToMm).ToString();
                                }
                                else
                                {
                                    rackInfo.Depth = match.Groups[10].Value;
                                }
                                rackInfo.View = item.Model;

                                //DrawRacks
                                DrawRack drawRack = new DrawRack(rackInfo, _uiapp.ActiveUIDocument, item.Model, item);
                            }

                            //Chassis
                            if (item.Type == "Chassis")
                            {
                                // The chassis description must be exactly rows x slots with an
                                // optional |H or |V. For example, "2x8|H" gives 2 rows, 8 slots
                                // and direction "H", while "2x8" leaves the direction empty. Any
                                // other form draws nothing and raises no error.
                                Match matchChassis = Regex.Match(item.Description, @"^(?<rows>\d+)x(?<slots>\d+)(?:\|(?<direction>[HV]))?$");
                                if (matchChassis.Success)
                                {
                                    int numberOfRows = int.Parse(matchChassis.Groups["rows"].Value);
                                    int numberOfSlots = int.Parse(matchChassis.Groups["slots"].Value);
                                    string direction = matchChassis.Groups["direction"].Value;

                                    DrawChassis _drawChassis = new DrawChassis(
                                        _uiapp.ActiveUIDocument,
                                        numberOfSlots,
                                        numberOfRows, direction, item);
                                }
                            }

                            //Device
                            if (item.Type == "Device")
                            {

                                List<string> filters = item.Filters;


                                Additional.Device deviceInfo = new Additional.Device();
                                // A failed lookup in the manufacturer database is swallowed, so a
                                // device that is missing from it is still drawn from a fresh
                                // Device, filled only with the fields copied from the row below.
                                try
                                {
                                    deviceInfo = SQLiteMethods.GetDeviceInfo(item.Manufacturer, "Full_Table",
                                                   item.Manufacturer, item.Model);

                                }
                                catch (Exception)
                                {


                                }

                                // These assignments override whatever the database returned, so
                                // the row's Sysname, Location, Manufacturer, Model, description
                                // and IP always take precedence.
                                deviceInfo.Sysname = item.Sysname;
                                deviceInfo.Location = item.Location;
                                deviceInfo.Manufacturer = item.Manufacturer;
                                deviceInfo.Model = item.Model;
                                deviceInfo.Comment = item.Description;
                                deviceInfo.IP = item.IP;

                                // Both flags start as "No" and are not changed in this handler;
                                // what DrawDevice receives as options are the two lists collected
                                // below.
                                deviceInfo.HardOptions = "No";
                                List<string> hardOptions = new List<string>();

                                deviceInfo.SoftOptions = "No";
                                List<string> softOptions = new List<string>();

                                deviceInfo.Location = item.Location;
                                // Option rows are expected after their device. The scan starts at
                                // the position given by the device's Counter and collects Hard
                                // Option and Soft Option models until it reaches the next Device,
                                // Patch Panel, Termination Panel or Rack row. Other types, such as
                                // cables, are stepped over without ending the scan.
                                int i = Convert.ToInt32(item.Counter);
                                while (true)
                                {
                                    try
                                    {
                                        GalririoItemCoordinates item2 = galririoItemCoordinates.ElementAt(i);
                                        if (item2.Type == "Device" || item2.Type == "Patch Panel" || item2.Type == "Termination Panel" || item2.Type == "Rack")
                                        {

                                            break;
                                        }
                                        if (item2.Type == "Hard Option")
                                        {
                                            hardOptions.Add(item2.Model);


                                        }
                                        if (item2.Type == "Soft Option")
                                        {
                                            softOptions.Add(item2.Model);
                                        }


                                        i++;
                                    }
                                    catch (Exception)
                                    {
                                        // ElementAt throws once i passes the last row, and that
                                        // ends the scan for a device whose options run to the end
                                        // of the list.
                                        break;

                                    }


                                }

                                // The device is placed at the row's X minus 16 and Y minus 4,
                                // together with the option lists collected above.
                                DrawDevice drawDevice = new DrawDevice(item, deviceInfo, _uiapp.ActiveUIDocument, hardOptions, softOptions, item.X - 16, item.Y - 4);
                            }
                            // These are declared inside the loop, so they start empty or zero for
                            // every row.
                            string nameCable = "";
                            int count = 0;
                            string nameCableArray = "";
                            //Cable
                            if (item.Type == "Cable")
                            {
                                // All rows that share a cable Sysname form one polyline. The first
                                // row seen draws the whole cable, and later rows with the same
                                // name are skipped through drawnCables.
                                if (drawnCables.Contains(item.Sysname))
                                {
                                    continue;
                                }
                                List<XYZ> iteminfo = new List<XYZ>();

                                // count is declared as zero just above, so this block runs for
                                // every cable that was not skipped.
                                if (count == 0)
                                {
                                    XYZ foundObject =
                            new XYZ(MmToFoot(item.X),
                                MmToFoot(item.Y), 0);
                                    iteminfo.Add(foundObject);
                                    nameCable = item.Sysname;
                                    nameCableArray = item.Counter;
                                    // The whole list is scanned in order, so points are joined in
                                    // list order: this row's point first, then every other Cable
                                    // row with the same Sysname, skipping the row whose Counter
                                    // equals this one's. Example: rows of cable C1 at (0,0),
                                    // (100,0) and (100,50) give three points and two segments.
                                    // Each X and Y passes through MmToFoot, and Z is fixed at 0.
                                    foreach (var item2 in galririoItemCoordinates)
                                    {
                                        if (item2.Counter == nameCableArray)
                                        {
                                            continue;
                                        }
                                        if (item2.Type == "Cable")
                                        {
                                            if (item2.Sysname == nameCable)
                                            {
                                                count++;
                                                XYZ foundObjectInner = new XYZ(MmToFoot(item2.X),
                                                    MmToFoot(item2.Y), 0);
                                                iteminfo.Add(foundObjectInner);
                                            }
                                        }

                                    }

                                    // The Sysname is recorded only after its points are gathered,
                                    // so the later rows of this cable reach the continue above.
                                    drawnCables.Add(item.Sysname);
                                    count = 0;

                                }

                                // Revit allows model changes only inside an open transaction. All
                                // segments of one cable are created and then committed together in
                                // this single transaction.
                                using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "DrawCables"))
                                {
                                    t.Start();

                                    // One segment per pair of neighbouring rows; a segment
                                    // that can't be created, e.g. two rows at the same point, is
                                    // skipped and the rest of the cable is still drawn.
                                    for (int i = 0; i < iteminfo.Count - 1; i++)
                                    {
                                        try
                                        {
                                            CreateLine(_uiapp.ActiveUIDocument.Document, iteminfo.ElementAt(i),
                                                iteminfo.ElementAt(i + 1), _uiapp.ActiveUIDocument.ActiveView);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }


                                    t.Commit();

                                }

                            }

                            if (item.Type == "Cable Label")
                            {
                                // CreateCableLabel runs for Cable Label, Feather, Hexagon,
                                // Rectangle, Rounded and Arrow rows. For the markers it runs
                                // before any skip check, so a repeated Hexagon or Rectangle row
                                // still gets its label.
                                CreateCableLabel createCableLabel = new CreateCableLabel(_uiapp.ActiveUIDocument, item);

                            }

                            if (item.Type == "Patch Panel")
                            {
                                // The shift is written into the row object held in the list, so
                                // any later read of this row's X, including in the second pass,
                                // gets the value reduced by 21. Y is left unchanged.
                                item.X = item.X - 21;
                                item.Y = item.Y;
                                DrawPatchPanel patchPanel = new DrawPatchPanel(item, _uiapp.ActiveUIDocument);
                            }

                            if (item.Type == "Termination Panel")
                            {
                                // This is the same shift as for a Patch Panel, and it is also
                                // stored in the row held in the list.
                                item.X = item.X - 21;
                                item.Y = item.Y;
                                DrawTerminationPanel terminationPanel =
                                    new DrawTerminationPanel(item, _uiapp.ActiveUIDocument);
                            }

                            if (item.Type == "Feather")
                            {
                                CreateCableLabel createCableLabel = new CreateCableLabel(_uiapp.ActiveUIDocument, item);
                                // The rows at positions Counter and Counter+1 are taken as the two
                                // ends of this marker's connection. If either position is past the
                                // end of the list, ElementAt throws and the row is recorded as
                                // failed.
                                GalririoItemCoordinates itemIn = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter));
                                GalririoItemCoordinates itemOut = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter) + 1);
                                // Distances are measured from the marker to each end, with the
                                // marker's Y lowered by 0.5 mm. The marker is then attached
                                // to the nearer end.
                                double distanceIn =
                                    Math.Sqrt(Math.Pow(item.X - (itemIn.X), 2) + (Math.Pow(item.Y - 0.5 - (itemIn.Y), 2)));
                                double distanceOut =
                                    Math.Sqrt(Math.Pow((item.X) - (itemOut.X), 2) + (Math.Pow(item.Y - 0.5 - (itemOut.Y), 2)));
                                ConnectorInfo conn = new ConnectorInfo();
                                // Description and Model each hold pipe-separated connector fields;
                                // conn is read from Description and conn2 from Model. Parts 0, 1,
                                // 2, 4 and 5 go to Sysname, Connector, Description, Location and
                                // Model, and part 3 is not read. Example: "SW1|P1|Uplink|x|Rack
                                // A|M1". Fewer than six parts throws IndexOutOfRangeException,
                                // which sends the row to failedRows.
                                conn.Sysname = item.Description.Split('|')[0];
                                conn.Connector = item.Description.Split('|')[1];
                                conn.Description = item.Description.Split('|')[2];

                                conn.Location = item.Description.Split('|')[4];
                                conn.Model = item.Description.Split('|')[5];


                                ConnectorInfo conn2 = new ConnectorInfo();
                                conn2.Sysname = item.Model.Split('|')[0];
                                conn2.Connector = item.Model.Split('|')[1];
                                conn2.Description = item.Model.Split('|')[2];

                                conn2.Location = item.Model.Split('|')[4];
                                conn2.Model = item.Model.Split('|')[5];
                                // Both distances are rounded to five decimals before they are
                                // compared, and a tie goes to the Out end. Example: with the
                                // marker at (10, 5.5), In at (10, 0) and Out at (10, 10), the
                                // lowered Y is 5, so both distances are 5 and Out is chosen.
                                if (Math.Round(distanceIn, 5) < Math.Round(distanceOut, 5))
                                {

                                    GalririoPoint point2 = new GalririoPoint();
                                    point2.Point = new XYZ(MmToFoot(itemIn.X),
                                        MmToFoot(itemIn.Y), 0);
                                    // Index 0 marks an end whose Model is "IN"; any other Model,
                                    // including "OUT" or empty, gets 1. The point is placed at the
                                    // chosen end's position, not at the marker's.
                                    if (itemIn.Model == "IN")
                                    {
                                        point2.Index = 0;
                                        Feather feather = new Feather(_uiapp,
                                            point2, itemIn.Description, conn, conn2, itemIn.Model, item.Sysname);
                                    }
                                    else
                                    {
                                        point2.Index = 1;
                                        Feather feather = new Feather(_uiapp,
                                            point2, itemIn.Description, conn, conn2, itemIn.Model, item.Sysname);
                                    }
                                }
                                else
                                {

                                    GalririoPoint point2 = new GalririoPoint();
                                    point2.Point = new XYZ(MmToFoot(itemOut.X),
                                        MmToFoot(itemOut.Y), 0);

                                    if (itemOut.Model == "IN")
                                    {
                                        point2.Index = 0;

                                        Feather feather = new Feather(_uiapp,
                                            point2, itemOut.Description, conn, conn2, itemOut.Model, item.Sysname);
                                    }
                                    else
                                    {
                                        point2.Index = 1;

                                        Feather feather = new Feather(_uiapp,
                                            point2, itemOut.Description, conn, conn2, itemOut.Model, item.Sysname);
                                    }
                                }

                            }
                            if (item.Type == "Hexagon")
                            {
                                CreateCableLabel createCableLabel = new CreateCableLabel(_uiapp.ActiveUIDocument, item);

                                // When several rows share a Sysname, the first one draws hexagons
                                // at both ends and records the Sysname at the end of this branch,
                                // so each later row stops here after its label.
                                if (featherNotes.Contains(item.Sysname))
                                {
                                    continue;

                                }

                                GalririoItemCoordinates itemIn = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter));
                                GalririoItemCoordinates itemOut = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter) + 1);
                                double distanceIn =
                                    Math.Sqrt(Math.Pow(item.X - (itemIn.X), 2) + (Math.Pow(item.Y - 0.5 - (itemIn.Y), 2)));
                                double distanceOut =
                                    Math.Sqrt(Math.Pow((item.X) - (itemOut.X), 2) + (Math.Pow(item.Y - 0.5 - (itemOut.Y), 2)));

                                ConnectorInfo conn = new ConnectorInfo();
                                conn.Sysname = item.Description.Split('|')[0];
                                conn.Connector = item.Description.Split('|')[1];
                                conn.Description = item.Description.Split('|')[2];

                                conn.Location = item.Description.Split('|')[4];
                                conn.Model = item.Description.Split('|')[5];


                                ConnectorInfo conn2 = new ConnectorInfo();
                                conn2.Sysname = item.Model.Split('|')[0];
                                conn2.Connector = item.Model.Split('|')[1];
                                conn2.Description = item.Model.Split('|')[2];


                                conn2.Location = item.Model.Split('|')[4];
                                conn2.Model = item.Model.Split('|')[5];



                                // Unlike Feather and Arrow, no nearest end is chosen. A hexagon is
                                // placed at each of the two ends, and each one receives the
                                // FeatherNote of the opposite end.
                                GalririoPoint point2 = new GalririoPoint();
                                point2.Point = new XYZ(MmToFoot(itemIn.X),
                                    MmToFoot(itemIn.Y), 0);

                                GalririoPoint point3 = new GalririoPoint();
                                point3.Point = new XYZ(MmToFoot(itemOut.X),
                                    MmToFoot(itemOut.Y), 0);

                                // Every combination of IN and OUT leads to the same two Hexagon
                                // calls. If an end has any other Model, no branch matches and
                                // nothing is drawn, but the Sysname is still recorded below.
                                if (itemIn.Model == "OUT" && itemOut.Model == "IN")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);

                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);

                                    Hexagon hexagon = new Hexagon(
                                   _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                   item.Sysname, itemOut.FeatherNote);
                                    Hexagon hexagon2 = new Hexagon(
                                         _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                   item.Sysname, itemIn.FeatherNote);
                                }
                                else if (itemIn.Model == "IN" && itemOut.Model == "OUT")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);

                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);

                                    Hexagon hexagon = new Hexagon(
                                   _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                   item.Sysname, itemOut.FeatherNote);
                                    Hexagon hexagon2 = new Hexagon(
                                         _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                   item.Sysname, itemIn.FeatherNote);
                                }
                                else if (itemIn.Model == "OUT" && itemOut.Model == "OUT")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);

                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);

                                    Hexagon hexagon = new Hexagon(
                                   _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                   item.Sysname, itemOut.FeatherNote);
                                    Hexagon hexagon2 = new Hexagon(
                                         _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                   item.Sysname, itemIn.FeatherNote);
                                }
                                else if (itemIn.Model == "IN" && itemOut.Model == "IN")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);

                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);

                                    Hexagon hexagon = new Hexagon(
                                   _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                   item.Sysname, itemOut.FeatherNote);
                                    Hexagon hexagon2 = new Hexagon(
                                         _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                   item.Sysname, itemIn.FeatherNote);
                                }
                                // The Sysname is recorded only after both calls, so if building
                                // either hexagon throws, the Sysname stays unrecorded and a later
                                // row with the same Sysname tries again.
                                featherNotes.Add(item.Sysname);
                            }

                            // Rectangle and Rounded rows follow the Hexagon logic step by step.
                            // Both types draw a TelneBex.Geometry.Rectangle at each end, and they
                            // are skipped through the same featherNotes list.
                            if (item.Type == "Rectangle" || item.Type == "Rounded")
                            {
                                CreateCableLabel createCableLabel = new CreateCableLabel(_uiapp.ActiveUIDocument, item);

                                if (featherNotes.Contains(item.Sysname))
                                {
                                    continue;

                                }

                                GalririoItemCoordinates itemIn = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter));
                                GalririoItemCoordinates itemOut = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter) + 1);
                                double distanceIn =
                                    Math.Sqrt(Math.Pow(item.X - (itemIn.X), 2) + (Math.Pow(item.Y - 0.5 - (itemIn.Y), 2)));
                                double distanceOut =
                                    Math.Sqrt(Math.Pow((item.X) - (itemOut.X), 2) + (Math.Pow(item.Y - 0.5 - (itemOut.Y), 2)));


                                ConnectorInfo conn = new ConnectorInfo();
                                conn.Sysname = item.Description.Split('|')[0];
                                conn.Connector = item.Description.Split('|')[1];
                                conn.Description = item.Description.Split('|')[2];

                                conn.Location = item.Description.Split('|')[4];
                                conn.Model = item.Description.Split('|')[5];


                                ConnectorInfo conn2 = new ConnectorInfo();
                                conn2.Sysname = item.Model.Split('|')[0];
                                conn2.Connector = item.Model.Split('|')[1];
                                conn2.Description = item.Model.Split('|')[2];


                                conn2.Location = item.Model.Split('|')[4];
                                conn2.Model = item.Model.Split('|')[5];
                                GalririoPoint point2 = new GalririoPoint();
                                point2.Point = new XYZ(MmToFoot(itemIn.X),
                                    MmToFoot(itemIn.Y), 0);

                                GalririoPoint point3 = new GalririoPoint();
                                point3.Point = new XYZ(MmToFoot(itemOut.X),
                                    MmToFoot(itemOut.Y), 0);
                                if (itemIn.Model == "OUT" && itemOut.Model == "IN")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);
                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);


                                    TelneBex.Geometry.Rectangle rectangle = new TelneBex.Geometry.Rectangle(
                                              _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                              item.Sysname, itemOut.FeatherNote);
                                    TelneBex.Geometry.Rectangle rectangle2 = new TelneBex.Geometry.Rectangle(
                                            _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                     item.Sysname, itemIn.FeatherNote);
                                }
                                else if (itemIn.Model == "IN" && itemOut.Model == "OUT")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);

                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);

                                    TelneBex.Geometry.Rectangle rectangle = new TelneBex.Geometry.Rectangle(
                                             _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                             item.Sysname, itemOut.FeatherNote);
                                    TelneBex.Geometry.Rectangle rectangle2 = new TelneBex.Geometry.Rectangle(
                                            _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                     item.Sysname, itemIn.FeatherNote);
                                }
                                else if (itemIn.Model == "OUT" && itemOut.Model == "OUT")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);

                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);

                                    TelneBex.Geometry.Rectangle rectangle = new TelneBex.Geometry.Rectangle(
                                             _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                             item.Sysname, itemOut.FeatherNote);
                                    TelneBex.Geometry.Rectangle rectangle2 = new TelneBex.Geometry.Rectangle(
                                            _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                     item.Sysname, itemIn.FeatherNote);
                                }
                                else if (itemIn.Model == "IN" && itemOut.Model == "IN")
                                {
                                    string forNote = String.Format("{0} {1}", conn2.Sysname, conn2.Description);

                                    string forNote2 = String.Format("{0} {1}", conn.Sysname, conn.Description);

                                    TelneBex.Geometry.Rectangle rectangle = new TelneBex.Geometry.Rectangle(
                                             _uiapp, point2, itemIn.Description, conn, conn2, itemIn.Model,
                                             item.Sysname, itemOut.FeatherNote);
                                    TelneBex.Geometry.Rectangle rectangle2 = new TelneBex.Geometry.Rectangle(
                                            _uiapp, point3, itemOut.Description, conn, conn2, itemOut.Model,
                                     item.Sysname, itemIn.FeatherNote);
                                }
                                featherNotes.Add(item.Sysname);
                            }

                            // Arrow rows use the same nearest-end rule and IN/OUT index as
                            // Feather, with no check for repeats, so every Arrow row draws its own
                            // arrow.
                            if (item.Type == "Arrow")
                            {
                                CreateCableLabel createCableLabel = new CreateCableLabel(_uiapp.ActiveUIDocument, item);
                                GalririoItemCoordinates itemIn = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter));
                                GalririoItemCoordinates itemOut = galririoItemCoordinates.ElementAt(Convert.ToInt32(item.Counter) + 1);
                                double distanceIn =
                                    Math.Sqrt(Math.Pow(item.X - (itemIn.X), 2) + (Math.Pow(item.Y - 0.5 - (itemIn.Y), 2)));
                                double distanceOut =
                                    Math.Sqrt(Math.Pow((item.X) - (itemOut.X), 2) + (Math.Pow(item.Y - 0.5 - (itemOut.Y), 2)));
                                ConnectorInfo conn = new ConnectorInfo();
                                conn.Sysname = item.Description.Split('|')[0];
                                conn.Connector = item.Description.Split('|')[1];
                                conn.Description = item.Description.Split('|')[2];

                                conn.Location = item.Description.Split('|')[4];
                                conn.Model = item.Description.Split('|')[5];


                                ConnectorInfo conn2 = new ConnectorInfo();
                                conn2.Sysname = item.Model.Split('|')[0];
                                conn2.Connector = item.Model.Split('|')[1];
                                conn2.Description = item.Model.Split('|')[2];

                                conn2.Location = item.Model.Split('|')[4];
                                conn2.Model = item.Model.Split('|')[5];
                                // As for Feather, the In end wins only when it is strictly nearer
                                // after rounding; an equal distance places the arrow at the Out
                                // end.
                                if (Math.Round(distanceIn, 5) < Math.Round(distanceOut, 5))
                                {

                                    GalririoPoint point2 = new GalririoPoint();
                                    point2.Point = new XYZ(MmToFoot(itemIn.X),
                                        MmToFoot(itemIn.Y), 0);
                                    if (itemIn.Model == "IN")
                                    {
                                        point2.Index = 0;
                                        Arrow arrow = new Arrow(_uiapp,
                                            point2, itemIn.Description, conn, conn2, itemIn.Model, item.Sysname);
                                    }
                                    else
                                    {
                                        point2.Index = 1;
                                        Arrow arrow = new Arrow(_uiapp,
                                            point2, itemIn.Description, conn, conn2, itemIn.Model, item.Sysname);
                                    }
                                }
                                else
                                {

                                    GalririoPoint point2 = new GalririoPoint();
                                    point2.Point = new XYZ(MmToFoot(itemOut.X),
                                        MmToFoot(itemOut.Y), 0);

                                    if (itemOut.Model == "IN")
                                    {
                                        point2.Index = 0;

                                        Arrow arrow = new Arrow(_uiapp,
                                            point2, itemOut.Description, conn, conn2, itemOut.Model, item.Sysname);
                                    }
                                    else
                                    {

                                        point2.Index = 1;
                                        Arrow arrow = new Arrow(_uiapp,
                                            point2, itemOut.Description, conn, conn2, itemOut.Model, item.Sysname);
                                    }
                                }

                            }
                            counter++;

                        }
                        catch (Exception ex)
                        {
                            // The row is named by its Type and Sysname, and the loop goes on to
                            // the next row. This handler does not undo anything that earlier rows
                            // drew.
                            failedRows.Add($"{item.Type} {item.Sysname}: {ex.Message}");
                        }
                    }

                    //DeviceInRack
                    List<string> usedItems = new List<string>();
                    // Racks are read once, after the first pass has run, and only from the active
                    // view. The same list is reused for every row below.
                    List<ElementId> totalRacks = GalririoItemsMethods.GetRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);




                    foreach (GalririoItemCoordinates item in galririoItemCoordinates)
                    {
                        try
                        {
                            // Example rack location: "Rack A, Unit 12, front" gives the rack name
                            // "Rack A" from group 1, unit 12 from group 4 and the face "front"
                            // from group 6. Example row location: "Frame1, Row 2, Slots 3-4" gives
                            // the frame "Frame1", row 2 and the slot text "3-4".
                            Regex pRack = new Regex(@"(.+)(, )(Unit )(\d+)(, )(.+)");
                            Regex pRow = new Regex(@"(.+)(, )(Row )(\d+)(, )(Slot|Slots)( )(.+)");
                            if (pRack.IsMatch(item.Location))
                            {


                                Match match = pRack.Match(item.Location);
                                string userRackname = match.Groups[1].Value;
                                double userUnit = Convert.ToDouble(match.Groups[4].Value);
                                string userFrontBack = match.Groups[6].Value;
                                GalririoItem itemInfo = new GalririoItem(item);


                                List<string> faces = new List<string>();

                                // Lower-casing and then title-casing turns "FRONT" or "front" into
                                // "Front", which is the form compared with each rack group's
                                // Model. The current thread's culture decides the casing.
                                userFrontBack =
                                    Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(userFrontBack.ToLower());

                                faces.Add(userFrontBack);
                                double width = 0;
                                double height = 0;
                                double depth = 0;

                                if (itemInfo.Type == "Device")
                                {
                                    // Device sizes come from the manufacturer's own database file
                                    // under _addressOfBases as one "Width?Height?Depth" string,
                                    // which is split on '?'. Single quotes in the names are
                                    // doubled so they fit inside the SQL string literals, and both
                                    // names are compared in upper case.
                                    string dimensions = SQLiteMethods.ReturnValue(
                                        "Data Source=" + _addressOfBases + "\\" + itemInfo.Manufacturer + ".xml;Version=3",
                                        "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) =  '" +
                                        itemInfo.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" +
                                        itemInfo.Model.ToUpper().Replace("'", "''") + "'");
                                    string[] currentDeviceInfo = dimensions.Split('?');

                                    width = XmlConvert.ToDouble(currentDeviceInfo[0]);
                                    height = XmlConvert.ToDouble(currentDeviceInfo[1]);
                                    depth = XmlConvert.ToDouble(currentDeviceInfo[2]);
                                    string power = SQLiteMethods.ReturnValue(
                                        "Data Source=" + _addressOfBases + "\\" + itemInfo.Manufacturer + ".xml;Version=3",
                                        "SELECT Power from Full_Table WHERE upper(Manufacturer) =  '" +
                                        itemInfo.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" +
                                        itemInfo.Model.ToUpper().Replace("'", "''") + "'");
                                    // Power is read by a second query with the same filter and
                                    // stored on the item before it is drawn.
                                    itemInfo.Power = power;


                                }
                                else if (itemInfo.Type == "Patch Panel" || itemInfo.Type == "Termination Panel")
                                {
                                    // Panel sizes are read from the Model text, not from a
                                    // database. For example, "Width 19, Depth 300, Height 1" in
                                    // any letter case gives width 19, depth 300 and height 1.
                                    string regexCheck =
                                            @"(Width )(\d+)(, )(Depth )(\d+)(, )(Height )(\d+)";
                                    Regex regexObj = new Regex(regexCheck, RegexOptions.IgnoreCase);
                                    Match foundMatch = regexObj.Match(itemInfo.Model);
                                    width = XmlConvert.ToDouble(foundMatch.Groups[2].Value);
                                    depth = XmlConvert.ToDouble(foundMatch.Groups[5].Value);
                                    height = XmlConvert.ToDouble(foundMatch.Groups[8].Value);
                                    // The Sysname is cut at the first "|||", so "PP1|||A" becomes
                                    // "PP1". The cut name is the one used by usedItems and by the
                                    // drawing.
                                    itemInfo.Sysname = itemInfo.Sysname.Split(new[] { "|||" }, StringSplitOptions.None).ElementAt(0);
                                }


                                // Only the first row with a given Sysname is placed. For panels
                                // the name is compared after the cut above, so rows that differ
                                // only after "|||" count as one.
                                if (usedItems.Contains(itemInfo.Sysname))
                                {

                                    continue;
                                }
                                usedItems.Add(itemInfo.Sysname);

                                // Every rack group in the list is tested, so if several groups
                                // share the rack name and face, the item is drawn into each of
                                // them.
                                foreach (ElementId elementId in totalRacks)
                                {
                                    Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(elementId);
                                    GalririoItem itemInfoInGroup = group.GetDataGalririoItem();

                                    // isFrontSide is true only when the location's face is
                                    // "Front"; every other face passes false.
                                    bool isFrontSide = faces.Contains("Front");
                                    if (itemInfoInGroup.Sysname == userRackname)
                                    {
                                        // faces holds only this row's face, so a group is used
                                        // only when its Model equals that face, for example a
                                        // "Front" group for a "front" location.
                                        if (faces.Contains(itemInfoInGroup.Model))
                                        {
                                            // A "Side" group receives the item's depth where other
                                            // faces receive its width. The flag after userUnit is
                                            // true only here, and the side case passes an empty
                                            // location text.
                                            if (itemInfoInGroup.Model == "Side")
                                            {
                                                DrawDeviceInRack drawDeviceInRack = new DrawDeviceInRack(
                                                    itemInfo,
                                                    _uiapp.ActiveUIDocument,
                                                    height, depth, group, userUnit, true, isFrontSide, "");
                                            }
                                            else
                                            {
                                                // Example: rack "Rack A", unit 5 and a Front group
                                                // give "Rack A, Unit 05, Front"; the "00" format
                                                // pads units below ten with a leading zero.
                                                string locationOriginal = string.Format("{0}, Unit {1}, {2}", userRackname,
                                                     userUnit.ToString("00"), itemInfoInGroup.Model);
                                                DrawDeviceInRack drawDeviceInRack = new DrawDeviceInRack(
                                                    itemInfo,
                                                    _uiapp.ActiveUIDocument,
                                                    height, width, group, userUnit, false, isFrontSide, locationOriginal);
                                                // When UseOnlyActiveDraftingView is set, only the
                                                // active view is searched, and only if it is a
                                                // drafting view; otherwise the list stays empty and
                                                // no groups are reconfigured. When the setting is
                                                // off, every drafting view in the document is
                                                // searched.
                                                List<ViewDrafting> viewDraftingList = new List<ViewDrafting>();
                                                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                                                {

                                                    if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting)
                                                    {
                                                        viewDraftingList.Add(_uiapp.ActiveUIDocument.ActiveView as ViewDrafting);
                                                    }
                                                }
                                                else
                                                {
                                                    viewDraftingList = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).
                                                        OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();


                                                }
                                                // Only faces other than Side reach this step. Each
                                                // Type searches its own kind of group in every
                                                // chosen view and passes the matching category name
                                                // to ReconfigureGroups, with itemInfo given twice.
                                                if (itemInfo.Type == "Device")
                                                {
                                                    foreach (var view in viewDraftingList)
                                                    {


                                                        //Device
                                                        List<ElementId> devices =
                        GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, view);
                                                        ReconfigureGroups(devices, "GALRIRIO_Device", itemInfo, itemInfo);

                                                    }
                                                }
                                                else if (itemInfo.Type == "Patch Panel")
                                                {
                                                    foreach (var view in viewDraftingList)
                                                    {

                                                        //Patch Panel
                                                        List<ElementId> patchPanels =
                        GalririoItemsMethods.GetPatchPanels(_uiapp.ActiveUIDocument.Document, view);

                                                        ReconfigureGroups(patchPanels, "GALRIRIO_PatchPanel", itemInfo, itemInfo);

                                                    }
                                                }
                                                else if (itemInfo.Type == "Termination Panel")
                                                {
                                                    foreach (var view in viewDraftingList)
                                                    {

                                                        //Termination Panel
                                                        List<ElementId> panels =
                        GalririoItemsMethods.GetTerminationPanels(_uiapp.ActiveUIDocument.Document, view);
                                                        ReconfigureGroups(panels, "GALRIRIO_TerminationPanel", itemInfo, itemInfo);

                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }

                            // A Location that matches the row pattern is placed as a card in a
                            // chassis slot rather than into a rack unit.
                            if (pRow.IsMatch(item.Location))
                            {



                                Match match = pRow.Match(item.Location);
                                string frameName = match.Groups[1].Value;
                                // Group 4 holds the row number and group 8 the slot. A range
                                // such as "3-4" is cut down to its starting slot, 3.
                                string rowNumber = match.Groups[4].Value;
                                string firstSlot = match.Groups[8].Value;
                                if (firstSlot.Contains("-"))
                                {
                                    firstSlot = firstSlot.Split('-').ElementAt(0);
                                }

                                // The frame's dimensions come from the first row with that Sysname
                                // that is not a Chassis row. If there is no such row, the card is
                                // skipped without any message.
                                GalririoItemCoordinates row = galririoItemCoordinates.FirstOrDefault(x => x.Sysname == frameName && x.Type != "Chassis");
                                if (row != null)
                                {
                                    // Unlike the rack pass, these lookups read from a fixed shared
                                    // folder path. The size query uses the frame row's
                                    // manufacturer and model, while power is looked up for the
                                    // card itself.
                                    string dimensions = SQLiteMethods.ReturnValue(
                                            @"Data Source=C:\Users\Public\SharedLibrary\" + row.Manufacturer + ".xml;Version=3",
                                            "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) =  '" +
                                            row.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" +
                                            row.Model.ToUpper().Replace("'", "''") + "'");
                                    string[] foundInfo = dimensions.Split('?');

                                    double width = XmlConvert.ToDouble(foundInfo[0]);
                                    double height = XmlConvert.ToDouble(foundInfo[1]);
                                    double depth = XmlConvert.ToDouble(foundInfo[2]);
                                    double slotValue = 0;
                                    string power = SQLiteMethods.ReturnValue(
                                            @"Data Source=C:\Users\Public\SharedLibrary\" + item.Manufacturer + ".xml;Version=3",
                                            "SELECT Power from Full_Table WHERE upper(Manufacturer) =  '" +
                                            item.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" +
                                            item.Model.ToUpper().Replace("'", "''") + "'");

                                    try
                                    {
                                        // The card's Slot value is read from Parameters.sqlite3 by
                                        // joining Devices to Parameters on the parameter id and
                                        // keeping the parameter named 'Slot'.
                                        string slotText = SQLiteMethods.ReturnValue(
                                            @"Data Source=C:\Users\Public\SharedLibrary\Parameters.sqlite3;Version=3",
                                            "SELECT D.value FROM Devices as D,Parameters as P where upper(manufacturer) =  '" +
                                            item.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(model) = '" +
                                            item.Model.ToUpper().Replace("'", "''") + "' and D.parameter=P.id and P.parameter = 'Slot'");
                                        slotValue = Convert.ToDouble(slotText);
                                        // A zero or unreadable Slot value ends the whole handler
                                        // through return. The rows after this one are not
                                        // processed, and the closing summary of failedRows is not
                                        // shown.
                                        if (slotValue == 0)
                                        {
                                            MessageBox.Show("The value 'Slot' for " + item.Manufacturer + " " + item.Model + " doesn't exist in your database!\n" +
                                                "Use Parameter 'Slot' in GALRIRIO Database Manager.");
                                            return;
                                        }

                                    }
                                    catch (Exception)
                                    {
                                        MessageBox.Show("The value 'Slot' for " + item.Manufacturer + " " + item.Model + " doesn't exist in your database!\n" +
                                                        "Use Parameter 'Slot' in GALRIRIO Database Manager.");
                                        return;
                                    }

                                    // A frame whose stored depth is 0 is given a depth of 80.
                                    if (depth == 0)
                                    {
                                        depth = 80;
                                    }

                                    // The chassis row is found by the same frame name but with
                                    // Type "Chassis", and its description is parsed as in the
                                    // first pass. A missing chassis, or a description that doesn't
                                    // match, skips the card without a message.
                                    GalririoItemCoordinates chassis = galririoItemCoordinates.FirstOrDefault(x => x.Sysname == frameName && x.Type == "Chassis");
                                    if (chassis != null)
                                    {



                                        Match matchCh = Regex.Match(chassis.Description, @"^(?<rows>\d+)x(?<slots>\d+)(?:\|(?<direction>[HV]))?$");
                                        if (matchCh.Success)
                                        {
                                            int numberOfRows = int.Parse(matchCh.Groups["rows"].Value);
                                            int numberOfSlots = int.Parse(matchCh.Groups["slots"].Value);
                                            string direction = matchCh.Groups["direction"].Value;

                                            // The chassis and the card are passed as fresh
                                            // GalririoItem objects. A null IP becomes "" for both,
                                            // and a null Power becomes "" for the card only.
                                            GalririoItem galririoChassis = new Additional.GalririoItem()
                                            {
                                                Type = "Chassis",
                                                Sysname = chassis.Sysname,
                                                Manufacturer = chassis.Manufacturer,
                                                Model = chassis.Model,
                                                IP = chassis.IP ?? "",
                                                Description = chassis.Description,
                                                Location = chassis.Location,
                                                Power = chassis.Power
                                            };

                                            GalririoItem galririoDevice = new Additional.GalririoItem()
                                            {
                                                Type = "Device",
                                                Sysname = item.Sysname,
                                                Manufacturer = item.Manufacturer,
                                                Model = item.Model,
                                                IP = item.IP ?? "",
                                                Description = item.Description,
                                                Location = item.Location,
                                                Power = item.Power ?? ""
                                            };


                                            // Row and first slot are converted to Int16, so slot
                                            // text such as "3a" or a value above 32767 throws and
                                            // the row is recorded as failed. Example: "Row 2,
                                            // Slots 3-4" draws the card at row 2, slot 3.
                                            DrawCardInChassis drawCardInChassis = new DrawCardInChassis(

                                            galririoChassis,
                                            _uiapp, Convert.ToInt16(rowNumber),
                                            Convert.ToInt16(firstSlot),
                                            galririoDevice
                                            );

                                        }
                                    }

                                }
                            }


                        }
                        catch (Exception ex)
                        {

                            // A failure on one row is noted, and processing moves on to the next
                            // item.
                            failedRows.Add($"{item.Type} {item.Sysname}: {ex.Message}");
                        }
                    }
                    // The summary lists one line per failed row from either pass, such as "Device
                    // SW1: message", and it is not reached when the Slot check above returns
                    // early.
                    MessageBox.Show(failedRows.Count == 0 ? "Schematic was imported" :
                        "Schematic was imported, except:\n" + string.Join("\n", failedRows));

                }


            }
            catch (Exception ex)
            {

                // This is reached only for errors outside the per-row catches, such as those from
                // the file dialog, GetVisioData or GetRacks. The message is shown and nothing
                // further is done.
                MessageBox.Show(ex.Message);
            }
        }
    }
}
