/*
 * Lets the user choose a stored kit, check its device rows against Full_Table, and act on the
 * active Revit document for each device or additional row. The constructor prepares the
 * assignments folder and file, the three kit tables in Parameters.sqlite3 and the custom layer
 * list, then fills the kit combo. Choosing a kit loads its KitsDevices and KitsAdditional rows
 * into two grids. The two add buttons hide the window, work in the model, and add to per-row
 * counters keyed by grid row index. Both LoadingRow handlers turn those counters into row colours.
 */
using static TelneBex.AADB;
using TelneBex.Additional;
using TelneBex.Assignments;
using TelneBex.GUI;
using TelneBex.SQLite;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelneBex
{
    /// <summary>
    /// Interaction logic for Kits.xaml
    /// </summary>
    public partial class Kits : Window
    {
        /// <summary>
        /// The Revit application whose active document and view the view model, picking,
        /// transactions and DrawDevice all use.
        /// </summary>
        private UIApplication _uiapp;
        /// <summary>
        /// Folder and file paths for the assignments XML, read from the application settings when
        /// the window is created.
        /// </summary>
        private string _assignmentsFolder = Properties.Settings.Default.AssignmentFolder;
        private string _assignmentsFile = Properties.Settings.Default.AssignmentFile;
        /// <summary>
        /// Folder that holds Parameters.sqlite3; every kit query builds its connection string from
        /// it.
        /// </summary>
        private const string directory = "C:\\Users\\Public\\SharedLibrary";

        /// <summary>
        /// Signal type tags and selected custom layer names, rebuilt by GetSelectedTypes before
        /// each DrawDevice call.
        /// </summary>
        private List<string> _typeOfSignal = new List<string>();
        /// <summary>
        /// Device record for the current AddDevicesBTN click; it is replaced by GetDeviceInfo on
        /// each click, so option ports appended to INs and OUTs do not carry over to the next
        /// click.
        /// </summary>
        private Additional.Device _dv = new Additional.Device();
        Additional.AssignmentsViewModel eavm;

        /// <summary>
        /// Maps a device grid row index to the number of DrawDevice runs made for that row since
        /// the kit was chosen.
        /// </summary>
        private Dictionary<int, int> devices;
        /// <summary>
        /// Maps an additional grid row index to the summed row quantity, added once per picked
        /// element.
        /// </summary>
        private Dictionary<int, int> assignments;

        private List<CustomLayer> customLayers = new List<CustomLayer>();
        public Kits(UIApplication uiapp)
        {
            
            // Must run before any named control is touched, because the grids and combos below are
            // created by it.
            InitializeComponent();
            _uiapp = uiapp;
            devices = new Dictionary<int, int>();
            assignments = new Dictionary<int, int>();
            // The folder is created before the file check so that the XML file can be written into
            // it.
            if (!Directory.Exists(_assignmentsFolder))
            {
                Directory.CreateDirectory(_assignmentsFolder);
            }
            if (!File.Exists(_assignmentsFile))
            {
                XML.CreateXML("Assignments.xml", this._assignmentsFile);
            }
            // The view model is built from the active document and view, so an open document is
            // required when the window opens.
            eavm = new Additional.AssignmentsViewModel(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
            AssignmentsDataGrid.DataContext = eavm;

            // The tables are created if absent before GetKits reads from Kits, so a fresh database
            // gives an empty combo rather than a query error.
            RunQuery("Data Source=" + directory + "\\Parameters.sqlite3", $"CREATE TABLE IF NOT EXISTS Kits ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_title VARCHAR(250), kit_version VARCHAR(250))");
            RunQuery("Data Source=" + directory + "\\Parameters.sqlite3", $"CREATE TABLE IF NOT EXISTS KitsDevices ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), manufacturer VARCHAR(250), model VARCHAR(250), quantity VARCHAR(250))");
            RunQuery("Data Source=" + directory + "\\Parameters.sqlite3", $"CREATE TABLE IF NOT EXISTS KitsAdditional ( id INTEGER PRIMARY KEY AUTOINCREMENT, kit_id VARCHAR(250), description VARCHAR(250), quantity VARCHAR(250))");
           
            // GetKits swallows read errors, so a failed read leaves the combo empty or partly
            // filled.
            KitsComboBox.ItemsSource = GetKits();
            customLayers = new List<CustomLayer>();

            // An empty layers file is created when missing so that ReadAllLines below always has a
            // file to read.
            if (!Directory.Exists(_layersFolderPath)) Directory.CreateDirectory(_layersFolderPath);
            if (!File.Exists(_layersPath))
            {
                File.Create(_layersPath).Close();
            }
            string[] lines = File.ReadAllLines(_layersPath);
            // Each line becomes one unselected custom layer named by the whole line; an empty line
            // or a line of one space is skipped.
            foreach (string line in lines)
            {
                try
                {
                    if (line == "" || line == " ") continue;
                    customLayers.Add(new CustomLayer() { IsSelected = false, Layer = line });
                }
                catch { continue; }
            }
            CustomLayerComboBox.ItemsSource = customLayers;
        }

        /// <summary>
        /// Static fields are set before any constructor runs, so these paths are ready when the
        /// constructor checks them.
        /// </summary>
        public static string _layersPath = @"C:\Users\Public\SharedLibrary\Settings\Layers.txt";
        public static string _layersFolderPath = @"C:\Users\Public\SharedLibrary\Settings\";

        /// <summary>
        /// Reads KitsAdditional rows with the given query into KitAdditional objects, taking every
        /// column as text. On any exception the rows read so far are returned, so a failure gives a
        /// short or empty list rather than an error.
        /// </summary>
        public static List<KitAdditional> ReturnKitsAdditional(string connection, string command)
        {
            List<KitAdditional> result = new List<KitAdditional>();
            try
            {
                using (SQLiteConnection sqliteCon = new SQLiteConnection(connection))
                {
                    sqliteCon.Open();
                    using (SQLiteCommand sqliteCmd = sqliteCon.CreateCommand())
                    {
                        sqliteCmd.CommandText = command;
                        sqliteCmd.CommandType = System.Data.CommandType.Text;
                        SQLiteDataReader sqlite_datareader = sqliteCmd.ExecuteReader();
                        while (sqlite_datareader.Read())
                        {
                            KitAdditional kit = new KitAdditional();
                            // The reader must return id, kit_id, description and quantity; a
                            // missing column throws and ends reading.
                            kit.ID = sqlite_datareader["id"].ToString();
                            kit.KitID = sqlite_datareader["kit_id"].ToString();
                            kit.Description = sqlite_datareader["description"].ToString();
                            kit.Quantity = sqlite_datareader["quantity"].ToString();
                            result.Add(kit);
                        }
                        sqliteCon.Close();
                    }

                }
                return result;
            }
            catch (Exception e)
            {
                return result;
            }
        }

        /// <summary>
        /// Executes a statement that returns no rows, opening and closing its own connection.
        /// Unlike the reading methods it catches nothing, so a failure reaches the caller.
        /// </summary>
        public static void RunQuery(string connection, string command)
        {
            using (SQLiteConnection sqliteCon = new SQLiteConnection(connection))
            {
                sqliteCon.Open();
                using (SQLiteCommand sqliteCmd = sqliteCon.CreateCommand())
                {
                    sqliteCmd.CommandText = command;
                    sqliteCmd.CommandType = System.Data.CommandType.Text;
                    sqliteCmd.ExecuteNonQuery();
                }
                sqliteCon.Close();
            }
        }


        /// <summary>
        /// Reads every row of Kits and copies each into a new Kit inside an ObservableCollection
        /// for the kit combo. A read error in ReturnKits yields only the kits read before it.
        /// </summary>
        public static ObservableCollection<Kit> GetKits()
        {

            ObservableCollection<Kit> obsKits = new ObservableCollection<Kit>();
            List<Kit> kits = ReturnKits("Data Source=" + directory + "\\Parameters.sqlite3", "SELECT * FROM Kits");
            foreach (Kit storedKit in kits)
            {
                Kit kit = new Kit();
                kit.ID = storedKit.ID;
                kit.KitTitle = storedKit.KitTitle;
                kit.KitVersion = storedKit.KitVersion;
                obsKits.Add(kit);
            }

            return obsKits;
        }

        /// <summary>
        /// Reads Kits rows into Kit objects with id, title and version as text; any exception
        /// returns the rows read so far.
        /// </summary>
        public static List<Kit> ReturnKits(string connection, string command)
        {
            List<Kit> result = new List<Kit>();
            try
            {
                using (SQLiteConnection sqliteCon = new SQLiteConnection(connection))
                {
                    sqliteCon.Open();
                    using (SQLiteCommand sqliteCmd = sqliteCon.CreateCommand())
                    {
                        sqliteCmd.CommandText = command;
                        sqliteCmd.CommandType = System.Data.CommandType.Text;
                        SQLiteDataReader sqlite_datareader = sqliteCmd.ExecuteReader();
                        while (sqlite_datareader.Read())
                        {
                            Kit kit = new Kit();
                            kit.ID = sqlite_datareader["id"].ToString();
                            kit.KitTitle = sqlite_datareader["kit_title"].ToString();
                            kit.KitVersion = sqlite_datareader["kit_version"].ToString();
                            result.Add(kit);
                        }
                        sqliteCon.Close();
                    }

                }
                return result;
            }
            catch (Exception e)
            {
                return result;
            }
        }


        /// <summary>
        /// Reads KitsDevices rows into KitDevice objects, every column as text; State stays unset
        /// here and is filled in by the kit selection handler. Any exception returns the rows read
        /// so far.
        /// </summary>
        public static List<KitDevice> ReturnKitsDevices(string connection, string command)
        {
            List<KitDevice> result = new List<KitDevice>();
            try
            {
                using (SQLiteConnection sqliteCon = new SQLiteConnection(connection))
                {
                    sqliteCon.Open();
                    using (SQLiteCommand sqliteCmd = sqliteCon.CreateCommand())
                    {
                        sqliteCmd.CommandText = command;
                        sqliteCmd.CommandType = System.Data.CommandType.Text;
                        SQLiteDataReader sqlite_datareader = sqliteCmd.ExecuteReader();
                        while (sqlite_datareader.Read())
                        {
                            KitDevice kit = new KitDevice();
                            kit.ID = sqlite_datareader["id"].ToString();
                            kit.KitID = sqlite_datareader["kit_id"].ToString();
                            kit.Manufacturer = sqlite_datareader["manufacturer"].ToString();
                            kit.Model = sqlite_datareader["model"].ToString();
                            kit.Quantity = sqlite_datareader["quantity"].ToString();
                            result.Add(kit);
                        }
                        sqliteCon.Close();
                    }

                }
                return result;
            }
            catch (Exception e)
            {
                return result;
            }
        }

        private void KitsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The placement and assignment counts are tied to row positions in the previous kit's
            // grids, so they are cleared when a new kit is chosen.
            this.devices.Clear();
            this.assignments.Clear();
            // The selected item is cast to Kit, whose ID is the kit_id the two child tables are
            // filtered by.
            var selected = KitsComboBox.SelectedItem as Kit;
            string kitId = selected.ID;
            // Single quotes in the id are doubled so the value stays inside the quoted SQL
            // literal, for example an id of a'b becomes a''b.
            List<KitDevice> kitsDevices = Kits.ReturnKitsDevices("Data Source=" + Kits.directory + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsDevices WHERE kit_id='{0}'", kitId.Replace("'", "''")));
                foreach (KitDevice device in kitsDevices)
                {
                    // Counts Full_Table rows that match both manufacturer and model, each with its
                    // quotes doubled in the same way.
                    string query = string.Format("SELECT COUNT(1) FROM {0} WHERE {1} = '{2}' AND {3}='{4}'", new object[]
                    {
                    "Full_Table",
                    "Manufacturer",
                    device.Manufacturer.Replace("'", "''"),
                    "Model",
                    device.Model.Replace("'", "''")
                    });
                    // The manufacturer is passed along with the query; the result comes back as
                    // text.
                    string count = SQLiteMethods.GetInfoSQLite(device.Manufacturer, query);
                    // A count of "0" or an empty result marks the device red; any other result
                    // leaves State null, and the row is coloured by its placement count instead.
                    if (count == "0" || count == "")
                    {
                        device.State = "Not In Database";
                    }
                }
                // Setting ItemsSource regenerates the rows, so LoadingRow runs with the counters
                // just cleared and non-red rows start white.
                KitDevicesDataGrid.ItemsSource = kitsDevices;
                
            List<KitAdditional> kitsAdditional = Kits.ReturnKitsAdditional("Data Source=" + Kits.directory + "\\Parameters.sqlite3", string.Format("SELECT * FROM KitsAdditional WHERE kit_id='{0}'", kitId.Replace("'", "''")));
                // This replaces the AssignmentsViewModel bound through DataContext in the
                // constructor with the chosen kit's additional rows.
                AssignmentsDataGrid.ItemsSource = kitsAdditional;
        }

        /// <summary>
        /// Sets or clears every fixed signal checkbox and every custom layer together, following
        /// the state of the select-all box.
        /// </summary>
        private void SelectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (SelectAllCheckBox.IsChecked == true)
            {
                VideoDigitalCheckBox.IsChecked = true;
                AudioDigitalCheckBox.IsChecked = true;
                VideoAnalogCheckBox.IsChecked = true;
                AudioAnalogCheckBox.IsChecked = true;
                NetworkCheckBox.IsChecked = true;
                ControlCheckBox.IsChecked = true;
                FibreCheckBox.IsChecked = true;
                SyncCheckBox.IsChecked = true;
                PowerSupplyCheckBox.IsChecked = true;
                DataCheckBox.IsChecked = true;
                PoeCheckBox.IsChecked = true;
                RfCheckBox.IsChecked = true;
                HybridCheckBox.IsChecked = true;
                IntercomCheckBox.IsChecked = true;

                // Custom layers are set through their IsSelected flag, which GetSelectedTypes
                // reads later.
                foreach (CustomLayer layer in CustomLayerComboBox.Items)
                {
                    layer.IsSelected = true;
                }
            }
            else
            {
                VideoDigitalCheckBox.IsChecked = false;
                AudioDigitalCheckBox.IsChecked = false;
                VideoAnalogCheckBox.IsChecked = false;
                AudioAnalogCheckBox.IsChecked = false;
                NetworkCheckBox.IsChecked = false;
                ControlCheckBox.IsChecked = false;
                FibreCheckBox.IsChecked = false;
                SyncCheckBox.IsChecked = false;
                PowerSupplyCheckBox.IsChecked = false;
                DataCheckBox.IsChecked = false;
                PoeCheckBox.IsChecked = false;
                RfCheckBox.IsChecked = false;
                HybridCheckBox.IsChecked = false;
                IntercomCheckBox.IsChecked = false;

                foreach (CustomLayer layer in CustomLayerComboBox.Items)
                {
                    layer.IsSelected = false;
                }
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        private void KitDevicesDataGrid_MouseMove(object sender, MouseEventArgs e)
        {
           
        }

        /// <summary>
        /// Rebuilds the signal list from the checkboxes, adding a fixed tag for each ticked box,
        /// then the name of each selected custom layer. With only Network and Fibre ticked and one
        /// selected layer named X, the list is LAN, Fibre, X.
        /// </summary>
        private void GetSelectedTypes()
        {
            // Clearing first keeps tags from an earlier click out of the list.
            _typeOfSignal.Clear();
            if (VideoDigitalCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("VideoD");
            }
            if (AudioDigitalCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("AudioD");
            }
            if (VideoAnalogCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("VideoA");
            }
            if (AudioAnalogCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("AudioA");
            }
            if (NetworkCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("LAN");
            }
            if (ControlCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("CTRL");
            }
            if (SyncCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Sync");
            }
            if (FibreCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Fibre");
            }
            if (PowerSupplyCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("PWR");
            }
            if (DataCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Data");
            }
            if (PoeCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("PoE");
            }
            if (RfCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("RF");
            }
            if (HybridCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Hybrid");
            }
            if (IntercomCheckBox.IsChecked == true)
            {
                _typeOfSignal.Add("Intercom");
            }

            // Custom layer names go after the fixed tags, in the order they were read from the
            // layers file.
            foreach(CustomLayer layer in CustomLayerComboBox.Items)
            {
                if (layer.IsSelected)
                {
                    _typeOfSignal.Add(layer.Layer);
                }
            }
            
        }

        /// <summary>
        /// Colours a device row: red when Full_Table lacks it, otherwise by comparing the kit
        /// quantity with the count in devices for that row index. With quantity 4, a count of 4
        /// gives light green, 5 gives light yellow and 2 gives white.
        /// </summary>
        private void KitDevicesDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            KitDevice device = e.Row.Item as KitDevice;
            // The row index is the key into devices, so counts follow row positions, not device
            // ids.
            int index = e.Row.GetIndex();
            if (device != null)
            {
                if (device.State == "Not In Database")
                {
                    e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
                else
                {
                    try
                    {
                        // A row with no count yet has no key, and a quantity that is not a whole
                        // number fails to convert; both throw and fall to the white background in
                        // the catch.
                        if(Convert.ToInt32(device.Quantity) == devices[index])
                        {
                            e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.LightGreen);
                        }
                        else if (Convert.ToInt32(device.Quantity) < devices[index])
                        {
                            e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.LightYellow);
                        }
                        else
                        {
                            e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                    }
                    catch
                    {
                        e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                }
            }
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void AddDevicesBTN_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden while the user works in the model and in the follow-up dialogs.
            // It comes back modal through ShowDialog on every exit path.
            this.Hide();
            KitDevice selectedKitDevice = KitDevicesDataGrid.SelectedItem as KitDevice;
            // No selection, or a device missing from Full_Table, returns to the window without
            // doing anything.
            if(selectedKitDevice == null || selectedKitDevice.State == "Not In Database")
            {
                this.ShowDialog();
                return;
            }
            // Taken now because the grid selection is the key for the counter and the row to
            // recolour at the end.
            int index = KitDevicesDataGrid.SelectedIndex;
            // Loads the full device record from Full_Table by manufacturer and model; its Sysname
            // seeds the naming dialog.
            this._dv = SQLiteMethods.GetDeviceInfo(selectedKitDevice.Manufacturer, "Full_Table", selectedKitDevice.Manufacturer, selectedKitDevice.Model);
            this.GetSelectedTypes();
            CheckUniqueNameMultiple checkUniqueName = new CheckUniqueNameMultiple(this._dv.Sysname, true, _uiapp);
            // The naming dialog opens with the kit's quantity, which the user may change before
            // accepting.
            checkUniqueName.QuantityTextBox.Text = selectedKitDevice.Quantity.ToString();
            bool? accepted = checkUniqueName.ShowDialog();
            // A cancelled or closed dialog returns to the window with no devices added.
            if (!accepted.GetValueOrDefault())
            {
                this.ShowDialog();
                return;
            }
            // A quantity of 0 makes the loop below run no times and leaves the counter unchanged.
            int quantity = Convert.ToInt32(checkUniqueName.ReturnQuantity());
            
            List<Additional.HardOption> hardOptions = new List<Additional.HardOption>();
            List<Additional.SoftOption> softOptions = new List<Additional.SoftOption>();
            // Hard options are offered only when the device record says Yes; the dialog result
            // decides whether any are taken.
            if (this._dv.HardOptions == "Yes")
            {
                List<Additional.HardOption> hOptions = SQLiteMethods.GetHardOptions(selectedKitDevice.Manufacturer, selectedKitDevice.Model);
                GUI.Options options = new GUI.Options(hOptions, "Hard Options");
                if(options.ShowDialog() == true)
                {
                    hardOptions.AddRange(options.GetSelectedHardOptions());
                }
                if (hardOptions.Count > 0)
                {
                    foreach (Additional.HardOption hardOption in hardOptions)
                    {
                        // Each chosen option's ports are joined on with a backslash unless they
                        // are "No"; INs of "A" with an option giving "B" becomes "A\B".
                        if (hardOption.INs != "No")
                        {
                            this._dv.INs = this._dv.INs + "\\" + hardOption.INs;
                        }
                        if (hardOption.OUTs != "No")
                        {
                            this._dv.OUTs = this._dv.OUTs + "\\" + hardOption.OUTs;
                        }
                    }
                }
            }
            // Soft options are offered the same way, but only their names are used, passed on to
            // DrawDevice.
            if(this._dv.SoftOptions == "Yes")
            {
                List<Additional.SoftOption> sOptions = SQLiteMethods.GetSoftOptions(selectedKitDevice.Manufacturer, selectedKitDevice.Model);
                GUI.Options options = new GUI.Options(sOptions, "Soft Options");
                if (options.ShowDialog() == true)
                {
                    softOptions.AddRange(options.GetSelectedSoftOptions());
                }
            }
            // Runs DrawDevice once per unit, each with its own numbered system name, and counts
            // each run against the selected row.
            for (int i = 0; i < quantity; i++)
            {
                string sysnum = "01";
                try
                {
                    // Numbers run on from the dialog's number, padded to two digits: a start of 7
                    // with quantity 3 gives 07, 08 and 09; 100 stays 100.
                    int number = Convert.ToInt32(checkUniqueName.ReturnNumber()) + i;
                    sysnum = number.ToString("D2");
                }
                catch (Exception ex)
                {
                    // If the dialog's number does not convert, numbering starts from 01, so
                    // quantity 3 gives 01, 02 and 03.
                    int number = Convert.ToInt32(sysnum) + i;
                    sysnum = number.ToString("D2");
                }
                // The same device record is reused for each unit; only its Sysname changes between
                // runs.
                this._dv.Sysname = string.Format("{0}{1}", checkUniqueName.ReturnSysname(), sysnum);
                // The signal list built by GetSelectedTypes above and the option names go with
                // every run.
                DrawDevice drawDevice = new DrawDevice(this._dv, this._uiapp.ActiveUIDocument, this._typeOfSignal, true, hardOptions.Select(x => x.OptName).ToList(), softOptions.Select(x => x.OptName).ToList());
                // The counter for the selected row grows by one per run, and LoadingRow compares
                // it with the kit quantity.
                if (devices.ContainsKey(index))
                {
                    devices[index] += 1;
                }
                else
                {
                    devices[index] = 1;
                }
            }
            // Redrawing the one row by hand makes its colour reflect the new count straight away.
            // ContainerFromIndex gives null when the row has no generated container, for instance
            // when it is scrolled out of view; LoadingRow colours that row when it is generated.
            var row = (DataGridRow)KitDevicesDataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row != null)
            {
                var args = new DataGridRowEventArgs(row);
                KitDevicesDataGrid_LoadingRow(KitDevicesDataGrid, args);
            }
            this.ShowDialog();
        }

        /// <summary>
        /// Lets the user pick model elements, stores the selected additional row's description and
        /// quantity on each of them in one transaction, and adds that quantity to the row's counter
        /// once per element.
        /// </summary>
        private void AddAssignmentBTN_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            List<Reference> references = new List<Reference>();
            try
            {
                // Cancelling the pick throws OperationCanceledException, which leaves the list
                // empty so the transaction below changes nothing.
                references = this._uiapp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element).ToList<Reference>();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
            {
            }
            KitAdditional kitAdditional = AssignmentsDataGrid.SelectedItem as KitAdditional;
            // With no row selected, the picked elements are ignored and the window simply returns.
            if (kitAdditional != null)
            {
                int index = AssignmentsDataGrid.SelectedIndex;
                // A single record is built from the selected row with an empty family and is
                // stored on each picked element.
                List<EquipmentAssignmentClass> records = new EquipmentAssignmentClass[]
                {
                        new EquipmentAssignmentClass
                        {
                            Description = kitAdditional.Description,
                            Quantity = kitAdditional.Quantity,
                            Family = ""
                        }
                }.ToList<EquipmentAssignmentClass>();
                // Writing data to elements needs an open transaction; one transaction covers all
                // picked elements.
                using (Transaction transaction = new Transaction(this._uiapp.ActiveUIDocument.Document, "Assignments"))
                {
                    transaction.Start();
                    foreach (Reference reference in references)
                    {
                        Autodesk.Revit.DB.Element element = this._uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                        RevitAssignmentClass.StoreData("", records[0], element);
                        if (this.assignments.ContainsKey(index))
                        {
                            // The row quantity is added per element: quantity 2 on three picked
                            // elements gives 6, so that row turns light yellow.
                            this.assignments[index] += Convert.ToInt32(kitAdditional.Quantity);
                        }
                        else
                        {
                            this.assignments[index] = Convert.ToInt32(kitAdditional.Quantity);
                        }
                    }
                    transaction.Commit();
                }
                // A row with no generated container is coloured by LoadingRow when it is generated.
                var row = (DataGridRow)AssignmentsDataGrid.ItemContainerGenerator.ContainerFromIndex(index);
                if (row != null)
                {
                    var args = new DataGridRowEventArgs(row);
                    AssignmentsDataGrid_LoadingRow(AssignmentsDataGrid, args);
                }
            }
            this.ShowDialog();
        }

        /// <summary>
        /// Colours an additional row the same way as the device rows, comparing its quantity with
        /// the summed value in assignments for that row index. A row with no entry, or a quantity
        /// that is not a whole number, ends up white.
        /// </summary>
        private void AssignmentsDataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            KitAdditional kitAdditional = e.Row.Item as KitAdditional;
            int index = e.Row.GetIndex();
            if (kitAdditional != null)
            {
                // Rows whose State is "Not In Database" are shown red before any count is checked.
                if (kitAdditional.State == "Not In Database")
                {
                    e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.Red);
                }
                else
                {
                    try
                    {
                        if (Convert.ToInt32(kitAdditional.Quantity) == assignments[index])
                        {
                            e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.LightGreen);
                        }
                        else if (Convert.ToInt32(kitAdditional.Quantity) < assignments[index])
                        {
                            e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.LightYellow);
                        }
                        else
                        {
                            e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                        }
                    }
                    catch
                    {
                        e.Row.Background = new SolidColorBrush(System.Windows.Media.Colors.White);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One row of the Kits table; all fields are kept as text.
    /// </summary>
    public class Kit
    {
        public string ID { get; set; }
        public string KitTitle { get; set; }
        public string KitVersion { get; set; }

        /// <summary>
        /// The combo shows this text, for example a title of Stage and a version of 2 appear as
        /// "Stage - 2".
        /// </summary>
        public override string ToString()
        {
            return this.KitTitle + " - " + this.KitVersion;
        }
    }

    /// <summary>
    /// A row of KitsDevices. State is "Not In Database" when Full_Table has no such device.
    /// </summary>
    public class KitDevice
    {
        public string ID { get; set; }
        public string KitID { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// Kept as text and converted when the row is coloured or the naming dialog is filled in.
        /// </summary>
        public string Quantity { get; set; }
        public string State { get; set; }
    }

    /// <summary>
    /// A row of KitsAdditional.
    /// </summary>
    public class KitAdditional
    {
        public string ID { get; set; }
        public string KitID { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Text that is converted to an integer when it is added to the assignment counter and when
        /// the row is coloured.
        /// </summary>
        public string Quantity { get; set; }
        public string State { get; set; }
    }
}
