/*
 * Lists the groups in the active view that carry a stored link record (a Sysname and an element
 * id), and lets the user jump to a linked element or delete links. UpdateDataGrid scans every
 * non-type element in the active view and reads each Group's record through
 * ViewSchemes.GetViewSchemesData. It keeps records with a non-empty Sysname, flags any whose id no
 * longer resolves, and binds the list sorted by Sysname. DeleteConnection_Click rescans the view,
 * strips the record from each group whose stored id matches a selected row, and then rebuilds the
 * grid through UpdateDataGrid.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TelneBex.Views
{
    public partial class AvcItems : Window
    {
        /// <summary>
        /// Revit application handle that supplies the active document and view for every scan,
        /// navigation and deletion in this window.
        /// </summary>
        private UIApplication _uiapp;

        public AvcItems(UIApplication uiapp)
        {
            InitializeComponent();
            _uiapp = uiapp;
            // Must run after _uiapp is assigned, because UpdateDataGrid reads the active document
            // through it.
            UpdateDataGrid();
        }

        public void UpdateDataGrid()
        {
            // Passing the active view's id limits the scan to elements in that view, and element
            // types are excluded.
            FilteredElementCollector collector = new FilteredElementCollector(this._uiapp.ActiveUIDocument.Document, this._uiapp.ActiveUIDocument.ActiveView.Id).WhereElementIsNotElementType();
            List<GalririoViewConnect> galririoViewConnects = new List<GalririoViewConnect>();

            foreach (Element e in collector)
            {
                if (e is Group)
                {
                    Group g = (Group)e;

                    // A failure while reading one group skips only that group, and the scan
                    // carries on.
                    try
                    {
                        GalririoViewConnect link = ViewSchemes.GetViewSchemesData(g);

                        // GetViewSchemesData returns an empty Sysname when the group has no record
                        // or reading it fails, so only groups with a real link get through.
                        if (link.Sysname != "")
                        {
                            // A stored id that no longer resolves gives null. Such a row is still
                            // listed, with Exists changed from its default "Yes" to "No".
                            Element elementWithId = _uiapp.ActiveUIDocument.Document.GetElement(link.ID);

                            if (elementWithId == null)
                            {
                                link.Exists = "No";
                            }

                            galririoViewConnects.Add(link);
                        }
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }

            // Sort List Based on Sysname
            galririoViewConnects = galririoViewConnects.OrderBy(x => x.Sysname).ToList();
            // Assigning a new list replaces the grid contents, which is how a rescan refreshes the
            // grid.
            AvConnectedDataGrid.ItemsSource = galririoViewConnects;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }       

        /// <summary>
        /// Hides the window while Revit zooms to the selected row's element and selects it, then
        /// reopens the window modally.
        /// </summary>
        private void GoToModelElement_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            // With no row selected, link is null, and the access to link.ID inside the try below
            // lands in the catch and its message.
            GalririoViewConnect link = (GalririoViewConnect)AvConnectedDataGrid.SelectedItem;

            try
            {
                List<ElementId> ids = new List<ElementId>();
                ids.Add(link.ID);
                // ShowElements brings the element into view, and SetElementIds makes it the
                // current selection in place of any earlier one.
                _uiapp.ActiveUIDocument.ShowElements(ids);
                _uiapp.ActiveUIDocument.Selection.SetElementIds(ids);
            }
            catch (System.Exception)
            {
                MessageBox.Show("No elements connected.");
            }            
            ShowDialog();
        }

        /// <summary>
        /// Rescans the view because a row holds only the record's data, not the group that stores
        /// it, and the group is needed to delete the entity.
        /// </summary>
        private void DeleteConnection_Click(object sender, RoutedEventArgs e)
        {
            FilteredElementCollector collector = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView.Id).WhereElementIsNotElementType();

            foreach (Element element in collector)
            {
                if (element is Group)
                {
                    Group group = (Group)element;

                    try
                    {
                        GalririoViewConnect connectedData = ViewSchemes.GetViewSchemesData(group);

                        if (connectedData.Sysname != "")
                        {
                            // Every selected row is compared with each group's stored id, so
                            // several groups pointing at the same element all lose their record
                            // when that one row is selected.
                            foreach (GalririoViewConnect avc in AvConnectedDataGrid.SelectedItems)
                            {
                                if (connectedData.ID == avc.ID)
                                {
                                    // Revit allows document changes only inside a started
                                    // transaction, so each removal is wrapped and committed on its
                                    // own.
                                    using (Transaction t = new Transaction(_uiapp.ActiveUIDocument.Document, "ConnectModelAndSchematics"))
                                    {
                                        t.Start();
                                        ViewSchemes.RemoveViewSchemesData(_uiapp.ActiveUIDocument.Document, group);
                                        t.Commit();
                                    }
                                }
                            }
                        }
                    }
                    catch (System.Exception err)
                    {
                        // A link that can't be removed is reported, and the other groups are
                        // still processed.
                        MessageBox.Show(err.Message);
                    }
                }
            }

            // Rebuilds the grid from the document so that removed links disappear.
            UpdateDataGrid();
        }
    }
}
