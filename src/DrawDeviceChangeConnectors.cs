/*
 * Draws a device symbol at a point the user picks: a rectangle whose top-left corner is that
 * point, a horizontal stub for each input unit on the left edge and for each output unit on the
 * right edge, and text notes for connector info, descriptions, name, manufacturer, model and
 * power. Inside one transaction it first makes sure the two text note types exist and finds them
 * by name. Every created line and note id goes into one list, and that list becomes a single group
 * that then carries the item data and both option lists. Inputs and outputs keep separate row
 * counters, so both sides start at the top row.
 */
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Options;
using TelneBex.SHARED;
using System;
using System.Collections.Generic;
using System.Linq;
using TelneBex.Revit;

namespace TelneBex
{
    /// <summary>
    /// Draws a device box with input stubs on the left and output stubs on the right, all its text
    /// notes, and groups them as one "GALRIRIO_Device" group carrying the device data.
    /// </summary>
    class DrawDeviceChangeConnectors
    {
        const double _inchToMm = 25.4;
        /// <summary>
        /// 12 inches × 2.54 cm × 10 = 304.8 mm per foot; MmToFoot divides by this because the Revit
        /// API takes lengths in feet.
        /// </summary>
        const double _footToMm = 12 * 2.54 * 10; //Feets to mm converter
        /// <summary>
        /// Stubs run this far outward from the box edge, leftwards for inputs and rightwards for
        /// outputs.
        /// </summary>
        const double _connectorLength = 6; //mm
        /// <summary>
        /// Only a starting value; the constructor replaces it with Settings.BlockWidth before any
        /// drawing.
        /// </summary>
        private double _blockWidth = 32;


