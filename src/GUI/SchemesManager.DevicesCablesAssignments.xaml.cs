/*
 * Event handlers of the schemes manager window that keep its equipment, cable and assignment grids
 * in step with groups and text notes in the open Revit document. An equipment item is a group that
 * stores a GalririoItem keyed by its sysname. A cable is a text note whose trimmed text is the
 * cable number, plus any group whose advanced cabling data holds that number. Editing or deleting
 * walks the drafting views in scope and changes or deletes matching elements in Revit
 * transactions. It then refreshes the aivm, acvm, pavm and asvm view models so the grids reread
 * the document. Some handlers work on the stored _view and others on the active view, so the two
 * can disagree.
 */
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Attributes.VM;
using TelneBex.Equipment;
using TelneBex.Excel;
using TelneBex.Revit;
using TelneBex.Attributes.Static;
using TelneBex.Options;
using TelneBex.SQLite;
using TelneBex.Views;
using static TelneBex.Views.ModelViews;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.Revit.Attributes;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for SchemesManager.xaml
    /// </summary>
    public partial class SchemesManager : Window
    {
        /// <summary>
        /// Rebuilds each matching group under a new sysname: the old group's members are changed in
        /// one transaction, then regrouped and tagged in a second. Groups that carry no item data
        /// are left as they are.
        /// </summary>
        private void ReconfigureGroups(List<ElementId> groups, string groupName, GalririoItem avi, GalririoItem newAvi)
        {
            // Each id is read twice, once to filter and once inside the transaction, and each
            // group that passes is rebuilt through its own pair of transactions.
            foreach (ElementId gid in groups)
            {
                Group g = (Group)_uiapp.ActiveUIDocument.Document.GetElement(gid);
                
                GalririoItem aviData;
                // Reading a group that carries no item data throws; such a group is left as it is.
                try
                {
                    aviData = GroupClass.GetDataGalririoItem(g);
                }
                catch (Exception)
                {
                    continue;
                }
                // A stored item with a different sysname belongs to another piece of equipment and
                // is skipped.
                if (aviData != null)
                {
                    if (aviData.Sysname != avi.Sysname)
                    {
                        continue;
                    }
                }

                // Both lists carry results from the first transaction into the second. If they
                // stay empty, the second transaction commits without creating anything.
                List<ElementId> glist = new List<ElementId>();
                List<string> hardOpts = new List<string>();

                using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
                {
                    t.Start();
                    
                    Group grp = (Group)_uiapp.ActiveUIDocument.Document.GetElement(gid);
                    // The item is read again from the group fetched inside the transaction. The
                    // repeated sysname test keeps glist empty when it fails, so no new group is
                    // made.
                    GalririoItem aviMain = GroupClass.GetDataGalririoItem(grp);
                    if (aviMain.Sysname == avi.Sysname)
                    {

                        // A failed read of hard options leaves hardOpts empty, so none are copied
                        // to the new group.
                        try
                        {
                            hardOpts = RevitOptionsClass.GetHardOptionsData(grp).Value;
                        }
                        catch (Exception exception)
                        {
                            //do nothing here
                        }
                        // The ids returned here are the elements the replacement group is built
                        // from in the next transaction.
                        glist = GroupClass.ChangeGroupSysname(_uiapp.ActiveUIDocument.Document, grp, aviMain, newAvi).ToList();
                        
                    }
                    t.Commit();
                }

                using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                {
                    t.Start();
                    // The new group's type is named after the kind of item, e.g.
                    // "GALRIRIO_Device". It gets newAvi as its data, so later lookups find it
                    // under the new sysname.
                    if (glist.Count > 0)
                    {
                        Group newGroup = _uiapp.ActiveUIDocument.Document.Create.NewGroup(glist);
                        newGroup.GroupType.Name = groupName;
                        GroupClass.StoreData(newGroup, newAvi);
                        // Hard options are written under the new sysname only when the old group
                        // had any.
                        if (hardOpts.Count > 0)
                        {
                            RevitOptionsClass.StoreHardOptionsData(newGroup, newAvi.Sysname, hardOpts);
                        }
                    }
                    t.Commit();
                }

            }
        }
        /// <summary>
        /// Edits the selected equipment item in a dialog and, when accepted, applies the change to
        /// the document. Matching groups are rebuilt under the new values, cable ends and project
        /// attributes are renamed from the old sysname to the new one, and the grids are refreshed.
        /// </summary>
        private void ChangeDeviceProperties_Click(object sender, RoutedEventArgs e)
        {
            GalririoItem avi = (GalririoItem)EquipmentDatagrid.SelectedItem;


            GalririoItemProperties propertiesDialog = new GalririoItemProperties(avi);
            propertiesDialog.ShowDialog();
            if (propertiesDialog.DialogResult == true)
            {
                List<ViewDrafting> draftingViews = new List<ViewDrafting>();
                // When the setting is on, the scope is just the active view, and only if it is a
                // drafting view; otherwise the list stays empty and the per-view pass below does
                // nothing. When off, every drafting view in the document is in scope.
                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                {
                    ViewDrafting vd = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                    if (vd != null)
                    {
                        draftingViews.Add(vd);
                    }
                }
                else
                {
                    draftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(ViewDrafting))
                    .Cast<ViewDrafting>()
                    .ToList();
                }
                    
                // avi holds the old sysname and editedAvi holds the edited values, including the
                // new sysname.
                GalririoItem editedAvi = propertiesDialog.GetGalririoItem();

                // The model object is renamed only when the item is linked to one, the sysname
                // actually changed and the user answers Yes. Other edits never touch the model
                // object.
                if (avi.ModelObjectId != null)
                {
                    if (avi.Sysname != editedAvi.Sysname)
                    {

                        MessageBoxResult question = MessageBox.Show("Do you want to change a sysname for the object in model?", "Information", MessageBoxButton.YesNo);
                        if (question == MessageBoxResult.Yes)
                        {
                            GalririoModelObjectClass.RenameGalririoModelObjects(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, editedAvi.Sysname, avi.ModelObjectId, avi);
                        }
                    }
                }

                // The Type string picks both the collection method and the group type name. A type
                // other than these three skips the per-view pass, but the rack pass below still
                // runs.
                if (avi.Type == "Device")
                {
                    foreach (ViewDrafting vd in draftingViews)
                    {
                        // The type is set on editedAvi so the data stored on the rebuilt group
                        // keeps the same kind as the original item.
                        editedAvi.Type = "Device";
                        List<ElementId> glist = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, vd).ToList();
                        ReconfigureGroups(glist, "GALRIRIO_Device", avi, editedAvi);
                    }                    
                }
                else if (avi.Type == "Patch Panel")
                {
                    foreach (ViewDrafting vd in draftingViews)
                    {
                        editedAvi.Type = "Patch Panel";
                        List<ElementId> glist = RalvazoItemsViewModel.GalririoItemsMethods.GetPatchPanels(_uiapp.ActiveUIDocument.Document, vd).ToList();
                        ReconfigureGroups(glist, "GALRIRIO_PatchPanel", avi, editedAvi);
                    }
                }
                else if (avi.Type == "Termination Panel")
                {
                    foreach (ViewDrafting vd in draftingViews)
                    {
                        editedAvi.Type = "Termination Panel";
                        List<ElementId> glist = RalvazoItemsViewModel.GalririoItemsMethods.GetTerminationPanels(_uiapp.ActiveUIDocument.Document, vd).ToList();
                        ReconfigureGroups(glist, "GALRIRIO_TerminationPanel", avi, editedAvi);
                    }
                }

                // Rack devices are taken from the active view only, whatever the scope setting.
                // editedAvi here has whatever Type the branch above set, or the one returned by
                // the dialog.
                List<ElementId> rackGlist = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView).ToList();
                ReconfigureGroups(rackGlist, "GALRIRIO_DeviceInRack", avi, editedAvi);

                // The item grid is rebuilt before pavm is refreshed from aivm.GalririoItems
                // further down, so that refresh sees the new sysname.
                aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);

                List<ElementId> cableIds = GalririoCablesViewModel.GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView).ToList();

                // Each cable in the active view has both ends checked on their own, so a cable
                // running from the item to itself gets both ends renamed. Its data is stored back
                // even when neither end changed.
                foreach (ElementId eid in cableIds)
                {
                    TextNote tn = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(eid);
                    try
                    {
                        GalririoCable ac = GroupClass.GetDataGalririoCable(tn);
                        if (ac.SysnameIn == avi.Sysname)
                        {
                            ac.SysnameIn = editedAvi.Sysname;
                        }
                        if (ac.SysnameOut == avi.Sysname)
                        {
                            ac.SysnameOut = editedAvi.Sysname;
                        }
                        // One transaction per cable, so each cable's update is a separate undo
                        // step.
                        using (Transaction cableTransaction = new Transaction(_uiapp.ActiveUIDocument.Document, "ChangeData"))
                        {
                            cableTransaction.Start();
                            GroupClass.StoreDataGalririoCable(tn, ac);
                            cableTransaction.Commit();
                        }

                    }
                    catch (Exception exp)
                    {
                        // A cable whose data cannot be read or stored is skipped, and the rest are
                        // still processed.
                        continue;
                    }
                }

                // The sysname is also renamed in the project attributes file of the active
                // document. An empty path skips this, and any failure is ignored so the refreshes
                // below still run.
                try
                {
                    string filepath = ProjectAttributesMethods.GetActiveFilePath(_uiapp); 
                    if (filepath != "")
                        ProjectAttributesMethods.ChangeProjectAttributeSysname(avi.Sysname, editedAvi.Sysname, filepath);
                }
                catch(Exception ex)
                {
                }
                // Project attributes are rebuilt from the refreshed item list, then the cable grid
                // is reread from the active view.
                pavm.ProjectAttributeVMUpdate(aivm.GalririoItems.ToList());
                acvm.GalririoCablesUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
            }

        }

        /// <summary>
        /// Collects the cables of every drafting view picked in the selection dialog and passes
        /// them to the Excel export. Cancelling the dialog does nothing.
        /// </summary>
        private void ExportExcelCableListBTN_Click(object sender, RoutedEventArgs e)
        {
            SelectDraftingViews sdv = new SelectDraftingViews(_uiapp);
            sdv.ShowDialog();
            if (sdv.DialogResult == true)
            {
                List<GalririoDraftingView> list = sdv.GetList();
                List<GalririoCable> cables = new List<GalririoCable>();
                // Cables from all chosen views are appended in view order with no de-duplication,
                // so equal cable numbers from different views both reach the export.
                foreach (GalririoDraftingView adv in list)
                {
                    var draftingView = _uiapp.ActiveUIDocument.Document.GetElement(adv.ID) as View;
                    ObservableCollection<GalririoCable> viewCables = GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, draftingView);
                    cables.AddRange(viewCables);

                }
                // The field names are handed to the export in this order with the cable list.
                List<string> cableFields = new List<string>();
                cableFields.Add("CableNumber");
                cableFields.Add("SysnameOut");
                cableFields.Add("ConnectorOut");
                cableFields.Add("DescriptionOut");
                cableFields.Add("ModelOut");
                cableFields.Add("LocationOut");
                cableFields.Add("SysnameIn");
                cableFields.Add("ConnectorIn");
                cableFields.Add("DescriptionIn");
                cableFields.Add("ModelIn");
                cableFields.Add("LocationIn");
                cableFields.Add("Cable Type");
                cableFields.Add("Cable Length");

                // An export failure is shown as a message and leaves the window open.
                try
                {
                    Excel.Excel.ExportCableListSpreadSheet(cables, cableFields, "Cable List");
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message);
                }



            }
        }
        /// <summary>
        /// Deletes the selected equipment in each drafting view in scope, then every cable that has
        /// either end on a deleted sysname. Any exception stops the remaining work and is shown, but
        /// changes already committed stay.
        /// </summary>
        private void DeleteDevice_Click(object sender, RoutedEventArgs e)
        {
            
            try
            {
                // Sysnames are taken once from the grid selection, so all selected items are
                // deleted in one run.
                System.Collections.IList items = EquipmentDatagrid.SelectedItems;
                List<string> sysnamesToDelete = new List<string>();
                foreach (var item in items)
                {
                    GalririoItem avi = (GalririoItem)item;
                    sysnamesToDelete.Add(avi.Sysname);
                }
                
                // Same scope rule as for editing: the active drafting view only, or every drafting
                // view in the document.
                List<ViewDrafting> draftingViews = new List<ViewDrafting>();
                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                {
                    ViewDrafting vd = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                    if (vd != null)
                    {
                        draftingViews.Add(vd);
                    }
                }
                else
                {
                    draftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(ViewDrafting))
                    .Cast<ViewDrafting>()
                    .ToList();
                }
                
                // The list lives outside the view loop. Cable numbers found in one view also
                // delete matching cable notes and groups in every later view.
                List<string> cableNumbersToDelete = new List<string>();

                foreach(ViewDrafting vd in draftingViews)
                {
                    // Devices, devices in racks and frames are the item groups searched for the
                    // selected sysnames.
                    List<ElementId> itemGroupIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, vd);
                    itemGroupIds.AddRange(RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, vd));
                    itemGroupIds.AddRange(RalvazoItemsViewModel.GalririoItemsMethods.GetFrames(_uiapp.ActiveUIDocument.Document, vd));
                



                    
                    foreach (ElementId eid in itemGroupIds)
                    {
                        Group g = (Group)_uiapp.ActiveUIDocument.Document.GetElement(eid);
                        // This read is unguarded. An exception here goes to the outer catch and
                        // stops the remaining groups and views.
                        GalririoItem avi = GroupClass.GetDataGalririoItem(g);
                        if (sysnamesToDelete.Contains(avi.Sysname))
                        {
                            // Each matched group is deleted in its own transaction, and
                            // DrawCardInChassis.DeleteGroups runs inside that same transaction for
                            // the deleted item.
                            using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "DeleteGalririoItem"))
                            {
                                gtr.Start();

                                _uiapp.ActiveUIDocument.Document.Delete(eid);
                                DrawCardInChassis.DeleteGroups(avi, gtr, _uiapp);
                                
                                gtr.Commit();
                            }
                        }
                    }
                   
                    // Cable data is read after the groups are gone. A cable is marked when either
                    // end names any deleted sysname, and the Contains check keeps each number
                    // listed once.
                    ObservableCollection<GalririoCable> viewCables = GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, vd);
                    foreach (GalririoCable ac in viewCables)
                    {
                        foreach (string s in sysnamesToDelete)
                        {
                            if (ac.SysnameIn == s || ac.SysnameOut == s)
                            {
                                if (!cableNumbersToDelete.Contains(ac.CableNumber))
                                {
                                    cableNumbersToDelete.Add(ac.CableNumber);
                                }
                            }
                        }
                    }

                    List<ElementId> cableids = GalririoCablesViewModel.GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, vd);
                    
                    foreach (ElementId eid in cableids)
                    {
                        TextNote tn = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(eid);
                        // Notes are matched on trimmed text, so a note reading " C01 " matches
                        // cable number "C01".
                        if (cableNumbersToDelete.Contains(tn.Text.Trim()))
                        {
                            using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "DeleteGalririoCable"))
                            {
                                gtr.Start();
                                _uiapp.ActiveUIDocument.Document.Delete(eid);
                                gtr.Commit();
                            }
                        }
                    }
                    // This second pass walks the same ids. Notes deleted in the first pass come
                    // back null from GetElement, which is why this loop checks for null.
                    foreach (ElementId eid in cableids)
                    {
                        TextNote tn = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(eid);
                        if (tn != null && cableNumbersToDelete.Contains(tn.Text.Trim()))
                        {
                            using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "DeleteGalririoCable"))
                            {
                                gtr.Start();
                                _uiapp.ActiveUIDocument.Document.Delete(eid);
                                gtr.Commit();
                            }
                        }
                    }

                    // Cable groups hold their number as advanced cabling data and are matched
                    // against the same list.
                    List<ElementId> cablegroupids = GalririoCablesViewModel.GalririoCablesMethods.GetCablesGroupsIds(_uiapp.ActiveUIDocument.Document, vd);
                    foreach (ElementId eid2 in cablegroupids)
                    {
                        Group g = (Group)_uiapp.ActiveUIDocument.Document.GetElement(eid2);
                        string s = GroupClass.GetDataGalririoAdvancedCabling(g);
                        if (cableNumbersToDelete.Contains(s))
                        {
                            using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "DeleteGalririoCable"))
                            {
                                gtr.Start();
                                _uiapp.ActiveUIDocument.Document.Delete(eid2);
                                gtr.Commit();
                            }
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.Message, "Information");
            } 

            // The grids are refreshed from the active view whether the deletion finished or
            // stopped on an error.
            aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
            acvm.GalririoCablesUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
        }

        /// <summary>
        /// Draws a schematic device for the selected item when it exists in the model but not yet
        /// in the schematic. Any other selection, or none, does nothing.
        /// </summary>
        private void AddFromModel_Click(object sender, RoutedEventArgs e)
        {
            GalririoItem avi = EquipmentDatagrid.SelectedItem as GalririoItem;
            if (avi != null)
            {
                // Both flags are strings compared with "Yes" exactly, so any other value counts as
                // no.
                if (avi.ExistsInModel == "Yes" && avi.ExistsInSchematic != "Yes")
                {
                    try
                    {
                        // The window is hidden while the device is drawn in Revit and is shown
                        // again in finally.
                        Hide();
                        // The device definition comes from the SQLite table by manufacturer and
                        // model. Sysname, IP and location are then overwritten with the grid
                        // item's values.
                        Device d = SQLiteMethods.GetDeviceInfo(avi.Manufacturer, "Full_Table", avi.Manufacturer, avi.Model);
                        d.Sysname = avi.Sysname;
                        d.IP = avi.IP;
                        d.Location = avi.Location;

                        DrawDevice drawDevice = new DrawDevice(d, _uiapp.ActiveUIDocument, new List<string>(), true, new List<string>(), new List<string>());
                        // Unlike the other handlers, this refresh passes true and
                        // currentlySelectedViews.
                        aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, true, currentlySelectedViews);
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Runs even when the lookup or drawing throws. The error itself is
                        // swallowed with no message, so the window simply reappears.
                        ShowDialog();
                    }

                }


            }
        }

        /// <summary>
        /// Deletes the selected cables from _view: first the text notes whose trimmed text equals a
        /// selected number, then the cable groups whose stored number matches. Each deletion gets
        /// its own transaction, and the cable grid is then reread from _view.
        /// </summary>
        private void DeleteCables_Click(object sender, RoutedEventArgs e)
        {
            System.Collections.IList items = CableListDatagrid.SelectedItems;
            List<string> cableNumbers = new List<string>();
            foreach (var item in items)
            {
                GalririoCable ac = (GalririoCable)item;
                cableNumbers.Add(ac.CableNumber);
            }
            List<ElementId> cableids = GalririoCablesViewModel.GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, _view);
            foreach (ElementId eid in cableids)
            {
                TextNote tn = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(eid);
                if (cableNumbers.Contains(tn.Text.Trim()))
                {
                    // A separate transaction per element makes each deletion its own undo step.
                    using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "DeleteGalririoCable"))
                    {
                        gtr.Start();
                        _uiapp.ActiveUIDocument.Document.Delete(eid);
                        gtr.Commit();
                    }
                }
            }

            List<ElementId> cablegroupids = GalririoCablesViewModel.GalririoCablesMethods.GetCablesGroupsIds(_uiapp.ActiveUIDocument.Document, _view);
            foreach (ElementId eid2 in cablegroupids)
            {
                Group g = (Group)_uiapp.ActiveUIDocument.Document.GetElement(eid2);
                string s = GroupClass.GetDataGalririoAdvancedCabling(g);
                if (cableNumbers.Contains(s))
                {
                    using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "DeleteGalririoCable"))
                    {
                        gtr.Start();

                        _uiapp.ActiveUIDocument.Document.Delete(eid2);

                        gtr.Commit();
                    }
                }
            }
            acvm.GalririoCablesUpdate(_uiapp.ActiveUIDocument.Document, _view);
        }

        /// <summary>
        /// Hides this window while the equipment assignment dialog runs modally. It then refreshes
        /// assignments from _view and items from the active view before showing itself again.
        /// </summary>
        private void Assign_ShowGUI_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            EquipmentAssignment ea = new EquipmentAssignment(_uiapp);
            ea.ShowDialog();
            asvm.AssignmentsViewModelUpdate(_uiapp.ActiveUIDocument.Document, _view);
            aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
            ShowDialog();
        }

        /// <summary>
        /// Rereads the assignment grid from _view without changing anything in the document.
        /// </summary>
        private void Assign_ScanAgain_Click(object sender, RoutedEventArgs e)
        {
            asvm.AssignmentsViewModelUpdate(_uiapp.ActiveUIDocument.Document, _view);
        }

        /// <summary>
        /// Removes the assignment from each selected element in a single transaction. If any
        /// removal throws, the transaction is disposed uncommitted, Revit rolls back every removal,
        /// and the refreshes are not reached.
        /// </summary>
        private void DeleteAssignment_Click(object sender, RoutedEventArgs e)
        {
            using (Transaction tr= new Transaction(_uiapp.ActiveUIDocument.Document, "RemoveAssignments"))
            {
                tr.Start();
                foreach (var item in Assignment_Datagrid.SelectedItems)
                {
                    EquipmentAssignmentClass eac = (EquipmentAssignmentClass)item;
                    Element elem = _uiapp.ActiveUIDocument.Document.GetElement(eac.Id);

                    Assignments.RevitAssignmentClass.RemoveAssignment(_uiapp.ActiveUIDocument.Document, elem);
                }
                tr.Commit();
            }
            asvm.AssignmentsViewModelUpdate(_uiapp.ActiveUIDocument.Document, _view);
            aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
        }

        /// <summary>
        /// Mirrors the assignment grid selection into the Revit selection. An empty grid selection
        /// clears the Revit selection.
        /// </summary>
        private void Assignment_Datagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<ElementId> eids = new List<ElementId>();
            foreach (var item in Assignment_Datagrid.SelectedItems)
            {
                EquipmentAssignmentClass eac = (EquipmentAssignmentClass)item;
                eids.Add(eac.Id);
            }
            _uiapp.ActiveUIDocument.Selection.SetElementIds(eids);
        }

        /// <summary>
        /// Renumbers the selected cables one after another as prefix, running number and suffix.
        /// Both the text notes in _view and the matching cable groups are updated, and the cable
        /// grid is refreshed.
        /// </summary>
        private void MarkAgain_Click(object sender, RoutedEventArgs e)
        {
            RemarkCables rc = new RemarkCables(_uiapp);
            if (rc.ShowDialog() == true)
            {
                string prefix = rc.GetPrefix();
                // The start number from the dialog goes through Convert.ToInt32, so a value that
                // is not a whole number throws here.
                int startNumber = Convert.ToInt32(rc.GetStartNumber());
                string suffix = rc.GetSuffix();
                System.Collections.IList items = CableListDatagrid.SelectedItems;
                List<string> cableNumbers = new List<string>();
                foreach (var item in items)
                {
                    GalririoCable ac = (GalririoCable)item;
                    cableNumbers.Add(ac.CableNumber);
                }

                List<ElementId> cableids = GalririoCablesViewModel.GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, _view);

                List<ElementId> cablegroupsIds = GalririoCablesViewModel.GalririoCablesMethods.GetCablesGroupsIds(_uiapp.ActiveUIDocument.Document, _view);
                // Labels and groups already renumbered are not matched again, so a new number that
                // equals the old number of a later selected cable is not renumbered twice.
                List<ElementId> renumbered = new List<ElementId>();
                // Numbers are assigned in the order of SelectedItems. startNumber grows once per
                // selected cable even when no note or group matched, which leaves a gap in the
                // sequence.
                foreach (string s in cableNumbers)
                {
                    foreach (ElementId eid in cableids)
                    {
                        TextNote tn = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(eid);
                        // Several notes with the same old number all receive the same new number,
                        // because startNumber only advances after both inner loops.
                        if (s == tn.Text.Trim() && !renumbered.Contains(eid))
                        {
                            renumbered.Add(eid);
                            using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "RemarkGalririoCables"))
                            {
                                gtr.Start();
                                // The number is padded to at least two digits. With prefix "W",
                                // start 9 and suffix "A", the first cable becomes "W09A" and the
                                // next "W10A"; a number of 123 stays "123".
                                tn.Text = string.Format("{0}{1}{2}", prefix, startNumber.ToString("D2"), suffix);
                                GalririoCable ac = GroupClass.GetDataGalririoCable(tn);
                                // The stored CableNumber is set to the same string as the note
                                // text, so the grid and the note agree after the refresh.
                                ac.CableNumber = string.Format("{0}{1}{2}", prefix, startNumber.ToString("D2"), suffix);
                                GroupClass.StoreDataGalririoCable(tn, ac);
                                gtr.Commit();
                            }
                        }
                    }
                    foreach (ElementId eid2 in cablegroupsIds)
                    {
                        Group g = (Group)_uiapp.ActiveUIDocument.Document.GetElement(eid2);
                        string gs = GroupClass.GetDataGalririoAdvancedCabling(g);
                        if (s == gs && !renumbered.Contains(eid2))
                        {
                            renumbered.Add(eid2);
                            using (Transaction gtr = new Transaction(_uiapp.ActiveUIDocument.Document, "RemarkGalririoCables"))
                            {
                                gtr.Start();

                                // The group's number is overwritten under the advanced cabling
                                // key, which is the value GetDataGalririoAdvancedCabling reads
                                // back.
                                GroupClass.StoreData("GALRIRIO_AdvancedCabling", string.Format("{0}{1}{2}", prefix, startNumber.ToString("D2"), suffix), g);

                                gtr.Commit();
                            }
                        }
                    }
                    startNumber = startNumber + 1;
                }
                acvm.GalririoCablesUpdate(_uiapp.ActiveUIDocument.Document, _view);
            }

        }

        /// <summary>
        /// Selecting equipment rows first passes the selected items to GetAllPower. It then selects
        /// in Revit the device and rack-device groups of the active view whose stored sysname is
        /// among the selected ones.
        /// </summary>
        private void EquipmentDatagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Collections.IList items = EquipmentDatagrid.SelectedItems;
            GetAllPower(items);
            List<string> sysnames = new List<string>();
            foreach (var item in items)
            {
                GalririoItem avi = (GalririoItem)item;
                sysnames.Add(avi.Sysname);
            }

            List<ElementId> selectedGroupIds = new List<ElementId>();

            List<ElementId> deviceGroupIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
            deviceGroupIds.AddRange(RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView));
            foreach (ElementId eid in deviceGroupIds)
            {
                Group g = (Group)_uiapp.ActiveUIDocument.Document.GetElement(eid);
                // This read is unguarded, so an exception from a group without item data escapes
                // the handler.
                GalririoItem avi = GroupClass.GetDataGalririoItem(g);
                // Every group carrying a selected sysname is selected, so an item drawn several
                // times in the view is highlighted everywhere.
                if (sysnames.Contains(avi.Sysname))
                {
                    selectedGroupIds.Add(g.Id);
                }
            }

            _uiapp.ActiveUIDocument.Selection.SetElementIds(selectedGroupIds);
        }

        /// <summary>
        /// Selects in Revit the cable text notes in _view whose trimmed text equals a selected
        /// cable number. Cable groups are not added to the selection.
        /// </summary>
        private void CableListDatagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Collections.IList items = CableListDatagrid.SelectedItems;
            List<string> cablenames = new List<string>();
            foreach (var item in items)
            {
                GalririoCable ac = (GalririoCable)item;
                cablenames.Add(ac.CableNumber);
            }
            List<ElementId> eids = new List<ElementId>();

            List<ElementId> elems = GalririoCablesViewModel.GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, _view);
            foreach (var item in elems)
            {
                TextNote tn = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(item);
                if (cablenames.Contains(tn.Text.Trim()))
                {
                    eids.Add(tn.Id);
                }
            }

            // Replacing the selection with an empty list clears it when no note matched.
            _uiapp.ActiveUIDocument.Selection.SetElementIds(eids);
        }
    }
}
