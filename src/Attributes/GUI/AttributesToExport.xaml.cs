/*
 * Shows a dialog that lists every parameter name from the Parameters table of
 * GalririoParameters.sqlite3 in the given folder, each as a tickable CheckBox, and collects the
 * ticked names on submit. The constructor reads the names through getParameters, builds the
 * CheckBoxes and binds them to the list box. SubmitBTN_Click walks those same CheckBoxes, appends
 * the ticked contents to _selectedProjectAttributes, sets DialogResult and closes. Callers read
 * the result through GetSelectedParameters after ShowDialog returns. A missing file or a failed
 * query gives an empty list, so submitting then yields an empty selection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TelneBex.SQLite;

namespace TelneBex.Attributes.GUI
{
    public partial class AttributesToExport : Window
    {
        class ProjectAttribute
        {
            public bool IsChecked { get; set; }
            public string Name { get; set; }
        }
        
        string addressOfBases;
        /// <summary>
        /// Stays empty until the submit button is clicked, so closing the window any other way
        /// leaves GetSelectedParameters returning an empty list.
        /// </summary>
        private List<string> _selectedProjectAttributes = new List<string>();
        
        /// <summary>
        /// addressOfBases is the folder holding GalririoParameters.sqlite3. The list gets one
        /// CheckBox per attribute name, all ticked by default, so submitting unchanged selects
        /// every attribute.
        /// </summary>
        public AttributesToExport(string addressOfBases)
        {
            InitializeComponent();

            this.addressOfBases = addressOfBases;
            
            //parameters
            List<string> attributeNames = getParameters();
            List<ProjectAttribute> items = new List<ProjectAttribute>();
            List<ListBoxItem> lbItems = new List<ListBoxItem>();
            List<CheckBox> lbCheckBoxItems = new List<CheckBox>();
            foreach (string attributeName in attributeNames)
            {
                ProjectAttribute item = new ProjectAttribute();
                item.IsChecked = false;
                item.Name = attributeName;
                items.Add(item);
    
                ListBoxItem lbItem = new ListBoxItem();
                lbItem.Content = attributeName;
                lbItems.Add(lbItem);
    
                CheckBox checkBox = new CheckBox();
                checkBox.Content = attributeName;
                checkBox.IsChecked = true;
                lbCheckBoxItems.Add(checkBox);
            }
            
            // The CheckBoxes themselves become the list items, which is what lets SubmitBTN_Click
            // cast each entry of Items back to CheckBox.
            ProjectAttributesListBox.ItemsSource = lbCheckBoxItems;
        }

        void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        /// <summary>
        /// Reads the parameter column of every Parameters row. If the file is missing, or the query
        /// throws before the assignment, the initial empty list is returned instead of the
        /// constructor failing.
        /// </summary>
        List<string> getParameters()
        {
            List<string> parameters = new List<string>();
            
            if (File.Exists(addressOfBases + "\\GalririoParameters.sqlite3"))
            {
                try
                {
                    parameters = SQLiteMethods.ReturnList("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                        "SELECT * FROM Parameters", "parameter"
                    );
                }
                catch (Exception _e)
                {
                }
            }
        
            return parameters;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Items holds the CheckBoxes in the order the query returned them, so the selection
            // keeps that order.
            foreach (var checkBox in ProjectAttributesListBox.Items)
            {
                // IsChecked is a bool?, and GetValueOrDefault treats null (indeterminate) as
                // unticked.
                if (((CheckBox)checkBox).IsChecked.GetValueOrDefault())
                {
                    _selectedProjectAttributes.Add(((CheckBox)checkBox).Content.ToString());
                }
            }

            // This makes ShowDialog return true to the caller, and it requires the window to have
            // been opened with ShowDialog, since WPF throws otherwise.
            DialogResult = true;
            Close();
        }
        
        /// <summary>
        /// Hands back the field itself, so the caller sees the same list instance the submit
        /// handler filled.
        /// </summary>
        public List<string> GetSelectedParameters() {
            return _selectedProjectAttributes;
        }
    }
}
