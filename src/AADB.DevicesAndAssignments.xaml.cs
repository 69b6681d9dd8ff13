/*
 * Lets the user pick Revit elements and builds the list of GalririoItem rows shown in a
 * SelectedDevicesTable dialog. Each group with a new Sysname adds a device row, followed by its
 * hard and soft option rows, which are looked up in a per-manufacturer SQLite database. Equipment
 * records from the picked groups are then merged into rows by description. Those rows are matched
 * against an Assignments table in a shared SQLite file, which CheckIfTableExists creates if it is
 * absent before GetAssignments reads it.
 */
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using TelneBex.Additional;
using TelneBex.Assignments;
using TelneBex.Options;
using TelneBex.Revit;
using TelneBex.SQLite;
using TelneBex.Tables.GUI;

namespace TelneBex
{
    /// <summary>
    /// Interaction logic for AADB.xaml
    /// </summary>
    public partial class AADB : Window
    {
        private void GetDevicesBTN_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden so the user can pick in the Revit view; the ShowDialog call at
            // the end brings it back after the table dialog closes.
            Hide();
            var list = new List<Autodesk.Revit.DB.Reference>();
            // If the user cancels the pick, OperationCanceledException is caught and the list
            // stays empty, so the table dialog still opens with no picked rows.
            try
            {
                list = _uiapp.ActiveUIDocument.Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element).ToList();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {

            }
            var listGalririo = new List<GalririoItem>();
            var listEquip = new List<EquipmentAssignmentClass>();
            foreach (var item in list)
            {
                // Both dictionaries are created fresh for each picked reference, so each holds at
                // most one entry: the options of the current group only.
                var dictHard = new Dictionary<string, List<string>>();
                var dictSoft = new Dictionary<string, List<string>>();
                try
                {
                    // An element that is not a group fails this cast, and the outer catch skips it
                    // entirely, including the equipment step below.
                    var group = (Autodesk.Revit.DB.Group)_uiapp.ActiveUIDocument.Document.GetElement(item.ElementId);
                    
                    var galririoItem = GroupClass.GetDataGalririoItem(group);
                    // A group whose Sysname is already listed adds no device or option rows but
                    // still reaches the equipment step. Option rows have an empty Sysname, so they
                    // also count in this check.
                    if (!(listGalririo.Select(x => x.Sysname).ToList().Contains(galririoItem.Sysname)))
                    {
                        if (galririoItem.Type == "Device")
                        {
                            // Only "Device" items get a description looked up by manufacturer and
                            // model. Other types keep whatever GetDataGalririoItem returned.
                            galririoItem.Description = Additional.RalvazoItemsViewModel.GalririoItemsMethods.GetDescriptions(galririoItem.Manufacturer, galririoItem.Model);
                        }
                        
                        listGalririo.Add(galririoItem);
                        try
                        {
                            // The loops below find the parent row by matching pair.Key to a
                            // Sysname. If nothing matches, First throws, and the catch below drops
                            // the remaining option rows while keeping the device row that was
                            // already added.
                            var hardOptionsData = RevitOptionsClass.GetHardOptionsData(group);
                            if (!(dictHard.ContainsKey(hardOptionsData.Key)))
                            {
                                dictHard.Add(hardOptionsData.Key, hardOptionsData.Value);
                            }
                            var softOptionsData = RevitOptionsClass.GetSoftOptionsData(group);
                            if (!(dictSoft.ContainsKey(softOptionsData.Key)))
                            {
                                dictSoft.Add(softOptionsData.Key, softOptionsData.Value);
                            }
                            foreach (var pair in dictHard)
                            {

                                foreach (var str in pair.Value)
                                {

                                    // The index is recomputed for each option, and every insert
                                    // goes directly after the parent, so options appear in reverse
                                    // order. For example, with the parent at 0 and options A then
                                    // B, A goes to 1 and then B goes to 1, giving parent, B, A.
                                    var index = listGalririo.IndexOf(listGalririo.Where(x => x.Sysname == pair.Key).First()) + 1;
                                    // Power and Description come from the Options_Hard table in
                                    // the manufacturer-named file under _addressOfBases. Names are
                                    // matched case-insensitively through upper(), and single
                                    // quotes are doubled so a name with an apostrophe stays a
                                    // valid SQL literal.
                                    listGalririo.Insert(index,
                                        new GalririoItem()
                                        {
                                            Sysname = "",
                                            Manufacturer = listGalririo.Where(x => x.Sysname == pair.Key).First().Manufacturer,
                                            Model = str,
                                            IP = "",
                                            Power = SQLiteMethods.ReturnValue($@"Data Source={_addressOfBases}\{listGalririo.Where(x => x.Sysname == pair.Key).First().Manufacturer}.xml;Version=3", $"SELECT Power FROM Options_Hard WHERE upper(OptName) = '{str.ToUpper().Replace("'", "''")}'"),
                                            Location = "",
                                            Type = "Hard Option",
                                            Quantity = "1",
                                            Description = SQLiteMethods.ReturnValue($@"Data Source={_addressOfBases}\{listGalririo.Where(x => x.Sysname == pair.Key).First().Manufacturer}.xml;Version=3", $"SELECT Comment FROM Options_Hard WHERE upper(OptName) = '{str.ToUpper().Replace("'", "''")}'")
                                        });
                                }
                            }
                            // Soft options are also inserted right after the parent, so they end
                            // up ahead of the hard options. They read Comment from the Options
                            // table and leave Power empty.
                            foreach (var pair in dictSoft)
                            {

                                foreach (var str in pair.Value)
                                {
                                    var index = listGalririo.IndexOf(listGalririo.Where(x => x.Sysname == pair.Key).First()) + 1;
                                    listGalririo.Insert(index,
                                        new GalririoItem()
                                        {
                                            Sysname = "",
                                            Manufacturer = listGalririo.Where(x => x.Sysname == pair.Key).First().Manufacturer,
                                            Model = str,
                                            IP = "",
                                            Power = "",
                                            Location = "",
                                            Type = "Soft Option",
                                            Quantity = "1",
                                            Description = SQLiteMethods.ReturnValue($@"Data Source={_addressOfBases}\{listGalririo.Where(x => x.Sysname == pair.Key).First().Manufacturer}.xml;Version=3", $"SELECT Comment FROM Options WHERE upper(OptName) = '{str.ToUpper().Replace("'", "''")}'")
                                        });
                                }
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                    // Equipment data is read for every group that reaches this point, repeated
                    // ones included, so selecting a group twice adds to its quantity below. A
                    // failure here skips only this element's equipment record.
                    try

                    {
                        var element = RevitAssignmentClass.GetData(_uiapp.ActiveUIDocument.Document.GetElement(item.ElementId));
                        element.Id = item.ElementId;
                        listEquip.Add(element);
                    }

                    catch (Exception)
                    {
                        continue;
                    }
                }


                catch (Exception)
                {

                }
            }

            // Records are grouped by Description, and Model, Type and Description are taken from
            // the first record in each group. Quantity is the integer sum, so records with "2",
            // "1" and "1" give "4". Manufacturer is empty on every row here, so the order is
            // effectively by Type.
            var equipmentItems = listEquip.GroupBy(x => x.Description).Select(cl => new GalririoItem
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
            }).OrderBy(x => string.IsNullOrEmpty(x.Manufacturer)).ThenBy(x => x.Type).ThenBy(x => x.Manufacturer).ToList();


            var sharedLibraryFolder = "C:\\Users\\Public\\SharedLibrary";
            // The table must exist before GetAssignments selects from it. CheckIfTableExists
            // reports its own errors in a message box instead of throwing.
            CheckIfTableExists(Path.Combine(sharedLibraryFolder, "Parameters.sqlite3"));
            var fullAssignmentList = GetAssignments(Path.Combine(sharedLibraryFolder, "Parameters.sqlite3"));

            foreach (var equipmentItem in equipmentItems)
            {
                // A row matches when its Description equals the assignment's Manufacturer, Model
                // and Description joined by single spaces; for example, "M", "K2" and "Speaker"
                // match "M K2 Speaker". The first match wins.
                Assignment assignment = fullAssignmentList.FirstOrDefault(x => x.Manufacturer + " " + x.Model + " " + x.Description == equipmentItem.Description);
                // On a match, the joined text is split back into separate fields. Unmatched rows
                // keep the full description as both Model and Description.
                if (assignment != null)
                {
                    equipmentItem.Manufacturer = assignment.Manufacturer;
                    equipmentItem.Model = assignment.Model;
                    equipmentItem.Description = assignment.Description;
                }
                // Equipment rows are appended after all device and option rows.
                listGalririo.Add(equipmentItem);
            }
            var table = new SelectedDevicesTable(listGalririo, _uiapp.ActiveUIDocument);
            table.ShowDialog();
            // This runs only after the modal table dialog has closed.
            ShowDialog();
        }

        /// <summary>
        /// Ensures the Assignments table exists with four TEXT columns, then inspects its columns.
        /// The column check only writes to the console and changes nothing. Any exception is shown
        /// in a message box and swallowed, so the caller always continues.
        /// </summary>
        public static void CheckIfTableExists(string path)
        {
            try
            {
                string connectionString = "Data Source=" + path + ";";


                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();

                    // Проверка существования таблицы
                    string checkTableQuery = @"
                SELECT name FROM sqlite_master 
                WHERE type='table' AND name='Assignments';";

                    bool tableExists = false;
                    using (SQLiteCommand checkCommand = new SQLiteCommand(checkTableQuery, connection))
                    {
                        using (SQLiteDataReader reader = checkCommand.ExecuteReader())
                        {
                            // HasRows is true only when sqlite_master lists a table named
                            // Assignments.
                            tableExists = reader.HasRows;
                        }
                    }

                    if (!tableExists)
                    {
                        // Создание таблицы
                        string createTableQuery = @"
                    CREATE TABLE Assignments (
                        Family TEXT,
                        Manufacturer TEXT,
                        Model TEXT,
                        Description TEXT
                    );";

                        using (SQLiteCommand createCommand = new SQLiteCommand(createTableQuery, connection))
                        {
                            createCommand.ExecuteNonQuery();
                        }

                        Console.WriteLine("Table 'Assignments' has been created.");
                    }
                    else
                    {
                        Console.WriteLine("Table 'Assignments' already exists.");
                    }

                    // Проверка наличия столбцов
                    string checkColumnsQuery = "PRAGMA table_info(Assignments);";
                    // Family is not part of this check; only these three columns are looked for.
                    bool hasManufacturer = false, hasModel = false, hasDescription = false;

                    using (SQLiteCommand command = new SQLiteCommand(checkColumnsQuery, connection))
                    {
                        using (SQLiteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                string columnName = reader["name"].ToString();
                                // The type is upper-cased so a column declared as "text" also
                                // matches TEXT.
                                string columnType = reader["type"].ToString().ToUpper();

                                if (columnName == "Manufacturer" && columnType == "TEXT")
                                    hasManufacturer = true;
                                else if (columnName == "Model" && columnType == "TEXT")
                                    hasModel = true;
                                else if (columnName == "Description" && columnType == "TEXT")
                                    hasDescription = true;
                            }
                        }
                    }

                    if (hasManufacturer && hasModel && hasDescription)
                    {
                        Console.WriteLine("All required columns are present.");
                    }
                    else
                    {
                        Console.WriteLine("Some required columns are missing or have wrong types.");
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reads every row of Assignments into Assignment objects, converting each column with
        /// ToString, so NULL values become empty strings. Errors are not caught here and reach the
        /// caller.
        /// </summary>
        private static List<Assignment> GetAssignments(string path)
        {
            string connectionString = "Data Source=" + path + ";";
            List<Assignment> assignments = new List<Assignment>();

            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                connection.Open();

                string selectQuery = "SELECT Family, Manufacturer, Model, Description FROM Assignments;";

                using (SQLiteCommand command = new SQLiteCommand(selectQuery, connection))
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            assignments.Add(new Assignment
                            {
                                Family = reader["Family"].ToString(),
                                Manufacturer = reader["Manufacturer"].ToString(),
                                Model = reader["Model"].ToString(),
                                Description = reader["Description"].ToString()
                            });
                        }
                    }
                }

            }
            // An empty table yields an empty list, so no equipment row is matched.
            return assignments;
        }
    }
}
