/*
 * Shows a WPF dialog that gathers a cable-number prefix, start number and suffix for a Revit
 * command. The submit button copies the three text boxes into fields, sets DialogResult to true
 * and closes the window, after which the getters return those values. Typed input in the
 * start-number box is limited to digits. A second button scans drafting views for cables, takes
 * the highest number that matches the current prefix and suffix, and writes the next one into the
 * start-number box.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.ObjectModel;
using TelneBex.Additional;

namespace TelneBex.GUI
{
    /// <summary>
    /// Логика взаимодействия для RemarkCables.xaml
    /// </summary>
    public partial class RemarkCables : Window
    {
        // Регулярное выражение разрешает только цифры
        private static readonly Regex _regex = new Regex("[^0-9]+");
        /// <summary>
        /// These stay null unless the submit button was clicked, so closing the window any other
        /// way leaves every getter returning null.
        /// </summary>
        private string _prefix;
        private string _startNumber;
        private string _suffix;
        /// <summary>
        /// Gives access to the active document and view, which the first-available scan reads.
        /// </summary>
        private UIApplication _uiapp;


        public RemarkCables(UIApplication uiapp)
        {
            InitializeComponent();
            _uiapp = uiapp;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Stored here so the getters still return the values after Close.
            _prefix = FeathArrFirstPart_TextBox.Text;
            _startNumber = FeathArrStartNumber_TextBox.Text;
            _suffix = FeathArrSuffix_TextBox.Text;
            this.DialogResult = true;
            this.Close();
        }
        private static bool IsTextAllowed(string text)
        {
            // IsMatch finds any run of non-digits, so "12" passes and "1a" fails; an empty string
            // has no match and passes.
            return !_regex.IsMatch(text);
        }
        private void FeathArrStartNumber_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true cancels the typed characters before they reach the box.
            e.Handled = !IsTextAllowed(e.Text);
        }

        public string GetPrefix()
        {
            return _prefix;
        }

        public string GetStartNumber()
        {
            return _startNumber;
        }

        public string GetSuffix()
        {
            return _suffix;
        }

        private void GetFirstAvailableButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var prefix = FeathArrFirstPart_TextBox.Text;
                var startNumber = FeathArrStartNumber_TextBox.Text;
                var suffix = FeathArrSuffix_TextBox.Text;

                List<ViewDrafting> draftingViews = new List<ViewDrafting>();
                // When this setting is on and the active view is not a drafting view, the list
                // stays empty and the suggestion falls to 1.
                if (Properties.Settings.Default.UseOnlyActiveDraftingView)
                {
                    if (_uiapp.ActiveUIDocument.ActiveView is Autodesk.Revit.DB.ViewDrafting view)
                    {
                        draftingViews.Add(view);
                    }
                }
                else
                {
                    draftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(Autodesk.Revit.DB.ViewDrafting)).Cast<Autodesk.Revit.DB.ViewDrafting>().ToList();
                }

                List<string> numbers = new List<string>();
                foreach (var item in draftingViews)
                {
                    // Numbers from every scanned view go into one list; duplicates do not change
                    // the maximum.
                    ObservableCollection<GalririoCable> cables = GalririoCablesViewModel.GalririoCablesMethods.GetGalririoCables(_uiapp.ActiveUIDocument.Document, item);
                    numbers.AddRange(cables.Select(x => x.CableNumber).ToList());
                }

                // Keeps only numbers that start with the prefix and end with the suffix, takes the
                // middle and parses it. Example: prefix "K-", suffix "a", "K-12a" gives 12, and
                // "K-x3a" is dropped, and so is a number too short to hold both. With no match the
                // result is 0, so the suggestion is 1.
                int largestNumber = numbers.Where(s => s.StartsWith(prefix) && s.EndsWith(suffix) && s.Length >= prefix.Length + suffix.Length)
                                   .Select(s => s.Substring(prefix.Length, s.Length - prefix.Length - suffix.Length))
                                   .Where(m => int.TryParse(m, out _))
                                   .Select(m => int.Parse(m))
                                   .DefaultIfEmpty(0)
                                   .Max();
                FeathArrStartNumber_TextBox.Text = (largestNumber + 1).ToString();

            }
            catch (Exception ex)
            {
                // Any failure during the scan is shown as its message, and the start-number box
                // keeps its previous text.
                System.Windows.MessageBox.Show(ex.Message);
            }
        }
    }
}
