/*
 * Shows a modal dialog to edit a rack's name, unit count, depth and width choice, and returns the
 * edited values as a Rack. Digit-only input is enforced on the unit and depth boxes, and the width
 * is picked with two radio buttons that map to the strings "483" and "253".
 */
using Autodesk.Revit.DB;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for ChangeRackProperties.xaml
    /// </summary>
    public partial class ChangeRackProperties : Window
    {
        public ChangeRackProperties(string rackName, string units, string depth, string width)
        {
            InitializeComponent();
            this.rack = new Additional.Rack();

            this.RackName_TextBox.Text = rackName;
            this.Quantity_TextBox.Text = units;
            this.Depth_TextBox.Text = depth;

            // Only "253" selects the _10I button here; any other width leaves the buttons at the
            // state set in the markup.
            if (width == "253")
            {
                this._10I_RBTN.IsChecked = true;
            }
        }

        /// <summary>
        /// Fields are copied only on this click, so GetRack returns an unfilled Rack if the dialog
        /// is closed any other way. Any state other than _19I checked is stored as "253".
        /// </summary>
        private void ChangeRack_BTN_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();

            this.rack.Rackname = this.RackName_TextBox.Text;
            this.rack.Height = Quantity_TextBox.Text;
            this.rack.Depth = Depth_TextBox.Text;

            if (this._19I_RBTN.IsChecked == true)
            {
                this.rack.Width = "483";
            }
            else
            {
                this.rack.Width = "253";
            }
        }

        public Additional.Rack GetRack()
        {
            return this.rack;
        }

        private static bool IsTextAllowed(string text)
        {
            return !_regex.IsMatch(text);
        }

        private void Depth_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        private void Quantity_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Matches any run of non-digits, so IsTextAllowed rejects a typed chunk that contains even
        /// one non-digit character.
        /// </summary>
        private static readonly Regex _regex = new Regex("[^0-9]+");
        Additional.Rack rack;
    }
}
