/*
 * Shows every drafting view in the document as a grid row and hands back the one the user picks.
 * Either the submit button or a double-click on a row closes the window and resolves the selected
 * row's id to a View. The caller then reads that View through GetSelectedView.
 * GalririoDraftingView is the row type here and is reused by SelectDraftingViews.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace TelneBex.Views
{
    public partial class ModelViews : Window
    {
        private UIApplication _uiapp;
        /// <summary>
        /// Stays null until a row is confirmed, so GetSelectedView returns null when the window
        /// closes with no selection.
        /// </summary>
        private View _view;

        public ModelViews(UIApplication uiapp)
        {
            InitializeComponent();

            _uiapp = uiapp;

            IEnumerable<ViewDrafting> viewDrafting = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>();

            List<GalririoDraftingView> draftingViews = new List<GalririoDraftingView>();

            foreach (ViewDrafting vd in viewDrafting)
            {
                draftingViews.Add(new GalririoDraftingView(vd));
            }

            DraftingViewsDataGrid.ItemsSource = draftingViews;

        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();

            GalririoDraftingView selected = (GalririoDraftingView)DraftingViewsDataGrid.SelectedItem;
            // When no row is selected, _view keeps its earlier value.
            if (selected != null)
            {
                _view = (View)_uiapp.ActiveUIDocument.Document.GetElement(selected.ID);
            }
        }

        public View GetSelectedView()
        {
            return _view;
        }

        private void DraftingViewsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();

            GalririoDraftingView selected = (GalririoDraftingView)DraftingViewsDataGrid.SelectedItem;
            if (selected != null)
            {
                // The double-click path resolves the selected row exactly as the submit button
                // does.
                _view = (View)_uiapp.ActiveUIDocument.Document.GetElement(selected.ID);
            }
        }

        public class GalririoDraftingView
        {
            public ElementId ID { get; set; }
            public string ViewName { get; set; }
            /// <summary>
            /// Starts false. SelectDraftingViews keeps only the rows where it is true at submit
            /// time.
            /// </summary>
            public bool Check { get; set; }

            public GalririoDraftingView(ViewDrafting vd)
            {
                ID = vd.Id;
                ViewName = vd.Name;
                Check = false;
            }

            /// <summary>
            /// This overload accepts any View and uses its Title, falling back to an empty string,
            /// so non-drafting views can be listed too.
            /// </summary>
            public GalririoDraftingView(View vd)
            {
                ID = vd.Id;
                ViewName = vd.Title ?? "";
                Check = false;
            }
        }
    }

}
