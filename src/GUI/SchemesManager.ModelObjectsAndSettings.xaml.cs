/*
 * Event handlers and helpers of the SchemesManager window for its model-object grid, cable table
 * export, layout settings and parameter databases. Each checkbox and width text box writes its
 * value straight into Settings.Default and saves it. Reconfigure later reads
 * UseOnlyActiveDraftingView, and SaveParameter reads PathToParametersDatabase. Grid edits, deletes
 * and highlights become calls on GalririoModelObjectClass, followed by refreshes of aivm and movm.
 * Parameter values flow from the project SQLite database and the shared library into the
 * GalririoItems, and UpdateModelInstancesBTN_Click writes them onto family instances through
 * SetParameterValue; SaveProjectAttribute and SaveParameter store edited values back.
 */
using TelneBex.Additional;
using TelneBex.Attributes.GUI;
using TelneBex.Attributes.Static;
using TelneBex.Properties;
using TelneBex.SQLite;
using TelneBex.Tables;
using TelneBex.Views;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using View = Autodesk.Revit.DB.View;
using Settings = TelneBex.Properties.Settings;

namespace TelneBex.GUI
{
    /// <summary>
    /// Логика взаимодействия для SchemaesManager.xaml
    /// </summary>
    public partial class SchemesManager : Window
    {
        /// <summary>
        /// Returns the unit direction from the line's start point to its end point, or null when
        /// its location is not a curve. Example: a line from (0,0,0) to (3,4,0) gives (0.6,0.8,0).
        /// </summary>
        Autodesk.Revit.DB.XYZ GetVector(Autodesk.Revit.DB.DetailLine line)
        {
            if (line.Location is LocationCurve locationCurve)
            {
                var curve = locationCurve.Curve;
                var vector = curve.GetEndPoint(1) - curve.GetEndPoint(0);
                return vector.Normalize();
            }
            return null;
        }

        /// <summary>
        /// Computes the unsigned angle in degrees, from 0 to 180, as the arccosine of the dot
        /// product divided by both lengths, so the vectors need not be normalized. Example: (1,0,0)
        /// and (0,1,0) give a dot product of 0 and an angle of 90; swapping the arguments gives the
        /// same result.
        /// </summary>
        double GetAngleBetweenVectors(Autodesk.Revit.DB.XYZ v1, Autodesk.Revit.DB.XYZ v2)
        {
            var dotProduct = v1.DotProduct(v2);
            var length1 = v1.GetLength();
            var length2 = v2.GetLength();
            var cosineOfAngle = dotProduct / (length1 * length2);
            var angleInRadians = System.Math.Acos(cosineOfAngle);
            var angleInDegrees = angleInRadians * (180 / System.Math.PI);

            return angleInDegrees;
        }

        /// <summary>
        /// Converts a millimetre length to feet by dividing it by _footToMm, since Revit stores
        /// lengths in feet.
        /// </summary>
        static double MmToFoot(double length)
        {
            return length / _footToMm;
        }

