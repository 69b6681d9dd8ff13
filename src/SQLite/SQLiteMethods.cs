/*
 * Wraps SQLite access for the program: each method opens its own connection, runs one command and
 * maps the result to a string, a list or a model object before closing. Methods taking a
 * connection string run caller-built SQL as given. The device and option readers instead build the
 * path from a database name inside C:\Users\Public\SharedLibrary with an .xml extension, and they
 * bind the compared values as parameters. Single-value readers turn errors into fallbacks, either
 * empty text or "Description", while list and device readers let exceptions reach the caller. Both
 * attribute readers resolve each row's parameter id through ReturnValue on a second connection
 * while their own reader is still open.
 */
using TelneBex.Additional;
using TelneBex.Attributes.Classes;
using TelneBex.SQLite;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Windows;

namespace TelneBex.SQLite {
  public static class SQLiteMethods {
    /// <summary>
    /// Runs the caller's command unchanged. The result must include sysname, manufacturer, model,
    /// value and parameter columns, or the reader throws on the first row.
    /// </summary>
    public static List<ProjectAttribute> ReturnProjectAttributes(string connection, string command) {
      var attributes = new List<ProjectAttribute>();

      using (var sql = new SQLiteConnection(connection)) {
        sql.Open();

        using (var cmd = sql.CreateCommand()) {
          cmd.CommandText = command;
          cmd.CommandType = System.Data.CommandType.Text;

          using (var reader = cmd.ExecuteReader()) {
            while (reader.Read()) {
              var attribute = new ProjectAttribute();
              attribute.Sysname = reader["sysname"].ToString();
              attribute.Manufacturer = reader["manufacturer"].ToString();
              attribute.Model = reader["model"].ToString();
              attribute.Value = reader["value"].ToString();
              // The parameter id becomes a quoted literal with apostrophes doubled, so an id a'b
              // is sent as 'a''b'. ReturnValue then yields the parameter text, or empty text when
              // no row matches or the lookup fails.
              attribute.ParameterForeign = ReturnValue(connection, string.Format("SELECT parameter FROM Parameters WHERE id='{0}'", reader["parameter"].ToString().Replace("'", "''")));

              attributes.Add(attribute);
            }
          }

          sql.Close();
        }

        return attributes;
      }
    }

    /// <summary>
    /// Возвращает размер таблицы, SQlite.
    /// </summary>
    /// <param name="Database"></param>
    /// <param name="commandText"></param> 
    public static string GetSizeSQLite(string Database, string commandText) {
      string result;
      // A missing database file gives null here, where GetInfoSQLite gives empty text.
      if (!File.Exists("C:\\Users\\Public\\\\SharedLibrary\\" + Database + ".xml")) {
        return null;
      }
      using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3")) {
        connection.Open();
        using (SQLiteCommand command = connection.CreateCommand()) {
          command.CommandText = commandText;
          command.CommandType = System.Data.CommandType.Text;
          // With no rows, ExecuteScalar returns null and ToString throws, and that exception
          // reaches the caller.
          result = command.ExecuteScalar().ToString();
          command.ExecuteNonQuery();
        }
        connection.Close();
      }
      return result;
    }

    /// <summary>
    /// Запросы к sqlite из списков формирующийся в разных модулях программы.
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="command"></param> 
    public static void RunQuery(string connection, string command) {
      // Runs a statement for its side effects only; the affected-row count is dropped and any
      // error reaches the caller.
      using (var sql = new SQLiteConnection(connection)) {
        sql.Open();

        using (var cmd = sql.CreateCommand()) {
          cmd.CommandText = command;
          cmd.CommandType = System.Data.CommandType.Text;
          cmd.ExecuteNonQuery();
        }

        sql.Close();
      }
    }

    public static string ReturnValue(string connection, string command) {
      string value = "";

      try {
        using (var sql = new SQLiteConnection(connection)) {
          sql.Open();

          using (var cmd = sql.CreateCommand()) {
            cmd.CommandText = command;
            cmd.CommandType = System.Data.CommandType.Text;
            // ExecuteScalar reads only the first column of the first row; further rows and columns
            // are ignored.
            var scalar = cmd.ExecuteScalar();
            // No row gives empty text. A NULL column also gives empty text, since DBNull's
            // ToString returns an empty string.
            value = scalar == null ? string.Empty : scalar.ToString();
          }

          sql.Close();
        }

        return value;
      } catch (Exception) { return ""; }
    }

    public static string GetDescription(string connection, string command) {
      string description = "Description";

      try {
        using (var sql = new SQLiteConnection(connection)) {
          sql.Open();

          using (var cmd = sql.CreateCommand()) {
            cmd.CommandText = command;
            cmd.CommandType = System.Data.CommandType.Text;
            var scalar = cmd.ExecuteScalar();
            // The fallback "Description" covers a missing row and any error. A NULL column still
            // comes back as empty text through DBNull's ToString.
            description = scalar == null ? "Description" : scalar.ToString();
          }

          sql.Close();
        }

        return description;
      } catch (Exception) { return "Description"; }
    }

