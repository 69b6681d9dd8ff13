/*
 * Handles the buttons and text boxes of the main window. It copies picked groups, detail lines and
 * text notes to a new place, wrapping system names and cable labels in a prefix and suffix. It
 * also draws and fills device frames, saves layout settings, and compares the shown version with
 * one read from a server. Most handlers hide the window before Revit interaction and reopen it
 * modally with ShowDialog afterwards. The prefix/suffix copy gathers a toggled set of elements and
 * highlights their lines and notes through the shared Selection helper. It then copies the set in
 * one transaction and rewrites the stored data on each copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using static TelneBex.Additional.GalririoCablesViewModel;
using TelneBex.Customization;
using TelneBex.GUI;
using TelneBex.Options;
using TelneBex.Properties;
using TelneBex.Revit;
using TelneBex.SHARED;
using TelneBex.SQLite;
using Autodesk.Revit.UI;
using Label = System.Windows.Controls.Label;
using CheckBox = System.Windows.Controls.CheckBox;
using Color = Autodesk.Revit.DB.Color;
using Group = Autodesk.Revit.DB.Group;
using MessageBox = System.Windows.Forms.MessageBox;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using TextBox = System.Windows.Controls.TextBox;

namespace TelneBex
{
    /// <summary>
    /// Displays the main GALRIRIO window inside Revit.
    /// </summary>
    public partial class AADB
    {
        /// <summary>
        /// Collects the detail lines and text notes in refs, plus those that are direct members of
        /// any group in refs, in the order met. Nested groups are not opened. An element listed
        /// directly and also inside a listed group appears twice. Empty input gives an empty list.
        /// Members are looked up in the active document.
        /// </summary>
        List<Element> GetDetailLinesAndText(List<Element> refs)
        {
            List<Element> newRefs = new List<Element>();
            foreach (Element element in refs)
            {
                if (element is DetailLine || element is TextNote) newRefs.Add(element);
                if (element is Group group)
                {
                    foreach (var id in group.GetMemberIds())
                    {
                        var member = _uiapp.ActiveUIDocument.Document.GetElement(id);
                        if (member is DetailLine || member is TextNote) newRefs.Add(member);
                    }
                }
            }

            return newRefs;
        }

        /// <summary>
        /// Adds prefix and suffix to each system name
        /// </summary>
        private void ChangeAllSysnamesBTN_Click(object sender, RoutedEventArgs e)
        {
            // Hidden so the user can pick in the Revit view; the ShowDialog at the end brings the
            // window back whether or not anything was copied.
            Hide();

            var prefixSuffixWindow = new PrefixSuffix();
            // Only a true dialog result runs the copy; false or null goes straight to ShowDialog.
            if (prefixSuffixWindow.ShowDialog() == true)
            {
                var prefix = prefixSuffixWindow.GetPrefix();
                var suffix = prefixSuffixWindow.GetSuffix();
                var refs = new List<Element>();

                // The highlight colour marks the lines and notes currently in the set, and black
                // is used to reset them.
                var highlightColor = new Color(30, 144, 255);
                var plainColor = new Color(0, 0, 0);
                // Picking repeats until the user cancels; any other exception is reported and
                // ends the picking too.
                while (true)
                {
                    try
                    {
                        var elements = _uiapp.ActiveUIDocument.Selection
                            .PickElementsByRectangle(new SelectionFilterGroupsAndDetailLines(), "Choose elements")
                            .ToList();
                        // Before this pick is applied, the previous set is reset to black, so
                        // elements toggled out of the set lose their highlight.
                        var refs2 = GetDetailLinesAndText(refs);
                        Selection(refs2.Select(x => x.Id).ToList(), _uiapp, plainColor);
                        foreach (var element in elements)
                        {
                            // Picking an element already in the set removes it, so picks act as
                            // toggles. For example, with refs A,B, a pick of B,C removes B and
                            // adds C, giving A,C.
                            if (refs.Select(x => x.Id).Contains(element.Id))
                            {
                                refs.RemoveAll(x => x.Id == element.Id);
                                continue;
                            }

                            refs.Add(element);
                        }

                        refs2 = GetDetailLinesAndText(refs);
                        Selection(refs2.Select(x => x.Id).ToList(), _uiapp, highlightColor);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // Escape ends picking and clears all highlighting before the copy stage.
                        var refs3 = GetDetailLinesAndText(refs);
                        Selection(refs3.Select(x => x.Id).ToList(), _uiapp, plainColor);
                        break;
                    }
                    catch (Exception err)
                    {
                        // Any other error also ends picking, but the elements gathered so far
                        // still go on to the copy stage.
                        TaskDialog.Show("Information", err.Message);
                        break;
                    }
                }

                try
                {
                    // An empty set skips point picking and copying, though the finally block still
                    // runs.
                    if (refs.Count > 0)
                    {
                        // The cables are read from the active view before copying, so the
                        // AdvancedCabling branch matches copies against the cables as they were.
                        var galririoCables = GalririoCablesMethods.GetGalririoCables(
                            _uiapp.ActiveUIDocument.Document,
                            _uiapp.ActiveUIDocument.ActiveView);

                        // The offset between the two points is applied to every copy. For example,
                        // a reference at (0,0,0) and an insertion at (10,5,0) shift each copy 10
                        // along X and 5 along Y. Cancelling either pick lands in the empty catch,
                        // and nothing is copied.
                        var refPoint = _uiapp.ActiveUIDocument.Selection.PickPoint("Choose a reference point");
                        var insertPoint = _uiapp.ActiveUIDocument.Selection.PickPoint("Choose a point for insertion");


                        // Keeps the first element for each id, so each id reaches CopyElements
                        // once.
                        refs = refs.GroupBy(x => x.Id)
                            .Select(g => g.First())
                            .ToList();

                        ICollection<ElementId> newIds = new List<ElementId>();
                        // All copies are made in one transaction; the text-note edits below each
                        // open their own.
                        using (var t = new Transaction(_uiapp.ActiveUIDocument.Document, "CopyElementsWithPrefixSuffix"))
                        {
                            t.Start();

                            var translation = insertPoint - refPoint;
                            var transform = Transform.CreateTranslation(translation);

                            // The loop below edits only the elements whose ids this returns, so
                            // the originals keep their names and data.
                            newIds = ElementTransformUtils.CopyElements(
                                _uiapp.ActiveUIDocument.ActiveView,
                                refs.Select(x => x.Id).ToList(),
                                _uiapp.ActiveUIDocument.ActiveView,
                                transform,
                                new CopyPasteOptions());

                            t.Commit();
                        }

                        foreach (var id in newIds)
                        {
                            var newElem = _uiapp.ActiveUIDocument.Document.GetElement(id);

                            if (newElem is Group newGroup)
                            {
                                // The exact name GALRIRIO_AdvancedCabling also contains
                                // "GALRIRIO", so it is ruled out here and handled in the branch
                                // below.
                                if (newGroup.Name.Contains("GALRIRIO") &&
                                    newGroup.Name != "GALRIRIO_AdvancedCabling")
                                {
                                    // A group with no item data is left as copied.
                                    var galririoItem = GroupClass.GetDataGalririoItem(newGroup);
                                    if (galririoItem != null)
                                    {
                                        // Read again before the name is changed, and passed with
                                        // the changed item to ReconfigureGroup.
                                        var originalItem = GroupClass.GetDataGalririoItem(newGroup);
                                        // For example, prefix "A-", sysname "SW1" and suffix "-2"
                                        // give "A-SW1-2".
                                        galririoItem.Sysname = prefix + galririoItem.Sysname + suffix;

                                        var familyName = string.Empty;

                                        // The checks run in order, so later matches win: a type
                                        // containing both "Termination" and "Patch" ends as
                                        // GALRIRIO_PatchPanel. A group named GALRIRIO_DeviceInRack
                                        // gets that family whatever its type. A type matching none
                                        // of these leaves familyName empty, and the group is not
                                        // reconfigured.
                                        if (galririoItem.Type == "Device" &&
                                            newGroup.Name != "GALRIRIO_DeviceInRack")
                                            familyName = "GALRIRIO_Device";
                                        if (galririoItem.Type.Contains("Termination") &&
                                            newGroup.Name != "GALRIRIO_DeviceInRack")
                                            familyName = "GALRIRIO_TerminationPanel";
                                        if (galririoItem.Type.Contains("Patch") &&
                                            newGroup.Name != "GALRIRIO_DeviceInRack")
                                            familyName = "GALRIRIO_PatchPanel";
                                        if (galririoItem.Type == "Rack" &&
                                            newGroup.Name != "GALRIRIO_DeviceInRack") familyName = "GALRIRIO_Rack";
                                        if (newGroup.Name == "GALRIRIO_DeviceInRack")
                                            familyName = "GALRIRIO_DeviceInRack";

                                        if (!string.IsNullOrEmpty(familyName))
                                            ReconfigureGroup(newGroup.Id, familyName, originalItem, galririoItem);
                                    }
                                }
                                else if (newGroup.Name == "GALRIRIO_AdvancedCabling")
                                {
                                    // With this setting off, copied cable-label groups keep their
                                    // text.
                                    if (Properties.Settings.Default.CopyCableLabelsAndFeathers)
                                    {
                                        // The cable number stored on the copied group is matched
                                        // against the cables read before copying.
                                        var cableNumber = GroupClass.GetDataGalririoAdvancedCabling(newGroup);

                                        // When no cable in the view has this number, cable is null
                                        // and that null goes to ChangeText.
                                        var cable = galririoCables.Where(x => x.CableNumber == cableNumber).FirstOrDefault();

                                        TextReplacement.ChangeText(newGroup, _uiapp, prefix, suffix, cable);
                                    }
                                }
                            }
                            else if (newElem is TextNote newTextNote)
                            {
                                // The same setting governs text notes; with it off, copied notes
                                // keep their text and data.
                                if (Properties.Settings.Default.CopyCableLabelsAndFeathers)
                                {
                                    // A note without cable data is left as copied.
                                    var galririoCable = GroupClass.GetDataGalririoCable(newTextNote);
                                    if (galririoCable != null)
                                    {
                                        // The cable number and both end sysnames all take the same
                                        // prefix and suffix.
                                        galririoCable.CableNumber = prefix + galririoCable.CableNumber + suffix;
                                        galririoCable.SysnameOut = prefix + galririoCable.SysnameOut + suffix;
                                        galririoCable.SysnameIn = prefix + galririoCable.SysnameIn + suffix;

                                        using (var t = new Transaction(_uiapp.ActiveUIDocument.Document, "CopyElementsWithPrefixSuffix"))
                                        {
                                            t.Start();

                                            var originalTextLength = newTextNote.Text.Length;

                                            newTextNote.Text = prefix + newTextNote.Text + suffix;

                                            // The width grows with the text length, times 1.5. For
                                            // example, "SW1" (3 characters) becoming "A-SW1-2" (7
                                            // characters) turns a width of 0.1 into 1.5 × 0.1 × 7
                                            // / 3 = 0.35.
                                            var newTextLength = newTextNote.Text.Length;

                                            // An empty note text makes the original length zero
                                            // and the division gives an infinite width; the outer
                                            // catch then reports what Revit throws.
                                            newTextNote.Width = 1.5 * newTextNote.Width * newTextLength / originalTextLength;

                                            // The changed cable data is stored back on the note
                                            // inside the same transaction as the text change.
                                            GroupClass.StoreDataGalririoCable(newTextNote, galririoCable);

                                            t.Commit();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                }
                catch (Exception err)
                {
                    TaskDialog.Show("Information", err.Message);
                }
                finally
                {
                    // Whatever happened, the lines and notes in the deduplicated set are reset to
                    // black and the set is emptied.
                    var newRefs = GetDetailLinesAndText(refs);
                    Selection(newRefs.Select(x => x.Id).ToList(), _uiapp, plainColor);
                    refs.Clear();
                }
            }

            ShowDialog();
        }

        private void BlockWidthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Values below 32 are raised to 32, so typing "20" stores 32 while the box still shows
            // 20. The value goes to both the shared settings and the user settings, which are
            // saved on every text change.
            var blockWidth = BlockWidthTextBox.Text.GetDouble(32);
            if (blockWidth < 32) blockWidth = 32;
            SHARED.Settings.BlockWidth = blockWidth;
            Properties.Settings.Default.BlockWidth = blockWidth;
            Properties.Settings.Default.Save();
        }

        private void SpaceHeightTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Values below 4 are raised to 4. Only the user settings are written here.
            var currentHeight = SpaceHeightTextBox.Text.GetDouble(4);
            if (currentHeight < 4) currentHeight = 4;
            Properties.Settings.Default.SpaceHeight = currentHeight;
            Properties.Settings.Default.Save();
        }

        private void AddFirstLastSpaceCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is saved as soon as it is clicked.
            Properties.Settings.Default.AddFirstLastSpace = AddFirstLastSpaceCheckBox.IsChecked.Value;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Draws a frame for the selected device
        /// </summary>
        private void BTN_MakeFrame_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden while the device is picked and reopens after the frame is drawn
            // or an error is shown.
            Hide();
            try
            {
                var reference = _uiapp.ActiveUIDocument.Selection.PickObject(
                    Autodesk.Revit.UI.Selection.ObjectType.Element, "Select the device to insert");
                // The cast throws if the picked element is not a group. The general catch below
                // reports that with a wrong-type hint.
                var group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                var galririoItem = GroupClass.GetDataGalririoItem(group);
                var hardOptionsData = RevitOptionsClass.GetHardOptionsData(group);
                var softOptionsData = RevitOptionsClass.GetSoftOptionsData(group);
                // The device row is read from the database by manufacturer and model. The group's
                // hard options then extend its inputs and outputs.
                _dv = SQLiteMethods.GetDeviceInfo(galririoItem.Manufacturer,
                    "Full_Table", galririoItem.Manufacturer, galririoItem.Model);
                foreach (string optionName in hardOptionsData.Value)
                {
                    var hardOption = SQLiteMethods.GetHardOption(_dv.Manufacturer, optionName);

                    // An option value of "No" adds nothing. Any other value is appended after a
                    // backslash, so INs "A" with option INs "B" becomes "A\B".
                    if (hardOption.INs != "No") _dv.INs += @"\" + hardOption.INs;
                    if (hardOption.OUTs != "No") _dv.OUTs += @"\" + hardOption.OUTs;
                }

                // Location, sysname and IP come from the placed group rather than the database
                // row.
                _dv.Location = galririoItem.Location;
                _dv.Sysname = galririoItem.Sysname;
                _dv.IP = galririoItem.IP;

                // The combo boxes hold the numbers 1–8 and 1–32 filled by SetFrameRowsSlots, so
                // these parses read one of those values.
                var slots = Convert.ToInt32(CB_Slots.Text);
                var rows = Convert.ToInt32(CB_Rows.Text);
                // A checked RB_Slot_VA gives "V"; an unchecked or indeterminate one gives "H".
                var orientation = "";
                if (RB_Slot_VA.IsChecked == true)
                    orientation = "V";
                else
                    orientation = "H";
                var drawFrame = new DrawFrame(slots, rows, orientation, _dv, _uiapp, galririoItem);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // ignored
            }
            catch (Exception exception)
            {
                // Any failure during picking, lookup or drawing is reported with a hint that the
                // picked element may be of the wrong type.
                TaskDialog.Show("Information", exception.Message + "\nPossibly you have chosen the entity with the wrong type");
            }
            ShowDialog();
        }

        /// <summary>
        /// Fills empty slots
        /// </summary>
        private void BTN_FillFrame_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            // FF runs modally with the application while the main window stays hidden.
            var ff = new FF(_uiapp);
            ff.ShowDialog();

            ShowDialog();
        }

        private void GetChassisInfoTableBTN_Handle(object sender, RoutedEventArgs e)
        {
            Hide();

            // The chassis info window runs modally in the same way, and the main window reappears
            // when it closes.
            var gci = new GetChassisInfo(_uiapp);
            gci.ShowDialog();

            ShowDialog();
        }

        private void BTN_HUH_Slots_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            ShowDialog();
        }

        private void BTN_Change_Text_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            ShowDialog();
        }

        /// <summary>
        /// Fills the row choices with 1–8 and the slot choices with 1–32, selecting 1 in each, so
        /// the frame button parses "1" by default.
        /// </summary>
        private void SetFrameRowsSlots()
        {
            int RowsCount = 8;
            int SlotsCount = 32;

            for (int i = 1; i <= RowsCount; i++)
            {
                CB_Rows.Items.Add(i.ToString());
            }

            for (int i = 1; i <= SlotsCount; i++)
            {
                CB_Slots.Items.Add(i.ToString());
            }

            CB_Rows.SelectedIndex = 0;
            CB_Slots.SelectedIndex = 0;
        }
        private void UpdateBTN_Click(object sender, RoutedEventArgs e)
        {
            // Get the current version from the label and trim any extra spaces/newlines.
            string currentVer = VersionLabel.Content.ToString().Trim();

            // URL of the version text file on the server.
            string url = "https://updates.example/files/version.txt";

            try
            {
                // DownloadText blocks until the response arrives, so the window waits during the
                // check.
                string serverVer = DownloadText(url);
                // Trim the downloaded version string as well.
                serverVer = serverVer.Trim();
                // After trimming, the versions must match exactly, character for character. Any
                // difference, higher or lower, opens the update form; "1.2.0" and "1.2" count as
                // different.
                if (string.Equals(currentVer, serverVer, StringComparison.Ordinal))
                {
                    MessageBox.Show("You are running the most up-to-date version of the software.",
                        "Version Check", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    // Show the update form if the versions don't match.
                    UpdateForm updateForm = new UpdateForm(serverVer);
                    updateForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Network failures and non-success responses surface here as the exception
                // message.
                System.Windows.Forms.MessageBox.Show("Error while checking version:\n" + ex.Message,
                    "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Runs the async GET on a thread-pool thread and blocks the caller on its result. A new
        /// HttpClient is created and disposed for each call. GetAwaiter().GetResult() rethrows the
        /// original exception rather than an AggregateException.
        /// </summary>
        private static string DownloadText(string url)
        {
            return System.Threading.Tasks.Task.Run(async () =>
            {
                using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
                {
                    return await client.GetStringAsync(url);
                }
            }).GetAwaiter().GetResult();
        }
    }
}
