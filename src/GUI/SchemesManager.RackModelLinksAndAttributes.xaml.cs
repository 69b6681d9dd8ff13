/*
 * Event handlers for the schemes manager window, linking rows of the equipment grid to device
 * groups and model elements in Revit, and driving the project attribute and parameter pages. Many
 * handlers hide the window, let the user pick in Revit or work in another dialog, and then call
 * ShowDialog to bring it back as a modal window. Device groups are fetched for a view through
 * GetDevices and matched to the selected row by the sysname that GroupClass.GetDataGalririoItem
 * reads from each group. Links between a group and a model element are stored, read and removed
 * through ViewSchemes, and each document change runs in its own Transaction. The attribute
 * handlers work from the folder returned by GetActiveFilePath, drawing on canvases and writing to
 * SQLite or Excel.
 */
using TelneBex.Additional;
using static TelneBex.Additional.GalririoModelObjectsViewModel;
using TelneBex.Attributes.Classes;
using TelneBex.Attributes.GUI;
using TelneBex.Attributes.Static;
using TelneBex.Geometry;
using TelneBex.Options;
using TelneBex.Parameters.Static;
using TelneBex.Revit;
using TelneBex.SQLite;
using TelneBex.Tables;
using TelneBex.Views;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Group = Autodesk.Revit.DB.Group;
using MessageBox = System.Windows.MessageBox;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Navigation;
using Autodesk.Revit.UI;




namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for SchemesManager.xaml
    /// </summary>
    public partial class SchemesManager
    {
        /// <summary>
        /// Rebuilds a rack in the active view with new dimensions. The selected row's description
        /// is parsed and the user edits the values in ChangeRackProperties. For each matching
        /// device group that carries a Front, Side or Rear label, a new rack is drawn at the
        /// group's corner and the old group is deleted. Any failure is swallowed, so the button
        /// then does nothing. That includes having no selected row, where reading Type throws.
        /// </summary>
        private void ChangeRackProperties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                GalririoItem galririoItem = (GalririoItem)EquipmentDatagrid.SelectedItem;
                if (galririoItem.Type == "Rack")
                {
                    // Parsing relies on this exact wording. For "Rack, width 600, 42 units, depth
                    // 800", group 4 gives width "600", group 6 gives height "42" and group 12
                    // gives depth "800". A description in any other format skips both the dialog
                    // and the refresh.
                    Regex regex =
                        new Regex(@"(Rack, )(width)( )(\d+)(, )(\d+)( )(units)(, )(depth)( )(\d+)");
                    if (regex.IsMatch(galririoItem.Description))
                    {
                        Match match = regex.Match(galririoItem.Description);
                        string height = match.Groups[6].Value;
                        string depth = match.Groups[12].Value;
                        string width = match.Groups[4].Value;
                        ChangeRackProperties changeRackProperties =
                            new ChangeRackProperties(galririoItem.Sysname, height, depth, width);
                        // Only an accepted dialog changes the model; cancelling goes straight to
                        // the list refresh below.
                        if (changeRackProperties.ShowDialog() == true)
                        {
                            // Delete previous rack
                            List<ElementId> elementIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(
                                _uiapp.ActiveUIDocument.Document,
                                _uiapp.ActiveUIDocument.ActiveView);
                            // The results of GetDevices and GetDevicesInRacks for the active view
                            // are joined into one list, so a group returned by either call is
                            // checked.
                            elementIds.AddRange(RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(
                                _uiapp.ActiveUIDocument.Document,
                                _uiapp.ActiveUIDocument.ActiveView));
                            foreach (ElementId elementId in elementIds)
                            {
                                // The direct cast expects every returned element to be a Group;
                                // any other element throws and ends the whole handler through the
                                // outer catch.
                                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(elementId);
                                GalririoItem galririoItemIn = GroupClass.GetDataGalririoItem(group);
                                // Matching is by sysname alone, so each group in the list carrying
                                // the edited sysname is redrawn and deleted.
                                if (galririoItem.Sysname == galririoItemIn.Sysname)
                                {
                                    // Stays empty unless a member text note reads Front, Side or
                                    // Rear; an empty value leaves the group untouched.
                                    string view = "";
                                    IList<ElementId> list = group.GetMemberIds();
                                    // find rack view
                                    foreach (ElementId member in list)
                                    {
                                        try
                                        {
                                            // For members that are not text notes the as-cast
                                            // gives null and reading Text throws, which the catch
                                            // below ignores. If several labels are present, the
                                            // last one checked wins.
                                            TextNote textNote =
                                                _uiapp.ActiveUIDocument.Document.GetElement(member) as TextNote;
                                            if (textNote.Text.Trim() == "Front")
                                            {
                                                view = "Front";
                                            }

                                            if (textNote.Text.Trim() == "Side")
                                            {
                                                view = "Side";
                                            }
                                            if (textNote.Text.Trim() == "Rear")
                                            {
                                                view = "Rear";
                                            }
                                        }

                                        catch (Exception)
                                        {
                                            // ignored
                                        }
                                    }

                                    // Only labelled groups are redrawn and deleted; groups without
                                    // a label are kept as they are.
                                    if (view != "")
                                    {
                                        // Draw rack
                                        Additional.Rack rack = changeRackProperties.GetRack();
                                        // The new rack takes the label found on the old group, so
                                        // a front view is redrawn as a front view.
                                        rack.View = view;
                                        // The new rack is anchored 1.5 mm inside the old group's
                                        // bounding box in the active view, at its maximum X and
                                        // minimum Y, with Z at 0. The box is read here, before the
                                        // old group is deleted below.
                                        XYZ startPoint = new XYZ(
                                            group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Max.X -
                                            StaticGeometry.MmToFoot(1.5),
                                            group.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView).Min.Y +
                                            StaticGeometry.MmToFoot(1.5), 0);
                                        // The DrawRack object is not kept; only its construction
                                        // happens here, before the transaction that removes the
                                        // old group.
                                        DrawRack drawRack = new DrawRack(rack, _uiapp.ActiveUIDocument, view,
                                            startPoint);
                                        // Each deletion runs in its own transaction, committed
                                        // once per matched group.
                                        using (Transaction trans = new Transaction(_uiapp.ActiveUIDocument.Document,
                                            "DeleteGalririoRack"))
                                        {
                                            trans.Start();
                                            _uiapp.ActiveUIDocument.Document.Delete(elementId);
                                            trans.Commit();
                                        }
                                    }
                                }
                            }
                        }

                        // Refreshes the equipment list from the active view whether the dialog was
                        // accepted or cancelled, so the grid reflects any redrawn rack.
                        aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView,
                            false, null);
                    }
                }
            }

            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Links a model element picked by the user to the schematic device groups of the selected
        /// row. For each device group in _view, any existing link to the picked element is removed
        /// first. Groups with the selected sysname then get a new link, so among the groups checked
        /// the element stays linked only to this sysname. The window is hidden during the pick and
        /// shown again at the end.
        /// </summary>
        private void ConnectModelAndSchematics_Click(object sender, RoutedEventArgs e)
        {
            // store sysname in data storage
            Hide();
            try
            {
                // With no row selected, the prompt text below throws; the general catch then shows
                // the message before the window returns.
                GalririoItem galririoItem = (GalririoItem)EquipmentDatagrid.SelectedItem;
                // Pressing Esc here throws OperationCanceledException, which is handled silently
                // below.
                Reference reference =
                    _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element,
                        "Select the device to connect with the schematic device " + galririoItem.Sysname);

                // Devices are searched in _view rather than in the active view.
                List<ElementId> elementIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(
                    _uiapp.ActiveUIDocument.Document, _view);
                foreach (ElementId elementId in elementIds)
                {
                    Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(elementId);

                    GalririoItem galririoItemIn = GroupClass.GetDataGalririoItem(group);
                    try
                    {
                        // If reading the link throws, the catch skips only the removal step, and
                        // the sysname check below still runs.
                        GalririoViewConnect galririoViewConnect = ViewSchemes.GetViewSchemesData(group);
                        // A group already linked to the picked element loses that link, so the
                        // element does not stay attached to another device. A group of the
                        // selected sysname gets the link back straight away below.
                        if (galririoViewConnect.ID == reference.ElementId)
                        {
                            using (Transaction transaction =
                                   new Transaction(_uiapp.ActiveUIDocument.Document, "ConnectModelAndSchematics"))
                            {
                                transaction.Start();
                                ViewSchemes.RemoveViewSchemesData(_uiapp.ActiveUIDocument.Document, group);
                                transaction.Commit();
                            }
                        }
                    }

                    catch (Exception)
                    {
                        // ignored
                    }

                    // Every group with the selected sysname gets the link, overwriting any earlier
                    // one; a group whose data cannot be read has thrown above, which ends the
                    // loop and is reported.
                    if (galririoItemIn.Sysname == galririoItem.Sysname)
                    {
                        // Each group is written in its own committed transaction, so groups
                        // handled before a failure keep their new link.
                        using (Transaction transaction =
                               new Transaction(_uiapp.ActiveUIDocument.Document, "ConnectModelAndSchematics"))
                        {
                            transaction.Start();
                            ViewSchemes.StoreViewSchemesData(group, galririoItem.Sysname, reference.ElementId);
                            transaction.Commit();
                        }
                    
                    }
                }

                // Reached only when the loop finishes; the message is shown even if no group
                // carried the sysname.
                MessageBox.Show("Schematics and the Model were connected. The device's sysname is " + galririoItem.Sysname);
            }
            // Esc in the pick, or any other failure, brings the window back as well.
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
            catch (Exception err) { TaskDialog.Show("Information", err.Message); }

            // Runs after success, cancellation or error, so the hidden window always comes back.
            ShowDialog();
        }

        /// <summary>
        /// Zooms to and selects the model element linked to the selected row's device group in
        /// _view. Each matching group has its link shown and selected in turn, so with several
        /// matches the last one stays selected. The first matching group without a readable link
        /// reports "No elements connected." and ends the search.
        /// </summary>
        private void GetModelElement_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            GalririoItem galririoItem = (GalririoItem)EquipmentDatagrid.SelectedItem;

            List<ElementId> elementIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(
                _uiapp.ActiveUIDocument.Document, _view);
            foreach (ElementId elementId in elementIds)
            {
                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(elementId);
                GalririoItem galririoItemIn = GroupClass.GetDataGalririoItem(group);
                // Only groups carrying the selected sysname are looked at.
                if (galririoItemIn.Sysname == galririoItem.Sysname)
                {
                    try
                    {
                        GalririoViewConnect galririoViewConnect = ViewSchemes.GetViewSchemesData(group);
                        List<ElementId> ids = new List<ElementId>();
                        ids.Add(galririoViewConnect.ID);
                        // ShowElements brings the element into view, and SetElementIds replaces
                        // the current selection with it.
                        _uiapp.ActiveUIDocument.ShowElements(ids);
                        _uiapp.ActiveUIDocument.Selection.SetElementIds(ids);
                    }

                    catch (Exception)
                    {
                        MessageBox.Show("No elements connected.");
                        // Stops after the first failure, so later matching groups are not tried.
                        break;
                    }
                }
            }

            // Runs whether or not a link was found.
            ShowDialog();
        }

        /// <summary>
        /// Reopens the manager for another view. Once a view is chosen, this window is closed and a
        /// new SchemesManager built for that view is shown. Cancelling, or any error, shows this
        /// window again unchanged.
        /// </summary>
        private void SelectViewEquipmentBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hide();
                ModelViews modelViews = new ModelViews(_uiapp);
                modelViews.ShowDialog();
                if (modelViews.DialogResult == true)
                {
                    View selectedView = modelViews.GetSelectedView();
                    // Closed before the new window opens, so only one manager is on screen.
                    Close();
                    SchemesManager schemesManager = new SchemesManager(_uiapp, selectedView);
                    schemesManager.ShowDialog();
                }
                else
                {
                    ShowDialog();
                }
            }

            catch (Exception)
            {
                ShowDialog();
            }
        }

        /// <summary>
        /// The window stays hidden while AvcItems is open and comes back when that dialog closes.
        /// </summary>
        private void CheckConnectedEquipmentBTN_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            AvcItems avcItems = new AvcItems(_uiapp);
            avcItems.ShowDialog();
            ShowDialog();
        }


        /// <summary>
        /// Redraws the selected equipment rows as devices with DrawDevice on the active document,
        /// taking their data from the device groups found in _view. Signal types are chosen once,
        /// then each selected row of type Device is looked up, its ports are extended by its hard
        /// options, and it is drawn. A failure on one row is ignored so the remaining rows are
        /// still drawn.
        /// </summary>
        private void GetDeviceFromAnotherView_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            List<ElementId> elementIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(
                _uiapp.ActiveUIDocument.Document, _view);

            // Get types of signals
            ChangeFilters changeFilters = new ChangeFilters(true);
            // The same signal type list is used for every selected row.
            changeFilters.ShowDialog();
            List<string> signalTypes;
            // Cancelling shows the window again and copies nothing.
            if (changeFilters.DialogResult == false)
            {
                ShowDialog();
                return;
            }
            signalTypes = changeFilters.GetTypesOfSignal();

            // Rows are processed in selection order, and every selected item is cast to
            // GalririoItem.
            foreach (GalririoItem galririoItem in EquipmentDatagrid.SelectedItems)
            {
                try
                {
                    Group group = null;
                    // There is no break, so if several groups share a sysname the last one in the
                    // list is used; groups whose data cannot be read are skipped.
                    foreach (ElementId elementId in elementIds)
                    {
                        Group groupIn = (Group)_uiapp.ActiveUIDocument.Document.GetElement(elementId);
                        try
                        {
                            GalririoItem galririoItemIn = GroupClass.GetDataGalririoItem(groupIn);
                            if (galririoItemIn.Sysname == galririoItem.Sysname)
                            {
                                group = groupIn;
                            }
                        }

                        catch (Exception)
                        {
                            // ignored
                        }
                    }

                    if (group == null)
                    {
                        // A sysname missing from this view is skipped; later selected items are
                        // still copied.
                        continue;
                    }

                    GalririoItem galririoItemD = GroupClass.GetDataGalririoItem(group);

                    // Racks, panels and other types are not copied.
                    if (galririoItemD.Type != "Device")
                    {
                        continue;
                    }
                    // Hard and soft options are read from the group; only the option lists in
                    // Value are used below.
                    KeyValuePair<string, List<string>> hard=RevitOptionsClass.GetHardOptionsData(group);
                    KeyValuePair<string, List<string>> soft=RevitOptionsClass.GetSoftOptionsData(group);
                     
                    // Device data comes from Full_Table in the SQLite catalogue by manufacturer
                    // and model, with the manufacturer also passed as the first argument.
                    Device device =SQLiteMethods.GetDeviceInfo(galririoItemD.Manufacturer,
                        "Full_Table", galririoItemD.Manufacturer, galririoItemD.Model);

                    foreach (string opt in hard.Value)
                    {
                        // Each hard option can add ports: a value other than "No" is appended
                        // after a backslash. For example, INs "HDMI" with an option adding "SDI"
                        // becomes "HDMI\SDI".
                        HardOption hardOption = SQLiteMethods.GetHardOption(device.Manufacturer, opt);
                        if (hardOption.INs != "No")
                        {
                            device.INs = device.INs +'\\' + hardOption.INs;
                        }

                        if (hardOption.OUTs != "No")
                        {
                            device.OUTs = device.OUTs + '\\' + hardOption.OUTs;
                        }
                    }
                    // Catalogue values are overwritten with the project's location, sysname and
                    // IP, so the copy keeps the identity of the original.
                    device.Location = galririoItemD.Location;
                    device.Sysname = galririoItemD.Sysname;
                    device.IP = galririoItemD.IP;
                    
                    
                    // The object is not kept; only the constructor is called, with true and with
                    // new lists made from the hard and soft options by ToList.
                    DrawDevice drawDevice = new DrawDevice(device, _uiapp.ActiveUIDocument, signalTypes, true,
                        hard.Value.ToList(),soft.Value.ToList());
                }

                catch (Exception)
                {
                    // ignored
                }
            }

            // Reached after all rows, even if every row failed.
            ShowDialog();
        }

        /// <summary>
        /// Attaches the selected row's device data to a model element picked by the user. A Device
        /// is built from the row's fields and stored on the element under "GalririoModelObjects" in
        /// one transaction. The model objects view model is then rebuilt from the active view, so
        /// its grid shows the assignment.
        /// </summary>
        private void AssignDeviceToModel_Click(object sender, RoutedEventArgs e)
        {
            // The as-cast lets an empty selection fall through to finally, which reshows the window
            // only if it was hidden.
            GalririoItem galririoItem = EquipmentDatagrid.SelectedItem as GalririoItem;
            try
            {
                if (galririoItem != null)
                {
                    // Any other type leaves the window visible and does nothing.
                    if (galririoItem.Type == "Device" || galririoItem.Type == "Rack" || galririoItem.Type == "Patch Panel" ||
                        galririoItem.Type == "Termination Panel")
                    {
                        Hide();
                        Reference reference =
                            _uiapp.ActiveUIDocument.Selection.PickObject(ObjectType.Element, "Select model object");
                        Element element = _uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                        // Power keeps both the raw text, in PowerString, and a number from
                        // GetDouble called with 0 as its second argument; the description goes
                        // into Comment.
                        Device device = new Device
                        {
                            Manufacturer = galririoItem.Manufacturer,
                            Model = galririoItem.Model,
                            Sysname = galririoItem.Sysname,
                            IP = galririoItem.IP,
                            Location = galririoItem.Location,
                            PowerString = galririoItem.Power,
                            Power = GetDouble(galririoItem.Power, 0),
                            Comment = galririoItem.Description
                        };
                        using (Transaction transaction =
                               new Transaction(_uiapp.ActiveUIDocument.Document, "GalririoModelObjects"))
                        {
                            transaction.Start();
                            GalririoModelObjectClass.StoreDataGalririoModelObject(element, "GalririoModelObjects", device);
                            transaction.Commit();
                        }

                        // A fresh view model replaces the grid's data context rather than updating
                        // the old one.
                        movm =
                            new ModelObjectsViewModel(_uiapp.ActiveUIDocument.Document,
                                _uiapp.ActiveUIDocument.ActiveView);
                        ModelObjectsDatagrid.DataContext = movm;
                    }
                }
            }

            catch
            {
                // ignored
            }
            finally
            {
                // Runs on every path, including a cancelled pick, so the hidden window always
                // comes back; a window that was never hidden is still shown and is left as it is.
                if (!IsVisible)
                {
                    ShowDialog();
                }
            }
        }

        /// <summary>
        /// Opens a clicked hyperlink. Process.Start with the bare URI is tried first. If that
        /// throws, as it does where UseShellExecute defaults to false, the URI is started again
        /// with shell execution enabled. Only a second failure is shown to the user.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                Process.Start(e.Uri.AbsoluteUri);
            }

            catch (Exception)
            {
                try
                {
                    ProcessStartInfo psi = new ProcessStartInfo
                    {
                        FileName = e.Uri.AbsoluteUri,
                        UseShellExecute = true
                    };
                    Process.Start(psi);
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                }
            }
        }


        // *************************PROJECT ATTRIBUTES************************

        private void SaveParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // MainCanvas, the active file's folder and the selected attribute row are passed
                // to SaveParameters. With no row selected, the cast gives null and reading Sysname
                // throws, which is reported in the message box.
                string folderPath = ProjectAttributesMethods.GetActiveFilePath(_uiapp);

                ProjectAttributeItem selectedItem =
                    (ProjectAttributeItem)ProjectAttributesDataGrid.SelectedItem;

                // The label is set before saving, so it shows the row's sysname even if saving
                // then fails.
                ManufacturerLabel.Content = selectedItem.Sysname;

                ProjectAttributesMethods.SaveParameters(MainCanvas, folderPath, selectedItem);

                MessageBox.Show("Parameters saved");
            }

            catch (Exception exception)
            {
                MessageBox.Show("Something went wrong! \n" + exception.Message);
            }
        }

        /// <summary>
        /// Sets up the parameter database, lets the user edit its parameter list, then redraws the
        /// attribute canvas.
        /// </summary>
        private void ShowParametersBTN_Click(object sender, RoutedEventArgs e)
        {
            string folderPath = ProjectAttributesMethods.GetActiveFilePath(_uiapp);
            // CreateProjectAttributesDataBase runs before the empty-path check, so it receives the
            // path even when that path is empty.
            ProjectAttributesMethods.CreateProjectAttributesDataBase(folderPath);
            if (folderPath == "") return;
            // The table has an autoincrement id and one parameter text column of up to 200
            // characters. IF NOT EXISTS leaves an existing table and its rows as they are on
            // repeated clicks.
            string query = "CREATE TABLE IF NOT EXISTS Parameters ( " +
                           "id INTEGER PRIMARY KEY AUTOINCREMENT, " +
                           "parameter VARCHAR(200))";
            // Builds a connection string for GalririoParameters.sqlite3 in the same folder that
            // ParametersList is given below.
            string dataBasePath = "Data Source=" + folderPath + "\\GalririoParameters.sqlite3";
            SQLiteMethods.RunQuery(dataBasePath, query);
            ParametersList parametersList = new ParametersList(folderPath, "GalririoParameters.sqlite3");
            parametersList.ShowDialog();
            try
            {
                // Redrawn whatever the ParametersList dialog returned, so edits made there appear
                // on the canvas.
                ProjectAttributesMethods.DrawOnCanvas(MainCanvas, ManufacturerLabel, folderPath, ProjectAttributesDataGrid);
            }

            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Each selection change redraws the canvas from the active file's folder; nothing is drawn
        /// when that path is empty.
        /// </summary>
        private void ProjectAttributesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string folderPath = ProjectAttributesMethods.GetActiveFilePath(_uiapp);
            if (folderPath == "") return;

            try
            {
                ProjectAttributesMethods.DrawOnCanvas(MainCanvas, ManufacturerLabel, folderPath, ProjectAttributesDataGrid);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }

        private void ExportExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All rows in the grid are exported, not only the selected ones; a row that is not
                // a ProjectAttributeItem fails the cast, and the error is shown.
                ItemCollection collection = ProjectAttributesDataGrid.Items;
                List<ProjectAttributeItem> attributesList = new List<ProjectAttributeItem>();
                foreach (ProjectAttributeItem collectionItem in collection)
                {
                    attributesList.Add(collectionItem);
                }
                string folderPath = ProjectAttributesMethods.GetActiveFilePath(_uiapp);
                Attributes.Excel.ProjectAttributesExcel.ExportToExcelProjectAttributes(attributesList, folderPath);
            }

            catch (Exception exception)
            {
                System.Windows.MessageBox.Show(exception.Message);
            }
        }