        // Constructor method - it draws device symbol in changing connectors area in cabinet
        public DrawDeviceChangeConnectors(GalririoItem avi, Autodesk.Revit.UI.UIDocument uidoc, List<Connector> listIns, List<Connector> listOuts, List<string> hoList, List<string> soList)
        {
            Document doc = uidoc.Document;
            // The name, manufacturer, model and power notes are centred using Settings.BlockWidth
            // directly, so they line up with the box only because this assignment copies the same
            // value.
            _blockWidth = Settings.BlockWidth;
            connHeight = TelneBex.Properties.Settings.Default.SpaceHeight;
            // Transaction Start
            using (Transaction t = new Transaction(doc, "DrawLine"))
            {
                // All creation and data storage happen between Start and Commit; if an exception
                // leaves the using block before Commit, disposing the transaction rolls back
                // everything drawn so far.
                t.Start();
                View ogView = doc.ActiveView;
                List<ElementId> deviceList = new List<ElementId>();
                try
                {
                    // Any exception from creating the type is ignored; only the lookup by name
                    // that follows has to succeed.
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO2.5", 2.5);
                }
                catch (Exception)
                {
                    ;
                }
                // First throws if no text note type named "GALRIRIO2.5" exists, which ends the
                // command before anything is drawn.
                var textType2_5 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();
                TextNoteOptions psop2_5 = new TextNoteOptions();
                psop2_5.HorizontalAlignment = HorizontalTextAlignment.Center;
                psop2_5.VerticalAlignment = VerticalTextAlignment.Middle;
                psop2_5.TypeId = textType2_5.Id;

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1.5", 1.5);
                }
                catch (Exception)
                {
                    ;
                }
                var textType1_5 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                // Right-aligned notes end at their anchor; they are used for input-side connector
                // info outside the box and for output-side descriptions inside it.
                TextNoteOptions ropts1_5 = new TextNoteOptions();
                ropts1_5.HorizontalAlignment = HorizontalTextAlignment.Right;
                ropts1_5.VerticalAlignment = VerticalTextAlignment.Middle;
                ropts1_5.TypeId = textType1_5.Id;

                // Left-aligned notes start at their anchor; they are used for input-side
                // descriptions inside the box and for output-side connector info outside it.
                TextNoteOptions lopts1_5 = new TextNoteOptions();
                lopts1_5.HorizontalAlignment = HorizontalTextAlignment.Left;
                lopts1_5.VerticalAlignment = VerticalTextAlignment.Middle;
                lopts1_5.TypeId = textType1_5.Id;

                // Centred 1.5 notes for manufacturer, model and power, all placed on the box's
                // vertical centre line.
                TextNoteOptions popts1_5 = new TextNoteOptions();
                popts1_5.HorizontalAlignment = HorizontalTextAlignment.Center;
                popts1_5.VerticalAlignment = VerticalTextAlignment.Middle;
                popts1_5.TypeId = textType1_5.Id;

                // Height in mm, worked out from both connector lists so that the longer side fits.
                double blockHeight = BlockCalculations.BlockHeight(listIns, listOuts);
                double spaceHeight = TelneBex.Properties.Settings.Default.SpaceHeight;
                // Offset of the first row below the top edge: 8 mm, plus spaceHeight − 4 when
                // AddFirstLastSpace is on; with spaceHeight 5 that gives 1 + 8 = 9 mm.
                double paddingTopBottom = TelneBex.Properties.Settings.Default.AddFirstLastSpace ? spaceHeight - 4 : 0;
                paddingTopBottom = paddingTopBottom + 8;

                // Waits for the user to pick a point, and the point picked becomes the top-left
                // corner. A cancelled pick throws inside the transaction, so nothing is kept.
                XYZ point1 = uidoc.Selection.PickPoint("Select point");
                // point2 is bottom-left, point3 top-right and point4 bottom-right; every point
                // sits at Z = 0 in the view plane.
                XYZ point2 = new XYZ(point1.X, point1.Y - MmToFoot(blockHeight), 0);
                XYZ point3 = new XYZ(point2.X + MmToFoot(_blockWidth), point2.Y + MmToFoot(blockHeight), 0);
                XYZ point4 = new XYZ(point2.X + MmToFoot(_blockWidth), point2.Y, 0);

                // Four edges in order: left, top, right, bottom.
                deviceList.Add(CreateLine(doc, point2, point1, ogView));
                deviceList.Add(CreateLine(doc, point1, point3, ogView));
                deviceList.Add(CreateLine(doc, point3, point4, ogView));
                deviceList.Add(CreateLine(doc, point4, point2, ogView));

                int connNo = 0;
                for (int i = 0; i < listIns.Count; i++)
                {
                    Connector connector = listIns.ElementAt(i);
                    // A "SPACE" entry draws nothing but still advances the row counter, leaving
                    // one empty row of pitch spaceHeight.
                    if (connector.Description == "SPACE" && connector.ConnectorInfo == "SPACE")
                    {
                        connNo++;
                        continue;
                    }

                    // Each connector draws Quantity rows and advances connNo once per row; a
                    // quantity of 0 draws nothing and leaves no gap.
                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {
                        // Row y = top - paddingTopBottom - row * spaceHeight. With blockHeight 40,
                        // paddingTopBottom 8, spaceHeight 5, row 2 sits 8 + 10 = 18 mm below the top edge.
                        XYZ inPoint = new XYZ(point2.X - MmToFoot(_connectorLength), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0);
                        XYZ inPointEnd = new XYZ(point2.X, point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0);
                        deviceList.Add(CreateLine(doc, inPoint, inPointEnd, ogView));

                        // With more than one unit, each row gets a two-digit index; "Port" with
                        // quantity 3 gives "Port 01", "Port 02" and "Port 03".
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            string cableInfoDyn = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            // A blank description or blank info is shown as "-" so that every row
                            // still gets both notes.
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            string regNameRackL = connector.Description + " " + (j + 1).ToString("D2");

                            // The info note is anchored 2 mm left of the box edge and 2 mm above
                            // the stub (paddingTopBottom − 2), so it reads as a label on the stub;
                            // the description sits 1 mm inside the box, level with the stub.
                            TextNote regTextInfoInLeft = TextNote.Create(doc, ogView.Id, new XYZ(point2.X - MmToFoot(2), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (connNo * MmToFoot(spaceHeight)), 0), cableInfoDyn, ropts1_5);
                            TextNote regTextDescInLeft = TextNote.Create(doc, ogView.Id, new XYZ(point2.X + MmToFoot(1), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0), regNameRackL, lopts1_5);

                            deviceList.Add(regTextInfoInLeft.Id);
                            deviceList.Add(regTextDescInLeft.Id);
                        }
                        else
                        {
                            string regInL = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            TextNote inText1L = TextNote.Create(doc, ogView.Id, new XYZ(point2.X - MmToFoot(2), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (connNo * MmToFoot(spaceHeight)), 0), regInL, ropts1_5);
                            TextNote inText2L = TextNote.Create(doc, ogView.Id, new XYZ(point2.X + MmToFoot(1), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (connNo * MmToFoot(spaceHeight)), 0), connector.Description, lopts1_5);

                            deviceList.Add(inText1L.Id);
                            deviceList.Add(inText2L.Id);
                        }
                        connNo++;
                    }
                }

