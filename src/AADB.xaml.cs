/*
 * Runs a WPF window for choosing a device model from per-manufacturer SQLite databases and placing
 * numbered copies of it in the active Revit document. The constructor lists the database files in
 * the shared folder, restores saved settings, collects rack names from the active view and loads
 * custom layers from a text file. Choosing a manufacturer loads its category tables, choosing a
 * table loads its models, and choosing a model reads the device into _dv and draws a preview with
 * the signal types ticked in GetSelectedTypes. The submit handler re-reads the device, gathers
 * options and a name, then draws each copy while the window is hidden.
 */
using Autodesk.Revit.UI;
using System;

using TelneBex.Additional;
using TelneBex.Extract;
using TelneBex.GUI;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TelneBex.SQLite;
using TelneBex.Excel;
using Autodesk.Revit.DB;
using Application = Autodesk.Revit.ApplicationServices.Application;
using Parameter = Autodesk.Revit.DB.Parameter;
using System.Windows.Forms;
using System.Windows.Controls.Primitives;
using DotNetKit.Windows.Controls;
using RadioButton = System.Windows.Controls.RadioButton;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using Options = TelneBex.GUI.Options;
using Newtonsoft.Json;
using View = Autodesk.Revit.DB.View;
using TelneBex.Excel_SM;
using System.Data.SQLite;

namespace TelneBex
{
    public partial class AADB : Window
    {
        private List<string> _models = new List<string>();
        private List<string> _tables = new List<string>();
        private List<string> _manufacturers = new List<string>();

        private List<string> _typeOfSignal = new List<string>();
        /// <summary>
        /// Device currently previewed or being placed; reset to an empty Device when loading a
        /// selection fails.
        /// </summary>
        private Device _dv = new Device();

        private UIApplication _uiapp;
        /// <summary>
        /// Folder holding one database file per manufacturer. Connection strings open
        /// "&lt;manufacturer&gt;.xml" here as a SQLite version 3 file.
        /// </summary>
        private string _addressOfBases = @"C:\Users\Public\SharedLibrary";

        private List<string> ConnectorList = new List<string>();
        private List<string> SelectedConn_List = new List<string>();

        private ExcelItemViewModel _excelItemViewModel;
        private SMExcelItemViewModel _smExcelItemViewModel;

        /// <summary>
        /// Maps a model name to the manufacturer whose database returned it in a search across all
        /// databases, so a chosen result can be read from the right file.
        /// </summary>
        private Dictionary<string, string> _searchEverywhere = new Dictionary<string, string>();


        int _connectorCounter = 1;
        string _excelFile = "";
        string _excelFileSM = "";
        const double _inchToMm = 25.4;
        /// <summary>
        /// 12 inches of 25.4 mm each, so one foot is 304.8 mm.
        /// </summary>
        const double _footToMm = 12*_inchToMm;

        List<CustomLayer> customLayers = new List<CustomLayer>();

