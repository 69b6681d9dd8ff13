/*
 * Places one cable label text note beside a connection point in the active view and attaches the
 * given cable data to it. The constructor does all the work inside one transaction. It makes sure
 * the GALRIRIO text note types exist, looks each one up by name and builds alignment options. It
 * then picks a left or right offset from the point based on side and position. The horizontal
 * alignment follows from where the note ends up, and GroupClass.StoreDataGalririoCable links the
 * cable data to the note before commit. MmToFoot converts the millimetre offsets to Revit feet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.SHARED;

namespace TelneBex
{
    internal class CreateLabelText
    {
        const double _inchToMm = 25.4;
        /// <summary>
        /// 25.4 * 12 = 304.8 mm per foot, the divisor used by MmToFoot.
        /// </summary>
        const double _footToMm = _inchToMm * 12.0;
        const double _connectorLength = 6;
        const double _rackUnit = 4.4; //mm
        const double _unitSign = 2;  //mm
        /// <summary>
        /// Replaced by Settings.BlockWidth on every construction.
        /// </summary>
        double _blockWidth = 32;   
        /// <summary>
        /// cp is the connection point in feet, cableLabel is the text shown, and side and position
        /// together decide on which side of cp the label goes.
        /// </summary>
        public CreateLabelText(UIDocument uidoc, GalririoCable avc, string cableLabel, bool position,  XYZ cp, string side)
        {
            Document doc = uidoc.Document;


            _blockWidth = Settings.BlockWidth;

            // Text note types and notes can only be created inside a started transaction; if an
            // exception escapes before Commit, disposing the transaction rolls the changes back.
            using (Transaction t = new Transaction(doc, "DrawLines"))
            {

                t.Start();

                View vd = doc.ActiveView;

                List<ElementId> listId = new List<ElementId>();

                // Any exception from creating the type is ignored, so an existing type of the same
                // name does not stop the command; the name lookup below then finds it.
                try
                {
                    Additional.TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO2.5", 2.5);
                }
                catch (Exception)
                {
                }

                // First throws InvalidOperationException when no type named GALRIRIO2.5 exists,
                // ending the constructor with the transaction rolled back.
                var textNoteType_GALRIRIO25 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();

                TextNoteOptions opts_R_GALRIRIO25 = new TextNoteOptions();

                opts_R_GALRIRIO25.HorizontalAlignment = HorizontalTextAlignment.Right;
                opts_R_GALRIRIO25.VerticalAlignment = VerticalTextAlignment.Bottom;
                opts_R_GALRIRIO25.TypeId = textNoteType_GALRIRIO25.Id;

                try
                {
                    Additional.TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1.8", 1.8);
                }
                catch (Exception)
                {
                }

                try
                {
                    Additional.TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1.5", 1.5);
                }
                catch (Exception)
                {
                }

                var textNoteType_GALRIRIO15 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                try
                {
                    Additional.TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO1", 1);
                }
                catch (Exception)
                {
                }

                // These two lookups come after all creation attempts, so GALRIRIO1 and GALRIRIO1.8
                // have each been tried before being looked up.
                var textNoteType_GALRIRIO1 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1").First();
                var textNoteType_GALRIRIO18 = new FilteredElementCollector(doc).OfClass(typeof(TextNoteType)).Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.8").First();

                TextNoteOptions opts_C_GALRIRIO15 = new TextNoteOptions();
                opts_C_GALRIRIO15.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts_C_GALRIRIO15.VerticalAlignment = VerticalTextAlignment.Bottom;
                opts_C_GALRIRIO15.TypeId = textNoteType_GALRIRIO15.Id;

                TextNoteOptions opts_L_GALRIRIO15 = new TextNoteOptions();
                opts_L_GALRIRIO15.HorizontalAlignment = HorizontalTextAlignment.Left;
                opts_L_GALRIRIO15.VerticalAlignment = VerticalTextAlignment.Bottom;
                opts_L_GALRIRIO15.TypeId = textNoteType_GALRIRIO15.Id;

                TextNoteOptions opts_R_GALRIRIO15 = new TextNoteOptions();
                opts_R_GALRIRIO15.HorizontalAlignment = HorizontalTextAlignment.Right;
                opts_R_GALRIRIO15.VerticalAlignment = VerticalTextAlignment.Bottom;
                opts_R_GALRIRIO15.TypeId = textNoteType_GALRIRIO15.Id;

                TextNoteOptions opts_R_GALRIRIO18 = new TextNoteOptions();
                opts_R_GALRIRIO18.HorizontalAlignment = HorizontalTextAlignment.Right;
                opts_R_GALRIRIO18.VerticalAlignment = VerticalTextAlignment.Bottom;
                opts_R_GALRIRIO18.TypeId = textNoteType_GALRIRIO18.Id;

                TextNoteOptions opts_C_GALRIRIO1 = new TextNoteOptions();
                opts_C_GALRIRIO1.HorizontalAlignment = HorizontalTextAlignment.Center;
                opts_C_GALRIRIO1.VerticalAlignment = VerticalTextAlignment.Bottom;
                opts_C_GALRIRIO1.TypeId = textNoteType_GALRIRIO1.Id;

                // Offsets are 6 mm to the right or 13 mm to the left of the end point and 1.5 mm
                // above it; a note on the right starts at this point, one on the left ends there.
                XYZ txtTopPoint = new XYZ();

                // Only the exact string "Start" takes this branch; any other value, including
                // null, counts as the other end and reverses the meaning of position. For example,
                // side "Start" with position true puts the label right of cp, while side "End"
                // with position true puts it left.
                if (side == "Start")
                {
                    if (position)
                    {
                        // 6 mm is about 0.0197 ft and 1.5 mm about 0.0049 ft.
                        txtTopPoint = new XYZ(cp.X + MmToFoot(6), cp.Y + MmToFoot(1.5), 0);
                    }
                    else
                    {
                        // 13 mm is about 0.0427 ft, a wider gap than on the right-hand side.
                        txtTopPoint = new XYZ(cp.X - MmToFoot(13), cp.Y + MmToFoot(1.5), 0);
                    }
                }
                else
                {
                    if (position)
                    {
                        txtTopPoint = new XYZ(cp.X - MmToFoot(13), cp.Y + MmToFoot(1.5), 0);
                    }
                    else
                    {
                        txtTopPoint = new XYZ(cp.X + MmToFoot(6), cp.Y + MmToFoot(1.5), 0);
                    }
                }

                // Alignment is chosen from the computed point, not from side or position, so the
                // two always agree: a point right of cp gets left-aligned text and one left of it
                // gets right-aligned text, both bottom-aligned.
                TextNote txt = TextNote.Create(doc, vd.Id, txtTopPoint, cableLabel, txtTopPoint.X > cp.X ? opts_L_GALRIRIO15 : opts_R_GALRIRIO15);
                listId.Add(txt.Id);
                // The data is stored on the note while the transaction is open, so it commits or
                // rolls back with the note.
                GroupClass.StoreDataGalririoCable(txt, avc);

                t.Commit();
            }
        }

        /// <summary>
        /// For example 13 mm / 304.8 gives about 0.0427 ft.
        /// </summary>
        private static double MmToFoot(double length)
        {
            return length / _footToMm;
        }

        /// <summary>
        /// Creates a bounded line between the two points and adds it to the view as a detail curve,
        /// returning the new element id; this needs an open transaction, and Line.CreateBound
        /// throws when the points nearly coincide.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            Line lineIn = Line.CreateBound(P1, P2);
            DetailCurve dcIn = doc.Create.NewDetailCurve(vd, lineIn);

            return dcIn.Id;
        }
    }
}
