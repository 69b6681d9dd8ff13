/*
 * Dialog that lets the user type a sysname, optionally rejects one already used by items in
 * drafting views, and returns it through GetSysname after DialogResult is set true. The
 * UseOnlyActiveDraftingView setting decides which drafting views are searched: just the active
 * view if it is a drafting view, otherwise every ViewDrafting in the document. Both the duplicate
 * check and the first-available button gather each item's Sysname from
 * GalririoItemsMethods.GetGalririoItems in those views, upper-cased, so comparisons ignore case.
 * The duplicate-check checkbox state is loaded from and saved to user settings.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;


using System.Linq;
using System.Windows;

using static TelneBex.Additional.RalvazoItemsViewModel;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for EnterSysname.xaml
    /// </summary>
    public partial class EnterSysname : Window
    {
        /// <summary>
        /// Set only when the dialog is accepted; after Cancel or closing the window it stays null,
        /// and GetSysname returns that null.
        /// </summary>
        private string _sysname;
        private UIApplication _uiapp;

        public EnterSysname(string defaultSysname, UIApplication uiapp)
        {
            InitializeComponent();
            SysnameTextBox.Text = defaultSysname;
            _uiapp = uiapp;

            CheckDuplicatesCheckBox.IsChecked = Properties.Settings.Default.CheckTheDuplicateSysname;
        }

        private void CancelBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (CheckDuplicatesCheckBox.IsChecked == true)
            {
           
                var viewDraftings = new System.Collections.Generic.List<ViewDrafting>();

                // If the active view is not a drafting view, the list stays empty, no names are
                // collected and any text passes the check.
                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                {
                    if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting vi)
                    {
                        viewDraftings.Add(vi);
                    }
                }
                else
                {
                    viewDraftings = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
                }

                var sysnames = new System.Collections.Generic.List<string>();
                foreach (var viewDrafting in viewDraftings)
                {

                    var avcItems = GalririoItemsMethods.GetGalririoItems(_uiapp.ActiveUIDocument.Document, viewDrafting);
                    sysnames.AddRange(avcItems.Select(x=>x.Sysname.ToUpper()).ToList());
                }

                // Case-insensitive match: "ahu1" collides with an existing "AHU1".
                if (sysnames.Contains(SysnameTextBox.Text.ToUpper()))
                {
                    // The window is hidden while the message shows, then reopened modally so the
                    // name can be edited; DialogResult stays unset.
                    Hide();
                    TaskDialog.Show("Information", "This sysname already exists");
                    ShowDialog();
                }
                else
                {
                    DialogResult = true;
                    _sysname = SysnameTextBox.Text;
                    Close();
                }
            }
            else
            {
                DialogResult = true;
                _sysname = SysnameTextBox.Text;
                Close();
            }
           



        }

        public string GetSysname()
        {
            return _sysname;
        }

        private void CheckDuplicatesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Saved at once, so the next dialog opens with the same check state.
            Properties.Settings.Default.CheckTheDuplicateSysname = (bool)CheckDuplicatesCheckBox.IsChecked;
            Properties.Settings.Default.Save();
        }

        private void CheckDuplicatesCheckBox_Checked(object sender, RoutedEventArgs e)
        {

        }

        private void FirstAvailableBTN_Click_1(object sender, RoutedEventArgs e)
        {
            var viewDraftings = new System.Collections.Generic.List<ViewDrafting>();

            if (Properties.Settings.Default.UseOnlyActiveDraftingView)
            {
                if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting vi)
                {
                    viewDraftings.Add(vi);
                }
            }
            else
            {
                viewDraftings = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();  
            }

            var sysnames = new System.Collections.Generic.List<string>();
            foreach (var viewDrafting in viewDraftings)
            {
                var avcItems = GalririoItemsMethods.GetGalririoItems(_uiapp.ActiveUIDocument.Document, viewDrafting);
                sysnames.AddRange(avcItems.Select(x=>x.Sysname.ToUpper()).ToList());
            }

            var prefix = SysnameTextBox.Text.ToUpper();
            // Finds the largest integer that follows the typed prefix in existing names, then
            // appends one more than that. Example: text "Ahu" with names AHU1, AHU3, AHUX and AHU
            // gives suffixes "1", "3", "X" and "", keeps 1 and 3, and the text becomes "Ahu4".
            // With no numeric match, DefaultIfEmpty gives 0, so "1" is appended.
            int max = sysnames.Where(s => s.StartsWith(prefix)).Select(s => s.Substring(prefix.Length, s.Length - prefix.Length)).Where(m => int.TryParse(m, out _)).Select(m => int.Parse(m)).DefaultIfEmpty(0).Max();

            SysnameTextBox.Text += (max+1).ToString();
        }
    }
}
