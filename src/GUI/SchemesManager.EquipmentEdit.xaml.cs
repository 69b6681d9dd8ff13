/*
 * Handles committed edits in the equipment grid of the schemes window, and measures parts of
 * grouped schematic blocks. A new Sysname is checked against every item name in the chosen
 * drafting views. It is then carried into item groups, card and frame groups, device locations,
 * cable labels and cable data, the project attribute file and, if enabled, model objects, with
 * each change in its own Revit transaction. The view models are refreshed afterwards. Location and
 * IP edits pass the selected item and an edited copy to Reconfigure. The four measuring helpers
 * ungroup a group inside a transaction, read detail-line bounding boxes, then dispose the
 * transaction uncommitted so the ungrouping is rolled back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;

using TelneBex.Additional;
using static TelneBex.Additional.Connectors;
using TelneBex.Revit;
using TelneBex.Attributes.Static;

namespace TelneBex.GUI
{
    /// <summary>
    /// Логика взаимодействия для SchemesManager.xaml
    /// </summary>
    public partial class SchemesManager : Window
    {
        /// <summary>
        /// Runs when a grid cell leaves edit mode. The column is picked by its header text, and the
        /// new text is compared with _oldSysname, _oldLocation or _oldIP. Only a changed value does
        /// any work. Any exception thrown inside the try block ends the whole edit and is shown to
        /// the user in a message box.
        /// </summary>
        private void EquipmentDatagrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var editedTextBox = e.EditingElement as System.Windows.Controls.TextBox;
            var col = e.Column;
            // The selected row is read before the commit check, so the cast runs even for a
            // cancelled edit.
            GalririoItem oldItem = (GalririoItem)EquipmentDatagrid.SelectedItem;
            // An edit cancelled with Escape changes nothing.
            if (e.EditAction != DataGridEditAction.Commit)
            {
                return;
            }
            try
            {
                // Header names are matched exactly and case-sensitively, so only the columns
                // headed "Sysname", "Location" and "IP" react to an edit.
                if (col.Header.ToString().Equals("Sysname"))
                {
                    if (editedTextBox.Text != _oldSysname)
                    {
                        // This list limits which views are scanned for duplicates, regrouped and
                        // relabelled. With the active-view setting it holds at most one view, and
                        // it is empty when the active view is not a drafting view.
                        List<ViewDrafting> draftingViews = new List<ViewDrafting>();
                        /* Get all Active Drafting Views in open Document */
                        if (TelneBex.Properties.Settings.Default.UseOnlyActiveDraftingView)
                        {
                            ViewDrafting activeView = _uiapp.ActiveUIDocument.ActiveView as ViewDrafting;
                            if (activeView != null)
                            {
                                draftingViews.Add(activeView);
                            }
                        }
                        else
                        {
                            // Without that setting, every drafting view in the document is
                            // collected and processed.
                            draftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                        }

                        // The copy keeps the selected item's other fields, and only Sysname is
                        // replaced. oldItem keeps the old values, so later steps can look for
                        // groups that still carry them.
                        GalririoItem newItem = RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(oldItem);

                        newItem.Sysname = editedTextBox.Text;

                        // Names from all scanned views are pooled in upper case. The item being
                        // renamed is in the pool under its current name, so changing only the
                        // letter case of a name (cam1 to CAM1) is refused as a duplicate.
                        List<string> existingSysnames = new List<string>();

                        foreach (ViewDrafting view in draftingViews)
                        {
                            ObservableCollection<GalririoItem> items = RalvazoItemsViewModel.GalririoItemsMethods.GetGalririoItems(_uiapp.ActiveUIDocument.Document, view, null, false);
                            existingSysnames.AddRange(items.Select(x => x.Sysname.ToUpper()).ToList());
                        }

                        // On a duplicate, in any letter case, the cell text is reverted and the
                        // handler returns before anything in the document is changed.
                        if (existingSysnames.Contains(newItem.Sysname.ToUpper()))
                        {
                            System.Windows.MessageBox.Show(this, string.Format("{0} already exists", newItem.Sysname));
                            editedTextBox.Text = _oldSysname;
                            return;
                        }

                        /* Change Sysname in Galririo Items Datagrid for Active Drafting Views in the Active Revit Document */
                        if (oldItem.Type == "Device")
                        {
                            // The item's type decides which kind of group is collected in each
                            // view and which group type name ReconfigureGroups receives. A type
                            // other than these three skips this step.
                            foreach (ViewDrafting view in draftingViews)
                            {
                                newItem.Type = "Device";
                                List<ElementId> groupingElements = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, view);
                                ReconfigureGroups(groupingElements, "GALRIRIO_Device", oldItem, newItem);
                            }
                        }
                        else if (oldItem.Type == "Patch Panel")
                        {
                            foreach (ViewDrafting view in draftingViews)
                            {
                                newItem.Type = "Patch Panel";
                                List<ElementId> groupingElements = RalvazoItemsViewModel.GalririoItemsMethods.GetPatchPanels(_uiapp.ActiveUIDocument.Document, view);
                                ReconfigureGroups(groupingElements, "GALRIRIO_PatchPanel", oldItem, newItem);
                            }
                        }
                        else if (oldItem.Type == "Termination Panel")
                        {
                            foreach (ViewDrafting view in draftingViews)
                            {
                                newItem.Type = "Termination Panel";
                                List<ElementId> groupingElements = RalvazoItemsViewModel.GalririoItemsMethods.GetTerminationPanels(_uiapp.ActiveUIDocument.Document, view);
                                ReconfigureGroups(groupingElements, "GALRIRIO_TerminationPanel", oldItem, newItem);
                            }
                        }

                        // Devices in racks are taken from the active view only, whatever the view
                        // setting, and ReconfigureGroups is called once for them.
                        List<ElementId> devicesInRacks = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                        ReconfigureGroups(devicesInRacks, "GALRIRIO_DeviceInRack", oldItem, newItem);

                        // Card-in-chassis groups and frame groups are handled in the same two
                        // steps per group. First the stored data is changed and the member ids are
                        // collected, then those members are regrouped with the new data attached.
                        foreach (ViewDrafting view in draftingViews)
                        {
                            List<ElementId> cardsInChassis = RalvazoItemsViewModel.GalririoItemsMethods.GetCardsInChassis(_uiapp.ActiveUIDocument.Document, view);

                            foreach (ElementId gr in cardsInChassis)
                            {
                                List<ElementId> memberIds = new List<ElementId>();
                                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(gr);
                                GalririoItem ai = GroupClass.GetDataGalririoItem(group);

                                // A group is touched only when its stored item still carries the
                                // old sysname. Groups of other items are left as they are.
                                if (ai.Sysname == _oldSysname)
                                {
                                    // The data is read a second time inside the transaction. ai is
                                    // renamed in memory, and oldGroupItem keeps the name as stored
                                    // so that ChangeGroupSysname gets both the old and the new
                                    // item.
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
                                    {
                                        t.Start();
                                        GalririoItem oldGroupItem = GroupClass.GetDataGalririoItem(group);
                                        ai.Sysname = newItem.Sysname;
                                        // If the stored name does not equal oldItem.Sysname,
                                        // memberIds stays empty and the second transaction creates
                                        // no group.
                                        if (oldGroupItem.Sysname == oldItem.Sysname)
                                        {
                                            memberIds = GroupClass.ChangeGroupSysname(_uiapp.ActiveUIDocument.Document, group, oldGroupItem, ai).ToList();
                                        }
                                        t.Commit();
                                    }

                                    // The returned elements are put back into a group named
                                    // GALRIRIO_CardInChassis. The item data is stored on the new
                                    // group, because the old group no longer holds it.
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                    {
                                        t.Start();
                                        // An empty id list makes NewGroup skip, so this
                                        // transaction can commit without creating anything.
                                        if (memberIds.Count > 0)
                                        {
                                            var newGroup = _uiapp.ActiveUIDocument.Document.Create.NewGroup(memberIds);
                                            newGroup.GroupType.Name = "GALRIRIO_CardInChassis";
                                            GroupClass.StoreData(newGroup, ai);
                                        }
                                        t.Commit();
                                    }
                                }
                            }

                            List<ElementId> frames = RalvazoItemsViewModel.GalririoItemsMethods.GetFrames(_uiapp.ActiveUIDocument.Document, view);

                            // Frames in each view go through the same rename-and-regroup steps as
                            // the cards above.
                            foreach (ElementId gr in frames)
                            {
                                List<ElementId> memberIds = new List<ElementId>();
                                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(gr);
                                GalririoItem ai = GroupClass.GetDataGalririoItem(group);

                                if (ai.Sysname == _oldSysname)
                                {
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Change Galririo Item"))
                                    {
                                        t.Start();
                                        GalririoItem oldGroupItem = GroupClass.GetDataGalririoItem(group);
                                        ai.Sysname = newItem.Sysname;
                                        if (oldGroupItem.Sysname == oldItem.Sysname)
                                        {
                                            memberIds = GroupClass.ChangeGroupSysname(_uiapp.ActiveUIDocument.Document, group, oldGroupItem, ai).ToList();
                                        }
                                        t.Commit();
                                    }

                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                    {
                                        t.Start();
                                        // As with cards, no group is made when ChangeGroupSysname
                                        // was not called or returned no ids.
                                        if (memberIds.Count > 0)
                                        {
                                            var newGroup = _uiapp.ActiveUIDocument.Document.Create.NewGroup(memberIds);
                                            // Regrouped frames get the type name GALRIRIO_Chassis and
                                            // carry the updated item data.
                                            newGroup.GroupType.Name = "GALRIRIO_Chassis";
                                            GroupClass.StoreData(newGroup, ai);
                                        }
                                        t.Commit();
                                    }
                                }
                            }
                        }


                        // Device groups whose Location begins with the old sysname and ", " get
                        // that prefix renamed. For example, with old RACK1 and new RACK2, "RACK1,
                        // Room 2" becomes "RACK2, Room 2".
                        foreach (ViewDrafting view in draftingViews)
                        {
                            List<ElementId> groupingElements = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, view);

                            foreach (ElementId gr in groupingElements)
                            {
                                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(gr);
                                GalririoItem ai = GroupClass.GetDataGalririoItem(group);

                                if (ai.Location.StartsWith(_oldSysname + ", "))
                                {
                                    // Replace rewrites every occurrence of the old name followed
                                    // by a comma and space, not only the leading one. The group
                                    // keeps its members, and only its stored data is written.
                                    ai.Location = ai.Location.Replace(_oldSysname + ", ", newItem.Sysname + ", ");

                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                    {
                                        t.Start();
                                        GroupClass.StoreData(group, ai);
                                        t.Commit();
                                    }
                                }
                            }
                        }


                        // The item list is reloaded after all group changes and before the cables
                        // are processed. The project attributes update below uses this reloaded
                        // list.
                        aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);

                        // Cables are found in the active view only. Each id is cast to TextNote,
                        // so every id returned here is expected to be a text note.
                        var cableIds = GalririoCablesViewModel.GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                        foreach (ElementId gr in cableIds)
                        {

                            TextNote textNote = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(gr);

                            /* Cable Syscable */
                            try
                            {
                                // The label text is trimmed first, so leading spaces do not stop a
                                // match on the old sysname. A label reads "Sysname Description", so
                                // the sysname must be followed by a space or end the text: CAM1 does
                                // not match "CAM10 ...".
                                if((textNote.Text.Trim() + " ").StartsWith(oldItem.Sysname + " "))
                                {
                                    List<ElementId> memberIds = new List<ElementId>();
                                    // The label's parent group is found through the text note. Its
                                    // cabling data is read before the ungrouping, so it can be put
                                    // on the replacement group afterwards.
                                    ElementId groupId = textNote.GroupId;
                                    Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(groupId);

                                    string syscable = GroupClass.GetDataGalririoAdvancedCabling(group);

                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "ChangeText"))
                                    {
                                        t.Start();
                                        // Every text note among the ungrouped members has each
                                        // occurrence of the old sysname replaced. All members,
                                        // text or not, are kept so the whole set can be regrouped.
                                        ICollection<ElementId> elements = group.UngroupMembers();
                                        foreach (ElementId id in elements)
                                        {
                                            Element element = _uiapp.ActiveUIDocument.Document.GetElement(id);
                                            if ((element.GetType() == typeof(TextNote)))
                                            {
                                                TextNote text = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(element.Id);
                                                text.Text = text.Text.Replace(oldItem.Sysname, newItem.Sysname);
                                            }
                                            memberIds.Add(element.Id);
                                        }
                                        t.Commit();
                                    }

                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Create new groups"))
                                    {
                                        t.Start();

                                        if (memberIds.Count > 0)
                                        {
                                            // The label is regrouped as GALRIRIO_AdvancedCabling, and
                                            // the cabling data read earlier is stored on the new
                                            // group.
                                            var newGroup = GroupClass.MakeGroup(_uiapp.ActiveUIDocument.Document, "GALRIRIO_AdvancedCabling", memberIds);
                                           
                                            // If any step for this label throws, the empty catch
                                            // below skips the rest of that label's change, and the
                                            // loop goes on with the cable data step.
                                            GroupClass.StoreData("GALRIRIO_AdvancedCabling", syscable, newGroup);
                                        }
                                        t.Commit();
                                    }

                                }
                            }
                            catch 
                            {
                                
                            }

                            /* Galririo Cable */
                            try
                            {
                                // The cable data stored on the text note is updated on its own,
                                // whether or not the label text matched above. Both connection
                                // ends are checked independently, so a cable between two ends of
                                // the same item gets both renamed.
                                GalririoCable cable = GroupClass.GetDataGalririoCable(textNote);


                                if (cable.SysnameIn == _oldSysname)
                                {
                                    cable.SysnameIn = newItem.Sysname;
                                }

                                if (cable.SysnameOut == _oldSysname)
                                {
                                    cable.SysnameOut = newItem.Sysname;
                                }

                                // Locations get the same prefix rewrite as device groups. For
                                // example, "RACK1, U12" with new RACK2 becomes "RACK2, U12".
                                if (cable.LocationIn.StartsWith(_oldSysname + ", "))
                                {
                                    cable.LocationIn = cable.LocationIn.Replace(_oldSysname + ", ", newItem.Sysname + ", ");
                                }

                                if (cable.LocationOut.StartsWith(_oldSysname + ", "))
                                {
                                    cable.LocationOut = cable.LocationOut.Replace(_oldSysname + ", ", newItem.Sysname + ", ");
                                }

                                // The cable data is written back even when none of the four fields
                                // changed. A failure while reading or storing is swallowed, and
                                // that cable keeps its old data.
                                using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "ChangeData"))
                                {
                                    t.Start();

                                    GroupClass.StoreDataGalririoCable(textNote, cable);

                                    t.Commit();
                                }
                            }
                            catch(Exception _e)
                            {
                                
                            }

                        }

                        /* Change project attribute Sysname */
                        try
                        {
                            // The project attribute file is only changed when a file path is
                            // returned for the open document. Errors here are ignored so the
                            // remaining refresh steps still run.
                            string path = ProjectAttributesMethods.GetActiveFilePath(_uiapp);
                            if (path != "")
                                ProjectAttributesMethods.ChangeProjectAttributeSysname(oldItem.Sysname, newItem.Sysname, path);
                        }
                        catch(Exception _e)
                        {

                        }



                        // The cable list is refreshed after all label and cable-data changes are
                        // committed. The project attributes are then rebuilt from the item list
                        // reloaded earlier.
                        acvm.GalririoCablesUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                        pavm.ProjectAttributeVMUpdate(aivm.GalririoItems.ToList());

                        try
                        {
                            // Model objects that refer to the old sysname are renamed only when
                            // this setting is on. Any failure is ignored, because the schematic
                            // changes are already committed.
                            if (TelneBex.Properties.Settings.Default.RenameObjectsRelatedToModel)
                            {
                                GalririoModelObjectClass.UpdateModelObjectSysname(_uiapp.ActiveUIDocument.Document, _oldSysname, newItem.Sysname);
                            }
                        }
                        catch { }
                    }
                }

                if (col.Header.ToString().Equals("Location"))
                {
                    if (editedTextBox.Text != _oldLocation)
                    {
                        // Location and IP edits build an edited copy the same way as a rename, but
                        // skip the duplicate check. All further handling is left to Reconfigure.
                        GalririoItem newItem = RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(oldItem);

                        newItem.Location = editedTextBox.Text;

                        Reconfigure(oldItem, newItem);
                    }

                }

                if (col.Header.ToString().Equals("IP"))
                {
                    if (editedTextBox.Text != _oldIP)
                    {
                        GalririoItem newItem = RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(oldItem);

                        newItem.IP = editedTextBox.Text;

                        Reconfigure(oldItem, newItem);
                    }
                }
            }
            catch (Exception exception)
            {
                // The grid keeps the edited text even when an exception stopped the document
                // changes part-way. Transactions committed before the exception stay in the
                // document.
                System.Windows.MessageBox.Show(this, exception.Message);
            }
        }

        /// <summary>
        /// Returns, in millimetres, the X extent of the first detail line in the group at least 32
        /// mm wide, where 32 is passed through MmToFoot. It returns 0 when no such line exists. The
        /// ungrouping happens only so members can be read, and disposing the transaction without
        /// committing rolls it back, so the group survives.
        /// </summary>
        private double GetDeviceWidth(Group gr)
        {
            double result = 0;
            using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Ungroup Groups"))
            {
                t.Start();
                ICollection<ElementId> members = gr.UngroupMembers();
                foreach (ElementId id in members)
                {
                    try
                    {
                        Element e = _uiapp.ActiveUIDocument.Document.GetElement(id);
                        DetailLine line;
                        // Members that fail to load or measure are skipped by the empty catch.
                        // Elements that are not detail lines are ignored.
                        if (e != null && ((line = e as DetailLine) != null))
                        {
                            double lineLen = MmToFoot(32);
                            BoundingBoxXYZ bbox = line.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                            // Both sides are rounded to five decimals so that a line of exactly
                            // the threshold width still passes despite floating-point error.
                            if (Math.Round(Math.Abs(bbox.Max.X - bbox.Min.X), 5) >= Math.Round(lineLen, 5))
                            {
                                // The bounding box is in feet, so it is scaled by _footToMm and
                                // rounded to a whole number of millimetres. The first qualifying
                                // member wins, in the order UngroupMembers returns them.
                                result = Math.Round(Math.Abs(bbox.Max.X - bbox.Min.X) * _footToMm);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                // Disposing a started, uncommitted transaction rolls it back, so the ungrouping is
                // undone before the value is returned.
                t.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Works like GetDeviceWidth, with a threshold of 8 instead of 32 passed through MmToFoot.
        /// Narrower panel lines are therefore counted, and the first one found sets the width.
        /// </summary>
        private double GetPanelWidth(Group gr)
        {
            double result = 0;
            using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Ungroup Groups"))
            {
                t.Start();
                ICollection<ElementId> members = gr.UngroupMembers();
                foreach (ElementId id in members)
                {
                    try
                    {
                        Element e = _uiapp.ActiveUIDocument.Document.GetElement(id);
                        DetailLine line;
                        if (e != null && ((line = e as DetailLine) != null))
                        {
                            double lineLen = MmToFoot(8);
                            BoundingBoxXYZ bbox = line.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                            if (Math.Round(Math.Abs(bbox.Max.X - bbox.Min.X), 5) >= Math.Round(lineLen, 5))
                            {
                                result = Math.Round(Math.Abs(bbox.Max.X - bbox.Min.X) * _footToMm);
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                t.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Collects the lower-left bounding-box corner of each detail line at least 32 mm wide,
        /// then rolls the ungrouping back. It returns the corner with the greatest Y, which is the
        /// highest such line in the block.
        /// </summary>
        private GalririoPoint GetTopLine(Group gr)
        {
            List<GalririoPoint> res = new List<GalririoPoint>();
            using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Ungroup Groups"))
            {
                t.Start();
                ICollection<ElementId> members = gr.UngroupMembers();
                foreach (ElementId id in members)
                {
                    try
                    {
                        Element e = _uiapp.ActiveUIDocument.Document.GetElement(id);
                        DetailLine line;
                        if (e != null && ((line = e as DetailLine) != null))
                        {
                            double lineLen = MmToFoot(32);
                            BoundingBoxXYZ bbox = line.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                            if (Math.Round(Math.Abs(bbox.Max.X - bbox.Min.X), 5) >= Math.Round(lineLen, 5))
                            {
                                // Every qualifying line is kept here, unlike the width helpers,
                                // which stop at the first one.
                                res.Add(new GalririoPoint(bbox.Min.X, bbox.Min.Y));
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                t.Dispose();
            }

            // ElementAt(0) throws when no line met the threshold, so the group must contain at
            // least one such line.
            return res.OrderByDescending(x => x.Point.Y).ElementAt(0);
        }

        /// <summary>
        /// Measures the gap between the two highest detail lines that are at least 32 mm wide, in
        /// whole millimetres, then rolls the ungrouping back. At least two qualifying lines are
        /// needed, or ElementAt(1) throws.
        /// </summary>
        private double GetBlockHeight(Group gr)
        {
            List<GalririoPoint> res = new List<GalririoPoint>();

            double topY, secondY;
            using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "Ungroup Groups"))
            {
                t.Start();
                ICollection<ElementId> members = gr.UngroupMembers();
                foreach (ElementId id in members)
                {
                    try
                    {
                        Element e = _uiapp.ActiveUIDocument.Document.GetElement(id);
                        DetailLine line;
                        if (e != null && ((line = e as DetailLine) != null))
                        {
                            double lineLen = MmToFoot(32);
                            BoundingBoxXYZ bbox = line.get_BoundingBox(_uiapp.ActiveUIDocument.ActiveView);
                            if (Math.Round(Math.Abs(bbox.Max.X - bbox.Min.X), 5) >= Math.Round(lineLen, 5))
                            {
                                res.Add(new GalririoPoint(bbox.Min.X, bbox.Min.Y));
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
                t.Dispose();
            }

            // Both Y values come from the same descending sort. Two lines at the same height give
            // a height of 0.
            topY = res.OrderByDescending(x => x.Point.Y).ElementAt(0).Point.Y;
            secondY = res.OrderByDescending(x => x.Point.Y).ElementAt(1).Point.Y;

            // For example, with lines at Y 1.0 ft and 0.8 ft, fitH is 0.2 ft. That is multiplied
            // by _footToMm, and Abs with Round turn it into a positive whole number of
            // millimetres.
            double fitH = topY - secondY;

            double mmH = fitH * _footToMm;

            return Math.Round(Math.Abs(mmH));
        }
    }
}
