/*
 * Imports devices from two kinds of Excel lists into the active Revit document and handles three
 * other actions of the window. Each submit handler hides the window and collects the chosen signal
 * types from its tab's check boxes through GetSelectedTypesReflection. It then looks up each
 * selected grid row, lets the user pick hard and soft options, and hands the device to DrawDevice
 * before showing the window modally again. The handlers share the fields _dv and _typeOfSignal and
 * the remembered file paths, which the file-picker and check handlers set or reuse. Other handlers
 * start an external database manager after closing the window, or gather the devices located in a
 * chosen rack and draw them as a table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Excel;
using TelneBex.Excel_SM;
using TelneBex.GUI;
using TelneBex.Revit;
using TelneBex.SQLite;

namespace TelneBex
{
    /// <summary>
    /// Interaction logic for AADB.xaml
    /// </summary>
    public partial class AADB
    {
        /// <summary>
        /// Rows marked Kit or Additional to Kit are skipped, and rows Not In Database are only
        /// gathered into a list. Every other selected row is drawn once per unit of its Quantity,
        /// and each copy is named with the base name from the naming dialog plus a two-digit
        /// number.
        /// </summary>
        private void SubmitImportExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            // Every exit path below calls ShowDialog after this Hide, so the window stays out of
            // the way while the option and naming dialogs run and comes back modal at the end.
            Hide();
            // The "Excel" pattern picks the check boxes whose names contain ImportExcel, plus the
            // custom layers from CustomLayerComboBox1.
            _typeOfSignal = GetSelectedTypesReflection("Excel");
            List<string> notInDatabase = new List<string>();
            foreach (ExcelItem item in ImportExcelDevicesDataGrid.SelectedItems)
            {
                // The first space-separated word is used as the manufacturer. For example, "ABC
                // MDS WP" gives manufacturer "ABC"; an entry with no space gives the whole text.
                var manufacturer = item.Model.Split(' ').ElementAt(0);

                // Model in Excel can be such as: MDS -D/V/4M WP or AVLU-APV-5.4.0
                // Need to divide names to get the model: "MDS" for example
                var modelList = item.Model.Split(' ').ToList().GetRange(1, item.Model.Split(' ').Length - 1);
                // GetRange(1, n-1) keeps every word after the first and rejoins them with single
                // spaces, so "ABC MDS WP" gives model "MDS WP"; a single-word entry gives an empty
                // model.
                var model = string.Join(" ", modelList);

                // States are compared as exact, case-sensitive strings.
                if (item.State == "Not In Database")
                {
                    notInDatabase.Add(item.Model);
                }
                else
                {
                    if (item.State == "Kit")
                    {
                        continue;
                    }
                    if (item.State == "Additional to Kit")
                    {
                        continue;
                    }
                    //If device is In Database, check for options, get the device and push for it's source to be drawn
                    try
                    {
                        

                        // The manufacturer is passed both as the first argument and after
                        // "Full_Table". The result is stored in the shared _dv field and is then
                        // changed in place by the option and naming steps below.
                        _dv = SQLiteMethods.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, model);

                        List<HardOption> selectedHardoptions = new List<HardOption>();

                        List<SoftOption> selectedSoftoptions = new List<SoftOption>();
                        // The option dialog appears only when the looked-up device's flag is
                        // exactly "Yes"; any other value leaves the hard option list empty.
                        if (_dv.HardOptions == "Yes")
                        {
                            List<HardOption> hardwareOptions = SQLiteMethods.GetHardOptions(manufacturer, model);
                            GUI.Options optionsForm = new GUI.Options(hardwareOptions, "Hard Options");
                            
                            // ShowDialog returns a nullable bool, and only true adds the chosen
                            // options. Cancelling therefore continues with no hard options instead
                            // of stopping the row.
                            if (optionsForm.ShowDialog() == true)
                            {



                                selectedHardoptions.AddRange(optionsForm.GetSelectedHardOptions());

                            }
                            if (selectedHardoptions.Count > 0)
                            {
                                foreach (HardOption option in selectedHardoptions)
                                {
                                    if (option.INs != "No")
                                    {
                                        // Each option's inputs are appended after a backslash
                                        // unless they are "No". For example, INs "A\B" plus option
                                        // INs "C" becomes "A\B\C"; outputs follow the same rule.
                                        _dv.INs = _dv.INs + "\\" + option.INs;
                                    }
                                    if (option.OUTs != "No")
                                    {
                                        _dv.OUTs = _dv.OUTs + "\\" + option.OUTs;
                                    }
                                }
                            }
                        }

                        // Soft options do not change the inputs or outputs; only their names reach
                        // DrawDevice.
                        if (_dv.SoftOptions == "Yes")
                        {
                            List<SoftOption> softwareOptions = SQLiteMethods.GetSoftOptions(manufacturer, model);
                            GUI.Options optionsForm = new GUI.Options(softwareOptions, "Soft Options");
                            if (optionsForm.ShowDialog() == true)
                            {


                                selectedSoftoptions.AddRange(optionsForm.GetSelectedSoftOptions());

                            }
                        }


                        // The naming dialog receives the device's current name, the row quantity
                        // as text, the flag true and the application.
                        CheckUniqueNameMultiple nameDialog = new CheckUniqueNameMultiple
                                (_dv.Sysname, true, item.Quantity.ToString(), _uiapp);
                        bool? dresult = nameDialog.ShowDialog();
                        // A false or null result ends the whole batch. The window reappears
                        // without reloading the grid, and the rows after this one are not
                        // processed.
                        if (dresult != true)
                        {
                            ShowDialog();
                            return;
                        }

                        int quantity = Convert.ToInt32(nameDialog.ReturnQuantity());
                        // One drawing is made per unit of the row's Quantity.
                        for (int i = 0; i < Convert.ToInt32(item.Quantity); i++)
                        {
                            var number = "01";
                            try
                            {
                                // Numbers continue from the dialog's starting number: a start of 5
                                // with three units gives suffixes 05, 06 and 07. D2 pads only to
                                // two digits, so 100 and above print in full.
                                number = (Convert.ToInt32(nameDialog.ReturnNumber()) + i).ToString("D2");
                            }
                            catch (Exception)
                            {
                                // If the returned number is not an integer, counting starts from
                                // 01, giving 01, 02, 03 and so on.
                                number = (Convert.ToInt32(number) + i).ToString("D2");
                            }
                            // The same _dv object is renamed on each pass, so every copy carries
                            // the inputs, outputs and options built above.
                            _dv.Sysname = $"{nameDialog.ReturnSysname()}{number}";
                            // The instance is not used after construction. The device, the active
                            // document, the signal types and the option names are all handed over
                            // here.
                            DrawDevice drawingDevice = new DrawDevice(_dv, _uiapp.ActiveUIDocument, _typeOfSignal, true, 
                                selectedHardoptions.Select(x => x.OptName).ToList(),
                                selectedSoftoptions.Select(x => x.OptName).ToList());
                        }



                    }
                    catch (Exception)
                    {
                        // Any failure in the lookup, the dialogs or drawing stops the whole batch.
                        // The rows are reloaded from the file and the dialog comes back once, so
                        // devices drawn before the failure stay in the model.
                        _excelItemViewModel.ExcelItemUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, _excelFile);
                        ShowDialog();
                        return;
                    }
                }
            }
            // After all rows are done, the grid is rebuilt from the same file against the active
            // document and view, and then the window returns as a modal dialog.
            _excelItemViewModel.ExcelItemUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, _excelFile);
            ShowDialog();
        }
        /// <summary>
        /// Builds the signal-type codes for one import tab by finding its check boxes by name;
        /// pattern "Excel" finds, for example, "VideoDigitalImportExcelCheckBox". Codes are added
        /// in a fixed order, followed by the selected custom layers. Any pattern other than "Excel"
        /// reads CustomLayerComboBox2. A control that cannot be found becomes null through the
        /// as-cast, and reading its IsChecked then throws.
        /// </summary>
        private List<string> GetSelectedTypesReflection(string pattern)
        {
            List<string> selectedTypes = new List<string>();

            CheckBox videoDigital = this.FindName(string.Format("VideoDigitalImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox videoAnalog = this.FindName(string.Format("VideoAnalogImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox audioDigital = this.FindName(string.Format("AudioDigitalImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox audioAnalog = this.FindName(string.Format("AudioAnalogImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox network = this.FindName(string.Format("NetworkImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox control = this.FindName(string.Format("ControlImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox sync = this.FindName(string.Format("SyncImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox fibre = this.FindName(string.Format("FibreImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox data = this.FindName(string.Format("DataImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox powerSupply = this.FindName(string.Format("PowerSupplyImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox poe = this.FindName(string.Format("PoeImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox rf = this.FindName(string.Format("RfImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox hybrid = this.FindName(string.Format("HybridImport{0}CheckBox", pattern)) as CheckBox;
            CheckBox intercom = this.FindName(string.Format("IntercomImport{0}CheckBox", pattern)) as CheckBox;



            // IsChecked is a nullable bool, so comparing with true treats the indeterminate state
            // as unchecked.
            if (videoDigital.IsChecked == true) { selectedTypes.Add("VideoD"); }
            if (videoAnalog.IsChecked == true) { selectedTypes.Add("VideoA"); }
            if (audioDigital.IsChecked == true) { selectedTypes.Add("AudioD"); }
            if (audioAnalog.IsChecked == true) { selectedTypes.Add("AudioA"); }
            if (network.IsChecked == true) { selectedTypes.Add("LAN"); }
            if (control.IsChecked == true) { selectedTypes.Add("CTRL"); }
            if (sync.IsChecked == true) { selectedTypes.Add("Sync"); }
            if (fibre.IsChecked == true) { selectedTypes.Add("Fibre"); }
            if (data.IsChecked == true) { selectedTypes.Add("Data"); }
            if (powerSupply.IsChecked == true) { selectedTypes.Add("PWR"); }
            if (poe.IsChecked == true) { selectedTypes.Add("PoE"); }
            if (rf.IsChecked == true) { selectedTypes.Add("RF"); }
            if (hybrid.IsChecked == true) { selectedTypes.Add("Hybrid"); }
            if (intercom.IsChecked == true) { selectedTypes.Add("Intercom"); }
            // The tab's own custom layers follow, as in GetSelectedTypes.
            foreach (CustomLayer cl in (pattern == "Excel" ? CustomLayerComboBox1 : CustomLayerComboBox2).Items)
            {
                // Layer names are added exactly as stored, after the fixed codes.
                if (cl.IsSelected) { selectedTypes.Add(cl.Layer); }
            }


            return selectedTypes;
        }

        /// <summary>
        /// Follows the same flow as the Excel handler with three differences. Rows are not skipped
        /// for Kit states, each row draws a single device, and the name comes straight from the
        /// row's Sysname without a naming dialog.
        /// </summary>
        private void SubmitImportExcelSMBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            // The "ExcelSM" pattern picks the ImportExcelSM check boxes and the layers from
            // CustomLayerComboBox2.
            _typeOfSignal = GetSelectedTypesReflection("ExcelSM");
            List<string> notInDatabase = new List<string>();
            foreach (SMExcelItem item in ImportExcelSMDevicesDataGrid.SelectedItems)
            {
                var manufacturer = item.Model.Split(' ').ElementAt(0);

                // Model in Excel can be such as: MDS -D/V/4M WP or AVLU-APV-5.4.0
                // Need to divide names to get the model: "MDS" for example
                var modelList = item.Model.Split(' ').ToList().GetRange(1, item.Model.Split(' ').Length - 1);
                var model = string.Join(" ", modelList);

                if (item.State == "Not In Database")
                {
                    notInDatabase.Add(item.Model);
                }
                else
                {
                    //If device is In Database, check for options, get the device and push for it's source to be drawn
                    try
                    {


                        _dv = SQLiteMethods.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, model);

                        List<HardOption> selectedHardoptions = new List<HardOption>();

                        List<SoftOption> selectedSoftoptions = new List<SoftOption>();
                        if (_dv.HardOptions == "Yes")
                        {
                            List<HardOption> hardwareOptions = SQLiteMethods.GetHardOptions(manufacturer, model);
                            GUI.Options optionsForm = new GUI.Options(hardwareOptions, "Hard Options");

                            if (optionsForm.ShowDialog() == true)
                            {



                                selectedHardoptions.AddRange(optionsForm.GetSelectedHardOptions());

                            }
                            // Hard options extend the inputs and outputs with backslash-separated
                            // entries, as in the Excel handler.
                            if (selectedHardoptions.Count > 0)
                            {
                                foreach (HardOption option in selectedHardoptions)
                                {
                                    if (option.INs != "No")
                                    {
                                        _dv.INs = _dv.INs + "\\" + option.INs;
                                    }
                                    if (option.OUTs != "No")
                                    {
                                        _dv.OUTs = _dv.OUTs + "\\" + option.OUTs;
                                    }
                                }
                            }
                        }

                        if (_dv.SoftOptions == "Yes")
                        {
                            List<SoftOption> softwareOptions = SQLiteMethods.GetSoftOptions(manufacturer, model);
                            GUI.Options optionsForm = new GUI.Options(softwareOptions, "Soft Options");
                            if (optionsForm.ShowDialog() == true)
                            {


                                selectedSoftoptions.AddRange(optionsForm.GetSelectedSoftOptions());

                            }
                        }



                        // The name from the list is used as it stands; no numbering or uniqueness
                        // dialog is applied here.
                        _dv.Sysname = item.Sysname;
                        DrawDevice drawingDevice = new DrawDevice(_dv, _uiapp.ActiveUIDocument, _typeOfSignal, true,
                                selectedHardoptions.Select(x => x.OptName).ToList(),
                                selectedSoftoptions.Select(x => x.OptName).ToList());





                    }
                    catch (Exception)
                    {
                        // On failure the rows are reloaded from the SM file once and the batch
                        // stops; devices drawn earlier stay in the model.
                        _smExcelItemViewModel.ExcelItemUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, _excelFileSM);
                        ShowDialog();
                        return;
                    }
                }
            }
            // Once every row is drawn, the grid is rebuilt from the remembered SM file and the
            // window returns modally.
            _smExcelItemViewModel.ExcelItemUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, _excelFileSM);
            ShowDialog();
        }

        /// <summary>
        /// Lets the user pick an .xlsx file, stores its path in _excelFileSM for the submit and
        /// check handlers, and fills the SM grid from it. Cancelling leaves the previous path and
        /// grid unchanged.
        /// </summary>
        private void ExternalSourcesExcelSMBTN_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".xlsx"; // Default file extension
            dlg.Filter = "Excel documents (.xlsx)|*.xlsx"; // Filter files by extension

            // Show open file dialog box
            bool? result = dlg.ShowDialog();
            string filename = "";
            // Process open file dialog box results
            if (result == true)
            {

                filename = dlg.FileName;
                _excelFileSM = filename;
                _smExcelItemViewModel.ExcelItemUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, filename);
            }
        }
        private void ExternalSourcesCheckExcelSMBTN_Click(object sender, RoutedEventArgs e)
        {
            // Compares the opened list with the drawing again.
            if (_excelFileSM != "")
            {
                // Rebuilds the rows from the remembered path against the active view, so row
                // states can be refreshed after the model changes without picking the file again.
                _smExcelItemViewModel.ExcelItemUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, _excelFileSM);
            }
        }

        /// <summary>
        /// Asks for confirmation, closes this window, and then starts the manager from a fixed
        /// install path. When Process.Start throws Win32Exception because the file cannot be
        /// started, the catch offers to open a support page instead.
        /// </summary>
        private void GalririoBmBTN_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(this, $"Do you want to open GALRIRIO Database Manager?\nAADB will be closed to avoid databases issues.\n" +
                                                                                        $"Please, do not forget to sync your databases after work.", "Information",
                                                                                        MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    // The window is closed before the launch is tried, as the message box tells
                    // the user, so it stays closed even if the start fails.
                    Close();
                    Process.Start(@"C:\Program Files (x86)\GALRIRIO Database Manager\AADB_Base_Manager.exe");
                }
                catch (Win32Exception)
                {
                    MessageBoxResult downloadAnswer = System.Windows.MessageBox.Show(this,
                        "It seems that you do not have GALRIRIO Database Manager installed.\n" +
                                                                                        $"Default path is C:\\Program Files (x86)\\GALRIRIO Database Manager\n" +
                                                                                        $"Open our web-site to download the software?",
                                                                                        "Information",
                                                                                        MessageBoxButton.YesNo);
                    if (downloadAnswer == MessageBoxResult.Yes)
                    {
                        Process.Start(@"https://www.vendor-site.example/support");
                    }
                }
            }
        }

        /// <summary>
        /// Draws a table of the devices placed in the rack chosen in RacksListBox. Devices are read
        /// as groups and deduplicated by Sysname, with the first one kept. Racks are excluded, and
        /// a device is kept only if its Location splits on commas into exactly three parts whose
        /// first part equals the rack's text.
        /// </summary>
        private void GetSelectedRackBTN_Click(object sender, RoutedEventArgs e)
        {
            
            Hide();
            try
            {
                // Needs a rack selected in the list; with none selected, SelectedItem is null and this
                // line throws, which the catch below reports.
                var selectedRack = RacksListBox.SelectedItem.ToString();
                var deviceIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.
                    Document, _uiapp.ActiveUIDocument.ActiveView);
                List<GalririoItem> galririoItemsInRacks = new List<GalririoItem>();
                List<string> usedItems = new List<string>();
                foreach (ElementId item in deviceIds)
                {
                    // Each id is cast directly to Group, so any element of another type throws
                    // InvalidCastException, which the general catch reports.
                    var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(item);
                    var galririoItem = GroupClass.GetDataGalririoItem(group);
                    if (!usedItems.Contains(galririoItem.Sysname))
                    {
                        if (galririoItem.Type != "Rack")
                        {
                            // For example, "R1, U 12, Front" splits into three parts with "R1"
                            // first, so it matches rack "R1".
                            if (galririoItem.Location.Split(',').ElementAt(0) == selectedRack &&
                            galririoItem.Location.Split(',').Count() == 3)
                            {
                                galririoItemsInRacks.Add(galririoItem);
                                usedItems.Add(galririoItem.Sysname);

                            }
                        }

                    }

                }


                // The sort key is the second part of Location when split on ", ", then its second
                // word read as an integer. For example, "R1, U 12, Front" gives 12, and devices
                // are listed from the highest value to the lowest. ToList runs the parsing here,
                // so a non-numeric value throws FormatException inside the try.
                TelneBex.Tables.Table.
                    DrawTable(selectedRack, galririoItemsInRacks.OrderByDescending(x => Convert.ToInt32(x.Location.Split(new string[] { ", " }, StringSplitOptions.None).
                    ElementAt(1).Split(' ').ElementAt(1)))
                    .ToList(), _uiapp.ActiveUIDocument );
            
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            { }
            catch (Exception err)
            {
                // Errors other than Revit's cancellation, which the empty catch above ignores, are
                // shown as message text only.
                Autodesk.Revit.UI.TaskDialog.Show("Information", err.Message);
            }

            // The window comes back whether the table was drawn or not.
            ShowDialog();
        }
    }
}
