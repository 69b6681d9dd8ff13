/*
 * Window that edits every parameter value of one device, identified by its sysname. The
 * constructor makes sure the Devices table exists, loads that device's saved rows and all
 * parameter names, and stacks one Value control per name on MainCanvas, 30 units apart.
 * SubmitBTN_Click reads each control back, resolves the parameter id and the device's existing
 * row, then inserts a new row or rewrites the found one with REPLACE, and closes. Rows are found
 * by sysname and parameter id only; manufacturer and model are just written along on every row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TelneBex.Attributes.Classes;
using TelneBex.Attributes.Static;
using TelneBex.SQLite;

namespace TelneBex.Attributes.GUI
{
    public partial class ParameterValues
    {
        string addressOfBases;
        string manufacturer;
        string model;
        string sysname;
        
        public ParameterValues(string addressOfBases, string Sysname, string Manufacturer, string Model)
        {
            InitializeComponent();
            
            this.addressOfBases = addressOfBases;
            this.manufacturer = Manufacturer;
            this.model = Model;
            this.sysname = Sysname;

            ManufacturerLabel.Content = Manufacturer + " " + Model;
            
            // Creating Devices here lets a fresh database load. Parameters is not created here, so
            // the Parameters query below needs that table to exist already.
            SQLiteMethods.RunQuery("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                @"CREATE TABLE IF NOT EXISTS Devices
                (   
                    id INTEGER PRIMARY KEY AUTOINCREMENT, 
                    sysname STRING, 
                    manufacturer STRING, 
                    model STRING, 
                    value STRING, 
                    parameter INTEGER,
                    FOREIGN KEY(parameter) REFERENCES Parameters(id)
                )"
            );
            
            // The rows already saved for this sysname, which FindValue matches against each
            // parameter name below.
            List<ProjectAttribute> countedParameters = SQLiteMethods.ReturnProjectAttributes("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                String.Format("SELECT * FROM Devices WHERE sysname='{0}'", ProjectAttributesMethods.EscapeSqlText(Sysname)
            ));
            
            List<string> parameters = SQLiteMethods.ReturnList("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                "SELECT * FROM Parameters", "parameter"
            );
            
            //draw on canvas
            int y = 0;
            foreach (string parameter in parameters)
            {
                // A Canvas does not size itself to its children, so the height grows by 30 per row
                // to cover the stack.
                MainCanvas.Height += 30;
                
                Value v = new Value(parameter, FindValue(parameter, countedParameters));
                MainCanvas.Children.Add(v);
                Canvas.SetLeft(v, 20);
                // For example, the third parameter (y = 2) is placed at top 60.
                Canvas.SetTop(v, y*30);
                
                y++;
            }
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // Every child is cast to Value, so MainCanvas must hold only the controls the
            // constructor added.
            for (int i = 0; i < MainCanvas.Children.Count; i++)
            {
                Value v = (Value)MainCanvas.Children[i];
                string parameter = v.ParameterTextBlock.Text;
                string value = v.ValueTextBox.Text;

                // The file is checked inside the loop. A missing file stops the loop before this
                // row is written, and the return skips Close, so the window stays open.
                if (!File.Exists(addressOfBases + "\\GalririoParameters.sqlite3"))
                {
                    MessageBox.Show("There is no parameters database");
                    return;
                }
                
                // Resolves the displayed name to its Parameters id, which is what the Devices
                // parameter column stores.
                string parameterId = SQLiteMethods.ReturnValue( "Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                    String.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", ProjectAttributesMethods.EscapeSqlText(parameter)
                ));

                // Looks for this device's existing row for the parameter; an empty string means
                // there is none yet.
                string id = SQLiteMethods.ReturnValue( "Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                    String.Format("SELECT ID FROM Devices WHERE sysname='{0}' and parameter={1}", ProjectAttributesMethods.EscapeSqlText(sysname), ProjectAttributesMethods.EscapeSqlText(parameterId)
                ));

                // With no existing row the insert leaves out id, so AUTOINCREMENT assigns one.
                if (id == "")
                {
                    SQLiteMethods.RunQuery("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                        String.Format("REPLACE INTO Devices(sysname, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}','{4}')",
                        ProjectAttributesMethods.EscapeSqlText(sysname),
                        ProjectAttributesMethods.EscapeSqlText(manufacturer),
                        ProjectAttributesMethods.EscapeSqlText(model),
                        ProjectAttributesMethods.EscapeSqlText(value),
                        ProjectAttributesMethods.EscapeSqlText(parameterId)
                    ));
                }
                else
                {
                    // REPLACE with the found id deletes and reinserts that row under the same id,
                    // overwriting its value, manufacturer and model.
                    SQLiteMethods.RunQuery("Data Source=" + addressOfBases + "\\GalririoParameters.sqlite3",
                              String.Format("REPLACE INTO Devices(id, sysname, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}', '{4}', '{5}')",
                        ProjectAttributesMethods.EscapeSqlText(id),
                        ProjectAttributesMethods.EscapeSqlText(sysname),
                        ProjectAttributesMethods.EscapeSqlText(manufacturer),
                        ProjectAttributesMethods.EscapeSqlText(model),
                        ProjectAttributesMethods.EscapeSqlText(value),
                        ProjectAttributesMethods.EscapeSqlText(parameterId)
                    ));
                }
            }

            this.Close();
        }

        /// <summary>
        /// Returns the Value of the first row whose ParameterForeign equals parameter. With no
        /// match, it returns the Value of a newly constructed ProjectAttribute.
        /// </summary>
        string FindValue(string parameter, List<ProjectAttribute> parameters)
        {
            string result = "0";
            
            ProjectAttribute projectAttribute = new ProjectAttribute();
            if (parameters.Count > 0)
            {
                List<ProjectAttribute> list = parameters.Where(x => x.ParameterForeign == parameter).ToList();
                if (list.Count > 0)
                {
                    projectAttribute = list.First();
                }
            }

            if (projectAttribute != null)
            {
                result = projectAttribute.Value;
            }

            return result;
        }
    }
}
