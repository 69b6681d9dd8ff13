/*
 * Builds the list of rows that a WPF view binds to: one row per named device group visible in a
 * Revit view, optionally merged with model objects, followed by summed assignment rows and option
 * rows. The view model only holds the collection and raises PropertyChanged when it is replaced,
 * while the gathering happens in the nested static GalririoItemsMethods. GetGalririoItems drives
 * the flow: it collects groups through GetDevices, reads their data and options, merges model
 * objects, sorts by Sysname, appends assignments enriched from the Parameters.sqlite3 library,
 * then inserts option rows under their parent devices. Every file lookup shares the static
 * _addressOfBases folder, and CheckIfTableExists runs before GetAssignments so a library without
 * an Assignments table gets one before it is read.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using TelneBex.Assignments;

namespace TelneBex.Additional
{
    /// <summary>
    /// Holds the bound collection; both the constructor and RalvazoItemsUpdate rebuild it from
    /// scratch through GalririoItemsMethods.GetGalririoItems.
    /// </summary>
    public class RalvazoItemsViewModel: INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The prop name defaults to the calling member through CallerMemberName; the null check
        /// skips the raise when no handler is attached.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Starts empty. The code here replaces it with a new collection rather than editing it, so
        /// bindings learn of a new list through PropertyChanged rather than CollectionChanged.
        /// </summary>
        private ObservableCollection<GalririoItem> galririoItems = new ObservableCollection<GalririoItem>();
        public ObservableCollection<GalririoItem> GalririoItems
        {
            get { return galririoItems; }
            set
            {
                // PropertyChanged fires on every assignment, even when the same instance is set
                // again.
                galririoItems = value;
                OnPropertyChanged("GalririoItems");
            }
        }

        public RalvazoItemsViewModel(Document doc, View view)
        {
            // Uses the defaults of GetGalririoItems, so the model-object merge is skipped and
            // ExistsInSchematic keeps whatever GetDataGalririoItem set.
            GalririoItems = GalririoItemsMethods.GetGalririoItems(doc, view);
        }

        public void RalvazoItemsUpdate(Document doc, View view, bool CheckModel= false, List<Views.ModelViews.GalririoDraftingView> ls=null)
        {
            // The ls list is passed on as avc; model objects are merged only when CheckModel is
            // true and ls is not null. With CheckModel true but ls null, every device row still
            // gets ExistsInSchematic "Yes".
            GalririoItems = GalririoItemsMethods.GetGalririoItems(doc, view, ls, CheckModel);
        }

        /// <summary>
        /// Root folder for every library lookup: Parameters.sqlite3 holds the Assignments table,
        /// and each &lt;Manufacturer&gt;.xml file is opened as a SQLite database. The nested class
        /// reads this private field directly.
        /// </summary>
        private static string _addressOfBases = @"C:\Users\Public\SharedLibrary";

        public static class GalririoItemsMethods
        {
            /// <summary>
            /// Shallow copy of eleven properties; any other GalririoItem property, such as
            /// ExistsInModel, ExistsInSchematic or ModelObjectId, stays as new GalririoItem()
            /// leaves it.
            /// </summary>
            public static GalririoItem CopyGalririoItem(GalririoItem it)
            {
                GalririoItem copy = new GalririoItem();
                copy.Sysname = it.Sysname;
                copy.Manufacturer = it.Manufacturer;
                copy.Model = it.Model;
                copy.Description = it.Description;
                copy.Family = it.Family;
                copy.Location = it.Location;
                copy.Note = it.Note;
                copy.IP = it.IP;
                copy.Power = it.Power;
                copy.Quantity = it.Quantity;
                copy.Type = it.Type;
                return copy;
            }
            public static List<ElementId> GetDevices(Document doc, View view)
            {
                try
                {
                    // The view-scoped collector yields only elements visible in the given view.
                    // Any exception in the query ends in an empty list, which callers cannot tell
                    // apart from a view with no matching groups.
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    // Device groups are matched by name prefix. "GALRIRIO_DeviceInRack" also starts
                    // with "GALRIRIO_Device", so it is excluded explicitly. This set adds racks to
                    // what GetSchematicDevices returns.
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (x.Name.StartsWith("GALRIRIO_Device") && !x.Name.Contains("GALRIRIO_DeviceInRack")) || x.Name.StartsWith("GALRIRIO_PatchPanel") || x.Name.StartsWith("GALRIRIO_TerminationPanel") || x.Name.StartsWith("GALRIRIO_Rack")).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }

            /// <summary>
            /// Same matching as GetDevices minus the GALRIRIO_Rack prefix. For example,
            /// GALRIRIO_Device_A is kept, GALRIRIO_DeviceInRack_A is dropped, and GALRIRIO_Rack_1
            /// is not returned here. The exclusion uses Contains, so a Device-prefixed name with
            /// GALRIRIO_DeviceInRack anywhere in it is dropped.
            /// </summary>
            public static List<ElementId> GetSchematicDevices(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (
                        (x.Name.StartsWith("GALRIRIO_Device") && !(x.Name.Contains("GALRIRIO_DeviceInRack")))
                        || x.Name.StartsWith("GALRIRIO_PatchPanel")
                        || x.Name.StartsWith("GALRIRIO_TerminationPanel"))).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }

            /// <summary>
            /// Returns the ids of view-visible groups whose names start with
            /// GALRIRIO_TerminationPanel; the prefix test is case-sensitive and any error gives an
            /// empty list.
            /// </summary>
            public static List<ElementId> GetTerminationPanels(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (
                        x.Name.StartsWith("GALRIRIO_TerminationPanel"))).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }

            /// <summary>
            /// Same view-scoped, empty-on-error pattern, for names starting with
            /// GALRIRIO_PatchPanel.
            /// </summary>
            public static List<ElementId> GetPatchPanels(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (
                        x.Name.StartsWith("GALRIRIO_PatchPanel"))).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }

            /// <summary>
            /// Same pattern for names starting with GALRIRIO_DeviceInRack, the groups that
            /// GetDevices and GetSchematicDevices leave out.
            /// </summary>
            public static List<ElementId> GetDevicesInRacks(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (
                        x.Name.StartsWith("GALRIRIO_DeviceInRack"))).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }

            /// <summary>
            /// Same pattern for names starting with GALRIRIO_CardInChassis.
            /// </summary>
            public static List<ElementId> GetCardsInChassis(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (
                        x.Name.StartsWith("GALRIRIO_CardInChassis"))).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }
            /// <summary>
            /// Same pattern for names starting with GALRIRIO_Rack.
            /// </summary>
            public static List<ElementId> GetRacks(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (x.Name.StartsWith("GALRIRIO_Rack"))).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }
            /// <summary>
            /// Same pattern for names starting with GALRIRIO_Chassis.
            /// </summary>
            public static List<ElementId> GetFrames(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    var groupCollection = collector.OfClass(typeof(Group)).ToList().FindAll(x => (x.Name.StartsWith("GALRIRIO_Chassis"))).Select(v => v.Id).ToList();
                    return groupCollection;
                }
                catch
                {
                    return new List<ElementId>();
                }
            }
            public static ObservableCollection<GalririoItem> GetGalririoItems(Document doc, View view, List<Views.ModelViews.GalririoDraftingView> avc = null, bool checkModel = false)
            {
                ObservableCollection<GalririoItem> galririoItems = new ObservableCollection<GalririoItem>();
                List<ElementId> deviceIds = GetDevices(doc, view);
                // HardOptions and SoftOptions map a key, matched later against item Sysnames, to
                // that key's option names.
                Dictionary<string, List<string>> HardOptions = new Dictionary<string, List<string>>();
                Dictionary<string, List<string>> SoftOptions = new Dictionary<string, List<string>>();
                foreach (ElementId deviceId in deviceIds)
                {
                    // Each id comes from a Group-only collector, so the cast holds.
                    Group group = (Group)doc.GetElement(deviceId);
                    var item = Revit.GroupClass.GetDataGalririoItem(group);

                    // Options are read before the duplicate check, so a group whose Sysname
                    // repeats still adds options if its key is new; the first list seen for a key
                    // is kept. A failure while reading options is swallowed and the group's row is
                    // still added.
                    try
                    {
                        var hardOpts= Options.RevitOptionsClass.GetHardOptionsData(group);
                        if (!HardOptions.ContainsKey(hardOpts.Key))
                        {
                            HardOptions.Add(hardOpts.Key, hardOpts.Value);
                        }
                        var softOpts = Options.RevitOptionsClass.GetSoftOptionsData(group);
                        if (!SoftOptions.ContainsKey(softOpts.Key))
                        {
                            SoftOptions.Add(softOpts.Key, softOpts.Value);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The check runs against the growing collection, so the first group with a
                    // given Sysname wins and later ones are skipped.
                    var names = galririoItems.Select(x => x.Sysname);
                    if (names.Contains(item.Sysname))
                    {
                        continue;
                    }
                    else
                    {
                        if (item.Type == "Device")
                        {
                            // Device rows take their description from the manufacturer library;
                            // when the file or row is not found the text "Description" is used.
                            item.Description = GetDescriptions(item.Manufacturer, item.Model);
                        }
                        if (item.Type=="Rack")
                        {
                            // Rack rows are shown with an empty Model.
                            item.Model = "";
                        }
                        // Without checkModel, ExistsInSchematic keeps the value it had from
                        // GetDataGalririoItem.
                        if (checkModel) item.ExistsInSchematic = "Yes";

                        galririoItems.Add(item);
                    }

                }

                if (checkModel && avc!=null)
                {
                    var modelObjects = GalririoModelObjectClass.GetGalririoModelObjects(doc, view, avc);
                    var modelObjectNames = modelObjects.Select(x => x.Sysname);
                    var namesAvc = galririoItems.Select(x => x.Sysname);
                    // Items are added to galririoItems while it is being enumerated, so any actual
                    // Add in this loop makes the enumeration throw. The else branch looks for
                    // av.Sysname in modelObjects after the if has found it absent there, so First() throws
                    // and the catch skips the Add.
                    foreach (var av in galririoItems)
                    {
                        // A matching model object marks the row "Yes", and a Device row whose
                        // Manufacturer or Model differs from it becomes "Different". Only the
                        // first model object with that Sysname is compared, and its ModelObjectId
                        // is copied onto the row.
                        if (modelObjectNames.Contains(av.Sysname))
                        {
                            var modelObject = modelObjects.Where(x => x.Sysname == av.Sysname).First();
                            av.ExistsInModel = "Yes";
                            if (modelObject!=null)
                            {
                                if (av.Type=="Device")
                                {
                                    if (av.Manufacturer!=modelObject.Manufacturer || av.Model!=modelObject.Model)
                                    {
                                        av.ExistsInModel = "Different";
                                    }

                                }
                            }
                            av.ModelObjectId = modelObjects.Where(x => x.Sysname == av.Sysname).Select(x => x.ModelObjectId).First();
                        }
                        else
                        {
                            try
                            {
                                galririoItems.Add(modelObjects.Where(x => x.Sysname == av.Sysname).First());
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    // namesAvc is evaluated lazily over galririoItems, so each check sees the items
                    // added in earlier passes of this loop. Because of this, only the first model
                    // object with a given Sysname is added.
                    foreach (var modelObject in modelObjects)
                    {
                        if (!namesAvc.Contains(modelObject.Sysname))
                        {
                            // Objects found only in the model are marked "Yes" for ExistsInModel
                            // before being appended.
                            modelObject.ExistsInModel = "Yes";
                            galririoItems.Add(modelObject);
                        }
                    }
                }
                var assignments = RevitAssignmentClass.GetAssignments(doc, view);
                // Assignments are grouped by Description into one row each: Model and Description
                // carry the group text, Type the first member's Family, Quantity the sum. For
                // example, three assignments described "X" with quantities 2, 1 and 4 give one row
                // with Quantity "7". The query is lazy and runs in the loop below. Every row has
                // Manufacturer "" when OrderBy buffers and sorts them, before that loop changes
                // them, so the first and last keys tie and rows come out ordered by Type.
                var assignmentsMapped = assignments.GroupBy(x => x.Description)
                        .Select(cl => new GalririoItem
                        {
                            Sysname = "",
                            Manufacturer = "",
                            Model = cl.First().Description,
                            IP = "",
                            Power = "",
                            Location = "",
                            Type = cl.First().Family,
                            Quantity = cl.Sum(c => Convert.ToInt32(c.Quantity)).ToString(),
                            Description = cl.First().Description
                        })
                        .OrderBy(x => string.IsNullOrEmpty(x.Manufacturer))
                        .ThenBy(x => x.Type)
                        .ThenBy(x => x.Manufacturer);

                // The Assignments table in Parameters.sqlite3 is checked, and created if missing,
                // before GetAssignments reads it; a failed read there throws out of this method.
                string path = Path.Combine(_addressOfBases, "Parameters.sqlite3");
                CheckIfTableExists(path);
                var libraryAssignments = GetAssignments(path);

                // Only device and model-object rows are sorted by Sysname; assignment and option
                // rows are added after this point and keep their own order.
                galririoItems = new ObservableCollection<GalririoItem>(galririoItems.OrderBy(i => i.Sysname));
               

                foreach (var assignment in assignmentsMapped)
                {
                    // A library row matches when its Manufacturer, Model and Description joined by
                    // single spaces equal the grouped description; the first match wins. For
                    // example, a row with M1, A1 and Cable matches "M1 A1 Cable" and splits it
                    // back into its three fields. Without a match the row keeps Manufacturer ""
                    // and the full text in Model and Description.
                    var match = libraryAssignments.FirstOrDefault(x => (x.Manufacturer + " " + x.Model + " " + x.Description) == assignment.Description);
                    if (match != null)
                    {
                        assignment.Manufacturer = match.Manufacturer;
                        assignment.Model = match.Model;
                        assignment.Description = match.Description;
                    }
          
                    galririoItems.Add(assignment);
                }
                // Each option row goes right after its parent, the row whose Sysname equals the
                // key, so options [a, b, c] end up as parent, c, b, a. Option rows have an empty
                // Sysname. Manufacturer comes from the parent, and Power and Description come from
                // the Options_Hard table in that manufacturer's .xml file, matched on the
                // upper-cased option name with single quotes doubled.
                foreach (var pair in HardOptions)
                {
                    foreach (var opt in pair.Value)
                    {
                        int indx = galririoItems.IndexOf(galririoItems.FirstOrDefault(x => x.Sysname == pair.Key));
                        int insertAt = indx + 1;
                        galririoItems.Insert(insertAt, new GalririoItem
                        {
                            Sysname = "",
                            Manufacturer = galririoItems.Where(x => x.Sysname == pair.Key).First().Manufacturer,
                            Model = opt,
                            IP = "",
                            Power = SQLite.SQLiteMethods.ReturnValue($@"Data Source={_addressOfBases+@"\"+galririoItems.Where(x => x.Sysname == pair.Key).First().Manufacturer+ @".xml;Version=3"}", string.Format("SELECT Power FROM Options_Hard WHERE upper(OptName) = '{0}'", opt.ToUpper().Replace("'", "''"))),
                            Location = "",
                            Type = "Hard Option",
                            Quantity = "1",
                            Description = SQLite.SQLiteMethods.GetDescription($@"Data Source={_addressOfBases + @"\" + galririoItems.Where(x => x.Sysname == pair.Key).First().Manufacturer + @".xml;Version=3"}", string.Format("SELECT Comment FROM Options_Hard WHERE upper(OptName) = '{0}'", opt.ToUpper().Replace("'", "''")))
                        });
                    }
                   
                }
                // Soft options run after hard ones and also insert right after the parent, so they
                // land above its hard options: a device D with hard option h and soft option s
                // ends up as D, s, h. Their Description comes from the Options table and Power is
                // left empty.
                foreach (var pair in SoftOptions)
                {
                    foreach (var opt in pair.Value)
                    {
                        int indx = galririoItems.IndexOf(galririoItems.First(x => x.Sysname == pair.Key));
                        int insertAt = indx + 1;
                        galririoItems.Insert(insertAt, new GalririoItem
                        {
                            Sysname = "",
                            Manufacturer = galririoItems.Where(x => x.Sysname == pair.Key).First().Manufacturer,
                            Model = opt,
                            IP = "",
                            Power = "",
                            Location = "",
                            Type = "Soft Option",
                            Quantity = "1",
                            Description = SQLite.SQLiteMethods.GetDescription($@"Data Source={_addressOfBases + @"\" + galririoItems.Where(x => x.Sysname == pair.Key).First().Manufacturer + @".xml;Version=3"}", string.Format("SELECT Comment FROM Options WHERE upper(OptName) = '{0}'", opt.ToUpper().Replace("'", "''")))
                        });
                    }
                }
                return galririoItems;
            }


            public static void CheckIfTableExists(string path)
            {
                try
                {
                    string connectionString = $"Data Source={path};";

                    using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(connectionString))
                    {
                        conn.Open();

                        // Check if the table already exists
                        string checkQuery = @"
                SELECT name FROM sqlite_master 
                WHERE type='table' AND name='Assignments';";

                        bool tableExists = false;

                        using (System.Data.SQLite.SQLiteCommand checkCmd = new System.Data.SQLite.SQLiteCommand(checkQuery, conn))
                        {
                            using (System.Data.SQLite.SQLiteDataReader reader = checkCmd.ExecuteReader())
                            {
                                // The query returns at most one row, so any row means the table
                                // exists.
                                tableExists = reader.HasRows;
                            }
                        }

                        // Create the table if it doesn't exist
                        if (!tableExists)
                        {
                            string createQuery = @"
                    CREATE TABLE Assignments (
                        Family TEXT,
                        Manufacturer TEXT,
                        Model TEXT,
                        Description TEXT
                    );";

                            using (System.Data.SQLite.SQLiteCommand createCmd = new System.Data.SQLite.SQLiteCommand(createQuery, conn))
                            {
                                createCmd.ExecuteNonQuery();
                            }

                            Console.WriteLine("Table 'Assignments' has been created.");
                        }
                        else
                        {
                            Console.WriteLine("Table 'Assignments' already exists.");
                        }

                        string pragmaQuery = @"PRAGMA table_info(Assignments);";
                        bool hasManufacturer = false, hasModel = false, hasDescription = false;

                        using (System.Data.SQLite.SQLiteCommand pragmaCmd = new System.Data.SQLite.SQLiteCommand(pragmaQuery, conn))
                        {
                            using (System.Data.SQLite.SQLiteDataReader readMore = pragmaCmd.ExecuteReader())
                            {
                                while (readMore.Read())
                                {
                                    string colName = readMore["name"].ToString();
                                    // Declared types are compared upper-cased, so a column
                                    // declared as text also counts.
                                    string colType = readMore["type"].ToString().ToUpper();

                                    if (colName == "Manufacturer" && colType == "TEXT")
                                        hasManufacturer = true;
                                    else if (colName == "Model" && colType == "TEXT")
                                        hasModel = true;
                                    else if (colName == "Description" && colType == "TEXT")
                                        hasDescription = true;
                                }
                            }
                        }

                        if (hasManufacturer && hasModel && hasDescription)
                            Console.WriteLine("All required columns are present.");
                        else
                            Console.WriteLine("Some required columns are missing or have wrong types.");
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            /// <summary>
            /// Unlike CheckIfTableExists, this method does not catch errors, so a file that cannot
            /// be opened or a missing column throws into GetGalririoItems. Column values are returned
            /// as text, and a null value becomes an empty string.
            /// </summary>
            private static List<Assignment> GetAssignments(string path)
            {
                string connectionString = $"Data Source={path};";

                List<Assignment> result = new List<Assignment>();

                using (System.Data.SQLite.SQLiteConnection conn = new System.Data.SQLite.SQLiteConnection(connectionString))
                {
                    conn.Open();
                    string question = $@"SELECT Family, Manufacturer, Model, Description FROM Assignments;";

                    using (System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(question, conn))
                    using (System.Data.SQLite.SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        // Rows are kept in the order the reader yields them, which decides the
                        // first match in GetGalririoItems.
                        while (reader.Read())
                        {
                            result.Add(new Assignment()
                            {
                                Family = reader["Family"].ToString(),
                                Manufacturer = reader["Manufacturer"].ToString(),
                                Model = reader["Model"].ToString(),
                                Description = reader["Description"].ToString()
                            });
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Looks up Comment in Full_Table of &lt;Manufacturer&gt;.xml under _addressOfBases,
            /// matching Manufacturer and Model upper-cased with single quotes doubled. A missing
            /// file, a null Manufacturer or Model, or any lookup error returns the literal
            /// "Description".
            /// </summary>
            public static string GetDescriptions(string Manufacturer, string Model)
            {
                try
                {
                    // The existence check sends a missing file straight to the fallback without
                    // opening a connection.
                    if (!File.Exists(_addressOfBases + @"\" + Manufacturer + ".xml"))
                    {
                        throw new Exception();
                    }

                    string answer = SQLite.SQLiteMethods.GetDescription(
                        @"Data Source=" + _addressOfBases + @"\" + Manufacturer + @".xml;Version=3",
                        string.Format(
                            "SELECT Comment FROM Full_Table WHERE upper(Manufacturer) = '{0}' AND upper(Model) = '{1}'",
                            Manufacturer.ToUpper().Replace("'", "''"), Model.ToUpper().Replace("'", "''")));

                    return answer;
                }
                catch (Exception)
                {
                    return "Description";
                }
            }

            /// <summary>
            /// Same lookup as GetDescriptions but reads Power from Full_Table; on any failure it
            /// returns the same literal "Description".
            /// </summary>
            private static string GetPower(string Manufacturer, string Model)
            {
                try
                {
                    if (!File.Exists(_addressOfBases + @"\" + Manufacturer + ".xml"))
                    {
                        throw new Exception();
                    }

                    string answer = SQLite.SQLiteMethods.ReturnValue(
                        @"Data Source=" + _addressOfBases + @"\" + Manufacturer + @".xml;Version=3",
                        string.Format(
                            "SELECT Power FROM Full_Table WHERE upper(Manufacturer) = '{0}' AND upper(Model) = '{1}'",
                            Manufacturer.ToUpper().Replace("'", "''"), Model.ToUpper().Replace("'", "''")));

                    return answer;
                }
                catch (Exception)
                {
                    return "Description";
                }

            }
        }
    }
}
