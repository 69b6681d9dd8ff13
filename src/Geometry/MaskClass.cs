/*
 * Draws a closed outline of detail curves around a block group the user picks in the active view.
 * The constructor finds the two detail lines in the group whose rounded length in millimetres
 * equals the configured block width and takes their extreme end points as the block's corners. In
 * one transaction it then draws a rectangle, a chamfered outline or a rounded rectangle according
 * to the type string. Each shape extends 6 mm above the top corner and below the bottom one.
 * CreateLine and MmToFoot are the helpers for each straight segment and for unit conversion.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelneBex.Geometry
{
    /// <summary>
    /// The constructor does all the work. It asks the user to pick a group, finds its two detail
    /// lines whose length equals the block width, and draws a rectangular, rounded or hexagonal
    /// outline around the block in the active view.
    /// </summary>
    class MaskClass
    {
        string type;
        bool connectorsBoxes;
        string spaces;
        private const double _inchToMm = 25.4;
        private const double _footToMm = 1.0 * 12 * _inchToMm;    // 304.8
        /// <summary>
        /// Block width in millimetres; the constructor sets 32 and then replaces it with
        /// SHARED.Settings.BlockWidth, so the setting decides which lines count as the block's
        /// edges and how wide the outline is.
        /// </summary>
        private double _blockWidth;
        private const double _connectorLength = 6.0;
        private const double _vertical = 6.0;
        /// <summary>
        /// Size in millimetres of the Hexagon corner cuts and of the Rounded corner radius.
        /// </summary>
        private const double _slice = 3.0;
        /// <summary>
        /// All document changes happen in the constructor's own transaction, so no other
        /// transaction may be open; a type string matching no branch commits an empty transaction.
        /// </summary>
        public MaskClass(string type, bool connectorsBoxes, string spaces,  UIApplication _uiapp)
        {
            _blockWidth = 32;
            this.type = type;
            this.connectorsBoxes = connectorsBoxes;
            this.spaces = spaces;
            _blockWidth = SHARED.Settings.BlockWidth;

            try
            {
                // PickObject throws OperationCanceledException when the user cancels, which the
                // first catch below absorbs so the command simply ends.
                Reference reference = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select the device to insert");
                // The cast throws InvalidCastException for anything that is not a group, and the
                // general catch turns that into the wrong-type message.
                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                List<Curve> lst = new List<Curve>();

                foreach (ElementId id in group.GetMemberIds())
                {
                    // Each member is checked on its own; an exception from one member skips it
                    // without abandoning the search.
                    try
                    {
                        DetailLine dl = _uiapp.ActiveUIDocument.Document.GetElement(id) as DetailLine;

                        if (dl == null)
                            continue;

                        Curve curve = dl.GeometryCurve;

                        // Lengths are compared in whole millimetres. With BlockWidth 32, a 31.6 mm
                        // line rounds to 32 and matches, and so does 32.5 mm, because Math.Round
                        // rounds halves to even; a fractional BlockWidth can never match.
                        if (Math.Round(StaticGeometry.FootToMM(curve.Length)) == _blockWidth)
                        {
                            lst.Add(curve);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Exactly two matching lines are required; zero, one, or three or more draw
                // nothing and show no message.
                if (lst.Count == 2)
                {
                    Curve c1 = lst[0];
                    Curve c2 = lst[1];

                    // The corners come from the four end points, whatever the member order or the
                    // direction the lines were drawn in: startpoint is the top-left corner and
                    // endpoint the bottom-right.
                    var ends = new[] { c1.GetEndPoint(0), c1.GetEndPoint(1), c2.GetEndPoint(0), c2.GetEndPoint(1) };
                    XYZ startpoint = new XYZ(ends.Min(p => p.X), ends.Max(p => p.Y), 0);
                    XYZ endpoint = new XYZ(ends.Max(p => p.X), ends.Min(p => p.Y), 0);
                    BoundingBoxXYZ boundingBox = group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);

                    using (Transaction tr = new Transaction(_uiapp.ActiveUIDocument.Document, "DrawLine"))
                    {
                        tr.Start();
                        if (type == "Rectangle")
                        {
                            // Five segments run up 6 mm from the top-left corner, across the block
                            // width, down to 6 mm below the bottom, back left, and up to the
                            // start. With the top at 0, the bottom at -20 mm and width 32, the
                            // outline spans 0 to 32 mm across and +6 to -26 mm in height.
                            CreateLine(_uiapp.ActiveUIDocument.Document, startpoint, new XYZ(startpoint.X, startpoint.Y + MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(startpoint.X, startpoint.Y + MmToFoot(6), 0), new XYZ((startpoint.X + MmToFoot(SHARED.Settings.BlockWidth)), startpoint.Y + MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X + MmToFoot(SHARED.Settings.BlockWidth)), startpoint.Y + MmToFoot(6), 0), new XYZ((startpoint.X + MmToFoot(SHARED.Settings.BlockWidth)), endpoint.Y - MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X + MmToFoot(SHARED.Settings.BlockWidth)), endpoint.Y - MmToFoot(6), 0), new XYZ(startpoint.X, endpoint.Y - MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(startpoint.X, endpoint.Y - MmToFoot(6), 0), startpoint, _uiapp.ActiveUIDocument.ActiveView);
                        }
                        else if (type == "Hexagon")
                        {
                            // Ten segments give the same 6 mm extended box with each corner cut by
                            // a 3 mm by 3 mm diagonal. The sides run from 3 mm above the top to 3
                            // mm below the bottom, and the top and bottom edges stop 3 mm short of
                            // each side.
                            CreateLine(_uiapp.ActiveUIDocument.Document, startpoint, new XYZ(startpoint.X, startpoint.Y + MmToFoot(_slice), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(startpoint.X, startpoint.Y + MmToFoot(_slice), 0), new XYZ((startpoint.X + MmToFoot(_slice)), startpoint.Y + MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X + MmToFoot(_slice)), startpoint.Y + MmToFoot(6), 0), new XYZ((startpoint.X - MmToFoot(_slice) + MmToFoot(_blockWidth)), startpoint.Y + MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X - MmToFoot(_slice) + MmToFoot(_blockWidth)), startpoint.Y + MmToFoot(6), 0), new XYZ((startpoint.X + MmToFoot(_blockWidth)), (startpoint.Y + MmToFoot(_slice)), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X + MmToFoot(_blockWidth)), startpoint.Y + MmToFoot(3), 0), new XYZ((startpoint.X + MmToFoot(_blockWidth)), endpoint.Y - MmToFoot(3), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X + MmToFoot(_blockWidth)), endpoint.Y - MmToFoot(3), 0), new XYZ((startpoint.X + MmToFoot(_blockWidth) - MmToFoot(3)), endpoint.Y - MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X + MmToFoot(_blockWidth) - MmToFoot(3)), endpoint.Y - MmToFoot(6), 0), new XYZ((startpoint.X + MmToFoot(3)), endpoint.Y - MmToFoot(6), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ((startpoint.X + MmToFoot(3)), endpoint.Y - MmToFoot(6), 0), new XYZ(startpoint.X, endpoint.Y - MmToFoot(3), 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(startpoint.X, endpoint.Y - MmToFoot(3), 0), new XYZ(startpoint.X, startpoint.Y, 0), _uiapp.ActiveUIDocument.ActiveView);
                        }
                        else if (type == "Rounded")
                        {
                            // The rectangle's outline, each corner rounded by a quarter arc of
                            // _slice (3 mm) radius.
                            double left = startpoint.X, right = startpoint.X + MmToFoot(_blockWidth), top = startpoint.Y + MmToFoot(6), bottom = endpoint.Y - MmToFoot(6), r = MmToFoot(_slice);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(left + r, top, 0), new XYZ(right - r, top, 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(right, top - r, 0), new XYZ(right, bottom + r, 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(right - r, bottom, 0), new XYZ(left + r, bottom, 0), _uiapp.ActiveUIDocument.ActiveView);
                            CreateLine(_uiapp.ActiveUIDocument.Document, new XYZ(left, bottom + r, 0), new XYZ(left, top - r, 0), _uiapp.ActiveUIDocument.ActiveView);
                            // The centres run anticlockwise from the top right corner, as do the
                            // quarter turns.
                            XYZ[] centres = { new XYZ(right - r, top - r, 0), new XYZ(left + r, top - r, 0), new XYZ(left + r, bottom + r, 0), new XYZ(right - r, bottom + r, 0) };
                            // Arc i sweeps from i × 90° to (i + 1) × 90° around its centre,
                            // measured from the X axis. Arc 0 runs from (right, top - r) to (right
                            // - r, top), and arc 2 from (left, bottom + r) to (left + r, bottom),
                            // each meeting the ends of the straight segments above.
                            for (int i = 0; i < 4; i++)
                            {
                                _uiapp.ActiveUIDocument.Document.Create.NewDetailCurve(_uiapp.ActiveUIDocument.ActiveView, Arc.Create(centres[i], r, i * Math.PI / 2, (i + 1) * Math.PI / 2, new XYZ(1, 0, 0), new XYZ(0, 1, 0)));
                            }
                        }
                        tr.Commit();
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            catch (Exception f)
            {
                // Any other failure, such as a wrong element type or a rejected segment, is
                // reported with its message; Commit is never reached, so the transaction's drawing
                // is not kept.
                TaskDialog.Show("Information", f.Message + "\n" + "Possibly you have chosen the entity with the wrong type");
            }
        }

        /// <summary>
        /// Makes a bound line detail curve in the view and returns its id; it needs an open
        /// transaction, and Line.CreateBound throws when the points are closer than Revit's
        /// short-curve tolerance.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            Line revitline = Line.CreateBound(P1, P2);
            DetailCurve dt = doc.Create.NewDetailCurve(vd, revitline);

            return dt.Id;
        }
        /// <summary>
        /// Divides by 304.8 mm per foot, so 6 mm becomes about 0.0197 ft and 32 mm about 0.105 ft.
        /// </summary>
        private static double MmToFoot(double length)
        {
            return (length) / _footToMm;
        }
    }
}
