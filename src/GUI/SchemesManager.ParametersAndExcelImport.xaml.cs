/*
 * Handles three actions of the scheme manager window. The first saves a checkbox choice to user
 * settings. The second reads parameter values from every family instance in the active Revit model
 * that matches a loaded item by system name. It writes those values to project attribute storage,
 * and to the parameter database if the user confirms, then reconfigures items whose element has a
 * writable LOCATION or IP parameter. The third replaces the Parameters and Devices tables of the
 * SQLite file beside the model with the contents of a chosen .xlsx sheet. Two property-only
 * classes at the end hold layout and cable-arrow data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TelneBex.Additional;
using TelneBex.SQLite;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using Parameter = Autodesk.Revit.DB.Parameter;
using View = Autodesk.Revit.DB.View;
using WpfApplication = System.Windows.Application;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for SchemesManager.xaml
    /// </summary>
    public partial class SchemesManager : Window
    {
        #region UI - General

        private void RenameObjectsRelatedToModelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The choice is written and saved to user settings at once, so it carries over to
            // later sessions without a separate save step.
            var rename = RenameObjectsRelatedToModelCheckBox.IsChecked.Value;
            Properties.Settings.Default.RenameObjectsRelatedToModel = rename;
            Properties.Settings.Default.Save();
        }

        #endregion
        #region Parameters

        private void UpdateParametersFromModelBTN_Click(object sender, RoutedEventArgs e)
        {
            // This is the folder of the active model, which holds GalririoParameters.sqlite3. The
            // attribute database is created there before the path is checked, so the empty check
            // below guards only the steps that follow.
            var folderPath = Attributes.Static.ProjectAttributesMethods.GetActiveFilePath(_uiapp);
            Attributes.Static.ProjectAttributesMethods.CreateProjectAttributesDataBase(folderPath);
            
            // An empty path ends the handler before any table is created, item refreshed or dialog
            // shown.
            if (folderPath == "")
                return;
            
            // Makes sure the Parameters table exists, with an autoincrement id and a name of up to
            // 200 characters. Later steps can then rely on it even for a new model folder.
            SQLite.SQLiteMethods.RunQuery("Data Source=" + folderPath + "\\GalririoParameters.sqlite3", "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");

            // Every loaded item is refreshed first. Project attributes come from the model folder,
            // and parameters come from the shared library folder keyed by manufacturer and model.
            // The name lists compared against the elements below then match what is stored.
            var data = aivm.GalririoItems;
            var databasePath = "C:\\Users\\Public\\SharedLibrary";
            
            foreach (var item in data)
            {
                item.GetProjectAttributes(folderPath, item.Sysname);
                item.GetParameters(databasePath, item.Manufacturer, item.Model);
            }
            
            // This is a deferred query, so each Contains call below enumerates data again for
            // every element.
            var galririoItemsSystemName = data.Select(x => x.Sysname);
            
            // Every FamilyInstance in the model is a candidate; elements that are not recognised
            // items are filtered out inside the loop.
            FilteredElementCollector collector = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(FamilyInstance));

            // The project units are needed because Revit returns lengths in feet, and the values
            // are stored in the unit the project displays.
            var units = _uiapp.ActiveUIDocument.Document.GetUnits();

            bool updateParametersDatabaseFile = false;
            
            // The database update is offered only when the setting is on and the configured path
            // names an existing file. In both branches, answering No returns before any element is
            // read or written. Only the first branch sets updateParametersDatabaseFile to true.
            if (Properties.Settings.Default.UpdateParametersDatabases && !string.IsNullOrEmpty(Properties.Settings.Default.PathToParametersDatabase) && File.Exists(Properties.Settings.Default.PathToParametersDatabase))
            {
                var messageBoxResult = MessageBox.Show("If you click the Yes button, an attempt will be made to update the parameter databases, project attributes, and standard block attributes. Ensure that you have a backup of the parameter databases. After the parameter database is updated, other users of the database must synchronize the parameters.", "Information", MessageBoxButton.YesNo);
            
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    updateParametersDatabaseFile = true;
                }
            
                else
                {
                    updateParametersDatabaseFile = false;
                    return;
                }
            
            }
            else
            {
                var messageBoxResult = MessageBox.Show("If you click the Yes button, an attempt will be made to update the project attributes and standard block attributes. After use, check the result.", "Information", MessageBoxButton.YesNo);
            
                if (messageBoxResult == MessageBoxResult.No)
                {
                    return;
                }            
            
            }

            foreach (Element element in collector)
            {
                // Elements that do not carry item data give null and are skipped at the check
                // below.
                GalririoItem? galririoItem = GalririoModelObjectClass.GetDataGalririoModelObject(element);

                var parameterSet = element.Parameters;
                var elementParameters = new List<string>();

                if (galririoItem == null) continue;

                // Elements whose system name has no loaded item are skipped. If several loaded
                // items share a system name, FirstOrDefault makes the first one win.
                if (!galririoItemsSystemName.Contains(galririoItem.Sysname))
                    continue;
                var avi = data.FirstOrDefault(x => x.Sysname == galririoItem.Sysname);
                
                if (avi == null) continue;

                // Each project attribute is matched against every element parameter by definition
                // name, and each match is saved. Only String, Double and Integer storage types are
                // written; parameters of any other storage type are passed over.
                foreach (var parameter in avi.ProjectAttributes)
                {
                    foreach (var t in parameterSet)
                    {
                        var p = t as Parameter;
                        if (parameter.Name == p.Definition.Name)
                        {
                            if (p.StorageType == StorageType.String)
                            {
                                SaveProjectAttribute(folderPath, parameter, avi, p.AsString() );
                            }

                            if (p.StorageType == StorageType.Double)
                            {
                                // Length values are converted from Revit's internal feet to the
                                // project's length unit. For example, 3.28084 feet becomes about
                                // 1000 in a millimetre project. The comma is then replaced by a
                                // period, so a culture with a decimal comma stores "1000.5" rather
                                // than "1000,5".
                                if (p.Definition.ParameterType == ParameterType.Length)
                                {
                                    var formatOptions = units.GetFormatOptions(SpecTypeId.Length);
                                    var currentUnit = formatOptions.GetUnitTypeId();
                                    var convertedVal = UnitUtils.Convert(p.AsDouble(), UnitTypeId.Feet, currentUnit);

                                    SaveProjectAttribute(folderPath, parameter, avi, convertedVal.ToString().Replace(",","."));

                                }
                                else
                                {
                                    // Doubles that are not lengths are stored as Revit returns
                                    // them, without unit conversion, and with the same
                                    // comma-to-period replacement.
                                    SaveProjectAttribute(folderPath, parameter, avi, p.AsDouble().ToString().Replace(",", "."));
                                }
                            }

                            if (p.StorageType == StorageType.Integer)
                            {
                                SaveProjectAttribute(folderPath, parameter, avi, p.AsInteger().ToString());
                            }
                        }
                    }
                }

                // Runs only after the user agreed to update the parameter database in the first
                // dialog branch. It uses the same name matching as above, but against the item's
                // parameter list, and saves through SaveParameter.
                if (updateParametersDatabaseFile)
                {
                    foreach (var parameter in avi.Parameters)
                    {
                        foreach (var t in parameterSet)
                        {
                            var p = t as Parameter;
                            if (parameter.Name == p.Definition.Name)
                            {
                                if (p.StorageType == StorageType.String)
                                {
                                    SaveParameter(parameter, avi, p.AsString());
                                }

                                if (p.StorageType == StorageType.Double)
                                {
                                    if (p.Definition.ParameterType == ParameterType.Length)
                                    {
                                        // The raw value goes through its string form and
                                        // SQLiteMethods.GetDouble with 0 as the second argument
                                        // before conversion. Unlike the project attribute path,
                                        // these values are saved without the comma replacement.
                                        var digitAsDouble = SQLiteMethods.GetDouble(p.AsDouble().ToString(), 0);
                                        var formatOptions = units.GetFormatOptions(SpecTypeId.Length);
                                        var currentUnit = formatOptions.GetUnitTypeId();
                                        var convertedVal = UnitUtils.Convert(digitAsDouble, UnitTypeId.Feet, currentUnit);

                                        SaveParameter(parameter, avi, convertedVal.ToString());

                                    }
                                    else
                                    {
                                        SaveParameter(parameter, avi, p.AsDouble().ToString());
                                    }
                                }

                                if (p.StorageType == StorageType.Integer)
                                {
                                    SaveParameter(parameter, avi, p.AsInteger().ToString());
                                }
                            }
                        }
                    }
                }
                
                // Only writable parameters named LOCATION or IP are considered, compared
                // case-insensitively through ToUpper. If several match one name, the last one seen
                // sets the value.
                bool containsLocation = false;
                bool containsIp = false;
                string loc = string.Empty;
                string ip = string.Empty;
                
                foreach (Parameter p in parameterSet)
                {
                    if (p.IsReadOnly == false)
                    {
                        if (p.Definition.Name.ToUpper() == "LOCATION")
                        {
                            containsLocation = true;
                            loc = p.AsString();
                        }

                        if (p.Definition.Name.ToUpper() == "IP")
                        {
                            containsIp = true;
                            ip = p.AsString();
                        }
                    }      
                    elementParameters.Add(p.Definition.Name);
                }
                
                // Both flags are plain bools, so the non-short-circuit | and & give the same
                // results as || and &&.
                if (containsLocation | containsIp)
                {
                    // A copy of the item takes the new values, so Reconfigure receives both the
                    // old and the updated item. This happens whenever either parameter exists,
                    // even if its value equals the item's current one.
                    var newGalririoItem = Additional.RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(galririoItem);

                    if (containsLocation & containsIp)
                    {
                        newGalririoItem.Location = loc;
                        newGalririoItem.IP = ip;
                    }
                    else if (containsLocation)
                    {
                        newGalririoItem.Location = loc;
                    }
                    else if (containsIp)
                    {
                        newGalririoItem.IP = ip;
                    }
                    Reconfigure(galririoItem, newGalririoItem);
                }
            }
            
            // Shown once after all elements have been processed.
            MessageBox.Show("Done");
        }

        #endregion

        #region ImportFromExcel
        private void ImportExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var dialog = new Microsoft.Win32.OpenFileDialog();

                dialog.DefaultExt = ".xlsx"; 
                // The filter offers only .xlsx files.
                dialog.Filter = "Excel documents (.xlsx)|*.xlsx";
                
                if (dialog.ShowDialog() == true)
                {
                    SpreadsheetLight.SLDocument sl = null;
                    try
                    {
                        sl = new SpreadsheetLight.SLDocument(dialog.FileName);
                        Dictionary<string, string> headersIdList = new Dictionary<string, string>();
                        // If the path is empty, the return below still runs the finally block. The
                        // workbook is disposed there, and the cursor is reset even though it was
                        // never changed.
                        var path = Attributes.Static.ProjectAttributesMethods.GetActiveFilePath(_uiapp);
                        Attributes.Static.ProjectAttributesMethods.CreateProjectAttributesDataBase(path);
                        
                        if (path == "")
                            return;
                        
                        Mouse.OverrideCursor = Cursors.Wait;
                        
                        // The statistics describe the used range of the sheet the workbook opened
                        // on. Row 1 holds headers. Columns 1 to 3 hold sysname, manufacturer and
                        // model, and each column from 4 up to EndColumnIndex is one parameter.
                        SpreadsheetLight.SLWorksheetStatistics stats = sl.GetWorksheetStatistics();

                        // Nothing is imported when the database file is missing, but "Done" is
                        // still shown.
                        if (File.Exists(path + "\\GalririoParameters.sqlite3"))
                        {
                            // Emptying and refilling both tables run in the one transaction on
                            // this connection, so a failure anywhere leaves the old parameter and
                            // device data as it was.
                            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + path + "\\GalririoParameters.sqlite3"))
                            {
                                connection.Open();

                                using (var transaction = connection.BeginTransaction())
                                {
                                    // Clearing Parameters and deleting its sqlite_sequence row
                                    // resets the autoincrement counter. New ids then start at 1:
                                    // the first distinct header in column 4 gets id 1, the next
                                    // distinct header gets id 2, and so on.
                                    using (var query = new SQLiteCommand("DELETE from Parameters", connection)) query.ExecuteNonQuery();
                                    using (var query = new SQLiteCommand("DELETE FROM sqlite_sequence WHERE name='Parameters'", connection)) query.ExecuteNonQuery();

                                    for (int i = 4; i <= stats.EndColumnIndex; i++)
                                    {
                                        string header = sl.GetCellValueAsString(1, i);
                                        // Single quotes are doubled because the header is placed
                                        // inside a quoted SQL string literal rather than bound as
                                        // a parameter.
                                        string escapedHeader = header?.Replace("'", "''");
                                        string selectIdQuery = string.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", escapedHeader);

                                        try
                                        {
                                            string resId;
                                            // ExecuteScalar returns null when no row matches, and
                                            // Convert.ToString turns that into an empty string.
                                            // The empty check below therefore means "not yet
                                            // inserted".
                                            using (var query = new SQLiteCommand(selectIdQuery, connection)) resId = Convert.ToString(query.ExecuteScalar());
                                            if (resId == "")
                                            {
                                                // The insert is followed by the same select to read
                                                // the id just assigned. A repeated header finds its
                                                // existing id instead. Adding it to headersIdList
                                                // then throws for the duplicate key, and the catch
                                                // ignores it, so the first mapping stays and later
                                                // lookups of that header still succeed.
                                                using (var query = new SQLiteCommand(string.Format("INSERT INTO Parameters(parameter) SELECT '{0}' WHERE NOT EXISTS(SELECT 1 FROM Parameters WHERE parameter = '{0}');", escapedHeader), connection)) query.ExecuteNonQuery();
                                                using (var query = new SQLiteCommand(selectIdQuery, connection)) resId = Convert.ToString(query.ExecuteScalar());
                                            }
                                            headersIdList.Add(header, resId);
                                        }
                                        catch (Exception ex)
                                        {
                                            // ignored
                                        }
                                    }

                                    // Devices is emptied and its counter reset in the same
                                    // transaction. The table is not created here, so it must
                                    // already exist in the file.
                                    using (var query = new SQLiteCommand("DELETE from Devices", connection)) query.ExecuteNonQuery();
                                    using (var query = new SQLiteCommand("DELETE FROM sqlite_sequence WHERE name='Devices'", connection)) query.ExecuteNonQuery();
                                    using (var command = new SQLiteCommand(connection))
                                    {
                                        // The command and its five named parameters are built once
                                        // and reused for every cell, with only the values
                                        // changing. REPLACE INTO lets a row that breaks a unique
                                        // constraint of Devices overwrite the existing row instead
                                        // of failing.
                                        command.CommandText = "REPLACE INTO Devices(sysname, manufacturer, model, value, parameter) VALUES (@sysname, @manufacturer, @model, @value, @parameter)";
                                        command.Parameters.Add(new SQLiteParameter("@sysname"));
                                        command.Parameters.Add(new SQLiteParameter("@manufacturer"));
                                        command.Parameters.Add(new SQLiteParameter("@model"));
                                        command.Parameters.Add(new SQLiteParameter("@value"));
                                        command.Parameters.Add(new SQLiteParameter("@parameter"));

                                        // Columns form the outer loop and rows the inner loop, and
                                        // each data cell becomes one Devices row holding the row's
                                        // three key cells, the cell value and the header's id. For
                                        // example, 10 data rows and 3 parameter columns give 30
                                        // executions.
                                        for (int column = 4; column <= stats.EndColumnIndex; column++)
                                        {
                                            string currentHeader = sl.GetCellValueAsString(1, column);
                                            // Throws KeyNotFoundException if this header was
                                            // skipped by the catch in the header loop, which
                                            // aborts the whole import before Commit; the
                                            // transaction then rolls back, and Parameters and
                                            // Devices keep their old rows.
                                            string idFromHeader = headersIdList[currentHeader];

                                            for (int i = 2; i <= stats.EndRowIndex; i++)
                                            {
                                                try
                                                {
                                                    string sysname = sl.GetCellValueAsString(i, 1);
                                                    string manufacturer = sl.GetCellValueAsString(i, 2);
                                                    string model = sl.GetCellValueAsString(i, 3);

                                                    // A row is skipped only when all three key cells are
                                                    // empty. Partly filled rows, and empty value cells,
                                                    // are still written.
                                                    if (String.IsNullOrEmpty(sysname) && String.IsNullOrEmpty(manufacturer) && String.IsNullOrEmpty(model))
                                                    {
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        command.Parameters["@sysname"].Value = sysname;
                                                        command.Parameters["@manufacturer"].Value = manufacturer;
                                                        command.Parameters["@model"].Value = model;
                                                        command.Parameters["@value"].Value = sl.GetCellValueAsString(i, column);
                                                        command.Parameters["@parameter"].Value = idFromHeader;
                                                        command.ExecuteNonQuery();
                                                    }
                                                }
                                                catch (Exception exception)
                                                {
                                                }
                                            }
                                        }
                                    }

                                    // Nothing done since BeginTransaction is saved until this
                                    // commit.
                                    transaction.Commit();
                                }

                                connection.Close();
                            }

                        }
                        MessageBox.Show("Done");
                    }
                    catch (Exception exception)
                    {
                        // Errors from reading the workbook or from the database are reported here;
                        // the finally block below still restores the cursor.
                        MessageBox.Show(exception.Message);
                    }
                    finally
                    {
                        // Disposed on every path, including the early return and an exception.
                        sl?.Dispose();
                        Mouse.OverrideCursor = null;
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches errors raised outside the inner block, such as while creating or showing
                // the file dialog.
                MessageBox.Show(exception.Message);
            }
        }
        #endregion

        /// <summary>
        /// Holds one item with its X and Y position, block and panel sizes, connector spacing, the
        /// names of its incoming and outgoing connectors, lists of distances for each side, and a
        /// list of filter strings.
        /// </summary>
        public class GalririoItemCoordinates
        {
            public GalririoItem? Item { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public List<string>? Filters { get; set; }
            public double BlockWidth { get; set; }
            public double PanelWidth { get; set; }
            public double DistanceBetweenConnectors { get; set; }
            public List<string>? ConnectorsIn { get; set; }
            public List<string>? ConnectorsOut { get; set; }
            public List<double>? ConnectorsInDistances { get; set; }
            public List<double>? ConnectorsOutDistances { get; set; }
            public double BlockHeight { get; set; }
        }

        /// <summary>
        /// Describes a cable arrow by cable name, type, start point, position and direction text,
        /// and the connector it belongs to.
        /// </summary>
        public class FeatherArrowInfo
        {
            public string? CableName { get; set; }
            public string? Type { get; set; }
            public double StartX { get; set; }
            public double StartY { get; set; }
            public string? Position { get; set; }
            public string? Direction { get; set; }
            public ConnectorInfo? Connector { get; set; }
        }
    }
}