        /// <summary>
        /// Sums the Power text of the given items, which are cast to GalririoItem, and shows the
        /// total in PowerTextBlock. Text is parsed by GetDouble, so "1,5" and "1.5" both add 1.5.
        /// </summary>
        private void GetAllPower(System.Collections.IList itemlist)
        {
            try
            {
                double power = 0;
                foreach (GalririoItem item in itemlist)
                {
                    // Every non-empty Power string is added, so a one-character value such as
                    // "5" is counted. A null Power throws, the catch swallows it, and the label
                    // keeps its previous total.
                    if (item.Power.Length > 0) power += GetDouble(item.Power, 0);
                }

                // Any exception in the loop skips this line, so the label keeps its previous
                // total.
                PowerTextBlock.Text = power.ToString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Accepts either a comma or a dot as the decimal mark by turning commas into dots before
        /// parsing with a dot separator. Example: "2,75" becomes "2.75" and returns 2.75. When
        /// parsing fails, TryParse leaves result at 0, so 0 is returned.
        /// </summary>
        public static double GetDouble(string value, double defaultValue)
        {
            value = value.Replace(",", ".");
            double result;
            double.TryParse(value, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." }, out result);
            return result;
        }

        /// <summary>
        /// Asks the user for drafting views. Only when the dialog is confirmed are the chosen views
        /// kept in currentlySelectedViews and aivm refreshed with them; a cancelled dialog leaves
        /// both unchanged.
        /// </summary>
        private void CheckModelBTN_Click(object sender, RoutedEventArgs e)
        {
            SelectDraftingViews window = new SelectDraftingViews(_uiapp, true);
            if (window.ShowDialog().GetValueOrDefault())
            {
                List<Views.ModelViews.GalririoDraftingView> viewList = window.GetList();
                currentlySelectedViews = viewList;

                aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, true, viewList);
            }
        }

        /// <summary>
        /// Captures the row's Sysname before editing starts. CellEditEnding compares the new text
        /// against this value, so this handler must run first for each edit.
        /// </summary>
        private void ModelObjectsDatagrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            GalririoItem avi = (GalririoItem)ModelObjectsDatagrid.SelectedItem;
            if (avi != null)
            {
                _oldSysnameModelObject = avi.Sysname;
            }
        }

        /// <summary>
        /// A rename reaches the model only for a committed edit of the "Sysname" column whose text
        /// differs from the value captured in BeginningEdit. After the rename, movm is refreshed so
        /// the grid shows the model's state.
        /// </summary>
        private void ModelObjectsDatagrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            TextBox editedTextBox = e.EditingElement as TextBox;
            DataGridColumn column = e.Column;
            GalririoItem avi = (GalririoItem)ModelObjectsDatagrid.SelectedItem;
            // An edit cancelled with Escape changes nothing.
            if (e.EditAction == DataGridEditAction.Commit && column.Header.ToString().Equals("Sysname"))
            {
                if (editedTextBox.Text != _oldSysnameModelObject)
                {
                    GalririoModelObjectClass.RenameGalririoModelObjects(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, editedTextBox.Text, avi.ModelObjectId, avi);
                    movm.ModelObjectsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
                }
            }
        }

        /// <summary>
        /// The grid is found through the context menu's PlacementTarget, so this handler works for
        /// whichever DataGrid the menu opens on. Only the single selected item is highlighted, and
        /// only when it has a ModelObjectId.
        /// </summary>
        private void HighlightModelObject_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            ContextMenu menu = (ContextMenu)item.Parent;
            DataGrid grid = (DataGrid)menu.PlacementTarget;

            GalririoItem avi = (GalririoItem)grid.SelectedItem;
            if (avi != null)
            {
                if (avi.ModelObjectId != null)
                {
                    GalririoModelObjectClass.HighlightGalririoModelObjects(_uiapp, _uiapp.ActiveUIDocument.ActiveView, avi.ModelObjectId);
                }
            }
        }

        private void ModelObjectsDatagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Deletes the model object of every selected row, then refreshes aivm and movm once after
        /// all deletions instead of once per row.
        /// </summary>
        private void DeleteModelObject_Click(object sender, RoutedEventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            ContextMenu menu = (ContextMenu)item.Parent;
            DataGrid grid = (DataGrid)menu.PlacementTarget;

            // These are the rows of the grid the context menu was opened on.
            System.Collections.IList selectedItems = grid.SelectedItems;
            foreach (var selectedItem in selectedItems)
            {
                GalririoItem avi = (GalririoItem)selectedItem;
                if (avi != null)
                {
                    GalririoModelObjectClass.DeleteGalririoModelObjects(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, avi.ModelObjectId);
                }
            }
            aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
            movm.ModelObjectsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
        }

