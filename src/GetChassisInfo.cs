/*
 * Lets the user pick a chassis frame and draws a table of the device cards placed in it. The frame
 * list is built from chassis groups found in the active drafting view or in all drafting views,
 * depending on a setting, and those views are remembered. Add gathers the card groups from the
 * same views and keeps devices whose location names the frame in exactly three comma-separated
 * parts. It orders them by the number in the second part, highest first, and passes them to
 * Table.DrawTable. The window is hidden during this work and reopened as a dialog afterwards.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using static TelneBex.Additional.RalvazoItemsViewModel;
using TelneBex.Revit;
using TelneBex.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Group = Autodesk.Revit.DB.Group;

namespace TelneBex
{
    public partial class GetChassisInfo : Window
    {
        private readonly UIApplication _uiapp;
        List<string> fff = new List<string>();
        List<GalririoItem> chassis = new List<GalririoItem>();
        /// <summary>
        /// Written by GetFramesList and read by Add_Click, so cards are searched in the same views
        /// the frames came from.
        /// </summary>
        List<ViewDrafting> _draftingViews = new List<ViewDrafting>();

        public GetChassisInfo(UIApplication uiapp)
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
            // The cards are later read from these same views.
            _draftingViews = list_of_drafting_view;

            foreach (var viewDrafting in list_of_drafting_view)
            {
                var gs = GalririoItemsMethods.GetFrames(_uiapp.ActiveUIDocument.Document, viewDrafting);
                groups.AddRange(gs);
            }

            foreach (var e in groups)
            {
                Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(e);
                GalririoItem avi = GroupClass.GetDataGalririoItem(group);

                // Only the first chassis seen for each Sysname is listed and kept.
                if (avi.Type.Equals("Chassis"))
                {
                    if (!frameNames.Contains(avi.Sysname))
                    {
                        frameNames.Add(avi.Sysname);
                        chassis.Add(avi);
                    }
                }
            }

            return frameNames.OrderBy(x => x).ToList();
        }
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
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog follows the try/catch, so the window comes back after success,
            // cancellation or an error.
            Hide();
            try
            {
                // With no selection this throws NullReferenceException, which the general catch
                // below reports in a dialog.
                var selected_frame = ListOfFrames_Listbox.SelectedItem.ToString();
                var list_of_cards_in_chassis = new List<ElementId>();
                // Cards are taken from the drafting views the frame list was built from.
                foreach (var viewDrafting in _draftingViews)
                {
                    list_of_cards_in_chassis.AddRange(GalririoItemsMethods.GetCardsInChassis(_uiapp.ActiveUIDocument.Document, viewDrafting));
                }
                List<GalririoItem> cardsInFrame = new List<GalririoItem>();
                var sysnames = new List<string>();

                foreach (var cardId in list_of_cards_in_chassis)
                {
                    Group group = (Group)_uiapp.ActiveUIDocument.Document.GetElement(cardId);
                    GalririoItem avi = GroupClass.GetDataGalririoItem(group);
                    // Sysnames are recorded only for accepted cards, so a name first seen on
                    // another frame does not block a later match here; the first matching card
                    // with a name wins.
                    if (!sysnames.Contains(avi.Sysname))
                    {

                        if (avi.Type == "Device")
                        {
                            // For a location such as "F1, R 2, S 5", splitting on ',' gives three
                            // parts, and the first part, "F1", must equal the frame name.
                            if (avi.Location.Split(',').ElementAt(0) == selected_frame && avi.Location.Split(',').Count() == 3)
                            {
                                cardsInFrame.Add(avi);
                                sysnames.Add(avi.Sysname);
                            }
                        }
                    }
                }

                // The sort key splits on ", " and takes part 1 ("R 2"), then splits on a space and
                // takes token 1 ("2"), giving 2. Higher values come first, and a non-numeric token
                // throws FormatException, which the catch below reports.
                var sortedCards = cardsInFrame.OrderByDescending(x => Convert.ToInt32(x.Location.Split(new[] { ", " }, StringSplitOptions.None).ElementAt(1).Split(' ').ElementAt(1))).ToList();

                Table.DrawTable(selected_frame, sortedCards, _uiapp.ActiveUIDocument);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException) { }
            catch (Exception err)
            {
                // Revit's OperationCanceledException is ignored without a message; any other
                // failure is shown here.
                TaskDialog.Show("Information", err.Message);
            }
            ShowDialog();
        }
    }

}
