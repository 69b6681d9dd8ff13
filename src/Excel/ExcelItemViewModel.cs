using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.SQLite;
using SpreadsheetLight;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

namespace TelneBex.Excel
{
    public class ExcelItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") =>
             PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        ObservableCollection<ExcelItem> excelItems = new ObservableCollection<ExcelItem>();
        public ObservableCollection<ExcelItem> ExcelItems
        {
            get => excelItems;
            set
            {
                excelItems = value;
                OnPropertyChanged(nameof(ExcelItems));
            }
        }
        public ExcelItemViewModel(Document doc, View view, string file)
        {
            ExcelItems = GetExcelItems(doc, view, file);
        }

        public ExcelItemViewModel()
        {
            ExcelItems = new ObservableCollection<ExcelItem>();
        }

        public void ExcelItemUpdate(Document doc, View view, string file)
        {
            ExcelItems = GetExcelItems(doc, view, file);
        }

        /// <summary>
        /// Counts devices per model from the drawing. A model's first device adds its Sysname to
        /// firstSysnames; later devices whose Sysname is in firstSysnames are not counted. Example:
        /// A/X, A/Y, B/X gives A=2 and no B entry, because X is already in firstSysnames.
        /// </summary>
        static Dictionary<string, int> GetQuantityDict(List<DrawingDevice> list)
        {
            Dictionary<string, int> quantityDict = new Dictionary<string, int>();
            List<string> firstSysnames = new List<string>();

            foreach (DrawingDevice device in list)
            {
                // firstSysnames only holds the Sysname of a model's first device, so a device of a new
                // model that shares that Sysname is dropped, not given a count of 1.
                if (!quantityDict.ContainsKey(device.Model) && !firstSysnames.Contains(device.Sysname))
                {
                    quantityDict[device.Model] = 1;
                    firstSysnames.Add(device.Sysname);
                }
                else if (quantityDict.ContainsKey(device.Model) && !firstSysnames.Contains(device.Sysname))
                {
                    quantityDict[device.Model] += 1;
                }
            }
            return quantityDict;
        }

        // Loads the alias rows used by NormalizeModel to bring a fullModel to its canonical form.
        // Matching is case-insensitive on Alias.Name2 and longer aliases are tried first so
        // multi-word brands don't lose their extension.
        public static List<ManufacturerAlias> LoadManufacturerAliases()
        {
            var aliases = new List<ManufacturerAlias>();
            // DB at the shared root.
            string dbPath = @"C:\Users\Public\SharedLibrary\Parameters.sqlite3";
            string connStr = $"Data Source={dbPath};Version=3;";
            using (var conn = new System.Data.SQLite.SQLiteConnection(connStr))
            {
                conn.Open();
                // Check if the table exists — if not, alias matching is a no-op and we just use the raw fullModel.
                string checkCmd = "SELECT name FROM sqlite_master WHERE type='table' AND name='ManufacturerAliases';";
                using (var check = new System.Data.SQLite.SQLiteCommand(checkCmd, conn))
                {
                    var exists = check.ExecuteScalar();
                    if (exists == null) return aliases;
                }
                string aliasCmd = "SELECT Name1, Name2, UseAsDefaultExport FROM ManufacturerAliases";
                using (var cmd = new System.Data.SQLite.SQLiteCommand(aliasCmd, conn))
                using (var reader = cmd.ExecuteReader())
                {
                    // GetString and GetInt32 throw on NULL columns, so a NULL cell stops the whole
                    // load.
                    while (reader.Read())
                    {
                        aliases.Add(new ManufacturerAlias
                        {
                            Name1 = reader.GetString(0),
                            Name2 = reader.GetString(1),
                            UseAsDefaultExport = reader.GetInt32(2) == 1
                        });
                    }
                }
            }
            return aliases;
        }

