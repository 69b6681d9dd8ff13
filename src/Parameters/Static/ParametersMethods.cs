using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows.Controls;
using TelneBex.Additional;
using TelneBex.Attributes.GUI;
using TelneBex.Parameters.VM;
using TelneBex.SQLite;

namespace TelneBex.Parameters.Static
{
    /// <summary>
    /// The library parameters of a device, kept in Parameters.sqlite3 of the shared library folder.
    /// </summary>
    public static class ParametersMethods
    {
        /// <summary>
        /// One item per Devices row of the manufacturer and model, named after its Parameters row.
        /// Both tables are created first when the library lacks them.
        /// </summary>
        public static List<GalririoItemParameter> GetParameters(string filePath, string manufacturer, string model)
        {
            var parameters = new List<GalririoItemParameter>();

            SQLiteMethods.RunQuery("Data Source=" + filePath + "\\Parameters.sqlite3", "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");
            SQLiteMethods.RunQuery("Data Source=" + filePath + "\\Parameters.sqlite3",
                "CREATE TABLE IF NOT EXISTS Devices ( id INTEGER PRIMARY KEY AUTOINCREMENT, manufacturer STRING, model STRING, value STRING, parameter INTEGER, FOREIGN KEY(parameter) REFERENCES Parameters(id))");

            using (var connection = new SQLiteConnection("Data Source=" + filePath + "\\Parameters.sqlite3"))
            {
                connection.Open();

                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT D.manufacturer, D.model, D.value, P.parameter FROM Devices AS D, Parameters AS P " +
                        "WHERE upper(D.manufacturer) = upper(@manufacturer) AND upper(D.model) = upper(@model) AND D.parameter = P.id";
                    command.Parameters.AddWithValue("@manufacturer", manufacturer);
                    command.Parameters.AddWithValue("@model", model);

                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            parameters.Add(new GalririoItemParameter
                            {
                                Manufacturer = reader["manufacturer"].ToString(),
                                Model = reader["model"].ToString(),
                                Value = reader["value"].ToString(),
                                Name = reader["parameter"].ToString()
                            });
                        }
                    }
                }
            }

            return parameters;
        }

        /// <summary>
        /// Rebuilds the canvas for the grid's selected manufacturer and model, as
        /// ProjectAttributesMethods.DrawOnCanvas does for a device: one Value row per library
        /// parameter name, 30 px apart, with the model's value ("" when it has none). Any exception
        /// is swallowed and leaves the canvas cleared or partly filled.
        /// </summary>
        public static void DrawParametersOnCanvas(Canvas MainCanvas, Label ManufacturerLabel, string filePath, DataGrid ParametersDataGrid)
        {
            try
            {
                MainCanvas.Children.Clear();
                MainCanvas.Height = 0;

                var selItem = (ParametersItem)ParametersDataGrid.SelectedItem;
                ManufacturerLabel.Content = selItem.Manufacturer + " " + selItem.Model;

                List<GalririoItemParameter> countedParameters = GetParameters(filePath, selItem.Manufacturer, selItem.Model);

                List<string> parameters = SQLiteMethods.ReturnList("Data Source=" + filePath + "\\Parameters.sqlite3",
                    "SELECT * FROM Parameters", "parameter"
                );

                //draw on canvas
                int y = 0;
                foreach (string parameter in parameters)
                {
                    MainCanvas.Height += 30;

                    Value v = new Value(parameter, countedParameters.FirstOrDefault(x => x.Name == parameter)?.Value ?? "");
                    MainCanvas.Children.Add(v);
                    Canvas.SetLeft(v, 20);
                    Canvas.SetTop(v, y * 30);

                    y++;
                }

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
    }
}