// Parameters

        private void ParametersDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Parameters are read from a fixed shared folder, unlike project attributes, which
                // use the active file's folder.
                string folderPath =
                    @"C:\Users\Public\SharedLibrary";
                ParametersMethods.DrawParametersOnCanvas(MainCanvasParameters, ManufacturerLabelParameters, folderPath, ParametersDataGrid);
            }

            catch (Exception exception)
            {
                System.Windows.MessageBox.Show(exception.Message);
            }
        }

        // Table

        // selection attributes
        private void DrawProjectAttributeTable_Click(object sender, RoutedEventArgs e)
        {
            // selected attributes
            List<string> deviceSysnames = new List<string>();

            // Sysnames are collected in selection order and passed to DrawTable together with the
            // chosen parameters.
            foreach (ProjectAttributeItem selectedItem in ProjectAttributesDataGrid.SelectedItems)
            {
                deviceSysnames.Add(selectedItem.Sysname);
            }

            string folderPath = ProjectAttributesMethods.GetActiveFilePath(_uiapp);

            AttributesToExport attributesToExport = new AttributesToExport(folderPath);
            attributesToExport.ShowDialog();

            // Cancelling the dialog draws nothing and leaves the window visible.
            if (attributesToExport.DialogResult == true)
            {
                List<string> parameters = attributesToExport.GetSelectedParameters();

                // The window is hidden while DrawTable works on the active document and shown
                // again afterwards.
                Hide();
                Table.DrawTable(parameters, deviceSysnames, folderPath, _uiapp.ActiveUIDocument);
                ShowDialog();
            }
        }

        /// <summary>
        /// Records the row's sysname, IP and location in fields before a cell edit begins, since
        /// committing the edit writes the new values into the same item. The row is taken from
        /// SelectedItem rather than from the event arguments.
        /// </summary>
        private void EquipmentDatagrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            GalririoItem galririoItem = (GalririoItem)EquipmentDatagrid.SelectedItem;
            _oldSysname = galririoItem.Sysname;
            _oldIP = galririoItem.IP;
            _oldLocation = galririoItem.Location;
        }
    }
}