                // The output side repeats the input logic with mirrored x offsets and its own
                // counter, so output rows line up with input rows from the top.
                int outConnNo = 0;
                for (int i = 0; i < listOuts.Count; i++)
                {
                    Connector connector = listOuts.ElementAt(i);

                    if (connector.Description == "SPACE" && connector.ConnectorInfo == "SPACE")
                    {
                        outConnNo++;
                        continue;
                    }

                    for (int j = 0; j < Convert.ToInt32(connector.Quantity); j++)
                    {
                        // The stub starts on the right edge and extends _connectorLength mm
                        // outward.
                        XYZ outPoint = new XYZ(point2.X + MmToFoot(_blockWidth), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0);
                        XYZ outPointEnd = new XYZ(point2.X + MmToFoot(_blockWidth) + MmToFoot(_connectorLength), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0);
                        deviceList.Add(CreateLine(doc, outPoint, outPointEnd, ogView));
                        if (Convert.ToInt32(connector.Quantity) > 1)
                        {
                            string cableInfoDyn = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            string regNameRackR = connector.Description + " " + (j + 1).ToString("D2");
                            // Info is anchored 2 mm right of the box edge, left-aligned, 2 mm
                            // above the stub; the description is anchored 1 mm inside the right
                            // edge and right-aligned, so it reads towards the inside of the box.
                            TextNote regTextInfoInRight = TextNote.Create(doc, ogView.Id, new XYZ(point2.X + MmToFoot(_blockWidth) + MmToFoot(2), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (outConnNo * MmToFoot(spaceHeight)), 0), cableInfoDyn, lopts1_5);
                            TextNote regTextDescInRight = TextNote.Create(doc, ogView.Id, new XYZ(point2.X + MmToFoot(_blockWidth) - MmToFoot(1), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0), regNameRackR, ropts1_5);

                            deviceList.Add(regTextInfoInRight.Id);
                            deviceList.Add(regTextDescInRight.Id);
                        }
                        else
                        {
                            string outR = string.IsNullOrWhiteSpace(connector.ConnectorInfo) ? "-" : connector.ConnectorInfo;
                            connector.Description = string.IsNullOrWhiteSpace(connector.Description) ? "-" : connector.Description;
                            TextNote outText1R = TextNote.Create(doc, ogView.Id, new XYZ(point2.X + MmToFoot(_blockWidth) + MmToFoot(2), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom - 2) - (outConnNo * MmToFoot(spaceHeight)), 0), outR, lopts1_5);
                            TextNote outText2R = TextNote.Create(doc, ogView.Id, new XYZ(point2.X + MmToFoot(_blockWidth) - MmToFoot(1), point2.Y + MmToFoot(blockHeight) - MmToFoot(paddingTopBottom) - (outConnNo * MmToFoot(spaceHeight)), 0), connector.Description, ropts1_5);

                            deviceList.Add(outText1R.Id);
                            deviceList.Add(outText2R.Id);
                        }
                        outConnNo++;
                    }
                }

                // x is the midpoint of the left edge and left edge + BlockWidth; the name sits 3
                // mm above the top edge.
                TextNote noteDevName = TextNote.Create(doc, ogView.Id, new XYZ((point2.X + point2.X + MmToFoot(Settings.BlockWidth)) / 2, point2.Y + MmToFoot(blockHeight + 3), 0), avi.Sysname, psop2_5);
                deviceList.Add(noteDevName.Id);

                // Manufacturer and model sit 2 mm and 4 mm below the top edge, inside the box.
                TextNote noteMan = TextNote.Create(doc, ogView.Id, new XYZ((point2.X + point2.X + MmToFoot(Settings.BlockWidth)) / 2, point2.Y + MmToFoot(blockHeight - 2), 0), avi.Manufacturer, popts1_5);
                deviceList.Add(noteMan.Id);

                TextNote noteModel = TextNote.Create(doc, ogView.Id, new XYZ((point2.X + point2.X + MmToFoot(Settings.BlockWidth)) / 2, point2.Y + MmToFoot(blockHeight - 4), 0), avi.Model, popts1_5);
                deviceList.Add(noteModel.Id);

                // Power is printed with a " W" suffix, centred 3 mm below the bottom edge.
                TextNote notePowerD = TextNote.Create(doc, ogView.Id, new XYZ((point2.X + point2.X + MmToFoot(Settings.BlockWidth)) / 2, point2.Y - MmToFoot(3), 0), avi.Power.ToString() + " W", popts1_5);
                deviceList.Add(notePowerD.Id);

                // Grouping comes after every line and note exists, so the group holds the whole
                // symbol; the data calls then attach to that group before Commit.
                Group deviceGroup = GroupClass.MakeGroup(doc, "GALRIRIO_Device", deviceList);
                GroupClass.StoreData(deviceGroup, avi);
                RevitOptionsClass.StoreHardOptionsData(deviceGroup, avi.Sysname, hoList);
                RevitOptionsClass.StoreSoftOptionsData(deviceGroup, avi.Sysname, soList);

                t.Commit();
            }
        }

        // converts mm to feet
        private static double MmToFoot(double length)
        {
            // Example: 6 mm / 304.8 ≈ 0.0197 ft.
            return length / _footToMm;
        }

        // create line between two points
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            // The bound line becomes a detail curve in the given view; its id is returned so it
            // can be collected for the group.
            Line line = Line.CreateBound(P1, P2);
            DetailCurve regLine = doc.Create.NewDetailCurve(vd, line);

            return regLine.Id;
        }

        private static double connHeight = TelneBex.Properties.Settings.Default.SpaceHeight;
        private static bool addSpace = TelneBex.Properties.Settings.Default.AddFirstLastSpace;

    }
}
