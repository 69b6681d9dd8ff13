/*
 * Draws a chassis in the active Revit view as one group of detail lines and text notes: an outer
 * rectangle, divider lines between rows, short tick marks between slots, row and slot numbers, and
 * a name label above. One constructor places the chassis at a point the user picks and takes its
 * side lengths directly in Revit's internal feet. The other reads width and height from the SQLite
 * catalogue by manufacturer and model and places the chassis at the item's stored coordinates,
 * converted from millimetres. Both constructors open one transaction and keep it and the
 * UIDocument in fields. They set _optionsLeft before calling RowNumbers and SlotNumbers, which
 * read those fields to create notes and text types inside that same transaction. Every created
 * element id goes into one list, which becomes a GALRIRIO_Chassis group that gets the item data
 * attached before the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;


using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.SQLite;
using TelneBex.Visio;

namespace TelneBex
{
    /// <summary>
    /// Constructing an instance does all the drawing; there is no separate draw call, and each
    /// instance draws one chassis.
    /// </summary>
    public class DrawChassis
    {
        private const double _inchToMm = 25.4;
        /// <summary>
        /// Derived as 25.4 × 12 = 304.8 millimetres per foot, the divisor MmToFoot uses to turn
        /// millimetre offsets into Revit's internal feet.
        /// </summary>
        private const double _footToMm = _inchToMm * 12;
        private const double _blockWidth = 32;
        private const double _connectorLength = 6;
        private const double _rackUnit = 4.4;
        private const double _unitSign = 2;
        /// <summary>
        /// Left-aligned options on the GALRIRIO_RowSize type, read by RowNumbers, so a constructor
        /// must assign it before the first RowNumbers call.
        /// </summary>
        private TextNoteOptions _optionsLeft;
        private TextNoteOptions _optionsRight;
        /// <summary>
        /// Shared with RowNumbers and SlotNumbers, which take the document and active view from it
        /// rather than from parameters.
        /// </summary>
        private UIDocument _uidoc;
        /// <summary>
        /// The transaction open in the running constructor; SlotNumbers passes it to
        /// CreateTextNoteType so new slot text types are made inside the same transaction as the
        /// drawing.
        /// </summary>
        private Transaction _tr;

        /// <summary>
        /// Clamps a font size in millimetres to MinFontSizeMM..MaxFontSizeMM, for example 0.1
        /// becomes 0.26, 500 becomes 412 and 3 is returned unchanged.
        /// </summary>
        private double ClampFontSize(double sizeMm)
        {
            if (sizeMm < MinFontSizeMM)
            {
                return MinFontSizeMM;
            }
            else if (sizeMm > MaxFontSizeMM)
            {
                return MaxFontSizeMM;
            }
            else
            {
                return sizeMm;
            }
        }

        private double MinFontSizeMM = 0.26;
        private double MaxFontSizeMM = 412;

        // ==========================================================================
        //   when we generate automatically a chassis in the Project Environment
        // ==========================================================================
        public DrawChassis(UIDocument uidoc, double firstSide, double secondSide, double thirdSide, List<string> softOptions, List<string> hard_option, int slots, int rows, string slot_arrangement, GalririoItem avi)
        {
            Document document = uidoc.Document;

            // Assigned before any drawing so RowNumbers and SlotNumbers can reach the document and
            // view through the field.
            _uidoc = uidoc;

            // Every element below is created inside this one transaction; an exception anywhere
            // before Commit, including a cancelled point pick, leaves the using block without
            // committing.
            using (Transaction tr = new Transaction(document, "DrawChassis"))
            {
                tr.Start();

                _tr = tr;

                View activeView = document.ActiveView;

                List<ElementId> groupCollection = new List<ElementId>();

                // +++++ create label name from manufacturer and model
                try
                {
                    // Any failure here is swallowed and the type is then looked up by name, so the
                    // code goes on whether this call made the type or one of that name was already
                    // there; First throws InvalidOperationException if no type of that name
                    // exists.
                    TextNoteTypeMethods.CreateTextNoteType(document, tr, "GALRIRIO2.5", 2.5);
                }
                catch (Exception ex)
                {
                }

                TextNoteType textNoteType = new FilteredElementCollector(document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();

                TextNoteOptions options = new TextNoteOptions();
                options.HorizontalAlignment = HorizontalTextAlignment.Center;
                options.VerticalAlignment = VerticalTextAlignment.Middle;
                options.TypeId = textNoteType.Id;

                // +++++ create label size
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(document, tr, "GALRIRIO1.5", 1.5);
                }
                catch (Exception ex)
                {
                }

                TextNoteType textNoteType2 = new FilteredElementCollector(document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();


                try
                {
                    // Same create-then-look-up pattern; this 1.8 type backs _optionsLeft and so
                    // the row numbers.
                    TextNoteTypeMethods.CreateTextNoteType(document, tr, "GALRIRIO_RowSize", 1.8);
                }
                catch (Exception ex)
                {
                }

                TextNoteType textNoteType3 = new FilteredElementCollector(document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO_RowSize").First();

                TextNoteOptions optionsSlot = new TextNoteOptions();
                optionsSlot.HorizontalAlignment = HorizontalTextAlignment.Right;
                optionsSlot.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsSlot.TypeId = textNoteType2.Id;

                TextNoteOptions options2 = new TextNoteOptions();
                options2.HorizontalAlignment = HorizontalTextAlignment.Left;
                options2.VerticalAlignment = VerticalTextAlignment.Middle;
                options2.TypeId = textNoteType2.Id;


                TextNoteOptions optionsSlotSize = new TextNoteOptions();
                optionsSlotSize.HorizontalAlignment = HorizontalTextAlignment.Left;
                optionsSlotSize.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsSlotSize.TypeId = textNoteType3.Id;
                _optionsLeft = optionsSlotSize;

                TextNoteOptions options3 = new TextNoteOptions();
                options3.HorizontalAlignment = HorizontalTextAlignment.Right;
                options3.VerticalAlignment = VerticalTextAlignment.Middle;
                options3.TypeId = textNoteType2.Id;
                _optionsRight = options3;

                // Waits for the user to click in the view; this point becomes the bottom-left
                // corner and all other geometry is offset from it in feet.
                XYZ point = uidoc.Selection.PickPoint("Select point");

                // Corners run up, across and down from the picked point, so the four lines below
                // close a rectangle firstSide wide along X and secondSide tall along Y, at Z = 0.
                XYZ P2 = new XYZ(point.X, point.Y + secondSide, 0);

                XYZ P3 = new XYZ(point.X + firstSide, point.Y + secondSide, 0);

                XYZ P4 = new XYZ(point.X + firstSide, point.Y, 0);

                groupCollection.Add(CreateLine(document, point, P2, activeView));
                groupCollection.Add(CreateLine(document, P2, P3, activeView));
                groupCollection.Add(CreateLine(document, P3, P4, activeView));
                groupCollection.Add(CreateLine(document, P4, point, activeView));


                // With "V", rows stack along Y and slots run along X inside each row; any other
                // value, including null or lowercase "v", takes the else branch.
                if (slot_arrangement == "V")
                {
                    // compute gradation between vertical lines
                    double step = firstSide / slots;
                    double stepRows = secondSide / rows;
                    // Tick length is 20% of a row's height, for example secondSide 0.5 ft and 2
                    // rows give stepRows 0.25 ft and ticks of 0.05 ft at the bottom and top of
                    // each slot boundary.
                    double StepRowsLR = secondSide / rows * 0.2;


                    // With zero rows neither loop runs, so only the outline and the name label are
                    // drawn.
                    for (int j = 0; j < rows; j++)
                    {
                        // add Horizontal Lines
                        if (j != 0)
                        {
                            // Full-width divider at the bottom edge of row j; j = 0 is skipped
                            // because the outline's bottom line already lies there.
                            XYZ Pa = new XYZ(point.X, point.Y + stepRows * j, 0);
                            XYZ Pb = new XYZ(point.X + firstSide, point.Y + stepRows * j, 0);
                            groupCollection.Add(CreateLine(document, Pa, Pb, activeView));
                        }

                        // Called once per row, before the slot loop, so each row gets exactly one
                        // label whatever the slot count.
                        RowNumbers(groupCollection, secondSide, firstSide, rows, j, slot_arrangement, point);

                        for (int i = 0; i < slots; i++)
                        {
                            // skip the first vertical line
                            if (i != 0)
                            {
                                // Boundary between slot i−1 and slot i, drawn as a tick rising
                                // from the row's bottom edge; i = 0 is skipped because that
                                // boundary is the outline's left side.
                                XYZ P5 = new XYZ(point.X + step * i, point.Y + stepRows * j, 0);
                                XYZ P6 = new XYZ(point.X + step * i, point.Y + stepRows * j + StepRowsLR, 0);
                                groupCollection.Add(CreateLine(document, P5, P6, activeView));

                                // Matching tick hanging down from the row's top edge, leaving the
                                // middle of the boundary open.
                                XYZ P7 = new XYZ(point.X + step * i, point.Y + stepRows * (j + 1), 0);
                                XYZ P8 = new XYZ(point.X + step * i, point.Y + stepRows * (j + 1) - StepRowsLR, 0);
                                groupCollection.Add(CreateLine(document, P7, P8, activeView));

                            }

                            // Called for every slot of every row, so rows × slots number notes are
                            // created.
                            SlotNumbers(groupCollection, firstSide, slots, i, secondSide, rows, j, slot_arrangement, point);
                        }
                    }
                }
                else
                {
                    // Here rows become columns along X, each firstSide / rows wide, and slots
                    // stack along Y inside each column.
                    for (int j = 0; j < rows; j++)
                    {
                        // compute gradation between vertical lines
                        double step = firstSide / rows;
                        double stepRows = secondSide / slots;
                        // Ticks are 20% of a column's width, for example firstSide 1 ft and 4 rows
                        // give columns of 0.25 ft and ticks of 0.05 ft from the left and right
                        // edges of each slot boundary.
                        double StepRowsLR = firstSide / rows * 0.2;

                        // add Vertical Lines
                        if (j != 0)
                        {
                            // Full-height divider at the left edge of column j; j = 0 coincides
                            // with the outline's left side.
                            XYZ Pa = new XYZ(point.X + step * j, point.Y, 0);
                            XYZ Pb = new XYZ(point.X + step * j, point.Y + secondSide, 0);
                            groupCollection.Add(CreateLine(document, Pa, Pb, activeView));
                        }

                        RowNumbers(groupCollection, secondSide, firstSide, rows, j, slot_arrangement, point);

                        for (int i = 0; i < slots; i++)
                        {
                            // skip the first horizontal line
                            if (i != 0)
                            {
                                // Tick entering column j from its left edge at the height of the
                                // boundary between slots i−1 and i.
                                XYZ P5 = new XYZ(point.X + step * j, point.Y + stepRows * i, 0);
                                XYZ P6 = new XYZ(point.X + step * j + StepRowsLR, point.Y + stepRows * i, 0);
                                groupCollection.Add(CreateLine(document, P5, P6, activeView));

                                // Matching tick entering from the column's right edge.
                                XYZ P7 = new XYZ(point.X + step * (j + 1) - StepRowsLR, point.Y + stepRows * i, 0);
                                XYZ P8 = new XYZ(point.X + step * (j + 1), point.Y + stepRows * i, 0);
                                groupCollection.Add(CreateLine(document, P7, P8, activeView));

                            }

                            SlotNumbers(groupCollection, firstSide, slots, i, secondSide, rows, j, slot_arrangement, point);
                        }
                    }
                }

                // create a name of the chassis using the item's sysname

                TextNote newtext2 = TextNote.Create(document, activeView.Id, new XYZ(((point.X + (point.X + firstSide)) / 2), point.Y + (secondSide) + MmToFoot(4), 0), avi.Sysname, options);
                // The name note above is centred on the frame's midpoint in X and placed 4 mm
                // above its top edge with the 2.5 type; its id joins the group like every line.
                groupCollection.Add(newtext2.Id);

                // +++++ Attach data to object
                avi.Type = "Chassis";
                // The caller's item is changed in place: Type is set and Description becomes rows
                // x slots plus the arrangement, for example 2 rows of 16 slots with "V" gives
                // "2x16|V".
                avi.Description = $"{rows}x{slots}|{slot_arrangement}";

                // The group is built from the collected ids only after every element exists;
                // StoreData then attaches the item to that group.
                Group eqpInstance = GroupClass.MakeGroup(document, "GALRIRIO_Chassis", groupCollection);
                GroupClass.StoreData(eqpInstance, avi);

                // Nothing drawn above is kept in the document unless this Commit is reached.
                tr.Commit();
            }

        }

        /// <summary>
        /// Writes the 1-based row number using _optionsLeft. For "V" the numbers count from the top
        /// row down, offset 0.2 mm right and 1.5 mm below the row's top edge. Otherwise each number
        /// sits at the top-left of its column.
        /// </summary>
        void RowNumbers(List<ElementId> groupCollection, double frameheight, double framewidth, int rows, int row, string slot_arrangement, XYZ P1)
        {
            Document document = _uidoc.Document;
            View activeView = _uidoc.ActiveView;

            if (slot_arrangement == "V")
            {
                TextNote row_create = TextNote.Create(document, activeView.Id, new XYZ(P1.X + MmToFoot(0.2), P1.Y + frameheight - (frameheight / rows) * row - MmToFoot(1.5), 0), (row + 1).ToString(), _optionsLeft);
                groupCollection.Add(row_create.Id);
            }
            else
            {
                // For example, with framewidth 1 ft and 4 rows, row index 2 is labelled 3 at X =
                // P1.X + 0.5 ft + 0.2 mm, 1.5 mm below the frame's top edge.
                TextNote row_create2 = TextNote.Create(document, activeView.Id, new XYZ(P1.X + (framewidth / rows) * row + MmToFoot(0.2), P1.Y + frameheight - MmToFoot(1.5), 0), (row + 1).ToString(), _optionsLeft);
                groupCollection.Add(row_create2.Id);
            }
        }

        /// <summary>
        /// Maps the slot count to a text size for slot numbers: up to 8 gives 1.6, 9 to 15 gives
        /// 1.4, 16 to 23 gives 1.0, and 24 or more gives 0.6; zero or negative counts fall in the
        /// first band.
        /// </summary>
        double GetSizeFromSlots(int slots)
        {
            if (slots <= 8)
            {
                return 1.6;
            }
            else if (slots > 8 && slots < 16)
            {
                return 1.4;
            }
            else if (slots >= 16 && slots < 24)
            {
                return 1.0;
            }
            else if (slots >= 24 && slots < 33)
            {
                return 0.6;
            }
            else
            {
                return 0.6;
            }


        }

        /// <summary>
        /// Creates the label for one slot, numbered slot + 1, right-aligned just inside the slot's
        /// far edge; framewidth and frameheight are the whole frame's sides, and the cell size is
        /// derived from them with rows and slots.
        /// </summary>
        void SlotNumbers(List<ElementId> groupCollection, double framewidth, int slots, int slot, double frameheight, int rows, int row, string slot_arrangement, XYZ P1)
        {
            Document document = _uidoc.Document;
            View activeView = _uidoc.ActiveView;
            // Pitch along the axis the slots run on: X for "V", Y otherwise.
            var slotPitch = slot_arrangement == "V" ? framewidth / slots : frameheight / slots;

            double Digit = Math.Round(FeetToMillimeters(slotPitch), 2);

            // The size depends only on the slot count, so every slot number in one chassis gets
            // the same size.
            double fontSize = GetSizeFromSlots(slots);

            TextNoteType textNoteType = null;

            string baseName = "GALRIRIO_SlotFontSize";
            string currentName = baseName;

            // Starts at 1, so the first suffixed name tried is GALRIRIO_SlotFontSize_1.
            int count = 1;

            // Snapshot of all text type names taken once per call; candidate names are checked
            // against this set, so a name already taken is skipped without attempting creation.
            HashSet<string> existingNames = new HashSet<string>(
                new FilteredElementCollector(document).OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>()
                    .Select(t => t.Name)
            );

            // Always creates a new type with a free name (GALRIRIO_SlotFontSize, then _1, _2, and so
            // on), even when a type of the same size already exists. Every slot number adds a type
            // to the document. The loop ends only when a creation succeeds.
            while (true)
            {
                try
                {
                    if (!existingNames.Contains(currentName))
                    {
                        // create new type only if it doesn't exist
                        TextNoteTypeMethods.CreateTextNoteType(document, _tr, currentName, fontSize);
                        // The new type is fetched by the name just used; if the lookup finds
                        // nothing, FirstOrDefault yields null and textNoteType.Id below throws
                        // NullReferenceException.
                        textNoteType = new FilteredElementCollector(document)
                            .OfClass(typeof(TextNoteType))
                            .Cast<TextNoteType>()
                            .FirstOrDefault(q => q.Name == currentName);
                        break;
                    }
                    else
                    {
                        currentName = $"{baseName}_{count}";
                        count++;
                    }
                }
                catch (Exception e){
                    // The counter is shared with the else branch, so suffixes keep rising whether
                    // a name was taken or its creation threw.
                    currentName = $"{baseName}_{count}";
                    count++;

                }
            }

            // Right alignment anchors each number at the point given below, so the text extends
            // leftward into its own slot.
            TextNoteOptions optionsSlotSize = new TextNoteOptions();
            optionsSlotSize.HorizontalAlignment = HorizontalTextAlignment.Right;
            optionsSlotSize.VerticalAlignment = VerticalTextAlignment.Middle;
            optionsSlotSize.TypeId = textNoteType.Id;


            if (slot_arrangement == "V")
            {
                // Anchor is 0.2 mm left of the slot's right edge and 1 mm above the row's bottom
                // edge; for example framewidth 1 ft and 4 slots put slot 0 of row 0 at P1.X + 0.25
                // ft − 0.2 mm.
                TextNote slot_create = TextNote.Create(document, activeView.Id, new XYZ(P1.X + framewidth / slots * (slot + 1) - MmToFoot(0.2), P1.Y + frameheight / rows * row + MmToFoot(1), 0), (slot + 1).ToString(), optionsSlotSize);
                groupCollection.Add(slot_create.Id);
            }
            else
            {
                // Slots are counted from the top: cell index slots − slot − 1 gives the bottom
                // edge of the slot's cell, so with 4 slots slot 0 uses cell 3, the topmost, and
                // slot 3 uses cell 0; X is 0.2 mm inside the column's right edge.
                TextNote slot_create2 = TextNote.Create(document, activeView.Id, new XYZ(P1.X + framewidth / rows * (row + 1) - MmToFoot(0.2), P1.Y + frameheight / slots * (slots - slot - 1) + MmToFoot(1), 0), (slot + 1).ToString(), optionsSlotSize);
                groupCollection.Add(slot_create2.Id);
            }
        }

        /// <summary>
        /// Delegates to Geometry.StaticGeometry.FootToMM; in this class only SlotNumbers calls it.
        /// </summary>
        static public double FeetToMillimeters(double feet)
        {
            return Geometry.StaticGeometry.FootToMM(feet);
        }

        /// <summary>
        /// Divides by 304.8, for example 25.4 mm becomes about 0.0833 ft and 3048 mm becomes 10 ft.
        /// </summary>
        static double MmToFoot(double length)
        {
            //  1 inch=	1/12  foot	= 25.4 mm
            return length / _footToMm;
        }

        /// <summary>
        /// Draws one straight detail line in the given view and returns its id for grouping;
        /// Line.CreateBound throws when the endpoints are closer than Revit's short-curve
        /// tolerance, so a zero side length or a very short tick fails here.
        /// </summary>
        ElementId CreateLine(Document doc,  XYZ P1, XYZ P2, View vd)
        {
            Line line = Line.CreateBound(P1, P2);
            DetailCurve detailCurve = doc.Create.NewDetailCurve(vd, line);

            return detailCurve.Id;
        }



        /// <summary>
        /// Builds the chassis for a catalogue item at its stored coordinates; the outline size
        /// comes from the database, while slots, rows and the arrangement string come from the
        /// caller.
        /// </summary>
        public DrawChassis(UIDocument uidoc, int slots, int rows, string chassisConfiguration, GalririoItemCoordinates item)
        {
            Document document = uidoc.Document;

            _uidoc = uidoc;

            List<string> size = new List<string>();
            string catalogPower = string.Empty;

            // compute size of the chassis
            try
            {
                // The query joins width, height and depth with '?' into one string; single quotes
                // in manufacturer and model are doubled, and both sides are compared in upper
                // case.
                var sizeStr = SQLiteMethods.GetSizeSQLite(item.Manufacturer, "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) =  '" + item.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + item.Model.ToUpper().Replace("'", "''") + "'");
                // Splitting on '?' puts width at index 0 and height at index 1, which become
                // firstSide and secondSide below.
                size = sizeStr.Split(new char[] { '?' }).ToList();

                // catalogPower starts empty, so the power is looked up and stored as the catalogue
                // value, as every other item keeps its Power.
                if (string.IsNullOrEmpty(catalogPower))
                {
                    var power = SQLiteMethods.GetSizeSQLite(item.Manufacturer, "SELECT Power from Full_Table WHERE upper(Manufacturer) =  '" + item.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + item.Model.ToUpper().Replace("'", "''") + "'");
                    catalogPower = power.ToString();
                }
            }
            catch (Exception e)
            {
                string message = e.Message;
                // Any exception from either lookup shows this message and returns before a
                // transaction is opened, so nothing is drawn.
                System.Windows.MessageBox.Show("\nThe device doesn't exist in your database");
                return;
            }

            // XmlConvert parses with '.' as the decimal separator whatever the user's culture; the
            // catalogue value is divided by 10 before conversion, for example 4826 gives 482.6,
            // about 1.583 ft.
            var firstSide = MmToFoot(XmlConvert.ToDouble(size[0]) / 10);
            var secondSide = MmToFoot(XmlConvert.ToDouble(size[1]) / 10);

            using (Transaction tr = new Transaction(document, "DrawChassis"))
            {
                tr.Start();

                _tr = tr;

                View activeView = document.ActiveView;

                List<ElementId> groupCollection = new List<ElementId>();

                // +++++ create label name from manufacturer and model
                try
                {
                    // Same text types as the other constructor, created or found by name in this
                    // transaction.
                    TextNoteTypeMethods.CreateTextNoteType(document, tr, "GALRIRIO2.5", 2.5);
                }
                catch (Exception ex)
                {
                }

                TextNoteType textNoteType = new FilteredElementCollector(document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO2.5").First();

                TextNoteOptions options = new TextNoteOptions();
                options.HorizontalAlignment = HorizontalTextAlignment.Center;
                options.VerticalAlignment = VerticalTextAlignment.Middle;
                options.TypeId = textNoteType.Id;

                // +++++ create label size
                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(document, tr, "GALRIRIO1.5", 1.5);
                }
                catch (Exception ex)
                {
                }

                TextNoteType textNoteType2 = new FilteredElementCollector(document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();


                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(document, tr, "GALRIRIO_RowSize", 1.8);
                }
                catch (Exception ex)
                {
                }

                TextNoteType textNoteType3 = new FilteredElementCollector(document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO_RowSize").First();

                TextNoteOptions optionsSlot = new TextNoteOptions();
                optionsSlot.HorizontalAlignment = HorizontalTextAlignment.Right;
                optionsSlot.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsSlot.TypeId = textNoteType2.Id;

                TextNoteOptions options2 = new TextNoteOptions();
                options2.HorizontalAlignment = HorizontalTextAlignment.Left;
                options2.VerticalAlignment = VerticalTextAlignment.Middle;
                options2.TypeId = textNoteType2.Id;


                TextNoteOptions optionsSlotSize = new TextNoteOptions();
                optionsSlotSize.HorizontalAlignment = HorizontalTextAlignment.Left;
                optionsSlotSize.VerticalAlignment = VerticalTextAlignment.Middle;
                optionsSlotSize.TypeId = textNoteType3.Id;
                _optionsLeft = optionsSlotSize;

                TextNoteOptions options3 = new TextNoteOptions();
                options3.HorizontalAlignment = HorizontalTextAlignment.Right;
                options3.VerticalAlignment = VerticalTextAlignment.Middle;
                options3.TypeId = textNoteType2.Id;
                _optionsRight = options3;

                // the first/left point, taken from the item's coordinates
                XYZ P1 = new XYZ(MmToFoot(item.X), MmToFoot(item.Y), 0);

                // P1 above is item.X and item.Y read as millimetres and converted to feet, for
                // example 3048 gives 10 ft; the outline is then drawn from it as for a picked
                // point.
                XYZ P2 = new XYZ(P1.X, P1.Y + secondSide, 0);

                XYZ P3 = new XYZ(P1.X + firstSide, P1.Y + secondSide, 0);

                XYZ P4 = new XYZ(P1.X + firstSide, P1.Y, 0);

                groupCollection.Add(CreateLine(document, P1, P2, activeView));
                groupCollection.Add(CreateLine(document, P2, P3, activeView));
                groupCollection.Add(CreateLine(document, P3, P4, activeView));
                groupCollection.Add(CreateLine(document, P4, P1, activeView));


                // The grid, row numbers and slot numbers below follow the same rules as in the
                // other constructor, with P1 in place of the picked point.
                if (chassisConfiguration == "V")
                {
                    // compute gradation between vertical lines
                    double step = firstSide / slots;
                    double stepRows = secondSide / rows;
                    double StepRowsLR = secondSide / rows * 0.2;


                    for (int j = 0; j < rows; j++)
                    {
                        // add Horizontal Lines
                        if (j != 0)
                        {
                            XYZ Pa = new XYZ(P1.X, P1.Y + stepRows * j, 0);
                            XYZ Pb = new XYZ(P1.X + firstSide, P1.Y + stepRows * j, 0);
                            groupCollection.Add(CreateLine(document, Pa, Pb, activeView));
                        }

                        RowNumbers(groupCollection, secondSide, firstSide, rows, j, chassisConfiguration, P1);

                        for (int i = 0; i < slots; i++)
                        {
                            // skip the first vertical line
                            if (i != 0)
                            {
                                XYZ P5 = new XYZ(P1.X + step * i, P1.Y + stepRows * j, 0);
                                XYZ P6 = new XYZ(P1.X + step * i, P1.Y + stepRows * j + StepRowsLR, 0);
                                groupCollection.Add(CreateLine(document, P5, P6, activeView));

                                XYZ P7 = new XYZ(P1.X + step * i, P1.Y + stepRows * (j + 1), 0);
                                XYZ P8 = new XYZ(P1.X + step * i, P1.Y + stepRows * (j + 1) - StepRowsLR, 0);
                                groupCollection.Add(CreateLine(document, P7, P8, activeView));

                            }

                            SlotNumbers(groupCollection, firstSide, slots, i, secondSide, rows, j, chassisConfiguration, P1);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < rows; j++)
                    {
                        // compute gradation between vertical lines
                        double step = firstSide / rows;
                        double stepRows = secondSide / slots;
                        double StepRowsLR = firstSide / rows * 0.2;

                        // add Vertical Lines
                        if (j != 0)
                        {
                            XYZ Pa = new XYZ(P1.X + step * j, P1.Y, 0);
                            XYZ Pb = new XYZ(P1.X + step * j, P1.Y + secondSide, 0);
                            groupCollection.Add(CreateLine(document, Pa, Pb, activeView));
                        }

                        RowNumbers(groupCollection, secondSide, firstSide, rows, j, chassisConfiguration, P1);

                        for (int i = 0; i < slots; i++)
                        {
                            // skip the first horizontal line
                            if (i != 0)
                            {
                                XYZ P5 = new XYZ(P1.X + step * j, P1.Y + stepRows * i, 0);
                                XYZ P6 = new XYZ(P1.X + step * j + StepRowsLR, P1.Y + stepRows * i, 0);
                                groupCollection.Add(CreateLine(document, P5, P6, activeView));

                                XYZ P7 = new XYZ(P1.X + step * (j + 1) - StepRowsLR, P1.Y + stepRows * i, 0);
                                XYZ P8 = new XYZ(P1.X + step * (j + 1), P1.Y + stepRows * i, 0);
                                groupCollection.Add(CreateLine(document, P7, P8, activeView));

                            }

                            SlotNumbers(groupCollection, firstSide, slots, i, secondSide, rows, j, chassisConfiguration, P1);
                        }
                    }
                }

                // create a name of the chassis using the item's sysname

                TextNote newtext2 = TextNote.Create(document, activeView.Id, new XYZ(((P1.X + (P1.X + firstSide)) / 2), P1.Y + (secondSide) + MmToFoot(4), 0), item.Sysname, options);
                groupCollection.Add(newtext2.Id);

                // +++++ Attach data to object
                var aItem = new GalririoItem()
                {
                    Sysname = item.Sysname,
                    Manufacturer = item.Manufacturer,
                    Model = item.Model,
                    IP = item.IP ?? string.Empty,
                    Description = item.Description,
                    Location = item.Location,
                    Power = catalogPower,
                };

                // Set on the new GalririoItem, so the caller's item is left unchanged; IP falls
                // back to an empty string when the item has none.
                aItem.Type = "Chassis";
                // Replaces the copied Description with the layout string, for example "3x8|H" for
                // 3 rows of 8 slots and arrangement "H".
                aItem.Description = $"{rows}x{slots}|{chassisConfiguration}";

                Group eqpInstance = GroupClass.MakeGroup(document, "GALRIRIO_Chassis", groupCollection);

                // Power stored here is the catalogue value read before the transaction opened.
                GroupClass.StoreData(eqpInstance, aItem);

                tr.Commit();
            }

        }
    }
}
