/*
 * Places one cable-number text note in the active view at a point given in millimetres and
 * attaches parsed cable data to it. The constructor does all the work. It splits the item's
 * pipe-delimited Model and Description strings into out-end and in-end fields of a GalririoCable.
 * Then, inside one transaction, it makes sure the GALRIRIO text note types exist, looks each one
 * up by name, builds alignment options, creates the note and passes it with the cable data to
 * GroupClass.StoreDataGalririoCable before committing. MmToFoot converts the millimetre
 * coordinates into Revit's internal feet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Revit;
using System.Windows;
using TelneBex.SHARED;
using TelneBex.Visio;

namespace TelneBex
{
    class CreateCableLabel
    {
        const double _inchToMm = 25.4;
        /// <summary>
        /// Millimetres per foot: 25.4 * 12 = 304.8, the divisor MmToFoot uses to turn drawing
        /// millimetres into Revit feet.
        /// </summary>
        const double _footToMm = _inchToMm * 12.0;
        const double _connectorLength = 6;
        const double _rackUnit = 4.4; //mm
        const double _unitSign = 2;  //mm
        /// <summary>
        /// Default block width, overwritten from Settings.BlockWidth at the start of each
        /// constructor call.
        /// </summary>
        double _blockWidth = 32;

        public CreateCableLabel(UIDocument uidoc, GalririoItemCoordinates item)
        {
            Document doc = uidoc.Document;

            GalririoCable cableInfo = new GalririoCable();

            _blockWidth = Settings.BlockWidth;

            cableInfo.CableNumber = item.Sysname;

            // Model holds the out end as pipe-separated fields, and index 3 is skipped. For
            // "A|B|C|D|E|F" this gives SysnameOut A, ConnectorOut B, DescriptionOut C, LocationOut
            // E and ModelOut F. Fewer than six fields makes the index 5 read throw
            // IndexOutOfRangeException, and a null Model throws NullReferenceException.
            cableInfo.SysnameOut = item.Model.Split('|')[0];
            cableInfo.ConnectorOut = item.Model.Split('|')[1];
            cableInfo.DescriptionOut = item.Model.Split('|')[2];
            cableInfo.LocationOut = item.Model.Split('|')[4];
            cableInfo.ModelOut = item.Model.Split('|')[5];

            // Description is parsed the same way for the in end, with the same six-field minimum.
            cableInfo.SysnameIn = item.Description.Split('|')[0];
            cableInfo.ConnectorIn = item.Description.Split('|')[1];
            cableInfo.DescriptionIn = item.Description.Split('|')[2];
            cableInfo.LocationIn = item.Description.Split('|')[4];
            cableInfo.ModelIn = item.Description.Split('|')[5];

            // Length and type start as empty strings rather than null.
            cableInfo.CableLength = "";
            cableInfo.CableType = "";

            // Revit only allows element and type creation inside a started transaction; if an
            // exception escapes before Commit, disposing the transaction rolls every change back.
            using (Transaction t = new Transaction(doc, "DrawLines"))
            {

                t.Start();

                View vd = doc.ActiveView;

                List<ElementId> listId = new List<ElementId>();

                // Any exception from creating the type is ignored, so an already existing type of
                // that name does not stop the command; the lookup by name that follows then picks
                // it up.
                try
                {
                    Additional.TextNoteTypeMethods.CreateTextNoteType(doc, t, "GALRIRIO2.5", 2.5);
                }
                catch (Exception)
                {
                }

                // First throws InvalidOperationException if no text note type is named
                // GALRIRIO2.5, which aborts the constructor and rolls back the transaction.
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

                // These lookups run after all four creation attempts, so each type has had its
                // chance to be made before its options are built.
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

                // Item coordinates are millimetres in the view plane, so 304.8 mm becomes 1 foot;
                // Z is fixed at 0.
                XYZ txtTopPoint = new XYZ(MmToFoot(item.X), MmToFoot(item.Y), 0);

                // Right and bottom alignment makes the cable number end at the given point and sit
                // on it.
                TextNote txt = TextNote.Create(doc, vd.Id, txtTopPoint, item.Sysname, opts_R_GALRIRIO15);
                listId.Add(txt.Id);
                // The cable data is stored while the transaction is still open, so it commits or
                // rolls back together with the note.
                GroupClass.StoreDataGalririoCable(txt, cableInfo);

                t.Commit();
            }
        }

        /// <summary>
        /// Divides by 304.8; for example 6 mm gives about 0.0197 ft.
        /// </summary>
        private static double MmToFoot(double length)
        {
            return length / _footToMm;
        }

        /// <summary>
        /// Draws a straight detail line from P1 to P2 in the given view and returns its id; it must
        /// run inside an open transaction, and Line.CreateBound throws if the two points are too
        /// close together.
        /// </summary>
        private ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            Line lineIn = Line.CreateBound(P1, P2);
            DetailCurve dcIn = doc.Create.NewDetailCurve(vd, lineIn);

            return dcIn.Id;
        }
    }
}
