/*
 * Dialog that joins a base name and a number into one name such as ABC07 and, when the check box
 * is ticked, rejects it if an element in the active view already carries that name. OK_BTN_Click
 * reads the text boxes, gathers existing names through GetDataGalririoModelObject, and then either
 * closes with DialogResult true or lists the clashing name and stays open. The chosen values sit
 * in static fields that the Return methods hand to the caller after the dialog closes.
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
    /// Lógica de interacción para CheckUniqueName.xaml
    /// </summary>
    public partial class CheckUniqueName : Window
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
        /// <summary>
        /// ex_sysname fills in the base name, and check sets the starting state of the name-check
        /// box, which the user can still change before pressing OK.
        /// </summary>
        public CheckUniqueName(string ex_sysname, bool check, UIApplication uiapp)
        {
            InitializeComponent();

            SysnameTextBox.Text = ex_sysname;
            _check = check;
            CheckSysnamesCheckBox.IsChecked = check;

            _uiapp = uiapp;
        }
        #endregion

        #region Methods
        private void OK_BTN_Click(object sender, RoutedEventArgs e)
        {
            _sysname = SysnameTextBox.Text;
            // Quantity is fixed at "01" in this dialog, so the parse below gives 1 and only one
            // name is tested.
            _quantity = "01";
            _number = NumberTextBox.Text;

            List<string> errors = new List<string>();

            int quantity = 1;

            try
            {
                quantity = Convert.ToInt32(_quantity);
            }
            catch (Exception) { }

            if (CheckSysnamesCheckBox.IsChecked == true)
            {
                var activeView = _uiapp.ActiveUIDocument.ActiveView;

                // Only non-type elements owned by the active view are scanned, so names used in
                // other views do not count as clashes here.
                FilteredElementCollector collector = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document, activeView.Id).WhereElementIsNotElementType();

                var elements = collector.ToList().FindAll(x => x.Name == "GalririoModelObjects").Select(v => v.Id).ToList();

                List<string> currentSysnames = new List<string>();

                foreach (var item in collector)
                {
                    var data = GalririoModelObjectClass.GetDataGalririoModelObject(item);

                    if (data != null)
                    {
                        currentSysnames.Add(data.Sysname);
                    }
                }

                _sysnames = currentSysnames;
            }

            var number = "";

            try
            {
                // Pads to two digits, so "7" gives "07" and "123" stays "123". If the text is not
                // a whole number, the conversion throws, number stays empty and _number keeps the
                // raw text, so the base name is tested on its own.
                number = Convert.ToInt32(_number).ToString("D2");
                _number = number;
            }
            catch (Exception) { }

            string sysnameLocal = $"{_sysname}{number}";

            if (CheckSysnamesCheckBox.IsChecked == true)
            {
                // List.Contains uses ordinary string equality, so the match is case-sensitive
                // here, unlike the multiple-name dialog.
                if (CheckIfNameExists(sysnameLocal, _sysnames))
                {
                    errors.Add(sysnameLocal);
                }
            }

            if (errors.Count == 0)
            {
                // Setting DialogResult ends ShowDialog with true. Only this path sets it, so a
                // caller that checks the result reads the Return methods only after a name passes.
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

        /// <summary>
        /// Cancels the Space key so that no blank reaches the number box.
        /// </summary>
        private void NumberTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }
        }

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
    }
}