        /// <summary>
        /// Replaces a leading Name2 alias with its Name1. Example: alias Name2 "ZYPEN PRO", Name1
        /// "Zypen", and input "zypen pro X1" gives "Zypen X1". Null, empty or whitespace input
        /// comes back unchanged.
        /// </summary>
        public static string NormalizeModel(string fullModel, List<ManufacturerAlias> aliases)
        {
            if (string.IsNullOrWhiteSpace(fullModel)) return fullModel;
            // Try longer aliases first to avoid partial matches (e.g. "ZYPEN PRO" before "ZYPEN").
            foreach (var alias in aliases.OrderByDescending(a => a.Name2.Length))
            {
                // The trailing space means the alias must be a whole leading word group, so
                // "ZYPEN" does not match "ZYPENX 10".
                if (fullModel.StartsWith(alias.Name2 + " ", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(fullModel, alias.Name2, StringComparison.OrdinalIgnoreCase))
                {
                    string rest = fullModel.Length > alias.Name2.Length
                        ? fullModel.Substring(alias.Name2.Length).TrimStart()
                        : string.Empty;
                    return alias.Name1 + (string.IsNullOrEmpty(rest) ? "" : " " + rest);
                }
            }
            return fullModel;
        }

        /// <summary>
        /// Builds the spreadsheet rows and their states. Column 1 is the manufacturer, column 2 the
        /// model and column 3 the quantity, whatever the header names say. The header checks only
        /// confirm the names are present.
        /// </summary>
        public static ObservableCollection<ExcelItem> GetExcelItems(Document doc, View view, string filePath)
        {
            var excelItems = new ObservableCollection<ExcelItem>();
            List<DrawingDevice> drawingItems = new List<DrawingDevice>();

            // draw which drawin equipment
            var items = RalvazoItemsViewModel.GalririoItemsMethods.GetGalririoItems(doc, view, null, false);
            // A device whose fields throw is skipped and does not count toward quantities.
            foreach (var item in items)
            {
                try
                {
                    DrawingDevice deviceModel = new DrawingDevice
                    {
                        Sysname = item.Sysname,
                        Model = $"{item.Manufacturer} {item.Model}",
                    };
                    drawingItems.Add(deviceModel);
                }
                catch (Exception)
                {

                }
            }
            // load manufacturer aliases from SQLite (if present); used to canonicalize
            // raw "Manufacturer Model" strings to their SQLite row names.
            var aliases = LoadManufacturerAliases();

            // takes exist equipment from excel file
            using SLDocument excelDoc = new SLDocument(filePath);

            var quantityDict = GetQuantityDict(drawingItems);
            var xlStats = excelDoc.GetWorksheetStatistics();
            var headers = new List<string>();

            for (int i = 1; i <= xlStats.EndColumnIndex; i++)
            {
                headers.Add(excelDoc.GetCellValueAsString(1, i));
            }

            if (headers.Count == 0)
            {
                MessageBox.Show($"No headers in Excel file. " +
                       $"Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            if (!headers.Contains("Manufacturer"))
            {
                MessageBox.Show($"No Manufacturer header in Excel file. " +
                       $"Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            if (!headers.Contains("Model"))
            {
                MessageBox.Show($"No Model header in Excel file. " +
                       $"Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            if (!headers.Contains("Quantity"))
            {
                MessageBox.Show($"No Quantity header in Excel file. " +
                       $"Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            // A "Type" header marks another list format, so the sheet is rejected even if the
            // required headers are present.
            if (headers.Contains("Type"))
            {
                MessageBox.Show($"It seems to be a Schemes Manager Equipment List" +
                    $"\nPlease, choose another tab. " +
                       $"Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            for (int i = 2; i <= xlStats.EndRowIndex; i++)
            {
                try
                {
                    //creates all exist equipment
                    var equipment = new ExcelItem();
                    // A row with empty model and quantity is a kit heading, and one with only a
                    // quantity is an add-on to a kit. Both get an empty Quantity.
                    if (string.IsNullOrEmpty(excelDoc.GetCellValueAsString(i, 2)) &&
                        string.IsNullOrEmpty(excelDoc.GetCellValueAsString(i, 3)))
                    {
                        equipment.Model = excelDoc.GetCellValueAsString(i, 1);
                        equipment.State = "Kit";
                        equipment.Quantity = "";
                        excelItems.Add(equipment);
                    }
                    else if (string.IsNullOrEmpty(excelDoc.GetCellValueAsString(i, 2)) &&
                        !string.IsNullOrEmpty(excelDoc.GetCellValueAsString(i, 3)))
                    {
                        equipment.Model = excelDoc.GetCellValueAsString(i, 1);
                        equipment.State = "Additional to Kit";
                        equipment.Quantity = "";
                        excelItems.Add(equipment);
                    }
                    else
                    {
                        equipment.Model = excelDoc.GetCellValueAsString(i, 1) + " " + excelDoc.GetCellValueAsString(i, 2);
                        // Canonicalize via ManufacturerAliases BEFORE the SQLite lookup and
                        // the comparison with the drawing.
                        equipment.Model = NormalizeModel(equipment.Model, aliases);
                        equipment.Quantity = excelDoc.GetCellValueAsString(i, 3);
                        string manufacturer = equipment.Model.Split(' ').ElementAt(0);
                        // Everything after the first word is the model, so a manufacturer name
                        // with a space splits wrong unless an alias folds it into one word.
                        var model = equipment.Model.Split(' ').ToList().GetRange(1, equipment.Model.Split(' ').Length - 1);
                        string finalName = string.Join(" ", model);
                        // if there in no equipment in database it is marked as
                        // 'not in database'
                        string query = $"SELECT COUNT(1) FROM Full_Table WHERE Manufacturer = '{manufacturer.Replace("'", "''")}' AND Model='{finalName.Replace("'", "''")}'";
                        string deviceCount = SQLiteMethods.GetInfoSQLite(manufacturer, query);

                        // An empty result is treated like a zero count and also gives "Not In
                        // Database".
                        if (deviceCount == "0" || deviceCount == "")
                        {
                            equipment.State = "Not In Database";
                            excelItems.Add(equipment);
                            // These rows still take part in the quantity matching below.
                            continue;
                        }

                        excelItems.Add(equipment);
                    }
                }
                catch (Exception err)
                {
                    MessageBox.Show($"Row {i}: {err.Message}");
                }
            }
            // Materialize as a List so .Sum / direct iteration is unambiguous against
            // Dictionary.Keys/.Values and ObservableCollection.
            var qtyList = quantityDict.ToList();
            // Rows of a model are marked OK in sheet order while the drawing count minus the
            // quantities so far stays at 0 or more. Example: drawing 3 with rows 2 then 2 gives
            // OK, then a remainder of -1, so the second row keeps its state.
            foreach (var itemDict in qtyList)
            {
                int quantity = itemDict.Value;
                foreach (var item in excelItems)
                {
                    if (item.Model == itemDict.Key && quantity >= 0)
                    {
                        // Convert.ToInt32 throws on non-numeric text. Kit rows have empty
                        // Quantity, which counts as 0, so a kit row whose Model equals a drawing
                        // key is also marked OK.
                        quantity -= item.Quantity == "" ? 0 : Convert.ToInt32(item.Quantity);
                        if (quantity < 0) continue;
                        item.State = "OK";
                    }
                }
            }

            // Runs after the OK pass, so a shortfall overwrites OK on every row of that model.
            // Example: sheet 2 against drawing 3 marks all of them "More than in Excel".
            foreach (var drawingItem in quantityDict)
            {
                int excelItemQuantity = excelItems.
                                        Where(x => x.Model == drawingItem.Key).
                                        Sum(x => x.Quantity == "" ? 0 : Convert.ToInt32(x.Quantity));
                int drawItemQuantity = quantityDict[drawingItem.Key];
                if (excelItemQuantity < drawItemQuantity)
                {
                    foreach (var item in excelItems)
                    {
                        if (item.Model == drawingItem.Key)
                        {
                            item.State = "More than in Excel";
                        }
                    }
                }
            }
            return excelItems;
        }
    }
}
