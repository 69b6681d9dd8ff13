/*
 * Window for attaching device data to a picked model element. Each manufacturer is a database file
 * in the shared library folder, queried through SQLiteMethods. Choosing a manufacturer fills the
 * table list and choosing a table fills the device list. Typing in the search box searches
 * Full_Table of the current manufacturer or, with search-everywhere on, of every listed
 * manufacturer. Selecting a device loads it into _dv. On submit the window hides, CheckUniqueName
 * supplies a sysname and number, the user picks an element, and the device is stored on it inside
 * a Revit transaction before the window is shown again.
 */
using TelneBex.Additional;
using TelneBex.Extract;
using TelneBex.SQLite;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace TelneBex.GUI
{

    /// <summary>
    /// Interaction logic for ModelAssigner.xaml
    /// </summary>
    public partial class ModelAssigner : Window
    {
        /// <summary>
        /// Model names last loaded into the device list; reset to an empty list when a query fails.
        /// </summary>
        private List<string> _models = new List<string>();
        private List<string> _tables = new List<string>();
        private List<string> _manufacturers = new List<string>();
        private List<string> _typeOfSignal = new List<string>();

        /// <summary>
        /// Device for the current list selection; replaced by an empty Device when loading fails.
        /// Only its Sysname is used, and only when the device radio button is off.
        /// </summary>
        Device _dv = new Device();
        UIApplication _uiapp;

        /// <summary>
        /// Maps each model found by a search-everywhere query to the first manufacturer whose
        /// database returned it.
        /// </summary>
        private Dictionary<string, string> _searchEverywhere = new Dictionary<string, string>();

        /// <summary>
        /// Folder holding one database file per manufacturer; connection strings join it with the
        /// selected manufacturer name plus ".xml".
        /// </summary>
        private string _addressOfBases = @"C:\Users\Public\SharedLibrary";
        public ModelAssigner(UIApplication uiapp, View view)
        {
            InitializeComponent();
            Extract.Extract.ExtractDatabases();
            _manufacturers = GetFilesFromFolder(@"C:\Users\Public\SharedLibrary");     
            // The combo box shows names without extension; queries add ".xml" back, so a listed
            // file is opened as <name>.xml.
            ManufacturerComboBox.ItemsSource = _manufacturers.Select(x => Path.GetFileNameWithoutExtension(x)).ToList();
            _uiapp = uiapp;

        }

        private List<string> GetFilesFromFolder(string folder)
        {
            var filesInFolders = new List<string>();
            var files = Directory.GetFiles(folder);
            foreach (var file in files)
            {
                // Names starting with a dot are skipped; the rest are returned as bare file names,
                // sorted alphabetically.
                if (Path.GetFileName(file).StartsWith(".")) continue;
                filesInFolders.Add(Path.GetFileName(file));                
            }

            filesInFolders = filesInFolders.OrderBy(x => x).ToList();
            return filesInFolders;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            try
            {
                // Device mode reads the selected model's full record from Full_Table again. The
                // other branch builds a Device carrying only a sysname, starting from _dv.Sysname.
                if (DeviceRBTN.IsChecked == true)
                {
                    // A missing manufacturer or device selection makes ToString throw, and the
                    // general catch shows that as a message.
                    var device = SQLiteMethods.GetDeviceInfo(ManufacturerComboBox.SelectedItem.ToString(), "Full_Table", ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());



                    var checkUniqueName = new CheckUniqueName(device.Sysname, true, _uiapp);
                    // Cancelling the naming dialog reopens this window and returns early, skipping
                    // the pick and the final ShowDialog.
                    if (!checkUniqueName.ShowDialog().GetValueOrDefault())
                    {
                        ShowDialog();
                        return;
                    }

                    string number = checkUniqueName.ReturnNumber();


                    // PickObject throws if the user cancels the pick; the catch below lets the
                    // ShowDialog at the end of this method reopen the dialog.
                    var reference = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select model object");
                    var element = _uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);

                    // The name from CheckUniqueName with its number appended: "AHU" and "3" give
                    // "AHU3".
                    device.Sysname = $"{checkUniqueName.ReturnSysname()}{number}";

                    // Storing data changes the document, which needs an open transaction. If
                    // storing throws, Commit is skipped, disposing the started transaction rolls
                    // it back, and the catch reports the error.
                    using (var tr = new Transaction(_uiapp.ActiveUIDocument.Document, "GalririoModelObjects"))
                    {
                        tr.Start();
                        GalririoModelObjectClass.StoreDataGalririoModelObject(element, "GalririoModelObjects", device);
                        tr.Commit();
                    }
                }
                else
                {
                    // If the last device load failed, _dv is an empty Device, so its Sysname is
                    // whatever a new Device holds.
                    var checkUniqueName = new CheckUniqueName(_dv.Sysname, true, _uiapp);
                    if (!checkUniqueName.ShowDialog().GetValueOrDefault())
                    {
                        ShowDialog();
                        return;
                    }

                    string number = checkUniqueName.ReturnNumber();

                    Device device = new Device
                    {
                        Sysname = $"{checkUniqueName.ReturnSysname()}{number}",
                    };

                    var reference = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select model object");
                    var element = _uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);

                    using (var tr = new Transaction(_uiapp.ActiveUIDocument.Document, "GalririoModelObjects"))
                    {
                        tr.Start();
                        GalririoModelObjectClass.StoreDataGalririoModelObject(element, "GalririoModelObjects", device);
                        tr.Commit();
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
            catch (Exception err)
            {
                TaskDialog.Show("Information", err.Message);
            }

            // The window was hidden at the start, so it reopens here to allow further assignments,
            // also after a cancelled pick or a failure.
            ShowDialog();
        }

        private void ManufacturerComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            GetTablesFromDatabase();
            // The device list is emptied unless a search-everywhere query with text is active. In
            // that mode DevicesListBox_SelectionChanged sets the manufacturer itself, and this
            // check keeps its search results in the list.
            if (SearchEverywhereCheckBox.IsChecked == false || SearchDeviceTextBox.Text == "")
            {
                DevicesListBox.ItemsSource = new List<string>();
            }
        }

        private void GetTablesFromDatabase()
        {
            {
                try
                {
                    // Lists the database's tables sorted by name, leaving out sqlite_sequence and
                    // the fixed tables named here, so only the remaining tables are offered.
                    var query = "SELECT name " +
                              " FROM sqlite_master " +
                              "WHERE type='table' " +
                              "AND name IS NOT 'sqlite_sequence' " +
                              "AND name IS NOT 'Options' " +
                              "AND name IS NOT 'Options_Hard' " +
                              "AND name IS NOT 'Full_Table' " +
                              "AND name IS NOT 'Options_Backup' " +
                              "AND name IS NOT 'Parameters' " +
                              "AND name IS NOT 'OptionsHard_Backup' " +
                              "ORDER BY name";

                    var connectionString = @"Data Source = " + _addressOfBases + @"\" + ManufacturerComboBox.SelectedItem.ToString() + ".xml;" + "Version=3";

                    var column = "name";
                    _tables = SQLiteMethods.ReturnList(connectionString, query, column);

                    TablesComboBox.ItemsSource = _tables;

                }
                catch (Exception)
                {
                    // Any failure, such as no manufacturer being selected or an unreadable file,
                    // leaves an empty table list.
                    _tables = new List<string>();
                    TablesComboBox.ItemsSource = _tables;


                }

            }

        }

        private void DevicesListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Outside search-everywhere mode, the device comes from the selected manufacturer.
                // In that mode the manufacturer is looked up in _searchEverywhere and selected in
                // the combo box first.
                if (SearchEverywhereCheckBox.IsChecked == false || SearchDeviceTextBox.Text=="")
                {
                    _dv = SQLiteMethods.GetDeviceInfo(ManufacturerComboBox.SelectedItem.ToString(), "Full_Table", ManufacturerComboBox.SelectedItem.ToString(), DevicesListBox.SelectedItem.ToString());
                    DescriptionTextBox.Text = _dv.Comment;
                }
                else
                {
                    var selectedItem = DevicesListBox.SelectedItem.ToString();
                    var manufacturer = _searchEverywhere[selectedItem];
                    ManufacturerComboBox.SelectedItem = manufacturer;
                    _dv = SQLiteMethods.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, DevicesListBox.SelectedItem.ToString());
                    DescriptionTextBox.Text = _dv.Comment;
                }


            }
            catch (Exception)
            {
                // Also reached when a new list clears the selection (SelectedItem null), so _dv is
                // reset rather than keeping a device from an earlier list.
                _dv = new Device();
            }


        }

        private void TablesComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // A new table list clears the selection; the device list, which may hold
            // search-everywhere results, is then left as it is.
            if (TablesComboBox.SelectedItem != null) GetModelsFromDatabase();
        }

        private void GetModelsFromDatabase()
        {
            {
                try
                {
                    // Doubling single quotes keeps a table name that contains one inside a single
                    // quoted token.
                    var query = $"SELECT Model from '{TablesComboBox.SelectedItem.ToString().Replace("'", "''")}'";
                    var connectionString = @"Data Source = " + _addressOfBases + @"\" + ManufacturerComboBox.SelectedItem.ToString() + ".xml;" + "Version=3";
                    var column = "Model";

                    _models = SQLiteMethods.ReturnList(connectionString, query, column);
                    DevicesListBox.ItemsSource = _models;

                }
                catch (Exception)
                {
                    _models = new List<string>();
                    DevicesListBox.ItemsSource = _models;
                }

            }
        }

        private void GetModelsFromAllDatabases(string searchPattern)
        {
            var modelsList = new List<string>();
            _searchEverywhere.Clear();
            try
            {
                var items = ManufacturerComboBox.Items;
                // Walks the manufacturer names shown in the combo box, not the folder, and skips
                // the Parameters database.
                foreach (var manufacturer in items)
                {
                    if (manufacturer.ToString() == "Parameters") continue;
                    {
                        // An SQLite error from one database skips only that manufacturer; the
                        // search goes on with the next one.
                        try
                        {
                            // Case-insensitive substring match: both sides are upper-cased and the
                            // pattern is wrapped in %. A % or _ typed by the user still acts as a
                            // LIKE wildcard.
                            var query = $"SELECT Model FROM Full_Table WHERE upper(Model) LIKE '%{searchPattern.ToUpper().Replace("'", "''")}%' ORDER BY Model";
                            var connectionString = @"Data Source = " + _addressOfBases + @"\" + manufacturer + ".xml;" + "Version=3";
                            var column = "Model";

                            var models = SQLiteMethods.ReturnList(connectionString, query, column);

                            foreach (var model in models)
                            {
                                try
                                {
                                    // Adding a model name that is already present throws and is
                                    // ignored, so the first manufacturer keeps it. Example: X100
                                    // in databases A and B shows twice in the list, but both
                                    // entries load from A.
                                    _searchEverywhere.Add(model, manufacturer.ToString());
                                }
                                catch (Exception)
                                {

                                }
                            }

                            modelsList.AddRange(models);
                        }

                        catch (System.Data.SQLite.SQLiteException)
                        {

                        }

                    }
                }


                DevicesListBox.ItemsSource = modelsList;

            }
            catch (Exception)
            {
                _models = new List<string>();
                DevicesListBox.ItemsSource = _models;
            }

        }

        private void GetModelsFromFull(string searchPattern)
        {
            {
                try
                {
                    var query = $"SELECT Model FROM Full_Table WHERE upper(Model) LIKE '%{searchPattern.ToUpper().Replace("'", "''")}%' ORDER BY Model";
                    var connectionString = @"Data Source = " + _addressOfBases + @"\" + ManufacturerComboBox.SelectedItem.ToString() + ".xml;" + "Version=3";
                    var column = "Model";

                    _models = SQLiteMethods.ReturnList(connectionString, query, column);

                    DevicesListBox.ItemsSource = _models;

                }
                catch (Exception)
                {
                    _models = new List<string>();
                    DevicesListBox.ItemsSource = _models;
                }

            }
        }

        private void SearchDeviceTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // An emptied search box restores the selected table's models. Otherwise the search
            // uses Full_Table, of the current manufacturer or of all of them.
            if (string.IsNullOrEmpty(SearchDeviceTextBox.Text))
            {
                GetModelsFromDatabase();
            }
            else
            {
                if (SearchEverywhereCheckBox.IsChecked == false)
                {
                    GetModelsFromFull(SearchDeviceTextBox.Text);
                }
                else
                {
                    GetModelsFromAllDatabases(SearchDeviceTextBox.Text);
                }
            }
        }
    }
}
