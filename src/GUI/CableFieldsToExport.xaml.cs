using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for CableFieldsToExport.xaml
    /// </summary>
    public partial class CableFieldsToExport : Window
    {
        private List<string> _selectedCableFields = new List<string>();

        /// <summary>
        /// The list gets one CheckBox per field, all ticked by default, so submitting unchanged
        /// selects every field.
        /// </summary>
        public CableFieldsToExport(List<string> cableFields)
        {
            InitializeComponent();

            List<CheckBox> lbCheckBoxItems = new List<CheckBox>();
            foreach (string field in cableFields)
            {
                CheckBox checkBox = new CheckBox();
                checkBox.Content = field;
                checkBox.IsChecked = true;
                lbCheckBoxItems.Add(checkBox);
            }

            // ItemsSource holds the CheckBox controls themselves, and SubmitBTN_Click relies on
            // this when it casts every item back to CheckBox.
            CableFieldsListBox.ItemsSource = lbCheckBoxItems;
        }

        /// <summary>
        /// Collects the Content of each ticked box in list order.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            foreach (var checkBox in CableFieldsListBox.Items)
            {
                if (((CheckBox)checkBox).IsChecked.GetValueOrDefault())
                {
                    _selectedCableFields.Add(((CheckBox)checkBox).Content.ToString());
                }
            }

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// The list stays empty unless Submit was clicked.
        /// </summary>
        public List<string> GetSelectedCableFields()
        {
            return _selectedCableFields;
        }
    }
}
