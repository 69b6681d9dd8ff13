/*
 * Reads a Revit detail group drawn as a schematic block and works out its connector labels, the
 * connector points on its left and right sides, its top edge line and its size in millimetres.
 * Text notes are gathered first, so that each matching side line can take the next two note texts,
 * in member order, as its label. Detail lines at least 32 mm wide count as horizontal edges.
 * Horizontal lines exactly the connector length count as connectors, and
 * StaticGeometry.IsNormalPosition decides which side each one goes to. The height comes from the
 * two highest edge lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Controls;
using System.Xml.Linq;
using System.Windows;
using System.Linq;
using System.Data.SQLite;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Text.RegularExpressions;
using Group = Autodesk.Revit.DB.Group;
using Autodesk.Revit.UI.Selection;
using TelneBex.Additional;
using static TelneBex.Additional.Connectors;
using TelneBex.Geometry;
using Application = Autodesk.Revit.ApplicationServices.Application;
using System.Net.NetworkInformation;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace TelneBex.GUI;

public partial class SchemesManager : Window
{
    private void GetConnectors(Group group, GalririoItem avi, out List<string> leftSideConns, out List<string> rightSideConns, out List<GalririoPoint> leftSideCoordinates, out List<GalririoPoint> rightSideCoordinates, out GalririoPoint topLine, out double blockHeight, out double blockWidth)
    {
        topLine = new GalririoPoint();
        blockHeight = 0;
        blockWidth = 0;
        leftSideConns = new List<string>();
        rightSideConns = new List<string>();
        leftSideCoordinates = new List<GalririoPoint>();
        rightSideCoordinates = new List<GalririoPoint>();
        List<GalririoPoint> lowerLineCoords = new List<GalririoPoint>();
        var memberIds = group.GetMemberIds();
        // Holds the trimmed text of every member that is a TextNote, in GetMemberIds order; the
        // side-line loop reads it two entries at a time.
        var textNotesString = new List<string>();
        //Collect all textnotes into string set (for redundancy)
        foreach (var id in memberIds)
        {
            try
            {
                // Members that are not text notes give null from the as-cast and are passed over.
                var textNote = _uiapp.ActiveUIDocument.Document.GetElement(id) as TextNote;
                if (textNote != null)
                {
                    textNotesString.Add(textNote.Text.Trim());
                }
            }
            catch (Exception)
            {
                continue;
            }
        }
        //Get block's bbox
        var blockBbox = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
        var minBlockX = blockBbox.Min.X;
        var maxBlockX = blockBbox.Max.X;
        var minBlockY = blockBbox.Min.Y;
        var maxBlockY = blockBbox.Max.Y;
        // Index of the next unused pair of note texts; it moves on by two only after a connector
        // entry is built.
        var i = 0;
        //Collect all detail lines into points set
        foreach (var id in memberIds)
        {
            try
            {
                var detailLine = _uiapp.ActiveUIDocument.Document.GetElement(id) as DetailLine;
                if (detailLine == null) continue;
                var lineBbox = detailLine.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                var lineMinX = lineBbox.Min.X;
                var lineMaxX = lineBbox.Max.X;
                var lineMinY = lineBbox.Min.Y;
                var lineMaxY = lineBbox.Max.Y;
                var lineLength = lineMaxX - lineMinX;
                var triggerLineSideMinLength = MmToFoot(_connectorLength);
                var triggerLineTopMinLength = MmToFoot(32);
                //Detect top line
                if (Math.Round(Math.Abs(lineBbox.Max.X - lineBbox.Min.X), 5) >= Math.Round(triggerLineTopMinLength, 5))
                {
                    lowerLineCoords.Add(new GalririoPoint(lineBbox.Min.X, lineBbox.Min.Y));
                    blockWidth = Math.Round(Math.Abs(lineBbox.Max.X - lineBbox.Min.X) * _footToMm);
                }
                //Detect side lines
                if (lineMinY != lineMaxY || Math.Round(lineLength, 5) != Math.Round(triggerLineSideMinLength, 5)) continue;
                try
                {
                    var p = new GalririoPoint();
                    p.Point = new XYZ(lineMinX, lineMinY, 0);
                    // When true the connector goes to the right side and takes the line's right
                    // end, otherwise the left side and its left end.
                    var isNormalPosition = StaticGeometry.IsNormalPosition(_uiapp.ActiveUIDocument.Document, group, p.Point);
                    const string engineering = "Temp";
                    if (isNormalPosition)
                    {
                        p.Point = new XYZ(lineMaxX, lineMinY, 0);
                        // For notes "A" then "B" this builds Temp:1_A(B\ from the current pair.
                        var connEntry = $"{engineering}:1_{textNotesString.ElementAt(i)}({textNotesString.ElementAt(i + 1)}\\";
                        rightSideConns.Add(connEntry);
                        rightSideCoordinates.Add(p);
                    }
                    else
                    {
                        p.Point = new XYZ(lineMinX, lineMinY, 0);
                        var connEntry = $"{engineering}:1_{textNotesString.ElementAt(i)}({textNotesString.ElementAt(i + 1)}\\";
                        leftSideConns.Add(connEntry);
                        leftSideCoordinates.Add(p);
                    }
                    i += 2;
                }
                catch (Exception)
                {
                    // With fewer than two note texts left, ElementAt throws, so the line is
                    // skipped without adding an entry or moving i.
                    continue;
                }
            }
            catch (Exception)
            {
            }
        }
        //Get top line y coord
            topLine = lowerLineCoords.OrderByDescending(x => x.Point.Y).ElementAt(0);
        //Get block height
        var heightFeet = lowerLineCoords.OrderByDescending(x => x.Point.Y).ElementAt(0).Point.Y - lowerLineCoords.OrderByDescending(x => x.Point.Y).ElementAt(1).Point.Y;
        // topLine is the edge line with the highest Y. heightFeet is the gap between the two
        // highest edge lines: for example, Y values 10.0 and 9.5 give 0.5 foot before scaling by
        // _footToMm and rounding. With fewer than two edge lines, ElementAt throws above, and no
        // catch handles it.
        var heightMm = heightFeet * _footToMm;
        blockHeight = Math.Round(Math.Abs(heightMm));
    }
}
