/*
 * Draws tables into the active view as detail lines and centred text notes, starting at a point
 * the user picks and growing to the right and downward. Four DrawTable overloads build different
 * tables: reflected item properties, a fixed four-column rack listing, a device-by-attribute
 * matrix read from SQLite, and reflected cable properties. Each one follows the same order: pick a
 * point, open one transaction, make sure the "GALRIRIO1.5" text type exists, lay out cells in
 * millimetres converted to feet by MmToFoot, draw them with CreateLine and TextNote.Create,
 * collect every element id, hand the ids to GroupClass.MakeGroup and commit. Every row is 5 mm
 * high, while column widths come from text length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Attributes.Classes;
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.Tables.GUI;
using TelneBex.SQLite;
using Autodesk.Revit.UI;


namespace TelneBex.Tables
{
    public static class Table
    {
        const double _inchToMm = 25.4;
        /// <summary>
        /// Millimetres in one foot (25.4 * 12 = 304.8). Revit's internal length unit is the foot,
        /// so every millimetre size in the layout passes through MmToFoot.
        /// </summary>
        const double _footToMm = _inchToMm * 12;
        const double x = 32;
        const double y = 5;
        /// <summary>
        /// Converts millimetres to feet. For example, the 5 mm row height becomes 5 / 304.8 ≈
        /// 0.0164 ft.
        /// </summary>
        static double MmToFoot(double length)
        {
            return length / _footToMm;
        }

        /// <summary>
        /// Draws one straight detail line from P1 to P2 in view vd and returns its id so callers
        /// can collect it for the group. It must run inside an open transaction, and
        /// Line.CreateBound throws if the two points are too close together.
        /// </summary>
        private static ElementId CreateLine(Document doc, XYZ P1, XYZ P2, View vd)
        {
            Line line = Line.CreateBound(P1, P2);
            DetailCurve dc = doc.Create.NewDetailCurve(vd, line);

            return dc.Id;
        }

        /// <summary>
        /// Returns the length in characters of the longest non-null string in the given column,
        /// scanning every row including any header row. It returns 0 when the column holds only
        /// nulls. Callers turn this count into millimetres.
        /// </summary>
        private static double GetWidth(int column, string[,] str)
        {
            int j = 0;
            for (int i = 0; i < str.GetLength(0); i++)
            {
                if (str[i, column] != null)
                    if (str[i, column].Length > j)
                        j = str[i, column].Length;
            }
            return j;
        }
        /// <summary>
        /// Draws a grid with one row per device, plus a header row when drawHeaders is set. Each
        /// column is one selected header, and each cell is 5 mm high. Every HeaderText must name a
        /// public property of GalririoItem whose value is non-null, because the property is read by
        /// reflection and then ToString is called on it.
        /// </summary>
        public static void DrawTable(List<GalririoItemHeader> selectedHeaders, bool drawHeaders, List<GalririoItem> devices, UIDocument uidoc)
        {
            // Pick the box to print the sheet schedule into
            XYZ pickPoint = uidoc.Selection.PickPoint("Select point");
            // pt is the moving top-left corner of the current cell, while pickPoint stays fixed as
            // the table origin that each new row returns to.
            XYZ pt = pickPoint;

            // Everything drawn below lives in one transaction. If an exception escapes before
            // Commit, disposing the uncommitted transaction rolls back every line and note already
            // created.
            using (Transaction tr = new Transaction(uidoc.Document, "DrawGetInfoTable"))
            {
                tr.Start();

                try
                {
                    // Any exception from creating the text type is ignored. The lookup below still
                    // needs a TextNoteType named "GALRIRIO1.5" to exist, otherwise First throws.
                    TextNoteTypeMethods.CreateTextNoteType(uidoc.Document, tr, "GALRIRIO1.5", 1.5);
                }
                catch(Exception e) { }
                // The type is found by name, so a type of that name that already existed before
                // this call is picked up as well.
                TextNoteType textNoteType = new FilteredElementCollector(uidoc.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();
                
                // Centred alignment, together with placing each note at the cell midpoint, puts
                // the text in the middle of its cell.
                TextNoteOptions tno = new TextNoteOptions();
                tno.HorizontalAlignment = HorizontalTextAlignment.Center;
                tno.VerticalAlignment = VerticalTextAlignment.Middle;
                tno.TypeId = textNoteType.Id;
                List<ElementId> Ids = new List<ElementId>();
               

                // All lines and notes go into the active view, so that view must accept detail
                // curves; a 3D view does not.
                View a = uidoc.Document.ActiveView;

                // num is the row offset for data. With drawHeaders the header text occupies row 0
                // and devices start at row 1.
                int num = drawHeaders ? 1 : 0;

                // строчки ==== столбцы
                string[ , ] arr = new string[devices.Count + num , selectedHeaders.Count];
             
                if (drawHeaders == true)
                {
                    for (int k = 0; k < selectedHeaders.Count; k++)
                    { arr[0, k] = selectedHeaders[k].HeaderText; }
                }

                int i = num;
                // Fills one row per device in list order. Cell [i, j] gets the string form of the
                // property named by header j.
                foreach (GalririoItem device in devices)
                {
                    for (int j = 0; j < selectedHeaders.Count; j++)
                    {
                        Type type = typeof(GalririoItem);
                        // If the header text names no GalririoItem property, GetProperty returns null
                        // and the next line throws.
                        System.Reflection.PropertyInfo itemProperty = type.GetProperty(selectedHeaders[j].HeaderText);

                        arr[i, j] = itemProperty.GetValue(device, null).ToString();
                    }

                    i++;
                }

                // Maps column index to width in mm, filled once here and read for every row below.
                Dictionary<int, double> width = new Dictionary<int, double>();

                for (int j = 0; j < selectedHeaders.Count; j++)
                {
                    // Width in mm is 1.7 per character of the longest cell plus 10 mm of padding.
                    // A 12-character column gives 1.7 * 12 + 10 = 30.4 mm, and an all-empty column
                    // still gets 10 mm.
                    double width1 = 1.7 * GetWidth(j, arr) + 10;
                    width.Add(j, width1);
                }
                XYZ useless = pickPoint;
                //высота таблицы
                for (int k = 0; k < devices.Count+num; k++)
                {
                    //ширина таблицы
                    for (int j = 0; j < selectedHeaders.Count; j++)
                    {
                        // Corners of the cell: P1 top-left, P2 top-right, P3 bottom-left, P4
                        // bottom-right, with the cell 5 mm tall. All four edges are drawn for
                        // every cell, so edges shared with neighbours are drawn twice.
                        XYZ P1 = pt;
                        XYZ P2 = new XYZ(pt.X + MmToFoot(width[j]), pt.Y, 0);
                        XYZ P3 = new XYZ(pt.X, pt.Y - MmToFoot(5), 0);
                        XYZ P4 = new XYZ(pt.X + MmToFoot(width[j]), pt.Y - MmToFoot(5), 0);
                        useless = P4;
                        Ids.Add(CreateLine(uidoc.Document, P3, P1, a));
                        Ids.Add(CreateLine(uidoc.Document, P1, P2, a));
                        Ids.Add(CreateLine(uidoc.Document, P2, P4, a));
                        Ids.Add(CreateLine(uidoc.Document, P3, P4, a));
                        // Null or empty cells get borders but no text note.
                        if (!string.IsNullOrEmpty(arr[k, j]))
                        {
                            TextNote text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P1.X + P4.X) / 2, (P1.Y + P4.Y) / 2, 0), arr[k, j], tno);
                            Ids.Add(text1.Id);
                        }
                        // Moves to the next cell's top-left corner on the same row.
                        pt = new XYZ(pt.X + MmToFoot(width[j]), P2.Y, 0);
                    }
                    // Starts the next row at the origin's X, 5 mm lower per finished row; after
                    // row k = 2 the next top edge sits 15 mm below the pick point. Rebuilding from
                    // pickPoint keeps every row flush with the left edge.
                    pt = new XYZ(pickPoint.X, pickPoint.Y - MmToFoot(5 * (k + 1)), 0);


                }
                // Every line and note id gathered above is passed to GroupClass.MakeGroup under
                // the name GALRIRIO_Table before the commit.
                var group = GroupClass.MakeGroup(uidoc.Document, "GALRIRIO_Table", Ids);

                tr.Commit();
            }
        }
        /// <summary>
        /// Draws a rack listing: a 210 mm wide title row holding selectedRack, then one 5 mm row
        /// per device. Each device row has fixed columns of 65, 35, 100 and 10 mm for Location,
        /// Sysname, manufacturer/model or type, and a constant "1". The column offsets 0, 65, 100
        /// and 200 mm add up to the title width, so the grid lines meet.
        /// </summary>
        public static void DrawTable(string selectedRack, List<GalririoItem> devices, UIDocument uidoc)
        {
            // Pick the box to print the sheet schedule into
            XYZ pickPoint = uidoc.Selection.PickPoint("Select point");
            XYZ pt = pickPoint;

            using (Transaction tr = new Transaction(uidoc.Document, "DrawRackInfoTable"))
            {
                tr.Start();
                try
                {
                    // Same text-type setup as the item table: creation errors are swallowed, and
                    // the lookup by name must then succeed.
                    TextNoteTypeMethods.CreateTextNoteType(uidoc.Document, tr, "GALRIRIO1.5", 1.5);
                }
                catch(Exception e) { }
                TextNoteType textNoteType = new FilteredElementCollector(uidoc.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                TextNoteOptions tno = new TextNoteOptions();
                tno.HorizontalAlignment = HorizontalTextAlignment.Center;
                tno.VerticalAlignment = VerticalTextAlignment.Middle;
                tno.TypeId = textNoteType.Id;
                List<ElementId> Ids = new List<ElementId>();
                Dictionary<int, double> width = new Dictionary<int, double>();

                View a = uidoc.Document.ActiveView;

                // Title row: its top, right and left edges are drawn here. Its bottom edge comes
                // from the first device row's top lines.
                XYZ P1 = new XYZ(pickPoint.X + MmToFoot(210), pickPoint.Y, 0);
                Ids.Add(CreateLine(uidoc.Document, pickPoint, P1, a));

                XYZ P2 = new XYZ(pickPoint.X + MmToFoot(210), pickPoint.Y - MmToFoot(5), 0);
                Ids.Add(CreateLine(uidoc.Document, P1, P2, a));

                // pt now sits at the title's bottom-left corner, which is the top-left of the
                // first device row.
                pt = new XYZ(pickPoint.X, P2.Y, 0);
                Ids.Add(CreateLine(uidoc.Document, pickPoint, pt, a));

                TextNote text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((pickPoint.X + P1.X) / 2, (pickPoint.Y + P2.Y) / 2, 0), selectedRack, tno);
                Ids.Add(text1.Id);
                // Each cell draws only its left, top and right edges. The row's bottom is drawn
                // once at the end of the iteration as a single 210 mm line.
                for (int i = 0; i < devices.Count; i++)
                {
                    P1 = pt;
                    P2 = new XYZ(pt.X + MmToFoot(65), pt.Y, 0);
                    XYZ P3 = new XYZ(pt.X, pt.Y - MmToFoot(5), 0);
                    XYZ P4 = new XYZ(pt.X + MmToFoot(65), pt.Y - MmToFoot(5), 0);

                    Ids.Add(CreateLine(uidoc.Document, P3, P1, a));
                    Ids.Add(CreateLine(uidoc.Document, P1, P2, a));
                    Ids.Add(CreateLine(uidoc.Document, P2, P4, a));
                    // Kept so the full-width bottom edge can run from the row's bottom-left corner
                    // to the last cell's bottom-right corner.
                    XYZ rowBottomLeft = P3;
                    // Only an exactly empty Location skips the note. The text is centred between
                    // P1 and P4.
                    if (devices.ElementAt(i).Location != "")
                    {
                        text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P1.X + P4.X) / 2, (P1.Y + P4.Y) / 2, 0), devices.ElementAt(i).Location, tno);
                        Ids.Add(text1.Id);
                    }

                    // The second column starts 65 mm right of the row start and is 35 mm wide.
                    P1 = new XYZ(pt.X + MmToFoot(65), pt.Y, 0);
                    P2 = new XYZ(P1.X + MmToFoot(35), P1.Y, 0);
                    P3 = new XYZ(P1.X, P1.Y - MmToFoot(5), 0);
                    P4 = new XYZ(P1.X + MmToFoot(35), P1.Y - MmToFoot(5), 0);
                    Ids.Add(CreateLine(uidoc.Document, P3, P1, a));
                    Ids.Add(CreateLine(uidoc.Document, P1, P2, a));
                    Ids.Add(CreateLine(uidoc.Document, P2, P4, a));
                    if (devices.ElementAt(i).Sysname != "")
                    {
                        text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P1.X + P4.X) / 2, (P1.Y + P4.Y) / 2, 0), devices.ElementAt(i).Sysname, tno);
                        Ids.Add(text1.Id);
                    }

                    // The third column starts at 100 mm and is 100 mm wide.
                    P1 = new XYZ(pt.X + MmToFoot(100), pt.Y, 0);
                    P2 = new XYZ(P1.X + MmToFoot(100), P1.Y, 0);
                    P3 = new XYZ(P1.X, P1.Y - MmToFoot(5), 0);
                    P4 = new XYZ(P1.X + MmToFoot(100), P1.Y - MmToFoot(5), 0);
                    Ids.Add(CreateLine(uidoc.Document, P3, P1, a));
                    Ids.Add(CreateLine(uidoc.Document, P1, P2, a));
                    Ids.Add(CreateLine(uidoc.Document, P2, P4, a));
                    // For items whose Type is "Device", the cell shows Manufacturer and Model
                    // joined by a space, and is skipped when both are blank after trimming. Any
                    // other non-empty Type is shown as it is.
                    if (devices.ElementAt(i).Type == "Device")
                    {
                        if (string.Format("{0} {1}", devices.ElementAt(i).Manufacturer, devices.ElementAt(i).Model).Trim() != "")
                        {
                            text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P1.X + P4.X) / 2, (P1.Y + P4.Y) / 2, 0), string.Format("{0} {1}", devices.ElementAt(i).Manufacturer, devices.ElementAt(i).Model), tno);
                            Ids.Add(text1.Id);
                        }
                    }
                    else
                    {
                        if (devices.ElementAt(i).Type != "")
                        {
                            text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P1.X + P4.X) / 2, (P1.Y + P4.Y) / 2, 0), devices.ElementAt(i).Type, tno);
                            Ids.Add(text1.Id);
                        }
                    }

                    // The last column spans 200 to 210 mm and always shows "1".
                    P1 = new XYZ(pt.X + MmToFoot(200), pt.Y, 0);
                    P2 = new XYZ(P1.X + MmToFoot(10), P1.Y, 0);
                    P3 = new XYZ(P1.X, P1.Y - MmToFoot(5), 0);
                    P4 = new XYZ(P1.X + MmToFoot(10), P1.Y - MmToFoot(5), 0);
                    Ids.Add(CreateLine(uidoc.Document, P3, P1, a));
                    Ids.Add(CreateLine(uidoc.Document, P1, P2, a));
                    Ids.Add(CreateLine(uidoc.Document, P2, P4, a));

                    text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P1.X + P4.X) / 2, (P1.Y + P4.Y) / 2, 0), "1", tno);
                    Ids.Add(text1.Id);

                    // Bottom edge for the whole row, from rowBottomLeft at x = 0 to P4 at x = 210
                    // mm.
                    Ids.Add(CreateLine(uidoc.Document, rowBottomLeft, P4, a));


                    // The next row begins 5 mm lower at the same X, because P3.Y is pt.Y minus 5
                    // mm.
                    pt = new XYZ(pt.X, P3.Y, 0);
                }
                var group = GroupClass.MakeGroup(uidoc.Document, "GALRIRIO_Table", Ids);

                tr.Commit();
            }
        }
        /// <summary>
        /// Draws a project-attribute table. Row 0 lists the attribute names, column 0 lists the
        /// device sysnames, and each other cell holds that device's attribute value read from
        /// GalririoParameters.sqlite3 in filePath.
        /// </summary>
        public static void DrawTable(List<string> attributes, List<string> devices, string filePath, UIDocument uidoc)
        {
            // Pick the box to print the sheet schedule into
            XYZ pickPoint = uidoc.Selection.PickPoint("Select point");
            XYZ pt = pickPoint;
            // Inserting an empty entry at index 0 of both lists makes row 0 the attribute header
            // row and column 0 the sysname column. These are the caller's own lists, so they stay
            // changed after the call returns.
            devices.Insert(0, "");
            attributes.Insert(0, "");
            using (Transaction tr = new Transaction(uidoc.Document, "DrawProjectAttibutesTable"))
            {
                tr.Start();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(uidoc.Document, tr, "GALRIRIO1.5", 1.5);
                }
                catch(Exception ex) { }
                TextNoteType textNoteType = new FilteredElementCollector(uidoc.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                TextNoteOptions tno = new TextNoteOptions();
                tno.HorizontalAlignment = HorizontalTextAlignment.Center;
                tno.VerticalAlignment = VerticalTextAlignment.Middle;
                tno.TypeId = textNoteType.Id;
                List<ElementId> Ids = new List<ElementId>();

                View a = uidoc.Document.ActiveView;
                // Column widths in mm keyed by column index, filled by the first pass and read by
                // the drawing pass.
                Dictionary<int, double> width = new Dictionary<int, double>();

                // setting widthes of the row
                for (int i = 0; i < devices.Count; i++)
                {
                    // Loads all attribute rows for this sysname from GalririoParameters.sqlite3 in
                    // filePath. Doubling single quotes keeps a sysname such as A'1 inside the SQL
                    // string literal. Row 0 also runs this query, with an empty sysname.
                    List<ProjectAttribute> attrs = SQLiteMethods.ReturnProjectAttributes("Data Source=" + filePath + "\\GalririoParameters.sqlite3", String.Format("SELECT * FROM Devices WHERE sysname='{0}'", devices.ElementAt(i).Replace("'", "''")));


                    for (int j = 0; j < attributes.Count; j++)
                    {
                        String vl = "";

                        // Cell text mirrors the drawing pass. Row 0 holds the attribute name and
                        // column 0 the sysname. Other cells hold the Value of the first attribute
                        // whose ParameterForeign equals this column's name, or stay empty when
                        // none matches and First throws.
                        if (i == 0)
                        {
                            vl = attributes.ElementAt(j);
                        }
                        else
                            if (j == 0)
                        {
                            vl = devices.ElementAt(i);
                        }
                        else
                        {
                            if (attrs.Count > 0)
                            {
                                try
                                {
                                    vl = attrs.Where(x => x.ParameterForeign == attributes.ElementAt(j)).First().Value;
                                }
                                catch (Exception ex)
                                { vl = ""; }
                            }
                            else
                            {
                                vl = "";
                            }
                        }


                        // Width rule in mm: the first value seen in a column sets 2 mm per
                        // character, or 20 mm when empty. Later values raise it to 2 mm per
                        // character if longer and clamp it to at least 20. For example, header
                        // "Name" gives 8 mm, the first device row lifts it to 20, and a
                        // 15-character value makes it 30. With no devices only the header pass
                        // runs, so the 8 mm stays.
                        if (width.ContainsKey(j))
                        {
                            if (width[j] < vl.Length * 2)
                            {
                                width[j] = vl.Length * 2;
                            }
                            //20 - минимальное значение
                            if (width[j] < 20)
                            {
                                width[j] = 20;
                            }
                        }
                        else
                        {
                            if (vl.Length == 0)
                            {
                                width[j] = 20;
                            }
                            else
                            {
                                width[j] = vl.Length * 2;
                            }
                        }

                    }

                }
                // Drawing pass: each cell draws only its top and left edges. The right end and the
                // bottom of the row are added after the inner loop.
                for (int i = 0; i < devices.Count; i++)
                {

                    // attributes
                    for (int j = 0; j < attributes.Count; j++)
                    {
                        XYZ P2 = new XYZ(pt.X + MmToFoot(width[j]), pt.Y, 0);
                        Ids.Add(CreateLine(uidoc.Document, pt, P2, a));
                        XYZ P3 = new XYZ(pt.X, pt.Y - MmToFoot(5), 0);
                        Ids.Add(CreateLine(uidoc.Document, pt, P3, a));

                        // Attributes row
                        if (i == 0)
                        {
                            if (attributes.ElementAt(j) != "")
                            {
                                TextNote text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P2.X + pt.X) / 2, (P2.Y + P3.Y) / 2, 0), attributes.ElementAt(j), tno);
                                Ids.Add(text1.Id);

                            }


                        }
                        else
                            // devices
                            if (j == 0)
                        {
                            if (devices.ElementAt(i) != "")
                            {
                                TextNote text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P2.X + pt.X) / 2, (P2.Y + P3.Y) / 2, 0), devices.ElementAt(i), tno);
                                Ids.Add(text1.Id);
                            }

                        }
                        else
                        {
                            // The database is queried again for each data cell. That is one query
                            // per cell here, on top of the one query per row in the width pass.
                            List<ProjectAttribute> attrs = SQLiteMethods.ReturnProjectAttributes("Data Source=" + filePath + "\\GalririoParameters.sqlite3", String.Format("SELECT * FROM Devices WHERE sysname='{0}'", devices.ElementAt(i).Replace("'", "''")));
                            if (attrs.Count > 0)
                            {
                                try
                                {
                                    // A missing attribute makes First throw, and the catch leaves
                                    // that cell blank.
                                    string vl = attrs.Where(x => x.ParameterForeign == attributes.ElementAt(j)).First().Value;
                                    if (vl != "")
                                    {
                                        TextNote text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P2.X + pt.X) / 2, (P2.Y + P3.Y) / 2, 0), vl, tno);
                                        Ids.Add(text1.Id);
                                    }
                                }
                                catch (Exception ex) { }
                            }

                        }

                        // Advances to the next cell's top-left corner.
                        pt = new XYZ(pt.X + MmToFoot(width[j]), pt.Y, 0);
                    }
                    // p is 5 mm below the row's right end. The first line closes the row on the
                    // right; after pt is reset to the next row's start, the second line from pt to
                    // p draws this row's bottom edge.
                    XYZ p = new XYZ(pt.X, pt.Y - MmToFoot(5), 0);

                    //extra line
                    Ids.Add(CreateLine(uidoc.Document, pt, p, a));
                    // The next row starts at the pick point's X, 5 mm lower per finished row;
                    // after row i = 1 that is 10 mm down.
                    pt = new XYZ(pickPoint.X, pickPoint.Y - MmToFoot(5 * (i + 1)), 0);
                    Ids.Add(CreateLine(uidoc.Document, pt, p, a));

                }

                var group = GroupClass.MakeGroup(uidoc.Document, "GALRIRIO_Table", Ids);

                tr.Commit();
            }
        }// высчитвает, что самый большой текст, если больше устанавливает -> 
         //Если 0 присвоить фиксированное значение, Все остальные добавляют
        internal static void DrawTable(List<string> selectedHeaders, List<GalririoCable> selectedItems, UIDocument uidoc)
        {
            // Pick the box to print the sheet schedule into
            XYZ pickPoint = uidoc.Selection.PickPoint("Select point");
            XYZ pt = pickPoint;

            // Uses the same transaction name as the GalririoItem table.
            using (Transaction tr = new Transaction(uidoc.Document, "DrawGetInfoTable"))
            {
                tr.Start();

                try
                {
                    TextNoteTypeMethods.CreateTextNoteType(uidoc.Document, tr, "GALRIRIO1.5", 1.5);
                }
                catch(Exception e) { }
                TextNoteType textNoteType = new FilteredElementCollector(uidoc.Document)
                    .OfClass(typeof(TextNoteType))
                    .Cast<TextNoteType>().Where(q => q.Name == "GALRIRIO1.5").First();

                TextNoteOptions tno = new TextNoteOptions();
                tno.HorizontalAlignment = HorizontalTextAlignment.Center;
                tno.VerticalAlignment = VerticalTextAlignment.Middle;
                tno.TypeId = textNoteType.Id;
                List<ElementId> Ids = new List<ElementId>();

                View a = uidoc.Document.ActiveView;

                // Cable tables always get a header row of the header strings, so num is 1 and
                // cable data starts at row 1.
                bool drawHeaders = true;
                int num = drawHeaders ? 1 : 0;

                // строчки ==== столбцы
                string[,] arr = new string[selectedItems.Count + num, selectedHeaders.Count];

                if (drawHeaders)
                {
                    for (int k = 0; k < selectedHeaders.Count; k++)
                    { arr[0, k] = selectedHeaders[k]; }
                }

                int i = num;
                foreach (GalririoCable cable in selectedItems)
                {
                    for (int j = 0; j < selectedHeaders.Count; j++)
                    {
                        Type type = typeof(GalririoCable);
                        // Unlike the GalririoItem overload, an unknown header name or a null
                        // property value yields an empty cell instead of throwing. GetValue is
                        // called a second time to get the string.
                        System.Reflection.PropertyInfo itemProperty = type.GetProperty(selectedHeaders[j]);
                        if (itemProperty != null)
                            arr[i, j] = itemProperty.GetValue(cable, null) == null ? "" : itemProperty.GetValue(cable, null).ToString();
                        else
                            arr[i, j] = "";
                    }

                    i++;
                }

                Dictionary<int, double> width = new Dictionary<int, double>();

                for (int j = 0; j < selectedHeaders.Count; j++)
                {
                    // Same width rule as the item table: 1.7 mm per character of the longest cell,
                    // header included, plus 10 mm.
                    double width1 = 1.7 * GetWidth(j, arr) + 10;
                    width.Add(j, width1);
                }
                XYZ useless = pickPoint;
                //высота таблицы
                for (int k = 0; k < selectedItems.Count + num; k++)
                {
                    //ширина таблицы
                    for (int j = 0; j < selectedHeaders.Count; j++)
                    {

                        // Same four-edge cell drawing as the item table. P4 is the bottom-right
                        // corner, used for the bottom and right edges and for centring the text.
                        XYZ P1 = pt;
                        XYZ P2 = new XYZ(pt.X + MmToFoot(width[j]), pt.Y, 0);
                        XYZ P3 = new XYZ(pt.X, pt.Y - MmToFoot(5), 0);
                        XYZ P4 = new XYZ(pt.X + MmToFoot(width[j]), pt.Y - MmToFoot(5), 0);
                        useless = P4;
                        Ids.Add(CreateLine(uidoc.Document, P3, P1, a));
                        Ids.Add(CreateLine(uidoc.Document, P1, P2, a));
                        Ids.Add(CreateLine(uidoc.Document, P2, P4, a));
                        Ids.Add(CreateLine(uidoc.Document, P3, P4, a));
                        if (!string.IsNullOrEmpty(arr[k, j]))
                        {
                            TextNote text1 = TextNote.Create(uidoc.Document, a.Id, new XYZ((P1.X + P4.X) / 2, (P1.Y + P4.Y) / 2, 0), arr[k, j], tno);
                            Ids.Add(text1.Id);
                        }
                        pt = new XYZ(pt.X + MmToFoot(width[j]), P2.Y, 0);
                    }
                    // Returns to the origin's X and drops 5 mm per finished row.
                    pt = new XYZ(pickPoint.X, pickPoint.Y - MmToFoot(5 * (k + 1)), 0);


                }
                // All collected ids are grouped as GALRIRIO_Table before the transaction commits.
                var group = GroupClass.MakeGroup(uidoc.Document, "GALRIRIO_Table", Ids);

                tr.Commit();
            }
        }
    }
}
