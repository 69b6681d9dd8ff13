/*
 * Gathers the database work behind the attribute panel: finding the drawing's folder, creating the
 * database file, renaming a device's sysname, filling a canvas with one Value control per
 * parameter, saving those controls back, and listing a device's parameters as objects.
 * DrawOnCanvas and SaveParameters form a pair. The first builds MainCanvas from the grid's
 * selected item, and the second expects that same canvas of Value controls and writes each one to
 * Devices. GetProjectAttributes does the same lookup as DrawOnCanvas without any UI. Each text
 * value is passed through EscapeSqlText before String.Format puts it into the SQL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using TelneBex.Additional;
using TelneBex.Attributes.Classes;
using TelneBex.Attributes.GUI;
using TelneBex.SQLite;
using Autodesk.Revit.UI;
using DataTable = System.Data.DataTable;

namespace TelneBex.Attributes.Static
{
    /// <summary>
    /// Static helpers shared by the attribute windows. Every database call reaches the file
    /// GalririoParameters.sqlite3 in the drawing's folder through a "Data Source=" connection
    /// string built from that folder.
    /// </summary>
    public static class ProjectAttributesMethods
    {
        /// <summary>
        /// Returns the folder of the active document rather than its file path, because the
        /// database sits beside the drawing; "" for a project that was never saved.
        /// </summary>
        public static string GetActiveFilePath(UIApplication uiapp)
        {
            string pathName = uiapp.ActiveUIDocument.Document.PathName;
            return pathName == "" ? "" : Path.GetDirectoryName(pathName);
        }

        /// <summary>
        /// Creates an empty database file only when none exists, and no tables; Devices is created
        /// later by the methods below. An UnauthorizedAccessException is shown to the user, while
        /// other exceptions propagate.
        /// </summary>
        public static void CreateProjectAttributesDataBase(string drawingFilepath)
        {
            if (!File.Exists(drawingFilepath + "\\GalririoParameters.sqlite3"))
            {
                try
                {
                    System.Data.SQLite.SQLiteConnection.CreateFile(drawingFilepath + "\\GalririoParameters.sqlite3");
                }
                catch (UnauthorizedAccessException ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Moves every stored value of a device to its new sysname, because Devices rows are keyed
        /// by sysname text; if no rows match, nothing changes.
        /// </summary>
        public static void ChangeProjectAttributeSysname(string oldSysname, string newSysname, string drawingFilepath)
        {
            SQLiteMethods.RunQuery("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                String.Format("UPDATE Devices SET sysname ='{0}' WHERE sysname = '{1}'",
                    EscapeSqlText(newSysname),
                    EscapeSqlText(oldSysname)
                ));
        }

        /// <summary>
        /// Expects MainCanvas as DrawOnCanvas left it, holding only Value controls, since any other
        /// child fails the cast. Rows are matched on selItem.Sysname and the parameter id, and new
        /// rows take manufacturer and model from selItem.
        /// </summary>
        public static void SaveParameters(Canvas MainCanvas, string drawingFilepath, ProjectAttributeItem selItem)
        {
            for (int i = 0; i < MainCanvas.Children.Count; i++)
            {
                Value v = (Value)MainCanvas.Children[i];
                string parameter = v.ParameterTextBlock.Text;
                string value = v.ValueTextBox.Text;

                // The file is checked per control, so a missing file ends the method before this
                // control's row is written, without throwing.
                if (!File.Exists(drawingFilepath + "\\GalririoParameters.sqlite3"))
                {
                    System.Windows.MessageBox.Show("There is no parameters database");
                    return;
                }
                
                string parameterId = SQLiteMethods.ReturnValue("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                    String.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", EscapeSqlText(parameter)
                ));

                // parameterId is quoted here, and SQLite applies the INTEGER column's affinity to
                // the text literal, so numeric text such as '3' still matches 3.
                string id = SQLiteMethods.ReturnValue("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                    String.Format("SELECT ID FROM Devices WHERE sysname='{0}' and parameter='{1}'", EscapeSqlText(selItem.Sysname), EscapeSqlText(parameterId)
                ));

                // An empty id means no row yet, so the insert omits id and AUTOINCREMENT assigns
                // it.
                if (id == "")
                {
                    SQLiteMethods.RunQuery("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                        String.Format("REPLACE INTO Devices(sysname, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}','{4}')",
                        EscapeSqlText(selItem.Sysname),
                        EscapeSqlText(selItem.Manufacturer),
                        EscapeSqlText(selItem.Model),
                        EscapeSqlText(value),
                        EscapeSqlText(parameterId)
                    ));
                }
                else
                {
                    // REPLACE with the existing id deletes and reinserts that row, keeping the id
                    // while overwriting the other columns.
                    SQLiteMethods.RunQuery("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                        String.Format("REPLACE INTO Devices(id, sysname, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}', '{4}', '{5}')",
                        EscapeSqlText(id),
                        EscapeSqlText(selItem.Sysname),
                        EscapeSqlText(selItem.Manufacturer),
                        EscapeSqlText(selItem.Model),
                        EscapeSqlText(value),
                        EscapeSqlText(parameterId)
                    ));
                }
            }
        }

        /// <summary>
        /// Rebuilds MainCanvas for the device selected in the grid. Any exception is swallowed and
        /// leaves the canvas cleared or partly filled; this includes a null selection, where the
        /// cast gives null and reading Sysname throws.
        /// </summary>
        public static void DrawOnCanvas(Canvas MainCanvas, Label ManufacturerLabel, string drawingFilepath, DataGrid ProjectAttributesDataGrid)
        {
            try
            {
                // Clearing first stops the previous device's controls from stacking with the new
                // ones.
                MainCanvas.Children.Clear();
                MainCanvas.Height = 0;
                
                var selItem = (ProjectAttributeItem)ProjectAttributesDataGrid.SelectedItem;
                ManufacturerLabel.Content = selItem.Sysname;
                
                SQLiteMethods.RunQuery("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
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
                
                List<ProjectAttribute> countedParameters = SQLiteMethods.ReturnProjectAttributes("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                    String.Format("SELECT * FROM Devices WHERE sysname='{0}'", EscapeSqlText(selItem.Sysname)
                ));
            
                List<string> parameters = SQLiteMethods.ReturnList("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                    "SELECT * FROM Parameters", "parameter"
                );
            
                //draw on canvas
                int y = 0;
                foreach (string parameter in parameters)
                {
                    MainCanvas.Height += 30;
                
                    // Each control shows the device's stored value for the name, or FindValue's
                    // fallback.
                    Value v = new Value(parameter, FindValue(parameter, countedParameters));
                    MainCanvas.Children.Add(v);
                    Canvas.SetLeft(v, 20);
                    Canvas.SetTop(v, y * 30);
                
                    y++;
                }

                // Adds one spare 30-unit row below the last control, then enforces a floor of 450.
                // For example, 10 parameters give 300 + 30 = 330, which is raised to 450, while 20
                // give 630, which is kept.
                MainCanvas.Height += 30;
                if (MainCanvas.Height < 450)
                {
                    MainCanvas.Height = 450;
                }
            }
            catch (Exception)
            {
                
            }
        }
        
        /// <summary>
        /// Does the same lookup as DrawOnCanvas but returns one GalririoItemParameter per name in
        /// Parameters, in query order. Unlike DrawOnCanvas, query exceptions are not caught here.
        /// </summary>
        public static List<GalririoItemParameter> GetProjectAttributes(string drawingFilepath, string sysname)
        {
            List<GalririoItemParameter> galririoItemParameters = new List<GalririoItemParameter>();
            
            //create table if is not existing
            SQLiteMethods.RunQuery("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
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
            
            List<ProjectAttribute> countedParameters = SQLiteMethods.ReturnProjectAttributes(
                "Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                String.Format("SELECT * FROM Devices WHERE sysname='{0}'", EscapeSqlText(sysname))
            );
            
            List<string> parameters = SQLiteMethods.ReturnList("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                "SELECT * FROM Parameters", "parameter"
            );

            //get parameters
            foreach (string parameter in parameters)
            {
                var item = new GalririoItemParameter
                {
                    Sysname = sysname,
                    Name = parameter,
                    Value = FindValue(parameter, countedParameters)
                };
                galririoItemParameters.Add(item);
            }
            
            return galririoItemParameters;
        }

        /// <summary>
        /// Takes the Value of the first row whose ParameterForeign equals parameter. With no match,
        /// the Value of a newly constructed ProjectAttribute is returned.
        /// </summary>
        private static string FindValue(string parameter, List<ProjectAttribute> parameters)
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

        /// <summary>
        /// Doubles single quotes so the text can sit inside a '...' SQL literal, turning it's into
        /// it''s. Null passes through as null, which String.Format renders as empty text, giving
        /// ''.
        /// </summary>
        internal static string EscapeSqlText(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }
    }
}