        public AADB(UIApplication uiapp)
        {
            InitializeComponent();
            // Runs before the folder is listed, so the manufacturer list reflects the databases
            // ExtractDatabases has written.
            Extract.Extract.ExtractDatabases();
            _manufacturers = GetFilesFromFolder(_addressOfBases);
            // The combo box shows names without extension; the query methods add ".xml" back to
            // the selected name to build the database path.
            ManufacturerComboBox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();

            BlockWidthTextBox.Text = Properties.Settings.Default.BlockWidth.ToString();
            SpaceHeightTextBox.Text = Properties.Settings.Default.SpaceHeight.ToString();
            AddFirstLastSpaceCheckBox.IsChecked = Properties.Settings.Default.AddFirstLastSpace;
            
            _uiapp = uiapp;

            AllConn_Listbox.ItemsSource = Properties.Settings.Default.Connectors_collection.Cast<string>().ToList();
            CheckDuplicatesCablesCheckBox.IsChecked = Properties.Settings.Default.CheckTheDuplicatedCabels;
            _excelItemViewModel = new ExcelItemViewModel();
            ImportExcelDevicesDataGrid.DataContext = _excelItemViewModel;

            _smExcelItemViewModel = new SMExcelItemViewModel();
            ImportExcelSMDevicesDataGrid.DataContext = _smExcelItemViewModel;

            // Rack names are gathered from the racks in the active view. Several groups with the
            // same Sysname give one entry, and first-seen order is kept.
            List<ElementId> rackids = Additional.RalvazoItemsViewModel.GalririoItemsMethods.GetRacks(uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);

            List<string> racksnames = new List<string>();
            foreach (ElementId rackid in rackids)
            {
                Group rackgroup = (Group)uiapp.ActiveUIDocument.Document.GetElement(rackid);
                GalririoItem rackitem = Revit.GroupClass.GetDataGalririoItem(rackgroup);
                if (!racksnames.Contains(rackitem.Sysname)) racksnames.Add(rackitem.Sysname);
            }
            RacksListBox.ItemsSource = racksnames;
            try { RacksListBox.SelectedIndex = 0; } catch (Exception ex) { }

            customLayers = new List<CustomLayer>();

            if (!Directory.Exists(_layersFolderPath))
                Directory.CreateDirectory(_layersFolderPath);

            // An empty layers file is created on first use, so the read below finds no lines and
            // gives no custom layers.
            if (!File.Exists(_layersPath))
            {
                File.Create(_layersPath).Close();
            }
       
            foreach (string line in File.ReadAllLines(_layersPath))
            {
                try
                {
                    // Only an empty line or a single space is skipped; any other text, including
                    // other whitespace, becomes a layer, unselected at first.
                    if (line == "" || line == " ")
                    {
                        continue;
                    }

                    customLayers.Add(new CustomLayer { IsSelected = false, Layer = line });
                }
                catch
                {

                }

            }

            // ToList gives a new list holding the same CustomLayer objects as customLayers, so
            // ticks in this combo box change those shared objects.
            CustomLayerComboBox.ItemsSource = customLayers.ToList();
            // The other two combo boxes get separate objects, so a layer ticked in one combo box
            // stays unticked in the others.
            CustomLayerComboBox1.ItemsSource = DeepCopyList(customLayers);
            CustomLayerComboBox2.ItemsSource = DeepCopyList(customLayers);

            SetFrameRowsSlots();
        }

