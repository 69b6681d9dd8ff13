/*
 * Lets the user pick an existing chassis frame and a row and slot in it, then places a card there.
 * The frame list is built from chassis groups found in the active drafting view or in all drafting
 * views, depending on a setting; each distinct Sysname is listed once. Selecting a frame parses
 * its description to fill the row and slot combo boxes. Add hides the window, creates
 * DrawCardInChassis for the chosen frame, row and slot, and then shows the window again as a
 * dialog.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using static TelneBex.Additional.RalvazoItemsViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Group = Autodesk.Revit.DB.Group;

namespace TelneBex
{
    public partial class FF : Window
    {
        private readonly UIApplication _uiapp;
        List<string> fff = new List<string>();
        /// <summary>
        /// Holds one item per distinct Sysname, filled by GetFramesList and searched by name in
        /// Add_Click and the selection handler.
        /// </summary>
        List<GalririoItem> chassis = new List<GalririoItem>();

        public FF(UIApplication uiapp)
        {
            InitializeComponent();
            _uiapp = uiapp;
            ListOfFrames_Listbox.ItemsSource = GetFramesList();
        }

        private List<string> GetFramesList()
        {
            var list_of_drafting_view = new List<ViewDrafting>();
            var frameNames = new List<string>();
            var groups = new List<ElementId>();
            // Cleared so that a repeated call does not keep items from an earlier scan.
            chassis.Clear();
            if (Properties.Settings.Default.UseOnlyActiveDraftingView)
            {
                if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting view) list_of_drafting_view.Add(view);
            }
            else
            {
                list_of_drafting_view = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
            }

            foreach (var viewDrafting in list_of_drafting_view)
            {
                var gs = GalririoItemsMethods.GetFrames(_uiapp.ActiveUIDocument.Document, viewDrafting);
                groups.AddRange(gs);
            }

            foreach (var e in groups)
            {
                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(e);
                GalririoItem avi = Revit.GroupClass.GetDataGalririoItem(group);

                if (avi.Type.Equals("Chassis"))
                {
                    // The first chassis seen with a given Sysname is kept; later ones with the
                    // same name are skipped.
                    if (!frameNames.Contains(avi.Sysname))
                    {
                        frameNames.Add(avi.Sysname);
                        chassis.Add(avi);
                    }
                }
            }

            // The names are returned sorted while chassis keeps discovery order; lookups go by
            // name, so the two orders need not agree.
            return frameNames.OrderBy(x => x).ToList();
        }
        /// <summary>
        /// With nothing selected, SelectedItem is null and this throws NullReferenceException.
        /// </summary>
        public string getSelectedFrame()
        {
            return ListOfFrames_Listbox.SelectedItem.ToString();
        }
        public string getFrameModel()
        {
            string s = ListOfFrames_Listbox.SelectedItem.ToString();
            return "";
        }
        public int getSelectedFrameSlots()
        {
            string s = ListOfFrames_Listbox.SelectedItem.ToString();
            return 0;
        }
        public int getSelectedFrameRows()
        {
            string s = ListOfFrames_Listbox.SelectedItem.ToString();
            return 0;
        }
        public string getSelectedFrameSA()
        {
            string s = ListOfFrames_Listbox.SelectedItem.ToString();
            return "";
        }
        public int getSelectedSlot()
        {
            // The combo text must parse as an integer; empty text throws FormatException.
            return Convert.ToInt32(CB_Slot.Text);
        }
        public int getSelectedRow()
        {
            return Convert.ToInt32(CB_Row.Text);
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {         
            var selected_frame = ListOfFrames_Listbox.SelectedItem.ToString();

            var frame = chassis.FirstOrDefault(x => x.Sysname == selected_frame);
            if (frame != null)
            {
                // The combo items are the strings "1" to "n", so Convert parses them; a null
                // selection converts to 0.
                Int16 row = Convert.ToInt16(CB_Row.SelectedItem);
                Int16 slot = Convert.ToInt16(CB_Slot.SelectedItem);
                // The window stays hidden while DrawCardInChassis runs and is shown again modally
                // once it returns.
                Hide();
                var drawCard = new DrawCardInChassis(frame, _uiapp, row, slot);
                ShowDialog();
            }
        }


        private void ListOfFrames_Listbox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            CB_Row.Items.Clear();
            CB_Slot.Items.Clear();
            // Add stays off until a frame with a readable description fills the boxes.
            Add.IsEnabled = false;

            // This method also runs when the selection is cleared; with no selected item no frame
            // matches and the boxes stay empty.
            var selected_frame = ListOfFrames_Listbox.SelectedItem?.ToString();

            // These defaults are kept only when the description does not match, and then they are
            // not read.
            int rows = 1;
            int slots = 1;

            var frame = chassis.FirstOrDefault(x => x.Sysname == selected_frame);
            if (frame != null)
            {

                // The description must read "rows x slots", optionally followed by "|H" or "|V",
                // e.g. "2x8|H" gives 2 rows and 8 slots. If it does not match, both combo boxes
                // stay empty and Add stays off.
                Match match = Regex.Match(frame.Description, @"^(?<rows>\d+)x(?<slots>\d+)(?:\|(?<direction>[HV]))?$");

                if (match.Success)
                {
                    // For example, "3x12" gives rows 3 and slots 12, filling CB_Row with "1" to
                    // "3" and CB_Slot with "1" to "12"; the optional direction letter is not read
                    // here.
                    rows = int.Parse(match.Groups["rows"].Value);
                    slots = int.Parse(match.Groups["slots"].Value);


                    for (int i = 1; i <= rows; i++)
                    {
                        CB_Row.Items.Add(Convert.ToString(i));
                    }

                    for (int j = 1; j <= slots; j++)
                    {
                        CB_Slot.Items.Add(Convert.ToString(j));
                    }

                    CB_Row.SelectedIndex = 0;
                    CB_Slot.SelectedIndex = 0;

                    // Selecting index 0 makes both texts "1", so this check enables Add once both
                    // boxes hold items.
                    if ((Convert.ToInt16(CB_Row.Text) > 0) && (Convert.ToInt16(CB_Slot.Text) > 0))
                    { Add.IsEnabled = true; }
                }
            }
        }
    }

}
