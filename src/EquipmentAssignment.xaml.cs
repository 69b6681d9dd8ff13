/*
 * Manages equipment assignments for Revit elements from two sources. The first is a view-model
 * grid with a family filter and a description search; the constructor creates the assignments
 * folder and XML file when they are missing, before that view model is built. The second is a grid
 * of rows read from an `Assignments` table in a SQLite database; the table is checked and created
 * if needed before it is read. Each assign button hides the window, lets the user pick elements in
 * the active document, stores the selected grid item on every picked element in one transaction,
 * and then reopens the window modally.
 */
using TelneBex.Additional;
using TelneBex.Assignments;
using TelneBex.GUI;
using TelneBex.Properties;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelneBex
{
    /// <summary>
    /// One row of the SQLite `Assignments` table, with one property per column that
    /// `LoadAssignments` reads and the search box filters.
    /// </summary>
    public class Assignment
    {
        public string Family { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
    }
    /// <summary>
    /// Lógica de interacción para EquipmentAssignment.xaml
    /// </summary>
    public partial class EquipmentAssignment : Window
    {
        /// <summary>
        /// Backs `EquipmentDataGrid`. Its `EquipAssigns` supplies the family names for the combo
        /// box, and `UpdateWithFilter` and `ViewModelUpdate` refresh it.
        /// </summary>
        private EquipmentAssignmentViewModel eavm;
        private UIApplication _uiapp;
        readonly string _assignmentsFolder = Settings.Default.AssignmentFolder;
        readonly string _assignmentsFile = Settings.Default.AssignmentFile;
        /// <summary>
        /// Holds the full set of database rows from the last load. Each search filters this list
        /// rather than the grid's current items, so clearing the search box brings every row back.
        /// </summary>
        private List<Assignment> allAssignments = new List<Assignment>();

        public EquipmentAssignment(UIApplication uiapp)
        {

            InitializeComponent();
            if (!Directory.Exists(_assignmentsFolder))
            {
                Directory.CreateDirectory(_assignmentsFolder);
            }
            if (!File.Exists(_assignmentsFile))
            {
                TelneBex.XML.CreateXML("Assignments.xml", _assignmentsFile);
            }
            _uiapp = uiapp;
            eavm = new EquipmentAssignmentViewModel();
            EquipmentDataGrid.DataContext = eavm;

            // Builds the family filter list from distinct families, with "No Filter" first and
            // selected. For example, families A, B, A give ["No Filter", "A", "B"].
            List<string> categories = eavm.EquipAssigns.Select(x => x.Family).Distinct().ToList();
            categories.Insert(0, "No Filter");

            FamilyComboBox.ItemsSource = categories;
            FamilyComboBox.SelectedIndex = 0;

            // The table check runs before the load so that the `SELECT` in `LoadAssignments` finds
            // an `Assignments` table even in a new database file.
            string parametersFolder = @"C:\Users\Public\SharedLibrary";
            string parametersFile = Path.Combine(parametersFolder, @"Parameters.sqlite3");
            CheckIfTableExists(parametersFile);
            LoadAssignments(parametersFile);
        }

        public void CheckIfTableExists(string path)
        {
            try
            {
                string connectionString = $"Data Source={path};";
                using (var connection = new System.Data.SQLite.SQLiteConnection(connectionString))
                {
                    connection.Open();

                    //  Check if table exists
                    string checkTableSql = @"
                SELECT name FROM sqlite_master 
                WHERE type='table' AND name='Assignments';";

                    bool tableExists = false;
                    using (var command = new System.Data.SQLite.SQLiteCommand(checkTableSql, connection))
                    using (var reader = command.ExecuteReader())
                    {
                        // The query yields a row only when a table named `Assignments` exists.
                        tableExists = reader.HasRows;
                    }

                    //  If table doesn't exist, create it
                    if (!tableExists)
                    {
                        string createTableSql = @"
                    CREATE TABLE Assignments (
                        Family TEXT,
                        Manufacturer TEXT,
                        Model TEXT,
                        Description TEXT
                    );";

                        using (var createCommand = new System.Data.SQLite.SQLiteCommand(createTableSql, connection))
                        {
                            createCommand.ExecuteNonQuery();
                        }

                        Console.WriteLine("Table 'Assignments' has been created.");
                    }
                    else
                    {
                        Console.WriteLine("Table 'Assignments' already exists.");
                    }
                    //  Check if relevant columns exist and are of correct type
                    string pragmaSql = "PRAGMA table_info(Assignments);";
                    bool hasManufacturer = false, hasModel = false, hasDescription = false;

                    using (var command = new System.Data.SQLite.SQLiteCommand(pragmaSql, connection))
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string colName = reader["name"].ToString();
                            // The type is upper-cased so that a column declared as "text" still
                            // counts as TEXT.
                            string colType = reader["type"].ToString().ToUpper();

                            if (colName == "Manufacturer" && colType == "TEXT") hasManufacturer = true;
                            else if (colName == "Model" && colType == "TEXT") hasModel = true;
                            else if (colName == "Description" && colType == "TEXT") hasDescription = true;
                        }
                    }

                    if (hasManufacturer && hasModel && hasDescription)
                        Console.WriteLine("All required columns are present.");
                    else
                        Console.WriteLine("Some required columns are missing or have wrong types.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{ex.Message}");
            }

        }


        // Load assignments from the database
        private void LoadAssignments(string path)
        {
            // No exception is caught in this method, so an open or query failure propagates to the
            // constructor.
            string connectionString = $"Data Source={path};";

            var assignmentList = new List<Assignment>();

            using (var connection = new System.Data.SQLite.SQLiteConnection(connectionString))
            {
                connection.Open();

                string sql = "SELECT Family, Manufacturer, Model, Description FROM Assignments;";

                using (var command = new System.Data.SQLite.SQLiteCommand(sql, connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var assignment = new Assignment
                        {
                            Family = reader["Family"].ToString(),
                            Manufacturer = reader["Manufacturer"].ToString(),
                            Model = reader["Model"].ToString(),
                            Description = reader["Description"].ToString()
                        };

                        assignmentList.Add(assignment);
                    }
                }
            }
            // The grid gets `assignmentList`, and a separate copy is kept for searching, so later
            // changes to the grid's source do not shrink the searchable set.
            allAssignments = new List<Assignment>(assignmentList);
            AssignmentsDatagrid.ItemsSource = assignmentList;
        }



        /// <summary>
        /// Hides the window so the user can pick elements in the model. If picking is cancelled,
        /// `references` stays empty, the loop never runs, and the transaction commits without any
        /// `StoreData` call. The item selected in `EquipmentDataGrid` is stored on each picked
        /// element.
        /// </summary>
        private void AssignBTN_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            List<Autodesk.Revit.DB.Reference> references = new List<Autodesk.Revit.DB.Reference>();
            try
            {
                references = _uiapp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element).ToList();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {

            }

            var selectedItemClass = EquipmentDataGrid.SelectedItem as EquipmentAssignmentClass;
            // Revit requires an open transaction to change the document. Storing on all picked
            // elements in one transaction makes them a single undo step.
            using (Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(_uiapp.ActiveUIDocument.Document, "Assignments"))
            {
                tr.Start();
                foreach (var reference in references)
                {
                    Autodesk.Revit.DB.Element element = _uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                    RevitAssignmentClass.StoreData("", selectedItemClass, element);
                }
                tr.Commit();
            }

            this.ShowDialog();
        }

        /// <summary>
        /// Reapplies the filter with the current search text, so the family and description filters
        /// always act together.
        /// </summary>
        private void FamilyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string family = (string)FamilyComboBox.SelectedItem;
            eavm.UpdateWithFilter(family, DescriptionSearchTextBox.Text);
        }

        private void DescriptionSearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            eavm.UpdateWithFilter((string)FamilyComboBox.SelectedItem, DescriptionSearchTextBox.Text);
        }

        /// <summary>
        /// The view model is refreshed unless the dialog result is exactly false, so a null result
        /// also triggers a refresh.
        /// </summary>
        private void AddBTN_Click(object sender, RoutedEventArgs e)
        {
            xmlEntityCreator entityCreator = new xmlEntityCreator();
            entityCreator.ShowDialog();
            var result = entityCreator.DialogResult;

            if (result == false) { }
            else eavm.ViewModelUpdate();
        }

        /// <summary>
        /// Removes each selected item from the XML file, then reloads the view model. The family
        /// list is rebuilt and reset to "No Filter" because a removed item may have been the last
        /// of its family.
        /// </summary>
        private void RemoveBTN_Click(object sender, RoutedEventArgs e)
        {

            var itemsToRemove = EquipmentDataGrid.SelectedItems;

            foreach (EquipmentAssignmentClass item in itemsToRemove)
            {
                TelneBex.XML.RemoveFromXML(_assignmentsFile, item);
            }

            eavm.ViewModelUpdate();
            List<string> categories = eavm.EquipAssigns.Select(x => x.Family).Distinct().ToList();
            categories.Insert(0, "No Filter");
            FamilyComboBox.ItemsSource = categories;
            FamilyComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Trims and lower-cases the text, then keeps rows whose Manufacturer, Model or Description
        /// contains it; a null field never matches, and Family is not searched. For example, " ABB"
        /// becomes "abb" and matches Manufacturer "ABB Ltd". An empty filter keeps every row that
        /// has at least one non-null field, since `Contains("")` is true.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            string filter = SearchTextBox.Text.Trim().ToLower();

            var filtered = allAssignments.FindAll(a =>
                (a.Manufacturer?.ToLower().Contains(filter) ?? false) ||
                (a.Model?.ToLower().Contains(filter) ?? false) ||
                (a.Description?.ToLower().Contains(filter) ?? false)
            );

            AssignmentsDatagrid.ItemsSource = filtered;
        }

        /// <summary>
        /// Follows the same pick, transaction and reopen flow as `AssignBTN_Click`, but stores the
        /// `Assignment` selected in the database grid.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            List<Autodesk.Revit.DB.Reference> references = new List<Autodesk.Revit.DB.Reference>();
            try
            {
                references = _uiapp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element).ToList();
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {

            }

            var selectedItemClass = AssignmentsDatagrid.SelectedItem as Assignment;
            using (Autodesk.Revit.DB.Transaction tr = new Autodesk.Revit.DB.Transaction(_uiapp.ActiveUIDocument.Document, "Assignments"))
            {
                tr.Start();
                foreach (var reference in references)
                {
                    Autodesk.Revit.DB.Element element = _uiapp.ActiveUIDocument.Document.GetElement(reference.ElementId);
                    RevitAssignmentClass.StoreData("", selectedItemClass, element);
                }
                tr.Commit();
            }

            this.ShowDialog();
        }
    }
}
