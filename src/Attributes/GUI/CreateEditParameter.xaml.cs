/*
 * Dialog that either adds a parameter name to the Parameters table or renames an existing one,
 * depending on which constructor built it. The two-argument constructor selects create mode. The
 * three-argument one stores the old name and pre-fills the text box with it. On submit one
 * statement runs against GalririoParameters.sqlite3 in addressOfBases, then the window closes.
 */
using System;
using System.Windows;
using TelneBex.Attributes.Static;
using TelneBex.SQLite;

namespace TelneBex.Attributes.GUI
{
    public partial class CreateEditParameter
    {
        string addressOfBases;
        string baseName;
        string oldName;

        /// <summary>
        /// Chooses between the INSERT and UPDATE branches in SubmitBTN_Click.
        /// </summary>
        bool create = true;
        
        public CreateEditParameter(string addressOfBases, string baseName)
        {
            InitializeComponent();

            this.addressOfBases = addressOfBases;
            this.baseName = baseName;

            create = true;
        }
        
        public CreateEditParameter(string addressOfBases, string baseName, string oldName)
        {
            InitializeComponent();

            this.addressOfBases = addressOfBases;
            this.baseName = baseName;
            this.oldName = oldName;

            create = false;

            ParameterTitleTextBox.Text = oldName;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            if (create)
            {
                // The INSERT ... SELECT ... WHERE NOT EXISTS form skips the insert when the name
                // is already present, so submitting a duplicate leaves the table unchanged.
                SQLiteMethods.RunQuery("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                    String.Format("INSERT INTO Parameters(parameter) SELECT '{0}' WHERE NOT EXISTS(SELECT 1 FROM Parameters WHERE parameter = '{0}');",
                    ProjectAttributesMethods.EscapeSqlText(ParameterTitleTextBox.Text)
                ));
            }
            else
            {
                // Every row with the old name text is renamed. Devices rows refer to the parameter
                // by id, so stored values stay attached to the renamed parameter.
                SQLiteMethods.RunQuery("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                    String.Format("UPDATE Parameters SET parameter = '{0}' WHERE parameter = '{1}';",
                    ProjectAttributesMethods.EscapeSqlText(ParameterTitleTextBox.Text), ProjectAttributesMethods.EscapeSqlText(oldName)
                ));
            }
            
            this.Close();
        }
    }
}