        /// <summary>
        /// Each checkbox handler stores its state and saves at once, so the choice persists across
        /// sessions.
        /// </summary>
        private void ShowOldCheckBox_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.ShowOldMethods = (bool)ShowOldCheckBox.IsChecked;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Reconfigure reads this setting to decide whether only the view named in StatusLabel is
        /// processed or every drafting view in the document.
        /// </summary>
        private void UseOnlyActiveDraftingViewCheckBox_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.UseOnlyActiveDraftingView = (bool)UseOnlyActiveDraftingViewCheckBox.IsChecked;
            Properties.Settings.Default.Save();
        }

        private void CopyCableLabelsAndFeathersCheckBoxCheckBox_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.CopyCableLabelsAndFeathers = (bool)CopyCableLabelsAndFeathersCheckBox.IsChecked;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Hides this window while the field dialog and table drawing run, then shows it again
        /// modally. The list holds the column names offered to the user, in the order shown.
        /// </summary>
        private void CreateTableBTN_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            List<string> cableFields = new List<string>();
            cableFields.Add("CableNumber");
            cableFields.Add("SysnameOut");
            cableFields.Add("ConnectorOut");
            cableFields.Add("DescriptionOut");
            cableFields.Add("ModelOut");
            cableFields.Add("LocationOut");

            cableFields.Add("SysnameIn");
            cableFields.Add("ConnectorIn");
            cableFields.Add("DescriptionIn");
            cableFields.Add("ModelIn");
            cableFields.Add("LocationIn");

            cableFields.Add("Cable Type");
            cableFields.Add("Cable Length");




            // Only the rows selected in the cable grid are exported.
            System.Collections.IList itemsList = CableListDatagrid.SelectedItems;
            List<GalririoCable> avcList = new List<GalririoCable>();
            foreach (var item in itemsList)
            {
                GalririoCable avc = (GalririoCable)item;
                avcList.Add(avc);
            }


            // Rows are sorted by CableNumber so the table lists cables in number order whatever
            // the selection order was.
            avcList = avcList.OrderBy(x => x.CableNumber).ToList();

            CableFieldsToExport cableFieldsDialog = new CableFieldsToExport(cableFields);
            cableFieldsDialog.ShowDialog();

            // The table is drawn only when the field dialog is confirmed, with just the fields the
            // user picked.
            if (cableFieldsDialog.DialogResult.GetValueOrDefault())
            {
                List<string> selected = cableFieldsDialog.GetSelectedCableFields();
                Table.DrawTable(selected, avcList, _uiapp.ActiveUIDocument);
            }

            this.ShowDialog();
        }

        /// <summary>
        /// Runs on every keystroke and stores a width of at least 32. Example: "20" is raised to
        /// 32, while "40" is stored as 40. The same clamp-and-save pattern holds for the other
        /// width and height boxes below.
        /// </summary>
        private void BlockWidthTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            double width = SQLiteMethods.GetDouble(BlockWidthTextBox.Text, 32);
            if (width < 32) width = 32;
            Settings.Default.BlockWidth = width;
            Settings.Default.Save();
        }

        /// <summary>
        /// Space height has a floor of 4: "2" is stored as 4.
        /// </summary>
        private void SpaceHeightTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            double height = SQLiteMethods.GetDouble(SpaceHeightTextBox.Text, 4);
            if (height < 4) height = 4;
            Settings.Default.SpaceHeight = height;
            Settings.Default.Save();
        }

        private void AddFirstLastSpaceCheckBox_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.AddFirstLastSpace = (bool)AddFirstLastSpaceCheckBox.IsChecked;
            Settings.Default.Save();
        }

        /// <summary>
        /// Both panel widths share the floor defaultPanelValue.
        /// </summary>
        private void PatchPanelTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            double width = SQLiteMethods.GetDouble(PatchPanelTextBox.Text, defaultPanelValue);
            if (width < defaultPanelValue) width = defaultPanelValue;
            Settings.Default.PatchPanelWidth = width;
            Settings.Default.Save();
        }

        private void TerminationPanelTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            double width = SQLiteMethods.GetDouble(TerminationPanelTextBox.Text, defaultPanelValue);
            if (width < defaultPanelValue) width = defaultPanelValue;
            Settings.Default.TerminationPanelWidth = width;
            Settings.Default.Save();
        }

        /// <summary>
        /// Maps the parameter's storage type to a name. Every type other than Integer and Double,
        /// including ElementId and None, is reported as "String".
        /// </summary>
        public string GetParameterStorageType(Autodesk.Revit.DB.Parameter parameter)
        {
            StorageType storageType = parameter.StorageType;
            switch (storageType)
            {
                case StorageType.Integer:
                return "Integer";
                case StorageType.Double:
                return "Double";
                case StorageType.String:
                return "String";
                default:
                return "String";
            }
        }

        /// <summary>
        /// Writes text into a parameter according to its parameter type. Each check is a separate
        /// if, but a parameter has a single type, so at most one branch runs; a type matched by
        /// none of them leaves the parameter unchanged.
        /// </summary>
        private void SetParameterValue(Autodesk.Revit.DB.Parameter parameter, string value)
        {
            Autodesk.Revit.DB.Units units = _uiapp.ActiveUIDocument.Document.GetUnits();
            // Revit stores lengths in feet, areas in square feet, volumes in cubic feet, angles in
            // radians and slopes in its internal slope unit. The text is read in the document's
            // display units and converted. Example: in a millimetre document, "3048" is stored as
            // 10 feet.
            if (parameter.Definition.ParameterType == ParameterType.Length)
            {
                double val = SQLiteMethods.GetDouble(value, 0);
                FormatOptions fo = units.GetFormatOptions(SpecTypeId.Length);
                ForgeTypeId utid = fo.GetUnitTypeId();
                parameter.Set(UnitUtils.Convert(val, utid, UnitTypeId.Feet));
            }

            // This branch stores the parsed number as is, without any unit conversion.
            if (parameter.Definition.ParameterType == (ParameterType)172)
            {
                double val = SQLiteMethods.GetDouble(value, 0);
                parameter.Set(val);
            }
            // bool.TryParse accepts only "true" or "false", in any case, and stores 1 or 0. Any
            // other text, such as "yes" or "1", leaves the parameter unchanged.
            if (parameter.Definition.ParameterType == ParameterType.YesNo)
            {
                bool result;
                if (bool.TryParse(value, out result))
                {
                    //set the parameter hare
                    parameter.Set(System.Convert.ToInt32(result));
                }
            }

            // Text that is not a whole number, such as "2.5", leaves the parameter unchanged.
            if (parameter.Definition.ParameterType == ParameterType.Integer)
            {
                int result;
                if (int.TryParse(value, out result))
                {
                    //set the parameter hare
                    parameter.Set(result);
                }
            }

            // Text is stored exactly as given, including an empty string.
            if (parameter.Definition.ParameterType == ParameterType.Text)
            {
                parameter.Set(value);
            }
            // Example: in a square-metre document, "1" is stored as about 10.764 square feet.
            if (parameter.Definition.ParameterType == ParameterType.Area)
            {
                double val = SQLiteMethods.GetDouble(value, 0);
                FormatOptions fo = units.GetFormatOptions(SpecTypeId.Area);
                ForgeTypeId utid = fo.GetUnitTypeId();
                parameter.Set(UnitUtils.Convert(val, utid, UnitTypeId.SquareFeet));
            }

            if (parameter.Definition.ParameterType == ParameterType.Volume)
            {
                double val = SQLiteMethods.GetDouble(value, 0);
                FormatOptions fo = units.GetFormatOptions(SpecTypeId.Volume);
                ForgeTypeId utid = fo.GetUnitTypeId();
                parameter.Set(UnitUtils.Convert(val, utid, UnitTypeId.CubicFeet));
            }
            // Example: in a degree document, "180" is stored as pi radians.
            if (parameter.Definition.ParameterType == ParameterType.Angle)
            {
                double val = SQLiteMethods.GetDouble(value, 0);
                FormatOptions fo = units.GetFormatOptions(SpecTypeId.Angle);
                ForgeTypeId utid = fo.GetUnitTypeId();
                parameter.Set(UnitUtils.Convert(val, utid, UnitTypeId.Radians));
            }

            // This branch reads the number in the document's slope display unit and converts it to
            // internal units.
            if (parameter.Definition.ParameterType == (ParameterType)159)
            {
                double val = SQLiteMethods.GetDouble(value, 0);
                FormatOptions fo = units.GetFormatOptions(SpecTypeId.Slope);
                ForgeTypeId utid = fo.GetUnitTypeId();
                parameter.Set(UnitUtils.ConvertToInternalUnits(val, utid));
            }

        }

        /// <summary>
        /// Pushes item data onto the model. Every item first loads its project attributes and
        /// library parameters; then, inside one transaction, each family instance whose Sysname
        /// matches an item gets those values. The write order matters: project attributes first,
        /// library parameters second, and the main properties last, so a later source overwrites an
        /// earlier one on a parameter with the same name.
        /// </summary>
        private void UpdateModelInstancesBTN_Click(object sender, RoutedEventArgs e)
        {
            string path = ProjectAttributesMethods.GetActiveFilePath(_uiapp);

            ProjectAttributesMethods.CreateProjectAttributesDataBase(path);

            // An empty path ends the handler here, before any parameters are loaded or the model
            // is changed.
            if (path == "") return;
            // Creates the Parameters table if absent, so the id lookups in SaveProjectAttribute
            // have a table to query.
            SQLiteMethods.RunQuery("Data Source=" + path + "\\GalririoParameters.sqlite3", "CREATE TABLE IF NOT EXISTS Parameters ( id INTEGER PRIMARY KEY AUTOINCREMENT, parameter VARCHAR(200))");


            // GET PARAMETERS FOR EQUIPMENT
            ObservableCollection<GalririoItem> avItems = aivm.GalririoItems;
            string attributesPath = @"C:\Users\Public\SharedLibrary";

            // Loading must finish before the transaction, because the loops below read
            // ProjectAttributes and Parameters from these same items.
            foreach (GalririoItem avi in avItems)
            {
                avi.GetProjectAttributes(path, avi.Sysname);
                avi.GetParameters(attributesPath, avi.Manufacturer, avi.Model);
            }

            IEnumerable<string> galririoSysnames = avItems.Select(x => x.Sysname);

            FilteredElementCollector filteredElementCollector
                = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                .OfClass(typeof(FamilyInstance));

            using (Transaction transaction = new Transaction(_uiapp.ActiveUIDocument.Document, "Update Attributes"))
            {
                transaction.Start();

                // Only family instances that GetDataGalririoModelObject turns into an item are
                // updated; for the rest it returns null and they are skipped.
                foreach (Autodesk.Revit.DB.Element element in filteredElementCollector)
                {
                    GalririoItem avi = GalririoModelObjectClass.GetDataGalririoModelObject(element);
                    ParameterSet parameters = element.Parameters;
                    List<string> existingParameters = new List<string>();
                    List<string> existingAttributeParameters = new List<string>();
                    List<string> existingProjectParameters = new List<string>();

                    if (avi != null)
                    {
                        if (galririoSysnames.Contains(avi.Sysname))
                        {
                            // When several items share a Sysname, only the first one supplies
                            // values.
                            GalririoItem selItem = avItems.FirstOrDefault(x => x.Sysname == avi.Sysname);
                            if (selItem != null)
                            {
                                foreach (GalririoItemParameter par in selItem.ProjectAttributes)
                                {
                                    foreach (Autodesk.Revit.DB.Parameter parameter in parameters)
                                    {
                                        // Read-only parameters and empty values are skipped, so an
                                        // empty attribute never clears a value already in the
                                        // model.
                                        if (par.Name == parameter.Definition.Name && !parameter.IsReadOnly && !String.IsNullOrEmpty(par.Value))
                                        {
                                            SetParameterValue(parameter, par.Value);
                                            existingProjectParameters.Add(par.Name);
                                        }
                                    }
                                }

                                foreach (GalririoItemParameter par in selItem.Parameters)
                                {
                                    foreach (Autodesk.Revit.DB.Parameter parameter in parameters)
                                    {
                                        if (par.Name == parameter.Definition.Name && !parameter.IsReadOnly && !String.IsNullOrEmpty(par.Value))
                                        {
                                            SetParameterValue(parameter, par.Value);
                                            existingParameters.Add(par.Name);
                                        }
                                    }
                                }

                                foreach (Autodesk.Revit.DB.Parameter parameter in parameters)
                                {
                                    // Names are matched ignoring case, so "Sysname" and "SYSNAME"
                                    // both match. Unlike the loops above, these values are written
                                    // even when empty.
                                    if (!parameter.IsReadOnly)
                                    {
                                        // Set main props if these exist
                                        if (parameter.Definition.Name.ToUpper() == "SYSNAME")
                                        {
                                            SetParameterValue(parameter, selItem.Sysname);
                                        }
                                        if (parameter.Definition.Name.ToUpper() == "MANUFACTURER")
                                        {
                                            SetParameterValue(parameter, selItem.Manufacturer);
                                        }
                                        if (parameter.Definition.Name.ToUpper() == "MODEL")
                                        {
                                            SetParameterValue(parameter, selItem.Model);
                                        }

                                        if (parameter.Definition.Name.ToUpper() == "DESCRIPTION")
                                        {
                                            SetParameterValue(parameter, selItem.Description);
                                        }

                                        if (parameter.Definition.Name.ToUpper() == "LOCATION")
                                        {
                                            SetParameterValue(parameter, selItem.Location);
                                        }

                                        if (parameter.Definition.Name.ToUpper() == "IP")
                                        {
                                            SetParameterValue(parameter, selItem.IP);
                                        }

                                        if (parameter.Definition.Name.ToUpper() == "POWER")
                                        {
                                            SetParameterValue(parameter, selItem.Power);
                                        }
                                    }
                                    
                                    
                                    existingAttributeParameters.Add(parameter.Definition.Name);
                                }
                            }
                        }
                    }
                }
                // All changes are committed together, so the model sees every instance update or
                // none if an exception leaves the block first.
                transaction.Commit();
            }


            MessageBox.Show("Done");
        }


        /// <summary>
        /// Lets the user switch views. On a confirmed choice this window closes and a new
        /// SchemesManager opens for the chosen view. On cancel or any exception, this same window
        /// is shown again.
        /// </summary>
        private void StatusLabel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.Hide();

                TelneBex.Views.ModelViews ms = new TelneBex.Views.ModelViews(_uiapp);
                ms.ShowDialog();

                if (ms.DialogResult.GetValueOrDefault())
                {
                    View view = ms.GetSelectedView();


                    this.Close();
                    SchemesManager window = new SchemesManager(_uiapp, view);
                    window.ShowDialog();
                }
                else
                {
                    this.ShowDialog();
                }

            }
            catch (Exception)
            {
                this.ShowDialog();
            }
        }

        /// <summary>
        /// Doubles single quotes so text can sit inside a quoted SQL literal. Example: "it's"
        /// becomes "it''s". A null value passes through as null.
        /// </summary>
        static string EscapeSql(string text)
        {
            return text == null ? null : text.Replace("'", "''");
        }

        /// <summary>
        /// Stores one attribute value for a device in the project database, with each row keyed by
        /// sysname and parameter id. A missing database file shows a message and writes nothing.
        /// Unlike SaveParameter, no Parameters row is added here for a new name.
        /// </summary>
        public static void SaveProjectAttribute(string drawingFilepath, GalririoItemParameter par, GalririoItem selItem, string value)
        {
            string attribute = par.Name;

            string databasePath = drawingFilepath + "\\GalririoParameters.sqlite3";

            if (!File.Exists(databasePath))
            {
                System.Windows.MessageBox.Show("There is no parameters database");
                return;
            }

            string parameterIndex = SQLiteMethods.ReturnValue("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3", string.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", EscapeSql(attribute)));
            string updatableIndex = SQLiteMethods.ReturnValue("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3", string.Format("SELECT ID FROM Devices WHERE sysname='{0}' and parameter='{1}'", EscapeSql(selItem.Sysname), EscapeSql(parameterIndex)));

            // An empty lookup means no row exists yet, so a new one is inserted and gets a new id.
            // Otherwise REPLACE with the existing id overwrites that row in place, which avoids
            // duplicates for the same sysname and parameter.
            if (updatableIndex == "")
            {
                SQLiteMethods.RunQuery("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3", string.Format("REPLACE INTO Devices(sysname, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}','{4}')", EscapeSql(selItem.Sysname), EscapeSql(selItem.Manufacturer), EscapeSql(selItem.Model), EscapeSql(value), EscapeSql(parameterIndex)));
            }
            else
            {
                SQLiteMethods.RunQuery("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3", string.Format("REPLACE INTO Devices(id, sysname, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}', '{4}', '{5}')",
                                    EscapeSql(updatableIndex), EscapeSql(selItem.Sysname), EscapeSql(selItem.Manufacturer), EscapeSql(selItem.Model), EscapeSql(value), EscapeSql(parameterIndex)));
            }
        }

        /// <summary>
        /// Stores a parameter value for a manufacturer and model pair in every listed library
        /// database: the shared library file and the one chosen in OpenParameterDatabase. Empty
        /// paths are skipped.
        /// </summary>
        public static void SaveParameter(GalririoItemParameter par, GalririoItem selItem, string value)
        {

            List<string> paths = new List<string>() 
            {
                @"C:\Users\Public\SharedLibrary\Parameters.sqlite3",
                Settings.Default.PathToParametersDatabase
            };

            foreach (string path in paths)
            {
                if (!string.IsNullOrEmpty(path))
                {
                    string attribute = par.Name;
                    // A missing file is reported and skipped; the paths after it in the list are
                    // still written.
                    if (!File.Exists(path))
                    {
                        System.Windows.MessageBox.Show("There is no parameters database");
                        continue;
                    }
                    string parameterIndex = SQLiteMethods.ReturnValue("Data Source=" + path, string.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", EscapeSql(attribute)));
                    // A name not yet in this database's Parameters table is added first, so the
                    // Devices row is stored with its id rather than an empty one.
                    if (parameterIndex == "")
                    {
                        using (var connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + path))
                        using (var command = new System.Data.SQLite.SQLiteCommand("INSERT INTO Parameters(parameter) VALUES (@parameter)", connection))
                        {
                            connection.Open();
                            command.Parameters.AddWithValue("@parameter", attribute);
                            command.ExecuteNonQuery();
                        }
                        parameterIndex = SQLiteMethods.ReturnValue("Data Source=" + path, string.Format("SELECT ID FROM Parameters WHERE parameter='{0}'", EscapeSql(attribute)));
                    }
                    // The parameter id is quoted, as in the project database query.
                    string updatableIndex = SQLiteMethods.ReturnValue("Data Source=" + path, string.Format("SELECT ID FROM Devices WHERE manufacturer='{0}' and model='{1}' and parameter='{2}'", EscapeSql(selItem.Manufacturer), EscapeSql(selItem.Model), EscapeSql(parameterIndex)));



                    // As in SaveProjectAttribute, no existing row means an insert, and an existing
                    // id means that row is overwritten.
                    if (updatableIndex == "")
                    {
                        SQLiteMethods.RunQuery("Data Source=" + path, string.Format("REPLACE INTO Devices(manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}' )", EscapeSql(selItem.Manufacturer), EscapeSql(selItem.Model), EscapeSql(value), EscapeSql(parameterIndex)));
                    }
                    else
                    {
                        SQLiteMethods.RunQuery("Data Source=" + path, string.Format("REPLACE INTO Devices(id, manufacturer, model, value, parameter) VALUES ('{0}','{1}','{2}','{3}', '{4}')",
                            EscapeSql(updatableIndex), EscapeSql(selItem.Manufacturer), EscapeSql(selItem.Model), EscapeSql(value), EscapeSql(parameterIndex)));
                    }
                }
            }
        }
        /// <summary>
        /// Applies the changes from avi to newAvi on the matching groups in the chosen drafting
        /// views, then does the same for devices in racks, and refreshes aivm. The view list is
        /// either the single view named in StatusLabel or every drafting view in the document.
        /// </summary>
        private void Reconfigure(GalririoItem avi, GalririoItem newAvi)
        {
            List<ViewDrafting> verifiedViews = new List<ViewDrafting>();
            ViewDrafting currentView = null;

            if (Settings.Default.UseOnlyActiveDraftingView)
            {
                // The view name is whatever follows the pattern in the label. Example: "Current
                // selected view is Rack A" gives "Rack A". When several drafting views share that
                // name, the first one found is used; when none matches, the list stays empty and
                // the rack step falls back to the active view.
                string pattern = "Current selected view is ";
                int startIndex = StatusLabel.Content.ToString().IndexOf(pattern) + pattern.Length;
                string viewName = StatusLabel.Content.ToString().Substring(startIndex);

                Autodesk.Revit.DB.Element selectedView = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                    .OfClass(typeof(ViewDrafting))
                    .FirstOrDefault(x => x.Name == viewName);
                if (selectedView != null)
                {
                    verifiedViews.Add(selectedView as ViewDrafting);
                    currentView = selectedView as ViewDrafting;
                }

            }
            else 
            {
                verifiedViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
                        .OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>().ToList();
            }


            // Type is compared with exact strings, and each type uses its own group name. A type
            // matching none of them goes straight to the rack step.
            if (avi.Type == "Device")
            {
                foreach (ViewDrafting v in verifiedViews)
                {
                    newAvi.Type = "Device";
                    List<ElementId> deviceIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, v);
                    ReconfigureGroups(deviceIds, "GALRIRIO_Device", avi, newAvi);
                }
            }
            else if (avi.Type == "Patch Panel")
            {
                foreach (ViewDrafting v in verifiedViews)
                {
                    newAvi.Type = "Patch Panel";
                    List<ElementId> deviceIds = RalvazoItemsViewModel.GalririoItemsMethods.GetPatchPanels(_uiapp.ActiveUIDocument.Document, v);
                    ReconfigureGroups(deviceIds, "GALRIRIO_PatchPanel", avi, newAvi);
                }
            }
            else if (avi.Type == "Termination Panel")
            {
                foreach (ViewDrafting v in verifiedViews)
                {
                    newAvi.Type = "Termination Panel";
                    List<ElementId> deviceIds = RalvazoItemsViewModel.GalririoItemsMethods.GetTerminationPanels(_uiapp.ActiveUIDocument.Document, v);
                    ReconfigureGroups(deviceIds, "GALRIRIO_TerminationPanel", avi, newAvi);
                }
            }

            // Devices in racks are taken only from the named view when one was found, otherwise
            // from the active view, and aivm is refreshed for that same view.
            if (currentView != null)
            {
                List<ElementId> deviceInRackIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, currentView);
                ReconfigureGroups(deviceInRackIds, "GALRIRIO_DeviceInRack", avi, newAvi);

                aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, currentView, false, null);
            }
            else 
            {
                List<ElementId> deviceInRackIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                ReconfigureGroups(deviceInRackIds, "GALRIRIO_DeviceInRack", avi, newAvi);

                aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
            }
            

            if (currentView != null)
            {
                List<ElementId> deviceInRackIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, currentView);
                ReconfigureGroups(deviceInRackIds, "GALRIRIO_DeviceInRack", avi, newAvi);

                aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, currentView, false, null);
            }
            else
            {
                List<ElementId> deviceInRackIds = RalvazoItemsViewModel.GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
                ReconfigureGroups(deviceInRackIds, "GALRIRIO_DeviceInRack", avi, newAvi);

                aivm.RalvazoItemsUpdate(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, false, null);
            }
        }

        private void UpdateParametersDatabasesCheckBox_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.UpdateParametersDatabases = (bool)UpdateParametersDatabasesCheckBox.IsChecked;
            Settings.Default.Save();
        }

        /// <summary>
        /// The chosen file path is shown and saved as PathToParametersDatabase, which SaveParameter
        /// then writes to along with the shared library database. A cancelled dialog keeps the
        /// previous path.
        /// </summary>
        private void OpenParameterDatabase_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "SQLite files (*.sqlite3)|*.sqlite3|All files (*.*)|*.*";
            openFileDialog.Title = "Select a Database File";

            if (openFileDialog.ShowDialog() == true)
            {
                // User chose a file; display its path
                PathToParameterDatabaseTextBlock.Text = openFileDialog.FileName;
                Properties.Settings.Default.PathToParametersDatabase = openFileDialog.FileName;
                Properties.Settings.Default.Save();
            }
            
        }
    }
}