    /// <summary>
    /// query to SQlite base with non query
    /// </summary>
    /// <param name="Database"></param>
    /// <param name="commandText"></param> 
    public static string GetInfoSQLite(string Database, string commandText) {
      string result;

      //check if library is available, if not - return empty string
      if (File.Exists("C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml")) {
        // Same folder and .xml naming as the other name-based readers. The existence check runs
        // before opening, so a missing file yields empty text without any connection.
        using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3")) {
          connection.Open();

          using (SQLiteCommand command = connection.CreateCommand()) {
            command.CommandText = commandText;
            command.CommandType = System.Data.CommandType.Text;

            try {
              // Only SQLiteException and NullReferenceException are mapped to an empty string.
              // Errors raised while opening the connection still propagate.
              // ExecuteScalar runs the statement once, whatever its kind.
              var scalar = command.ExecuteScalar();
              result = scalar == null ? "" : scalar.ToString();
            }
            catch (SQLiteException) { result = ""; 
            } catch (NullReferenceException) { result = ""; }
          }
          connection.Close();
        }
      }
      else { result = ""; }
      return result;
    }

    /// <summary>
    /// Возвращает список параметров для Listbox.
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="command"></param>
    /// <param name="whatToParse"></param>
    /// <returns></returns>
    public static List<string> ReturnList(string connection, string command, string whatToParse) {
      var values = new List<string>();

      using (var sql = new SQLiteConnection(connection)) {
        sql.Open();

        using (var cmd = sql.CreateCommand()) {
          cmd.CommandText = command;
          cmd.CommandType = System.Data.CommandType.Text;

          using (var reader = cmd.ExecuteReader()) {
            // whatToParse names the column to collect. Convert.ToString turns a NULL into empty
            // text, and an unknown column name throws.
            while (reader.Read()) { values.Add(Convert.ToString(reader[whatToParse])); }
          }

          sql.Close();
        }

        return values;
      }
    }

    public static Device GetDeviceInfo(string database, string table, string manufacturer, string model) {
      var dev = new Device();

      // The database argument picks the file and table picks the table inside it; manufacturer is
      // not part of the query.
      using (SQLiteConnection connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + database + ".xml;Version=3")) {
        connection.Open();

        using (SQLiteCommand command = connection.CreateCommand()) {
          // All eleven columns are joined with '?' into one scalar and split again below. A '?'
          // inside any column shifts every later field. A NULL column is read as empty text.
          command.CommandText = @"SELECT ifnull(Manuf, '') || '?' || ifnull(Mod, '') || '?' || ifnull(Sysname, '') || '?' || ifnull(INs, '') || '?' || ifnull(OUTs, '') || '?' || ifnull(Power, '') || '?' || ifnull(Options, '') || '?' || ifnull(Type, '') || '?' || ifnull(Options_Hard, '') || '?' || ifnull(User, '') || '?' || ifnull(Comment, '') FROM '" + table.Replace("'", "''") + "' WHERE upper(Model) = @model";
          // Model is matched case-insensitively by upper-casing both sides, so "ab-1" finds a row
          // stored as "AB-1".
          command.Parameters.AddWithValue("@model", model.ToUpper());
          command.CommandType = System.Data.CommandType.Text;
          // With no device of this model ExecuteScalar returns null and ToString throws; callers
          // catch that to tell a model missing from the catalogue.
          string response = command.ExecuteScalar().ToString();
          command.ExecuteNonQuery();
          // Eleven parts are expected, one per selected column, with value[10] the last one read.
          string[] value = response.Split('?');

          dev.Manufacturer = value[0];
          dev.Model = value[1];
          dev.Sysname = value[2];
          dev.INs = value[3];
          dev.OUTs = value[4];
          // Power goes through GetDouble, so unreadable text becomes 0.
          dev.Power = GetDouble(value[5], 0);
          dev.SoftOptions = value[6];
          dev.BlockForm = value[7];
          dev.HardOptions = value[8];

          // FullName uses the arguments as given while BlockName uses the stored text, so a
          // case-insensitive match can make them differ. Arguments "acme" and "ab-1" against
          // stored "Acme" and "AB-1" give "acmeab-1_1" and "AcmeAB-1_1".
          dev.FullName = manufacturer + model + "_1";
          dev.BlockName = dev.Manufacturer + dev.Model + "_1";

          dev.User = value[9];
          dev.Comment = value[10];
        }

        connection.Close();
      }

      return dev;
    }

    public static double GetDouble(this string value, double defaultValue) {
      // Commas become dots first, so "12,5" and "12.5" both parse as 12.5. A value with both, such
      // as "1,234.5", becomes "1.234.5" and falls back to the default. A null value throws here.
      value = value.Replace(",", ".");
      // NumberStyles.Any also accepts signs and surrounding white space, with '.' as the only
      // decimal separator.
      if (!double.TryParse(value, NumberStyles.Any, new NumberFormatInfo { NumberDecimalSeparator = "." }, out double result)) {
        return defaultValue;
      }
      return result;
    }

    public static List<HardOption> GetHardOptions(string manufacturer, string model) {
      var options = new List<HardOption>();

      // The manufacturer name doubles as the database file name: manufacturer "Acme" opens
      // Acme.xml in the shared library folder.
      using (var connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + manufacturer + ".xml;Version=3")) {
        connection.Open();

        using (var command = connection.CreateCommand()) {
          // Manufacturer and model are both compared in upper case. Rows come back ordered by
          // Manufacturer, and no match gives an empty list.
          command.CommandText = @"select * from Options_Hard WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model ORDER BY Manufacturer";
          command.Parameters.AddWithValue("@manufacturer", manufacturer.ToUpper());
          command.Parameters.AddWithValue("@model", model.ToUpper());
          command.CommandType = System.Data.CommandType.Text;

          using (var reader = command.ExecuteReader()) {
            while (reader.Read()) {
              var option = new HardOption();
              option.Manufacturer = reader["Manufacturer"].ToString();
              option.Model = reader["Model"].ToString();
              option.INs = reader["INs"].ToString();
              option.OUTs = reader["OUTs"].ToString();
              option.Comment = reader["Comment"].ToString();
              option.Power = reader["Power"].ToString();
              option.OptName = reader["OptName"].ToString();
              options.Add(option);
            }
          }
        }

        connection.Close();
      }

      return options;
    }

    /// <summary>
    /// optName is matched against OptName, ignoring case. When several rows match, the
    /// last one read wins. When none match, the returned option has all fields unset.
    /// </summary>
    public static HardOption GetHardOption(string manufacturer, string optName) {
      var option = new HardOption();

      using (var connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + manufacturer + ".xml;Version=3")) {
        connection.Open();

        using (var command = connection.CreateCommand()) {
          // Only OptName filters here, so a matching option stored in this file under any
          // manufacturer or model is taken.
          command.CommandText = @"select * from Options_Hard WHERE upper(OptName) = @optName";
          command.Parameters.AddWithValue("@optName", optName.ToUpper());
          command.CommandType = System.Data.CommandType.Text;

          using (var reader = command.ExecuteReader()) {
            while (reader.Read()) {
              option.Manufacturer = reader["Manufacturer"].ToString();
              option.Model = reader["Model"].ToString();
              option.INs = reader["INs"].ToString();
              option.OUTs = reader["OUTs"].ToString();
              option.Comment = reader["Comment"].ToString();
              option.Power = reader["Power"].ToString();
              option.OptName = reader["OptName"].ToString();
            }
          }
        }

        connection.Close();
      }

      return option;
    }

    public static List<SoftOption> GetSoftOptions(string manufacturer, string model) {
      var options = new List<SoftOption>();

      // Same file choice as GetHardOptions, but reading the Options table, which supplies only
      // manufacturer, model, comment and option name.
      using (var connection = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + manufacturer + ".xml;Version=3")) {
        connection.Open();

        using (var command = connection.CreateCommand()) {
          command.CommandText = @"select * from Options WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model ORDER BY Manufacturer";
          command.Parameters.AddWithValue("@manufacturer", manufacturer.ToUpper());
          command.Parameters.AddWithValue("@model", model.ToUpper());
          command.CommandType = System.Data.CommandType.Text;

          using (var reader = command.ExecuteReader()) {
            while (reader.Read()) {
              var option = new SoftOption();
              option.Manufacturer = reader["Manufacturer"].ToString();
              option.Model = reader["Model"].ToString();
              option.Comment = reader["Comment"].ToString();
              option.OptName = reader["OptName"].ToString();
              options.Add(option);
            }
          }
        }
        connection.Close();
      }

      return options;
    }

    /// <summary>
    /// Возвращает список параметров для Listbox.
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="command"></param>
    /// <returns></returns>
    public static List<GalririoItemParameter> ReturnGalririoItemParameters(string connection, string command) {
      // Works like ReturnProjectAttributes without the sysname column: the command must return
      // manufacturer, model, value and parameter columns.
      var parameters = new List<GalririoItemParameter>();

      using (var sql = new SQLiteConnection(connection)) {
        sql.Open();

        using (var cmd = sql.CreateCommand()) {
          cmd.CommandText = command;
          cmd.CommandType = System.Data.CommandType.Text;

          using (var reader = cmd.ExecuteReader()) {
            while (reader.Read()) {
              var parameter = new GalririoItemParameter();
              parameter.Manufacturer = reader["manufacturer"].ToString();
              parameter.Model = reader["model"].ToString();
              parameter.Value = reader["value"].ToString();
              // Each row's parameter id is resolved through ReturnValue on a second connection
              // while this reader stays open; a failed lookup leaves empty text.
              parameter.ParameterForeign = ReturnValue(connection, string.Format("SELECT parameter FROM Parameters WHERE id='{0}'", reader["parameter"].ToString().Replace("'", "''")));
              parameters.Add(parameter);
            }
          }

          sql.Close();
        }

        return parameters;
      }
    }
  }
}
