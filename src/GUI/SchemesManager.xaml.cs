/*
 * Lists, renames and exports the equipment schemes drawn in Revit drafting views. The window is
 * bound to several view models, each built from the active document and the scheme view it was
 * opened on. A rename spreads the new sysname through device groups, rack groups, card and chassis
 * groups, rack locations, cable label notes, cable data, project attributes and, optionally, model
 * objects. Each of these edits runs in its own short Revit transaction, and the view models are
 * refreshed afterwards so the grids show the result. The export gathers items from several chosen
 * drafting views and removes duplicate sysnames before handing them to the Excel writer.
 */
using System;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using TelneBex.Additional;
using static TelneBex.Additional.GalririoModelObjectsViewModel;
using TelneBex.Attributes.Static;
using TelneBex.Attributes.VM;
using TelneBex.Excel;
using TelneBex.Parameters.VM;
using TelneBex.Revit;
using TelneBex.SHARED;
using TelneBex.Views;
using static TelneBex.Views.ModelViews;
using Microsoft.Win32;
using Settings = TelneBex.Properties.Settings;
using TextBox = System.Windows.Controls.TextBox;
using System.Windows;
using TelneBex.Parameters.Static;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using TelneBex.Assignments;
using Application = Autodesk.Revit.ApplicationServices.Application;
using View = Autodesk.Revit.DB.View;
using System.Linq;
using TelneBex.GUI;
using Visibility = System.Windows.Visibility;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for SchemesManager.xaml
    /// </summary>
    public partial class SchemesManager : Window
    {
        /// <summary>
        /// Each of these four view models backs one data grid and is created once, in the
        /// constructor, from the document and the scheme view passed in.
        /// </summary>
        private RalvazoItemsViewModel aivm;
        private GalririoCablesViewModel acvm;
        AssignmentsViewModel asvm;
        ModelObjectsViewModel movm;
        /// <summary>
        /// The application and scheme view are kept so the click handlers can reach the active
        /// document and active view after the constructor has returned.
        /// </summary>
        private UIApplication _uiapp;
        private View _view;
        
        /// <summary>
        /// This starts at 32 but is replaced in the constructor by the value from
        /// TelneBex.SHARED.Settings, not from the Properties settings aliased as Settings in this
        /// file.
        /// </summary>
        private double _blockWidth = 32;
        private View currentCheckView = null;

        private const double _inchToMm = 25.4;
        private const double _footToMm = 304.79999999999995;
        private const double _connectorLength = 6;

        /// <summary>
        /// These two view models are built from a copy of the equipment list, so the rename has to
        /// refresh pavm itself once the equipment view model has been reloaded.
        /// </summary>
        private ProjectAttributeVM pavm;
        private ParametersVM pvm;

        /// <summary>
        /// Builds the grids' view models, chooses which context menu the equipment grid gets, and
        /// loads the stored user settings into the option controls.
        /// </summary>
        public SchemesManager(UIApplication uiapp, View view)
        {
            InitializeComponent();
            // All four grid view models read the same document and the same passed view, so every
            // grid shows data for the scheme view, not for whatever view happens to be active.
            aivm = new RalvazoItemsViewModel(uiapp.ActiveUIDocument.Document, view);
            EquipmentDatagrid.DataContext = aivm;
            acvm = new GalririoCablesViewModel(uiapp.ActiveUIDocument.Document, view);
            CableListDatagrid.DataContext = acvm;
            asvm = new AssignmentsViewModel(uiapp.ActiveUIDocument.Document, view);
            Assignment_Datagrid.DataContext = asvm;
            movm = new ModelObjectsViewModel(uiapp.ActiveUIDocument.Document, view);
            ModelObjectsDatagrid.DataContext = movm;
            //
            _blockWidth = TelneBex.SHARED.Settings.BlockWidth;
            _uiapp = uiapp;
            _view = view;

            // ToList makes a separate list, so pavm and pvm hold a snapshot of the items as they
            // are now; they don't follow later changes to aivm.GalririoItems.
            pavm = new ProjectAttributeVM(aivm.GalririoItems.ToList());
            ProjectAttributesDataGrid.DataContext = pavm;

            pvm = new ParametersVM(aivm.GalririoItems.ToList());
            ParametersDataGrid.DataContext = pvm;

            // The editing actions (rename, change properties, highlight, remove, add from model)
            // are offered only when the scheme view is also the active view, and the status label
            // turns light green to show this.
            View activeView = uiapp.ActiveUIDocument.ActiveView;
            if (activeView.Id == view.Id)
            {
                ContextMenu CM = new ContextMenu();

                MenuItem RenameDevice = new MenuItem();
                RenameDevice.Header = "Rename a Device";
                RenameDevice.Click += RenameDevice_Click;
                CM.Items.Add(RenameDevice);

                MenuItem ChangeDeviceProperties = new MenuItem();
                ChangeDeviceProperties.Header = "Change Device Properties";
                ChangeDeviceProperties.Click += ChangeDeviceProperties_Click;
                CM.Items.Add(ChangeDeviceProperties);

                MenuItem ChangeRackProperties = new MenuItem();
                ChangeRackProperties.Header = "Change Rack Properties";
                ChangeRackProperties.Click += ChangeRackProperties_Click;
                CM.Items.Add(ChangeRackProperties);

                MenuItem HighlightModelObject = new MenuItem();
                HighlightModelObject.Header = "Highlight this device in the model";
                HighlightModelObject.Click += HighlightModelObject_Click;
                CM.Items.Add(HighlightModelObject);

                MenuItem DeleteDevice = new MenuItem();
                DeleteDevice.Header = "Remove device from this scheme";
                DeleteDevice.Click += DeleteDevice_Click;
                CM.Items.Add(DeleteDevice);

                CM.Items.Add(new Separator());

                MenuItem AddFromModel = new MenuItem();
                AddFromModel.Header = "Add device from Model";
                AddFromModel.Click += AddFromModel_Click;
                CM.Items.Add(AddFromModel);

                EquipmentDatagrid.ContextMenu = CM;
                StatusLabel.Content = $"Current selected view is {view.Name}";
                StatusLabel.Background = System.Windows.Media.Brushes.LightGreen;
            }
            else
            {
                // When the scheme view is not the active view, the menu offers only fetching a
                // device from another drafting view and assigning a device to a model entity, and
                // the label turns pale goldenrod.
                ContextMenu CM = new ContextMenu();

                MenuItem GetDeviceFromAnotherView = new MenuItem();
                GetDeviceFromAnotherView.Header = "Get a device from another drafting view";
                GetDeviceFromAnotherView.Click += GetDeviceFromAnotherView_Click;
                CM.Items.Add(GetDeviceFromAnotherView);

                MenuItem AssignDeviceToModel = new MenuItem();
                AssignDeviceToModel.Header = "Assign device to a model entity";
                AssignDeviceToModel.Click += AssignDeviceToModel_Click;
                CM.Items.Add(AssignDeviceToModel);

                EquipmentDatagrid.ContextMenu = CM;
                StatusLabel.Content = $"Current selected view is {view.Name}";
                StatusLabel.Background = System.Windows.Media.Brushes.PaleGoldenrod;
            }

            // The checkbox for old methods and the visibility of the old check-connected-equipment
            // button both follow the same stored flag, so the button is hidden, not collapsed,
            // whenever the flag is off.
            if(Settings.Default.ShowOldMethods)
            {
                CheckConnectedEquipmentBTN.Visibility = Visibility.Visible;
                ShowOldCheckBox.IsChecked = true;
            }
            else
            {
                CheckConnectedEquipmentBTN.Visibility = Visibility.Hidden;
                ShowOldCheckBox.IsChecked = false;
            }
            if(Settings.Default.UseOnlyActiveDraftingView)
            {
                UseOnlyActiveDraftingViewCheckBox.IsChecked = true;
            }
            else
            {
                UseOnlyActiveDraftingViewCheckBox.IsChecked = false;
            }
            if(Settings.Default.CopyCableLabelsAndFeathers)
            {
                CopyCableLabelsAndFeathersCheckBox.IsChecked = true;
            }
            else
            {
                CopyCableLabelsAndFeathersCheckBox.IsChecked = false;
            }
            // The layout text boxes and the parameter database path are shown as stored; these
            // values are converted with ToString and are not checked here.
            BlockWidthTextBox.Text = Settings.Default.BlockWidth.ToString();
            SpaceHeightTextBox.Text = Settings.Default.SpaceHeight.ToString();
            AddFirstLastSpaceCheckBox.IsChecked = Settings.Default.AddFirstLastSpace;
            PatchPanelTextBox.Text = Settings.Default.PatchPanelWidth.ToString();
            TerminationPanelTextBox.Text = Settings.Default.TerminationPanelWidth.ToString();
            PathToParameterDatabaseTextBlock.Text = Settings.Default.PathToParametersDatabase;
            if (Settings.Default.UpdateParametersDatabases)
            {
                UpdateParametersDatabasesCheckBox.IsChecked = true;
            }
            else
            {
                UpdateParametersDatabasesCheckBox.IsChecked = false;
            }
            if (Settings.Default.RenameObjectsRelatedToModel)
            {
                RenameObjectsRelatedToModelCheckBox.IsChecked = true;
            }
            else
            {
                RenameObjectsRelatedToModelCheckBox.IsChecked = false;
            }
        }
        string _oldSysname = "";
        string _oldIP = "";
        string _oldLocation = "";
        private List<GalririoDraftingView> currentlySelectedViews = new List<GalririoDraftingView>();
        string _oldSysnameModelObject = "";
        private double defaultPanelValue = 8;
        /// <summary>
        /// Renames the selected scheme item and rewrites every stored reference to its old sysname.
        /// With no selected row, a cancelled dialog or an unchanged name, nothing is done. A name
        /// that already exists, compared without regard to case, is refused with a message before
        /// anything in the document is changed.
        /// </summary>
        private void RenameDevice_Click(object sender, RoutedEventArgs e)
        {
            GalririoItem galririoItem = (GalririoItem)EquipmentDatagrid.SelectedItem;
            if (galririoItem != null)
            {
                string oldSysname = galririoItem.Sysname;
                string newSysname = galririoItem.Sysname;
                // The dialog gets the sysname with any two trailing digits removed, so "CAM12"
                // gives "CAM", while "CAM1" has only one trailing digit and is passed unchanged.
                string type = Regex.Replace(newSysname, "\\d{2}$", "");
                EnterSysname enterSysname = new EnterSysname(type, _uiapp);
                if (enterSysname.ShowDialog() == true)
                {
                    newSysname = enterSysname.GetSysname();
                    if (newSysname != oldSysname)
                    {
                        List<ViewDrafting> draftingViews = new List<ViewDrafting>();
                        // When the setting is on but the active view is not a drafting view, this
                        // list stays empty, so the duplicate check and every per-view loop below
                        // do nothing; only the rack step and the steps that don't loop over views
                        // still run.
                        if (Settings.Default.UseOnlyActiveDraftingView)
                        {
                            ViewDrafting activeDraftingView = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                            if (activeDraftingView != null)
                            {
                                draftingViews.Add(activeDraftingView);
                            }
                        }
                        else
                        {
                            draftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                                .OfClass(typeof(ViewDrafting))
                                .Cast<ViewDrafting>()
                                .ToList();
                        }

                        // Copy GalririoItem and change location
                        GalririoItem newGalririoItem = RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(galririoItem);
                        // The copy carries the new sysname; the original galririoItem keeps the
                        // old one, so later steps can match groups and notes on the old value.
                        newGalririoItem.Sysname = newSysname;

                        // Both sides are upper-cased, so renaming to "cam01" is refused when a
                        // "CAM01" exists in any of the searched views.
                        List<string> existingSysnames = new List<string>();
                        foreach (var draftingView in draftingViews)
                        {
                            var items = RalvazoItemsViewModel.GalririoItemsMethods.GetGalririoItems(_uiapp.ActiveUIDocument.Document, draftingView);
                            existingSysnames.AddRange(items.Select(x => x.Sysname.ToUpper()).ToList());
                        }
                        if (existingSysnames.Contains(newGalririoItem.Sysname.ToUpper()))
                        {
                            System.Windows.MessageBox.Show(this, $"{newGalririoItem.Sysname} already exists");
                            newSysname = oldSysname;
                            return;
                        }

                        // Change location in elements networked in group
                        if (galririoItem.Type == "Device")
                        {
                            // The group type name passed to ReconfigureGroups is chosen from the
                            // item's Type, and an item of any other type skips this step.
                            foreach (var draftingView in draftingViews)
                            {
                                newGalririoItem.Type = "Device";
                                var devices = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, draftingView);
                                ReconfigureGroups(devices, "GALRIRIO_Device", galririoItem, newGalririoItem);
                            }
                        }
                        else if (galririoItem.Type == "Patch Panel")
                        {
                            foreach (var draftingView in draftingViews)
                            {
                                newGalririoItem.Type = "Patch Panel";
                                var devices = RalvazoItemsViewModel.GalririoItemsMethods.GetPatchPanels(_uiapp.ActiveUIDocument.Document, draftingView);
                                ReconfigureGroups(devices, "GALRIRIO_PatchPanel", galririoItem, newGalririoItem);
                            }
                        }
                        else if (galririoItem.Type == "Termination Panel")
                        {
                            foreach (var draftingView in draftingViews)
                            {
                                newGalririoItem.Type = "Termination Panel";
                                var devices = RalvazoItemsViewModel.GalririoItemsMethods.GetTerminationPanels(_uiapp.ActiveUIDocument.Document, draftingView);
                                ReconfigureGroups(devices, "GALRIRIO_TerminationPanel", galririoItem, newGalririoItem);
                            }
                        }
                        // Devices in racks are collected from the active view only, not from the
                        // list of drafting views.
                        List<ElementId> devicesInRacks = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                        ReconfigureGroups(devicesInRacks, "GALRIRIO_DeviceInRack", galririoItem, newGalririoItem);

                        foreach (var draftingView in draftingViews)
                        {
                            //cards in chassis
                            List<ElementId> cardsInChassis = RalvazoItemsViewModel.GalririoItemsMethods.GetCardsInChassis(_uiapp.ActiveUIDocument.Document, draftingView);
                            foreach (var card in cardsInChassis)
                            {
                                List<ElementId> devices = new List<ElementId>();
                                Autodesk.Revit.DB.Group eCard = (Autodesk.Revit.DB.Group)_uiapp.ActiveUIDocument.Document.GetElement(card);
                                GalririoItem eqCard = GroupClass.GetDataGalririoItem(eCard);
                                // Only cards whose stored sysname is exactly the old name are
                                // changed, and each one uses two transactions: the first changes
                                // the stored data and gets back element ids, and the second builds
                                // a new group from those ids.
                                if (eqCard.Sysname == oldSysname)
                                {
                                    // ChangeGroupSysname is called only when the group's data
                                    // still carries the selected item's sysname; otherwise devices
                                    // stays empty and no new group is made.
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
                                    {
                                        t.Start();
                                        // change data of ungrouped elements
                                        GalririoItem eqCardGroup = GroupClass.GetDataGalririoItem(eCard);
                                        eqCard.Sysname = newGalririoItem.Sysname;
                                        if (eqCardGroup.Sysname == galririoItem.Sysname)
                                        {
                                            devices = GroupClass.ChangeGroupSysname(_uiapp.ActiveUIDocument.Document, eCard, eqCardGroup, eqCard).ToList();
                                        }
                                        t.Commit();
                                    }
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                    {
                                        t.Start();
                                        // create new group
                                        if (devices.Count > 0)
                                        {
                                            // The new group is renamed to the fixed card type
                                            // name, and the changed item data is stored on it so
                                            // later reads of this group return the new sysname.
                                            Autodesk.Revit.DB.Group group = _uiapp.ActiveUIDocument.Document.Create.NewGroup(devices);
                                            group.GroupType.Name = "GALRIRIO_CardInChassis";
                                            GroupClass.StoreData(group, eqCard);
                                        }
                                        t.Commit();
                                    }
                                }
                            }
                            // Chassis groups go through the same two-transaction sequence as
                            // cards, but the new group gets the chassis type name.
                            List<ElementId> chassis = RalvazoItemsViewModel.GalririoItemsMethods.GetFrames(_uiapp.ActiveUIDocument.Document, draftingView);
                            foreach (var chassisId in chassis)
                            {
                                List<ElementId> devices = new List<ElementId>();
                                Autodesk.Revit.DB.Group eChassis = (Autodesk.Revit.DB.Group)_uiapp.ActiveUIDocument.Document.GetElement(chassisId);
                                GalririoItem eqFrame = GroupClass.GetDataGalririoItem(eChassis);
                                if (eqFrame.Sysname == oldSysname)
                                {
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
                                    {
                                        t.Start();
                                        // change data of ungrouped elements
                                        GalririoItem eqFrameGroup = GroupClass.GetDataGalririoItem(eChassis);
                                        eqFrame.Sysname = newGalririoItem.Sysname;
                                        if (eqFrameGroup.Sysname == galririoItem.Sysname)
                                        {
                                            devices = GroupClass.ChangeGroupSysname(_uiapp.ActiveUIDocument.Document, eChassis, eqFrameGroup, eqFrame).ToList();
                                        }
                                        t.Commit();
                                    }
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                    {
                                        t.Start();
                                        // create new group
                                        if (devices.Count > 0)
                                        {
                                            Autodesk.Revit.DB.Group group = _uiapp.ActiveUIDocument.Document.Create.NewGroup(devices);
                                            group.GroupType.Name = "GALRIRIO_Chassis";
                                            GroupClass.StoreData(group, eqFrame);
                                        }
                                        t.Commit();
                                    }
                                }
                            }
                        }

                        // A device location that starts with "old sysname, " names the renamed
                        // item as its container. For example, with RACK01 renamed to RACK02,
                        // "RACK01, U12" becomes "RACK02, U12", and only those devices are written
                        // back.
                        foreach (var draftingView in draftingViews)
                        {
                            // Change devices in rack based on rack locations
                            List<ElementId> devices = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, draftingView);
                            foreach (var device in devices)
                            {
                                Autodesk.Revit.DB.Group eDevice = (Autodesk.Revit.DB.Group)_uiapp.ActiveUIDocument.Document.GetElement(device);
                                GalririoItem deviceInRack = GroupClass.GetDataGalririoItem(eDevice);
                                if (deviceInRack.Location.StartsWith(oldSysname + ", "))
                                {
                                    deviceInRack.Location = deviceInRack.Location.Replace(oldSysname + ", ", newGalririoItem.Sysname + ", ");
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                    {
                                        t.Start();
                                        GroupClass.StoreData(eDevice, deviceInRack);
                                        t.Commit();
                                    }
                                }
                            }
                        }

                        //refresh avicaditemsviewmodel
                        aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);

                        // The equipment view model has already been refreshed above, so the cable
                        // step works from the renamed items. Cables are then handled per drafting
                        // view as text notes.
                        foreach (var draftingView in draftingViews)
                        {
                            List<ElementId> cablesInView = GalririoCablesViewModel.GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, draftingView);

                            foreach (ElementId cable in cablesInView)
                            {
                                // Each cable note gets two independent attempts. The first
                                // rewrites the visible label group, and the second rewrites the
                                // stored cable data; a failure in one does not stop the other.
                                TextNote tn = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(cable);
                                try
                                {
                                    // Cable label notes that begin with the old sysname are the
                                    // ones whose visible text must change. A label reads "Sysname
                                    // Description", so the sysname must be followed by a space or
                                    // end the text: CAM1 does not match "CAM10 ...".
                                    if ((tn.Text.Trim() + " ").StartsWith(galririoItem.Sysname + " "))
                                    {
                                        List<ElementId> advancedCablingGroup = new List<ElementId>();
                                        // The note's label group is read through its GroupId, and
                                        // the group's stored cabling data is saved before
                                        // ungrouping, because the group element is gone once its
                                        // members are ungrouped.
                                        ElementId selectedGroup = tn.GroupId;
                                        Autodesk.Revit.DB.Group group = (Autodesk.Revit.DB.Group)_uiapp.ActiveUIDocument.Document.GetElement(selectedGroup);
                                        string data = GroupClass.GetDataGalririoAdvancedCabling(group);

                                        using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "ChangeText"))
                                        {
                                            t.Start();

                                            // Move each element out of it’s GroupType
                                            ICollection<ElementId> ids = group.UngroupMembers();
                                            // Every ungrouped member is collected for the new
                                            // group. Only text notes have the old sysname replaced
                                            // in their text; other members are regrouped
                                            // unchanged.
                                            foreach (ElementId eleId in ids)
                                            {
                                                // How to get the actual element
                                                Element ele = _uiapp.ActiveUIDocument.Document.GetElement(eleId);

                                                if (ele.GetType() == typeof(TextNote))
                                                {
                                                    TextNote note = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(ele.Id);
                                                    note.Text = note.Text.Replace(galririoItem.Sysname, newGalririoItem.Sysname);
                                                }

                                                // How to get the ElementId for use later when creating the GroupType
                                                advancedCablingGroup.Add(ele.Id);
                                            }
                                            t.Commit();
                                        }
                                        // The rebuild uses a second transaction, so the text edits
                                        // are already committed when the new
                                        // GALRIRIO_AdvancedCabling group is made and given back
                                        // the saved data string.
                                        using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                        {
                                            t.Start();
                                            if (advancedCablingGroup.Count > 0)
                                            {
                                                Autodesk.Revit.DB.Group myGroup = GroupClass.MakeGroup(_uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", advancedCablingGroup);
                                                GroupClass.StoreData("GALRIRIO_AdvancedCabling", data, myGroup);
                                            }

                                            t.Commit();
                                        }
                                    }
                                }
                                catch
                                {

                                }
                                // If reading the cable data throws, or any step in this block
                                // throws, that note's data is left as it was and the loop moves on
                                // to the next cable.
                                try
                                {
                                    GalririoCable galririoCable = GroupClass.GetDataGalririoCable(tn);
                                    // The sysnames at the two cable ends must match the old name
                                    // exactly, while the two locations are matched by the "old
                                    // sysname, " prefix, the same as for rack devices.
                                    if (galririoCable.SysnameIn == oldSysname)
                                    {
                                        galririoCable.SysnameIn = newGalririoItem.Sysname;
                                    }
                                    if (galririoCable.SysnameOut == oldSysname)
                                    {
                                        galririoCable.SysnameOut = newGalririoItem.Sysname;
                                    }
                                    if (galririoCable.LocationIn.StartsWith(oldSysname + ", "))
                                    {
                                        galririoCable.LocationIn = galririoCable.LocationIn.Replace(oldSysname + ", ", newGalririoItem.Sysname + ", ");
                                    }
                                    if (galririoCable.LocationOut.StartsWith(oldSysname + ", "))
                                    {
                                        galririoCable.LocationOut = galririoCable.LocationOut.Replace(oldSysname + ", ", newGalririoItem.Sysname + ", ");
                                    }
                                    // The cable data is written back even when none of the four
                                    // fields changed.
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "ChangeData"))
                                    {
                                        t.Start();
                                        GroupClass.StoreDataGalririoCable(tn, galririoCable);
                                        t.Commit();
                                    }
                                }
                                catch (Exception)
                                {

                                }
                            }
                        }
                        //update projectattributes
                        try
                        {
                            // Project attributes are renamed only when an active file path is
                            // returned, and any failure here is ignored so the refreshes below
                            // still run.
                            string path = ProjectAttributesMethods.GetActiveFilePath(_uiapp);
                            if (path != "") ProjectAttributesMethods.ChangeProjectAttributeSysname(galririoItem.Sysname, newGalririoItem.Sysname, path);
                        }
                        catch (Exception)
                        {
                        }
                        // refresh cables and project attributes
                        acvm.GalririoCablesUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                        // pavm is refreshed from the updated equipment list because it was built
                        // from a copied snapshot.
                        pavm.ProjectAttributeVMUpdate(aivm.GalririoItems.ToList());

                        // changing of avcaditem
                        try
                        {
                            // Model objects are renamed only when the stored setting asks for it,
                            // and any exception from that update is swallowed.
                            if (Settings.Default.RenameObjectsRelatedToModel)
                            {
                                GalririoModelObjectClass.UpdateModelObjectSysname(_uiapp.ActiveUIDocument.Document, oldSysname, newGalririoItem.Sysname);
                            }
                        }
                        catch
                        {

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Walks back from index counter to the nearest row with a non-empty sysname and returns
        /// that sysname, or an empty string when none is found. For example, with rows SW01, "", ""
        /// and counter 2, it checks rows 2 and 1, then returns SW01 from row 0. A negative counter
        /// returns an empty string at once.
        /// </summary>
        private string GetDeviceForOption(ObservableCollection<GalririoItem> items, int counter)
        {
            while (counter >= 0)
            {
                // Option rows are expected to have empty sysnames, so they are skipped until the
                // owning device row is reached. If the row at counter has a sysname of its own,
                // that sysname is returned.
                if (items[counter].Sysname == "")
                {
                    counter = counter - 1;
                    continue;
                }
                return items[counter].Sysname;
            }
            return ""; 
        }
        /// <summary>
        /// Export Schedules to Excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportExcelEquipmentBTN_Click(object sender, RoutedEventArgs e)
        {
            // Builds an equipment list from drafting views the user picks, removing repeated
            // sysnames, and exports it to Excel with a fixed set of columns.
            SelectDraftingViews selectDraftingViews = new SelectDraftingViews(_uiapp);
            selectDraftingViews.ShowDialog();
            // A closed or cancelled picker gives a DialogResult other than true, so nothing is
            // exported.
            if (selectDraftingViews.DialogResult != true) return;
            List<GalririoDraftingView> selectedDraftingViews = selectDraftingViews.GetList();
            List<GalririoItem> galririoItems = new List<GalririoItem>();
            foreach (var draftingView in selectedDraftingViews)
            {
                // Each chosen view is looked up by its element id in the active document and read
                // separately, so rows are compared across views in the order they were picked.
                View drView = _uiapp.ActiveUIDocument.Document.GetElement(draftingView.ID) as View;
                var viewItems = RalvazoItemsViewModel.GalririoItemsMethods.GetGalririoItems(_uiapp.ActiveUIDocument.Document, drView);
                // counter is the index of the current item in this view's list, and it restarts
                // for each view.
                int counter = -1;
                foreach (var item in viewItems)
                {
                    counter++;
                    // This query is lazy, so each Contains call below sees every item collected so
                    // far, including ones added earlier from this same view.
                    var itemList = galririoItems.Select(x => x.Sysname);
                    // An option follows the device it belongs to, and it is skipped when that
                    // device's row from this view was not exported because another view's row
                    // with the same sysname already was.
                    if (item.Type == "Hard Option" || item.Type == "Soft Option")
                    {
                        // The option is kept only if the exact device row object found in this
                        // view was added. For example, if views 1 and 2 both hold SW01 followed by
                        // an option, view 2's SW01 is dropped as a duplicate, so view 2's option
                        // is dropped too.
                        string deviceSysname = GetDeviceForOption(viewItems, counter);
                        if (!galririoItems.Contains(viewItems.First(x => x.Sysname == deviceSysname)))
                        {
                            continue;
                        }
                        galririoItems.Add(item);
                    }
                    else if (item.Sysname == "" && (item.Type != "Hard Option" && item.Type != "Soft Option"))
                    {
                        // Non-option rows with no sysname can't be checked for duplicates, so
                        // every such row is exported.
                        galririoItems.Add(item);
                    }
                    else if (!itemList.Contains(item.Sysname))
                    {
                        // A row with a sysname is exported only the first time that sysname
                        // appears; later rows with the same name, from this view or another, are
                        // skipped.
                        galririoItems.Add(item);
                    }
                    else { continue; }
                }
            }
            // Add Fields
            List<string> fields = new List<string>();

            // These ten field names are passed to the exporter together with the items, in this
            // order.
            fields.Add("Type");
            fields.Add("Number");
            fields.Add("Sysname");
            fields.Add("Manufacturer");
            fields.Add("Model");
            fields.Add("Description");
            fields.Add("Quantity");
            fields.Add("Location");
            fields.Add("Power");
            fields.Add("IP");
            try
            {
                // Any exception from the Excel export is shown to the user as a message box rather
                // than passed on to the caller.
                Excel.Excel.ExportEquipmentSpreadSheet(galririoItems, fields, "Equipment List");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
