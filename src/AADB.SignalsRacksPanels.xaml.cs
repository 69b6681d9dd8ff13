/*
 * Handles the controls of a WPF window that runs inside Revit. Signal-type checkboxes redraw a
 * device canvas, a search box reloads device models, and buttons build rack, patch-panel and
 * termination-panel descriptions from text boxes and pass them to drawing classes. A connector
 * list is kept in application settings. The field _dv holds the current device:
 * ChangeFiltersBTN_Click replaces it with data read from a picked group, and each signal-type
 * handler redraws BlockCanvas from it together with _typeOfSignal. Each action that works on the
 * Revit model hides the window, runs in Revit, reopens the window with ShowDialog and reports
 * failures in a Revit TaskDialog. The connector controls move strings between the saved
 * Connectors_collection, the AllConn_Listbox view of it, and the ordered SelectedConn_Listbox that
 * feeds a termination panel.
 */
using TelneBex.GUI;
using TelneBex.Options;
using TelneBex.SQLite;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using Window = System.Windows.Window;
using Settings = TelneBex.Properties.Settings;
namespace TelneBex;

public partial class AADB : Window
{
    private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        
    }

    /// <summary>
    /// Pushes the state of the select-all box onto all fourteen signal-type boxes and onto every
    /// custom layer item. A WPF CheckBox raises Checked or Unchecked only when its value actually
    /// changes, so boxes already in the target state are left alone. Because the test is IsChecked
    /// == true, an indeterminate (null) select-all box counts as unchecked and clears everything.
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
            // Custom layers follow the select-all box through their IsSelected flag instead of a
            // checkbox.
            foreach (CustomLayer item in CustomLayerComboBox.Items)
            {
                item.IsSelected = true;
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
            foreach (CustomLayer item in CustomLayerComboBox.Items)
            {
                item.IsSelected = false;
            }
        }
            
    }

    
    

    /// <summary>
    /// Each signal-type handler, for checking and unchecking alike, calls GetSelectedTypes and then
    /// passes _dv, BlockCanvas and _typeOfSignal to CanvasDraw. The canvas is therefore redrawn on
    /// every call, and it draws the device currently held in _dv.
    /// </summary>
    private void VideoDigitalCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void VideoAnalogCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void AudioDigitalCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void AudioAnalogCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void NetworkCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void ControlCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void SyncCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void FibreCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void DataCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void PowerSupplyCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void PoeCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void RfCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void HybridCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void IntercomCheckBox_Checked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    /// <summary>
    /// The Unchecked handlers repeat the Checked ones exactly, so removing a type redraws the
    /// canvas in the same way as adding one.
    /// </summary>
    private void VideoDigitalCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void VideoAnalogCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void AudioDigitalCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void AudioAnalogCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void NetworkCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void ControlCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void SyncCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void FibreCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void DataCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void PowerSupplyCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void PoeCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void RfCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void HybridCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }
    private void IntercomCheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
        GetSelectedTypes();
        TelneBex.Additional.CanvasClass.CanvasDraw(_dv, BlockCanvas, _typeOfSignal);
    }

    /// <summary>
    /// The search runs on every text change. An empty box reloads the list through
    /// GetModelsFromDatabase; otherwise the text goes either to GetModelsFromFull or to
    /// GetModelsFromAllDatabases.
    /// </summary>
    private void SearchDeviceTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (string.IsNullOrEmpty(SearchDeviceTextBox.Text))
        {
            GetModelsFromDatabase();
        }
        else
        {
            // IsChecked == false holds only for an unchecked box, so an indeterminate (null)
            // SearchEverywhere box takes the all-databases branch.
            if(SearchEverywhereCheckBox.IsChecked == false)
            {
                GetModelsFromFull(SearchDeviceTextBox.Text);
            }
            else
            {
                GetModelsFromAllDatabases(SearchDeviceTextBox.Text);
            }
        }
    }

    /// <summary>
    /// Accepts text only when _regex finds no match in it, so the regex describes what is rejected.
    /// </summary>
    private static bool IsTextAllowed(string text)
    {
        return !_regex.IsMatch(text);
    }
    /// <summary>
    /// Setting Handled to true drops the typed text before it reaches the box. All three
    /// PreviewTextInput handlers share IsTextAllowed, so they accept and reject exactly the same
    /// input.
    /// </summary>
    private void UnitsQuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        e.Handled = !IsTextAllowed(e.Text);
    }

    private void RackDepthTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        e.Handled = !IsTextAllowed(e.Text);
    }

    private void CustomRackWidthTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        e.Handled = !IsTextAllowed(e.Text);
    }

    /// <summary>
    /// Builds a Rack from the text boxes, keeping every dimension as a string, and draws its front
    /// view. The Side and Rear handlers below differ only in the view name. Width takes the custom
    /// text as typed when it is non-empty; otherwise it is "483" when _19InchesRBTN is checked and
    /// "253" when it is not.
    /// </summary>
    private void FrontViewBTN_Click(object sender, RoutedEventArgs e)
    {
        Rack rack = new Rack();
        rack.Rackname = RackNameTextBox.Text;
        rack.Height = UnitsQuantityTextBox.Text;
        rack.Depth = RackDepthTextBox.Text;
        rack.View = "Front";
        if (CustomRackWidthTextBox.Text != "")
        {
            rack.Width = CustomRackWidthTextBox.Text;
        }
        else
        {
            if (_19InchesRBTN.IsChecked == true)
            {
                rack.Width = "483";
            }
            else
            {
                rack.Width = "253";
            }
        }
        // The window is hidden so the user can work in the Revit view. ShowDialog reopens it
        // modally afterwards, whether drawing succeeded, was cancelled or failed.
        this.Hide();
        try
        {
            // The DrawRack object is not kept, so only its constructor's effects matter.
            // ActiveUIDocument is read at click time, so the rack goes into whichever document is
            // active then.
            DrawRack drawRack = new DrawRack(rack, _uiapp.ActiveUIDocument, "Front");
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        { }
        catch (Exception ex)
        {
            // A Revit cancellation is swallowed by the empty handler above; any other exception
            // ends here, and its message is shown in a TaskDialog.
            TaskDialog.Show("Information", ex.Message);
        }
        ShowDialog();
    }

    /// <summary>
    /// Same as FrontViewBTN_Click, with "Side" used both as Rack.View and as the DrawRack view
    /// argument.
    /// </summary>
    private void SideViewBTN_Click(object sender, RoutedEventArgs e)
    {
        Rack rack = new Rack();
        rack.Rackname = RackNameTextBox.Text;
        rack.Height = UnitsQuantityTextBox.Text;
        rack.Depth = RackDepthTextBox.Text;
        rack.View = "Side";
        if (CustomRackWidthTextBox.Text != "")
        {
            rack.Width = CustomRackWidthTextBox.Text;
        }
        else
        {
            if (_19InchesRBTN.IsChecked == true)
            {
                rack.Width = "483";
            }
            else
            {
                rack.Width = "253";
            }
        }
        this.Hide();
        try
        {
            DrawRack drawRack = new DrawRack(rack, _uiapp.ActiveUIDocument, "Side");
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        { }
        catch (Exception ex)
        {
            TaskDialog.Show("Information", ex.Message);
        }
        ShowDialog();
    }

    /// <summary>
    /// Same as FrontViewBTN_Click, with "Rear" used both as Rack.View and as the DrawRack view
    /// argument.
    /// </summary>
    private void RearViewBTN_Click(object sender, RoutedEventArgs e)
    {
        Rack rack = new Rack();
        rack.Rackname = RackNameTextBox.Text;
        rack.Height = UnitsQuantityTextBox.Text;
        rack.Depth = RackDepthTextBox.Text;
        rack.View = "Rear";
        if (CustomRackWidthTextBox.Text != "")
        {
            rack.Width = CustomRackWidthTextBox.Text;
        }
        else
        {
            if (_19InchesRBTN.IsChecked == true)
            {
                rack.Width = "483";
            }
            else
            {
                rack.Width = "253";
            }
        }
        this.Hide();
        try
        {
            DrawRack drawRack = new DrawRack(rack, _uiapp.ActiveUIDocument, "Rear");
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        { }
        catch (Exception ex)
        {
            TaskDialog.Show("Information", ex.Message);
        }
        ShowDialog();
    }

    /// <summary>
    /// Lets the user pick an element and reads its hard options, soft options and item data, then
    /// opens the Racks dialog. The main window stays hidden until Racks closes, because both
    /// ShowDialog calls are modal.
    /// </summary>
    private void PlaceDeviceBTN_Click(object sender, RoutedEventArgs e)
    {
        Hide();
        try
        {
            // PickObject waits for a click in the model and throws OperationCanceledException when
            // the user cancels, which is caught silently below.
            var reference = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select the device to insert");
            // The direct cast throws InvalidCastException when the picked element is not a Group,
            // and the general catch reports it with the wrong-type hint.
            Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
            KeyValuePair<string,List<string>> hardoptions = RevitOptionsClass.GetHardOptionsData(group);
            KeyValuePair<string,List<string>> softoptions = RevitOptionsClass.GetSoftOptionsData(group);
            GalririoItem galririoItem = GroupClass.GetDataGalririoItem(group);

            // Only the Value lists of the option pairs are passed on; their keys are not used
            // here.
            Racks racks = new Racks(galririoItem,_uiapp, hardoptions.Value, softoptions.Value);
            racks.ShowDialog();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        { }
        catch (Exception ex)
        {
            TaskDialog.Show("Information", ex.Message + "\nPossibly you have chosen the entity with the wrong type");
        }
        ShowDialog();
    }

    /// <summary>
    /// Rebuilds _dv for a picked group and opens ChangeFilters with it, which also replaces the
    /// device that the checkbox handlers draw. The device is looked up in Full_Table by
    /// manufacturer and model. Its connection strings are then extended with each hard option, and
    /// location, system name and IP are copied from the group's item.
    /// </summary>
    private void ChangeFiltersBTN_Click(object sender, RoutedEventArgs e)
    {
        Hide();
        try
        {
            var reference = _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select the device to insert");
            Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
            GalririoItem galririoItem = GroupClass.GetDataGalririoItem(group);
            KeyValuePair<string,List<string>> hardoptions = RevitOptionsClass.GetHardOptionsData(group);
            KeyValuePair<string,List<string>> softoptions = RevitOptionsClass.GetSoftOptionsData(group);
            _dv = SQLiteMethods.GetDeviceInfo(galririoItem.Manufacturer, "Full_Table", galririoItem.Manufacturer, galririoItem.Model);
            // Each hard option appends its inputs and outputs after a backslash, so existing INs
            // "A" plus an option with INs "B" gives "A\B". A side whose option value is "No" is
            // left unchanged.
            foreach (string op in hardoptions.Value)
            {
                
            
                    HardOption hardOption = SQLiteMethods.GetHardOption(_dv.Manufacturer, op);
                    if (hardOption.INs != "No")
                        _dv.INs += "\\" + hardOption.INs;
                    if (hardOption.OUTs != "No")
                        _dv.OUTs += "\\" + hardOption.OUTs;
                
            }
            // These three fields come from the placed group, not from the database record, so they
            // describe this instance in the model.
            _dv.Location = galririoItem.Location;
            _dv.Sysname = galririoItem.Sysname;
            _dv.IP = galririoItem.IP;
            // _dv stays assigned after the dialog closes, so later checkbox redraws use this
            // device.
            ChangeFilters changeFilters = new ChangeFilters(_dv, _uiapp, hardoptions.Value, softoptions.Value);
                
            changeFilters.ShowDialog();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        { }
        catch (Exception ex)
        {
            TaskDialog.Show("Information", ex.Message + "\nPossibly you have chosen the entity with the wrong type");
        }
        ShowDialog();
    }

    /// <summary>
    /// Builds a patch panel from the Patch tab fields and draws it; as with the rack buttons, the
    /// window is hidden during drawing and reopened afterwards.
    /// </summary>
    private void CreatePatch_BTN_Click(object sender, RoutedEventArgs e)
    {
        Hide();
        try
        {
            TelneBex.Additional.PatchPanel patchPanel = new TelneBex.Additional.PatchPanel();
            patchPanel.Sysname = PatchName_TextBox.Text;
            patchPanel.Quantity = Quantity_TextBox.Text;
            patchPanel.Connector = ConnectorType_TextBox.Text;
            patchPanel.Number = StartNumber_TextBox.Text;
            patchPanel.A = Patch_TB_A.Text;
            patchPanel.B = Patch_TB_B.Text;
            // Height is rack units times 44 mm, so 3 units gives "132". Convert.ToInt32 throws
            // FormatException on empty or non-numeric text, which the catch below reports.
            patchPanel.Height = (Convert.ToInt32(NumberOfUnits_TextBox.Text) * 44).ToString();
            patchPanel.Width = (bool)FullRack_Radio.IsChecked ? "483" : "254";
            patchPanel.Depth = DepthOfRack_TextBox.Text;
            // The connector list is passed empty and the last argument as true; the DrawPatchPanel
            // object is discarded, so only its constructor's effects matter.
            DrawPatchPanel drawPatchPanel = new DrawPatchPanel(patchPanel, _uiapp.ActiveUIDocument,new List<string>(), true);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        { }
        catch (Exception ex)
        {
            TaskDialog.Show("Information", ex.Message);
        }
        ShowDialog();
    }

    //Методы для вкладки Patch
    /// <summary>
    /// Метод для кнопки добавления своего конектора в список
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void addCustomConnectorBTN_Click(object sender, MouseButtonEventArgs e)
    {
        // The typed text is appended even when it is empty or already present, and Save persists
        // the collection across sessions.
        Settings.Default.Connectors_collection.Add(customConnector_Textbox.Text);
        Settings.Default.Save();
        
        // A fresh array is assigned because a StringCollection raises no change notifications for
        // WPF to follow; this also drops any filter set through ConnectorSearch.
        AllConn_Listbox.ItemsSource = Settings.Default.Connectors_collection.Cast<string>().ToArray();
    }

    /// <summary>
    /// Метод для кнопки удаления выбранного конектора из списка всех конекторов
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void RemoveCustomBTN_Click(object sender, MouseButtonEventArgs e)
    {
        if (AllConn_Listbox.SelectedItem == null)
            return;
        // StringCollection.Remove deletes only the first matching entry, so when a name appears
        // twice, one copy stays after a single removal.
        Settings.Default.Connectors_collection.Remove(AllConn_Listbox.SelectedItem.ToString());
        Settings.Default.Save();
        AllConn_Listbox.ItemsSource = Settings.Default.Connectors_collection.Cast<string>().ToArray();
    }

    private void Add_btn_Click(object sender, RoutedEventArgs e)
    {
        // The item is copied, not moved: it stays in AllConn_Listbox and can be added again.
        // SelectedConn_Listbox is filled through Items rather than ItemsSource, which is what lets
        // the other handlers call Insert and RemoveAt on it.
        SelectedConn_Listbox.Items.Add(AllConn_Listbox.SelectedItem);
        _connectorCounter++;
    }

    /// <summary>
    /// Enables Up only when an item exists above the selection and Down only when one exists below;
    /// with three items and index 2 selected, Up is on and Down is off.
    /// </summary>
    private void UpdateMoveButtons()
    {
        int selectedIndex = SelectedConn_Listbox.SelectedIndex;
        Up_BTN.IsEnabled = selectedIndex > 0;
        Down_BTN.IsEnabled = (selectedIndex < SelectedConn_Listbox.Items.Count - 1);
    }

    private void Up_BTN_Click(object sender, MouseButtonEventArgs e)
    {
        int selectedIndex = SelectedConn_Listbox.SelectedIndex;

        // The move removes the item and inserts it one place higher, so index 2 goes to index 1.
        // The selection is set again because removing the item clears it.
        if (selectedIndex > 0 && (selectedIndex - 1) < SelectedConn_Listbox.Items.Count)
        {
            string s = (string)SelectedConn_Listbox.Items[selectedIndex];
            SelectedConn_Listbox.Items.RemoveAt(selectedIndex);
            SelectedConn_Listbox.Items.Insert(selectedIndex - 1, s);
            SelectedConn_Listbox.SelectedIndex = selectedIndex - 1;
            UpdateMoveButtons();
        }
    }

    private void Down_BTN_Click(object sender, MouseButtonEventArgs e)
    {
        int selectedIndex = SelectedConn_Listbox.SelectedIndex;
        // Only an item with another item below it can move, so with three items, index 0 goes to 1
        // and index 2 stays put.
        if (selectedIndex >= 0 && (selectedIndex + 1) < SelectedConn_Listbox.Items.Count)
        {
            string s = (string)SelectedConn_Listbox.Items[selectedIndex];
            SelectedConn_Listbox.Items.RemoveAt(selectedIndex);
            SelectedConn_Listbox.Items.Insert(selectedIndex + 1, s);
            SelectedConn_Listbox.SelectedIndex = selectedIndex + 1;
            UpdateMoveButtons();
        }
    }

    private void Remove_btn_Click(object sender, MouseButtonEventArgs e)
    {
        // SelectedIndex is -1 when nothing is selected, so the handler returns without changing
        // the counter.
        if (SelectedConn_Listbox.SelectedIndex < 0)
            return;
        SelectedConn_Listbox.Items.RemoveAt(SelectedConn_Listbox.SelectedIndex);
        _connectorCounter -= 1;
        // Down is switched off because the removal leaves no selected item to move.
        Down_BTN.IsEnabled = false;
    }

    private void Clear_Btn_Term_Click(object sender, MouseButtonEventArgs e)
    {
        SelectedConn_Listbox.Items.Clear();
        _connectorCounter = 1;
    }

    /// <summary>
    /// Copies the entries in their on-screen order, so the Up and Down buttons decide the connector
    /// order of the termination panel.
    /// </summary>
    private List<string> GetSelectedConnectors()
    {
        List<string> selectedConnectors = new List<string>();
        foreach (string item in SelectedConn_Listbox.Items)
        {
            selectedConnectors.Add(item);
        }
        return selectedConnectors;
    }

    /// <summary>
    /// Builds a termination panel from the title, the ordered selected connectors, a width, the
    /// depth and a height, then draws it in the active document.
    /// </summary>
    private void Create_BTN_Click(object sender, RoutedEventArgs e)
    {
        Hide();
        try
        {
            TerminationPanel terminationPanel = new TerminationPanel();
            terminationPanel.Sysname = TerminationPanelTitleTextBox.Text;
            terminationPanel.Connectors = GetSelectedConnectors();

            int customWidth;
            // A custom width is used only when it parses as an integer; text such as "12a" falls
            // back without a message to the full or half width chosen by FullRack_Radio_Term.
            if (!string.IsNullOrEmpty(CustomWidthTermPanelTextBox.Text) && int.TryParse(CustomWidthTermPanelTextBox.Text, out customWidth))
            {
                if (InchesRbtn.IsChecked == true)
                {
                    // With the inches radio checked, the value is multiplied by _inchToMm, and the
                    // cast to int drops the fractional part instead of rounding.
                    customWidth = (int)(customWidth * _inchToMm);
                
                }
                terminationPanel.Width = customWidth.ToString();

            }
            else
            {
                terminationPanel.Width = (bool)FullRack_Radio_Term.IsChecked ? "483" : "254";
            }

            terminationPanel.Depth = DepthOfTerm.Text;
            // Height is panel units times 44 mm, so 2 units gives "88". Non-numeric text throws
            // FormatException, which the catch below reports.
            terminationPanel.Height = (Convert.ToInt32(TerminationPanelHeightTextBox.Text) * 44).ToString();
            DrawTerminationPanel drawTerminationPanel = new DrawTerminationPanel(terminationPanel, _uiapp.ActiveUIDocument);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        { }
        catch (Exception ex)
        {
            TaskDialog.Show("Information", ex.Message);
        }
        ShowDialog();
    }

    /// <summary>
    /// Appends every saved connector to ConnectorList without clearing it first, so each call adds
    /// the whole collection again.
    /// </summary>
    private void setConnectorList()
    {
        foreach (string connector in Settings.Default.Connectors_collection)
        {
            ConnectorList.Add(connector);
        }
    }

    /// <summary>
    /// Filters the saved connectors by a substring match that upper-cases both sides, so "rj"
    /// matches "RJ45"; an empty box shows the whole list.
    /// </summary>
    private void ConnectorSearch_TextChanged(object sender, TextChangedEventArgs e)
    {
        if (ConnectorSearch.Text == "")
        {
            AllConn_Listbox.ItemsSource = Settings.Default.Connectors_collection.Cast<string>().ToList();
        }
        else
        {
            List<string> connectors = Settings.Default.Connectors_collection.Cast<string>().ToList();
            // Where returns a lazy sequence, so the match runs whenever the list box enumerates
            // it, using the search text at that moment.
            AllConn_Listbox.ItemsSource = connectors.Where(x => x.ToUpper().Contains(ConnectorSearch.Text.ToUpper()));
        }
    }

    /// <summary>
    /// Writes the saved connectors to the chosen text file, one per line and in collection order;
    /// nothing is written when the dialog is cancelled.
    /// </summary>
    private void SaveConnectorListBTN_Click(object sender, RoutedEventArgs e)
    {
        Microsoft.Win32.SaveFileDialog saveFileDialog = new();
        saveFileDialog.FileName = "Termination_Panel_Connectors";
        saveFileDialog.DefaultExt = ".txt";
        saveFileDialog.Filter = "Text documents (.txt)|*.txt";

        if (saveFileDialog.ShowDialog() == true)
        {
            string path = saveFileDialog.FileName;
            List<string> lines = new List<string>();
            foreach (var line in Settings.Default.Connectors_collection)
            {
                lines.Add(line);
            }
            File.WriteAllLines(path, lines.ToArray());
            System.Windows.MessageBox.Show("Import completed.");
        }
    }

    /// <summary>
    /// Replaces the saved connector list with the lines of the chosen text file, one entry per line
    /// including blank lines, and shows the new list in AllConn_Listbox.
    /// </summary>
    private void LoadConnectorListBTN_Click(object sender, RoutedEventArgs e)
    {
        Microsoft.Win32.OpenFileDialog openFileDialog = new();
        openFileDialog.FileName = "Document";
        openFileDialog.DefaultExt = ".txt";
        openFileDialog.Filter = "Text documents (.txt)|*.txt";

        if (openFileDialog.ShowDialog() == true)
        {
            string path = openFileDialog.FileName;
            List<string> lines = new List<string>();
            string[] fileLines;
            try
            {
                // The file is read before the saved list is cleared, so a file that can't be read
                // leaves the saved list as it was.
                fileLines = File.ReadAllLines(path);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
            // The old entries are discarded rather than merged, so after loading, the saved list
            // holds exactly the file's lines.
            Settings.Default.Connectors_collection = new StringCollection();
            Settings.Default.Save();
            foreach (var line in fileLines.ToList())
            {
                Settings.Default.Connectors_collection.Add(line);
            }
            Settings.Default.Save();
            AllConn_Listbox.ItemsSource = Settings.Default.Connectors_collection.Cast<string>().ToList();
            System.Windows.MessageBox.Show("Export completed.");
        }
    }
}
