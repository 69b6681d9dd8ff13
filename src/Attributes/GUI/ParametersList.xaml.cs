/*
 * Window that lists the parameter names stored in GalririoParameters.sqlite3 and lets the user
 * add, rename or delete them. Add and edit open CreateEditParameter modally and reload the list
 * once it closes. Delete asks for confirmation, removes the Devices values tied to the parameter's
 * id, then the parameter row itself. Each handler reloads through getParameters and swallows any
 * exception, so failures show no message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using TelneBex.Attributes.Static;
using TelneBex.SQLite;

namespace TelneBex.Attributes.GUI
{
    public partial class ParametersList
    {
        string addressOfBases;
        string baseName;
        
        public ParametersList(string addressOfBases, string baseName)
        {
            InitializeComponent();

            this.addressOfBases = addressOfBases;
            this.baseName = baseName;

            // A plain List raises no change notifications, so each handler reassigns a fresh list
            // to refresh the view.
            ParametersListBox.ItemsSource = getParameters();
        }

        private void AddParameterBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CreateEditParameter window = new CreateEditParameter(addressOfBases, baseName);
                // ShowDialog blocks until the dialog closes, so the reload below already sees the
                // new row.
                window.ShowDialog();

                ParametersListBox.ItemsSource = getParameters();
            }
            catch
            {
            }
        }

        private void EditParameterBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With nothing selected, SelectedItem is null and ToString throws, so the empty
                // catch turns the click into a no-op.
                string oldName = ParametersListBox.SelectedItem.ToString();
                CreateEditParameter window = new CreateEditParameter(addressOfBases, baseName, oldName);
                window.ShowDialog();

                ParametersListBox.ItemsSource = getParameters();
            }
            catch
            {
            }
        }

        private void DeleteParameterBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string parameter = ParametersListBox.SelectedItem.ToString();

                MessageBoxResult result = MessageBox.Show("Do you really want to delete this Parameter?", "Warning", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    // The id is looked up first because Devices rows refer to a parameter by id,
                    // not by name.
                    string parameterId = SQLiteMethods.ReturnValue( "Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                        String.Format("SELECT id FROM Parameters WHERE parameter = '{0}';", ProjectAttributesMethods.EscapeSqlText(parameter)
                    ));
                    
                    // Dependent device values are deleted before the parameter, so no Devices row
                    // is left pointing at a removed id.
                    SQLiteMethods.RunQuery("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                        String.Format("DELETE FROM Devices WHERE parameter = '{0}';", ProjectAttributesMethods.EscapeSqlText(parameterId)
                    ));
                    
                    SQLiteMethods.RunQuery("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                        String.Format("DELETE FROM Parameters WHERE parameter = '{0}';", ProjectAttributesMethods.EscapeSqlText(parameter)
                    ));
                }

                // The reload runs whether or not the user confirmed.
                ParametersListBox.ItemsSource = getParameters();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same reading as the constructor relies on. A missing file or a throwing query leaves the
        /// list empty.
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
                catch (Exception e)
                {
                }
            }
            return parameters;
        }
    }
}
