using System.Collections.Generic;
using System.Data.SQLite;
using TelneBex.Additional;

namespace TelneBex.Parameters.Static
{
    /// <summary>
    /// The library parameters of a device, kept in Parameters.sqlite3 of the shared library folder.
    /// </summary>
    public static class ParametersMethods
    {
        /// <summary>
        /// One item per Devices row of the manufacturer and model, named after its Parameters row.
        /// </summary>
        public static List<GalririoItemParameter> GetParameters(string filePath, string manufacturer, string model)
        {
            var parameters = new List<GalririoItemParameter>();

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
    }
}
