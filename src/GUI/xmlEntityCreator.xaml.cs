/*
 * On Submit, copies the family, description and quantity text into an EquipmentAssignmentClass and
 * passes it to XML.WriteToXML with the file path from the AssignmentFile setting.
 */
using TelneBex.Additional;
using System.Windows;
using System.Windows.Input;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for xmlEntityCreator.xaml
    /// </summary>
    public partial class xmlEntityCreator : Window
    {
        EquipmentAssignmentClass _eac = new EquipmentAssignmentClass();
        public xmlEntityCreator()
        {
            InitializeComponent();
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();

            _eac.Family = FamilyTextBox.Text;
            _eac.Description = DescriptionTextBox.Text;
            _eac.Quantity = QuantityTextBox.Text;

            XML.WriteToXML(Properties.Settings.Default.AssignmentFile, _eac);
        }

        private void QuantityTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            var regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            // Setting Handled rejects typed input containing any non-digit, so keystrokes add only
            // the digits 0 to 9.
            e.Handled = regex.IsMatch(e.Text);
        }
    }
}