        /// <summary>
        /// Returns new CustomLayer objects with the same values as those in the given list.
        /// </summary>
        private List<CustomLayer> DeepCopyList(List<CustomLayer> sourceList)
        {
            // Json.NET round trip: only what it serializes, such as public properties, is carried
            // into the new objects.
            string serializedList = JsonConvert.SerializeObject(sourceList); // Serialize the list

            return JsonConvert.DeserializeObject<List<CustomLayer>>(serializedList); // Deserialize back into a new list
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // The window stays hidden while the option and name dialogs and the drawing run. Each
            // path below, including both catch blocks, shows it again with ShowDialog.
            Hide();

            try
            {
                // The device is read again from Full_Table rather than reusing the preview,
                // because the option loop below appends to INs and OUTs; reusing _dv would stack
                // the options of earlier submits.
                _dv = SQLiteMethods.GetDeviceInfo(ManufacturerComboBox.SelectedItem.ToString(), "Full_Table", ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());

                List<HardOption> checkListHard = new List<HardOption>();
                List<SoftOption> checkListSoft = new List<SoftOption>();

                // Options are offered only when the database flag is exactly "Yes".
                if (_dv.HardOptions == "Yes")
                {
                    List<HardOption> hardwareOptions = SQLiteMethods.GetHardOptions(ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());
                    GUI.Options hardOptions = new GUI.Options(hardwareOptions, "Hard Options");
                    if (hardOptions.ShowDialog() == true)
                    {
                        checkListHard.AddRange(hardOptions.GetSelectedHardOptions());
                    }

                    if (checkListHard.Count > 0)
                    {
                        foreach (HardOption hardOption in checkListHard)
                        {
                            if(hardOption.INs != "No") // if not "no" then add if
                                _dv.INs += $@"\{hardOption.INs}";
                            if (hardOption.OUTs != "No") // if not "no" then add if
                                _dv.OUTs += $@"\{hardOption.OUTs}";
                        }
                    }
                }
                if (_dv.SoftOptions == "Yes")
                {
                    List<SoftOption> softwareOptions = SQLiteMethods.GetSoftOptions(ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());
                    GUI.Options softOptions = new GUI.Options(softwareOptions, "Soft Options");
                    if (softOptions.ShowDialog() == true)
                    {
                        checkListSoft.AddRange(softOptions.GetSelectedSoftOptions());
                    }
                }

                CheckUniqueNameMultiple nameDialog = new CheckUniqueNameMultiple(_dv.Sysname, true, _uiapp);
                nameDialog.ShowDialog();

                // Cancelling the name dialog places nothing and reopens this window.
                if (nameDialog.DialogResult != true)
                {
                    this.ShowDialog();
                }
                else
                {
                    int quantity = Convert.ToInt32(nameDialog.ReturnQuantity());

                    // Refreshes _typeOfSignal from the current check boxes, which may have changed
                    // since the preview was drawn.
                    GetSelectedTypes();

                    for (int i = 0; i < quantity; i++)
                    {
                        string number = "01";
                        try
                        {
                            // Copies are numbered from the entered start number, with two digits
                            // at least: start "5" and quantity 3 give 05, 06, 07, and 100 stays
                            // 100.
                            number = (Convert.ToInt32(nameDialog.ReturnNumber()) + i).ToString("D2");
                        }
                        catch (Exception x)
                        {
                            // If the start number cannot be parsed, numbering falls back to 01,
                            // 02, 03 and so on.
                            number = (Convert.ToInt32(number) + i).ToString("D2");
                        }

                        // The same _dv object is renamed for each copy before it is passed to
                        // DrawDevice.
                        _dv.Sysname = $"{nameDialog.ReturnSysname()}{number}";

                        DrawDevice drawDevice = new DrawDevice(_dv, _uiapp.ActiveUIDocument, _typeOfSignal, true, 
                        checkListHard.Select(x => x.OptName).ToList(), checkListSoft.Select(x => x.OptName).ToList());
                    }

                    this.ShowDialog();
                }
            }
            // A cancelled point pick or an error (e.g. no device chosen) stops the placing; the
            // window is shown again.
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                this.ShowDialog();
            }
            catch (Exception err)
            {
                TaskDialog.Show("Information", err.Message);
                this.ShowDialog();
            }
        }
        private void ManufacturerComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            GetTablesFromDatabase();
            // Setting ManufacturerComboBox.SelectedItem from a search result also raises this
            // handler. The device list and canvas are cleared only when no search across all
            // databases is active, so those results survive.
            if (SearchEverywhereCheckBox.IsChecked == false || SearchDeviceTextBox.Text == "")
            {
                DevicesListBox.ItemsSource = new List<string>();
                BlockCanvas.Children.Clear();
            }
        }

        /// <summary>
        /// Get names of all files at the specified folder, except those starting with a dot, sorted by name.
        /// </summary>
        /// <param name="folder">Path to folder.</param>
        private List<string> GetFilesFromFolder(string folder)
        {
            List<string> files = new List<string>();

            // Only files directly in the folder are listed; subfolders are not searched. The names
            // are sorted with the default string comparison.
            var filesAtFolder = Directory.GetFiles(folder);

            foreach(var file in filesAtFolder)
            {
                if(Path.GetFileName(file).StartsWith("."))
                {
                    continue;
                }
                files.Add(Path.GetFileName(file));
            }

            files = files.OrderBy(x => x).ToList();
            return files;
        }

        /// <summary>
        /// Get models from the selected table of the selected manufacturer database.
        /// </summary>
        private void GetModelsFromDatabase()
        {
            try
            {
                // The table name is quoted, with single quotes doubled, so names containing spaces
                // or quotes still form a valid query.
                string command = $"SELECT Model from '{TablesComboBox.SelectedItem.ToString().Replace("'", "''")}'";
                string connection = @"Data Source = " + _addressOfBases + @"\" + ManufacturerComboBox.SelectedItem.ToString() + ".xml" + ";Version=3";
                string ColumnName = "Model";
                _models = SQLiteMethods.ReturnList(connection, command, ColumnName);
                DevicesListBox.ItemsSource = _models;
            }
            catch (Exception e)
            {
                _models.Clear();
                DevicesListBox.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Get models if checkbox "search everywhere" is checked.
        /// </summary>
        private void GetModelsFromAllDatabases(string searchPattern)
        {
            List<string> modelsFromAll = new List<string>();
            _searchEverywhere.Clear();
            try
            {
                var itemList = ManufacturerComboBox.Items;

                foreach (var item in itemList)
                {
                    // The "Parameters" entry in the manufacturer list is not searched for models.
                    if (item.ToString() == "Parameters") continue;

                    try
                    {

                        // Case-insensitive substring match on Model, with quotes in the pattern
                        // doubled so the literal stays valid.
                        string command = $"SELECT Model FROM Full_Table WHERE upper(Model) LIKE '%{searchPattern.ToUpper().Replace("'", "''")}%' ORDER BY Model";
                        string connection = @"Data Source = " + _addressOfBases + @"\" + $"{item.ToString()}" + ".xml" + ";Version=3";
                        string ColumnName = "Model";

                        List<string> models = SQLiteMethods.ReturnList(connection, command, ColumnName);
                        foreach (string el in models)
                        {
                            try
                            {
                                // If several databases return the same model name, Add throws for
                                // the later ones and the first manufacturer in list order is kept,
                                // though the model still appears once per database in the list.
                                _searchEverywhere.Add(el, item.ToString());
                            }
                            catch (Exception e)
                            {
                                continue;
                            }
                        }

                        modelsFromAll.AddRange(models);
                    }
                    catch (SQLiteException ex)
                    {

                    }
                }

                DevicesListBox.ItemsSource = modelsFromAll;
            }
            catch (Exception e)
            {
                _models.Clear();
                DevicesListBox.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Get models from full table
        /// </summary>
        private void GetModelsFromFull(string searchPattern)
        {
            try
            {
                string command = $"SELECT Model FROM Full_Table WHERE upper(Model) LIKE '%{searchPattern.ToUpper().Replace("'", "''")}%' ORDER BY Model";
                string connection = @"Data Source = " + _addressOfBases + @"\" + ManufacturerComboBox.SelectedItem.ToString() + ".xml" + ";Version=3";
                string ColumnName = "Model";

                _models = SQLiteMethods.ReturnList(connection, command, ColumnName);
                DevicesListBox.ItemsSource = _models;
            }
            catch (Exception e)
            {
                _models.Clear();
                DevicesListBox.ItemsSource = _models;
            }
        }

        /// <summary>
        /// Get all tables from database
        /// </summary>
        private void GetTablesFromDatabase()
        {
            try
            {
                // Lists the category tables only, leaving out SQLite's internal table and the
                // option, backup, parameter and full tables used elsewhere.
                string command = "SELECT name  " +
                        "FROM sqlite_master " +
                        "WHERE type='table' " +
                        "AND name IS NOT 'sqlite_sequence' " +
                        "AND name IS NOT 'Options' " +
                        "AND name IS NOT 'Options_Hard' " +
                        "AND name IS NOT 'Full_Table' " +
                        "AND name IS NOT 'Options_Backup' " +
                        "AND name IS NOT 'Parameters' " +
                        "AND name IS NOT 'OptionsHard_Backup' " +
                        "ORDER BY name";

                string connection = @"Data Source = " + _addressOfBases + @"\" + ManufacturerComboBox.SelectedItem.ToString() + ".xml" + ";Version=3";
                string ColumnName = "name";

                _tables = SQLiteMethods.ReturnList(connection, command, ColumnName);
                TablesComboBox.ItemsSource = _tables;
            }
            catch (Exception e)
            {
                _tables.Clear();
                TablesComboBox.ItemsSource = _tables;
            }
        }

        private void DevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // With no search across all databases, the model comes from the selected
                // manufacturer; otherwise its manufacturer is looked up in _searchEverywhere.
                if (SearchEverywhereCheckBox.IsChecked == false || SearchDeviceTextBox.Text == "")
                {
                    _dv = SQLiteMethods.GetDeviceInfo(ManufacturerComboBox.SelectedItem.ToString(), "Full_Table", ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());
                    DescriptionTextBox.Text = _dv.Comment;
                }
                else
                {
                    string el = DevicesListBox.SelectedItem.ToString();
                    
                    string manufName = _searchEverywhere[el];

                    // Switching the manufacturer here makes later reads, including the one in
                    // SubmitBTN_Click, use the database this model came from.
                    ManufacturerComboBox.SelectedItem = manufName;
                    _dv = SQLiteMethods.GetDeviceInfo(manufName, "Full_Table", manufName, DevicesListBox.SelectedItem.ToString());
                    DescriptionTextBox.Text = _dv.Comment;
                }                

                GetSelectedTypes();

                CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
            }
            catch (Exception x)
            {
                _dv = new Device();
            }
        }

        /// <summary>
        /// Get selected types of connectors to type of signal list.
        /// </summary>
        private void GetSelectedTypes()
        {
            // Rebuilt from scratch on each call, so only the boxes ticked now count, in this fixed
            // order, with ticked custom layers last.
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

            // The other two custom layer combo boxes hold independent copies, which the import
            // tabs read in GetSelectedTypesReflection.
            foreach (CustomLayer cl in CustomLayerComboBox.Items)
            {
                if (cl.IsSelected)
                {
                    _typeOfSignal.Add(cl.Layer);
                }
            }
        }

        private void TablesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reloading the tables clears the selection; the device list, which may hold the
            // results of a search in all manufacturers, is then left alone.
            if (TablesComboBox.SelectedItem != null)
            {
                GetModelsFromDatabase();
            }
        }
    }
}
