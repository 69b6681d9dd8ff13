/*
 * Dialog that builds a run of consecutive names from a base name, a start number and a quantity.
 * When the check box is ticked, it rejects the run if any name already exists on the drafting
 * views chosen by the UseOnlyActiveDraftingView setting. OK_BTN_Click gathers existing names,
 * upper-cased, through GetGalririoItems, tests each candidate, and then either closes with
 * DialogResult true or lists the clashes. FirstAvailableBTN_Click_1 gathers names the same way and
 * proposes the next free number. Accepted values sit in static fields that the Return methods hand
 * back after the dialog closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace TelneBex
{
    /// <summary>
    /// Lógica de interacción para CheckUniqueNameMultiple.xaml
    /// </summary>
    public partial class CheckUniqueNameMultiple : Window
    {
        #region Global Variables
        /// <summary>
        /// Static, so every instance shares these fields, and the Return methods report the values
        /// last accepted by any instance.
        /// </summary>
        private static string _sysname;
        private static string _number;
        private static string _quantity;
        private static bool _check;
        private IEnumerable<ViewDrafting> _allSheets;
        private List<string> _sysnames;
        UIApplication _uiapp;
        #endregion

        #region Constructors
        public CheckUniqueNameMultiple(string ex_sysname, bool check, UIApplication uiapp)
        {
            InitializeComponent();

            SysnameTextBox.Text = ex_sysname;
            _check = check;
            CheckSysnamesCheckBox.IsChecked = check;

            _uiapp = uiapp;
        }

        /// <summary>
        /// Overload for a quantity set by the caller. The quantity box becomes read-only, and the
        /// start number begins at 1.
        /// </summary>
        public CheckUniqueNameMultiple(string ex_sysname, bool check, string quantity, UIApplication uiapp)
        {
            InitializeComponent();

            SysnameTextBox.Text = ex_sysname;
            _check = check;
            CheckSysnamesCheckBox.IsChecked = check;
            _quantity = quantity;
            QuantityTextBox.Text = quantity;
            QuantityTextBox.IsReadOnly = true;
            NumberTextBox.Text = "1";

            _uiapp = uiapp;
        }
        #endregion

        #region Methods
        private void OK_BTN_Click(object sender, RoutedEventArgs e)
        {
            _sysname = SysnameTextBox.Text;
            _quantity = QuantityTextBox.Text;
            _number = NumberTextBox.Text;

            List<string> errors = new List<string>();                       

            int quantity = 1;

            try
            {
                // If the quantity text is empty or not a whole number, the conversion throws and
                // quantity stays 1.
                quantity = Convert.ToInt32(_quantity);
            }
            catch (Exception) { }

            if (CheckSysnamesCheckBox.IsChecked == true)
            {
                List<ViewDrafting> views = new List<ViewDrafting>();

                // With the setting on, only the active view is searched, and only if it is a
                // drafting view. Otherwise the list stays empty and no name counts as taken.
                if (Settings.Default.UseOnlyActiveDraftingView)
                {
                    if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting currentSheet)
                    {
                        views.Add(currentSheet);
                    }
                }
                else
                {
                    // With the setting off, every drafting view in the document is searched.
                    views = (from ViewDrafting v in new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)) select v).ToList();
                }

                List<String> currentSysnames = new List<String>();

                foreach (ViewDrafting view in views)
                {
                    var items = RalvazoItemsViewModel.GalririoItemsMethods.GetGalririoItems(_uiapp.ActiveUIDocument.Document, view, null, false);
                    // Both sides are upper-cased, so the match ignores case.
                    currentSysnames.AddRange(items.Select(x => x.Sysname.ToUpper()).ToList());
                }

                _sysnames = currentSysnames;
            }

            // Tests one name per step: start 7 with quantity 3 gives ABC07, ABC08 and ABC09. A
            // quantity of zero runs no step, so nothing is tested and the dialog accepts.
            for (int i = 0; i < quantity; i++)
            {
                var number = "01";

                try
                {
                    // If the start number is not a whole number, every step keeps "01" and the
                    // same name is tested again each time. Distinct below removes the repeats from
                    // the message.
                    number = (Convert.ToInt32(_number) + i).ToString("D2");
                }
                catch (Exception) { }

                string sysnameLocal = $"{_sysname}{number}";

                if (CheckSysnamesCheckBox.IsChecked == true)
                {
                    // The candidate is upper-cased to match the upper-cased list, while the error
                    // list keeps the name as it was typed.
                    if (CheckIfNameExists(sysnameLocal.ToUpper(), _sysnames))
                    {
                        errors.Add(sysnameLocal);
                    }
                }                
            }
            
            if (errors.Count == 0)
            {
                this.DialogResult = true;
                this.Close();
            }
            else
            {
                errors = errors.Distinct().ToList();

                MessageBox.Show(this, $"These devices already exist: {string.Join(", ", errors)}");
            }
        }

        public string ReturnSysname()
        {
            return _sysname;
        }

        public string ReturnNumber()
        {
            return _number;
        }

        public string ReturnQuantity()
        {
            // A blank or single-space quantity is reported as "1".
            if (_quantity == " " || _quantity == "") return "1"; else return _quantity;
        }

        private bool CheckIfNameExists(string sysnameLocal, List<string> sysnames)
        {
            bool exists = false;

            if (sysnames.Contains(sysnameLocal))
            {
                exists = true;
            }

            return exists;
        }
        #endregion

        

        #region Validacions Textbox
        /// <summary>
        /// Only the first character of the typed text is checked. Digits and control characters
        /// pass, and anything else is dropped by marking the event handled.
        /// </summary>
        private void NumberTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (char.IsControl(e.Text[0]) || char.IsDigit(e.Text[0]))
            {
                return;
            }
            else
            {
                e.Handled = true;
            }
        }

        private void NumberTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Cancels the Space key so that no blank reaches the quantity box.
        /// </summary>
        private void QuantityTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
        }

        private void QuantityTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (char.IsControl(e.Text[0]) || char.IsDigit(e.Text[0]))
            {
                return;
            }
            else
            {
                e.Handled = true;
            }
        }
        #endregion

        /// <summary>
        /// Proposes the number after the highest one already used with the typed prefix, gathering
        /// names from the same views that OK_BTN_Click searches.
        /// </summary>
        private void FirstAvailableBTN_Click_1(object sender, RoutedEventArgs e)
        {
            List<ViewDrafting> views = new List<ViewDrafting>();

            if (Settings.Default.UseOnlyActiveDraftingView)
            {
                if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting currentSheet)
                {
                    views.Add(currentSheet);
                }
            }
            else
            {
                views = (from ViewDrafting v in new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)) select v).ToList();
            }

            List<String> currentSysnames = new List<String>();

            foreach (ViewDrafting view in views)
            {
                var items = RalvazoItemsViewModel.GalririoItemsMethods.GetGalririoItems(_uiapp.ActiveUIDocument.Document, view, null, false);
                currentSysnames.AddRange(items.Select(x => x.Sysname.ToUpper()).ToList());
            }

            // A name equal to the prefix leaves an empty remainder that fails to parse, so it is
            // ignored below.
            string prefix = SysnameTextBox.Text.ToUpper();

            // Takes the highest integer suffix after the typed prefix, e.g. names ABC01, ABC07
            // give 7 and suggest 8; with no match the result is 0 and 1 is suggested. Both sides
            // are upper-cased, and gaps in the numbering are not filled.
            int maxNumber = currentSysnames
            .Where(s => s.StartsWith(prefix))
            .Select(s => s.Substring(prefix.Length, s.Length - prefix.Length))
            .Where(m => int.TryParse(m, out _))
            .Select(m => int.Parse(m))
            .DefaultIfEmpty(0)
            .Max();

            // Written without padding, so 8 appears rather than 08. OK_BTN_Click pads it to two
            // digits when it builds names.
            NumberTextBox.Text = (maxNumber + 1).ToString();
        }
    }
}
