/*
 * Lets the user tick several views and hands the ticked rows back to the caller. The
 * single-argument constructor lists only drafting views, in collector order. The two-argument
 * constructor lists every View in the document, sorted by title. On submit, the rows whose Check
 * is true are gathered into _list, which GetList returns once the dialog has closed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TelneBex.Views
{
    public partial class SelectDraftingViews : Window
    {
        /// <summary>
        /// Starts empty, so GetList returns an empty list when the window is closed without
        /// submitting.
        /// </summary>
        List<ModelViews.GalririoDraftingView> _list = new List<ModelViews.GalririoDraftingView>();        

        public SelectDraftingViews(UIApplication uiapp)
        {
            InitializeComponent();

            IEnumerable<ViewDrafting> viewDrafting = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(ViewDrafting)).Cast<ViewDrafting>();

            List<ModelViews.GalririoDraftingView> draftingViews = new List<ModelViews.GalririoDraftingView>();

            foreach (ViewDrafting vd in viewDrafting)
            {
                draftingViews.Add(new ModelViews.GalririoDraftingView(vd));
            }

            DraftingViewsDataGrid.ItemsSource = draftingViews;
        }       

        public SelectDraftingViews(UIApplication uiapp, bool allViews)
        {
            InitializeComponent();

            // Collects every View class in the document, not only drafting views.
            IEnumerable<Autodesk.Revit.DB.View> views = new FilteredElementCollector(uiapp.ActiveUIDocument.Document).OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>();

            List<ModelViews.GalririoDraftingView> draftingViews = new List<ModelViews.GalririoDraftingView>();

            foreach (Autodesk.Revit.DB.View vd in views)
            {
                draftingViews.Add(new ModelViews.GalririoDraftingView(vd));
            }

            // Sorts by ViewName, which is the view's Title or an empty string, so untitled rows
            // come first.
            var sortedList = draftingViews.OrderBy(x => x.ViewName).ToList();

            DraftingViewsDataGrid.ItemsSource = sortedList;
        }

        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            // A fresh list on each submit keeps earlier submits from adding duplicates.
            _list = new List<ModelViews.GalririoDraftingView>();
            // Walks the bound row objects themselves, so whatever Check values the rows hold at
            // this point decide the result.
            foreach (ModelViews.GalririoDraftingView galririoDraftingView in DraftingViewsDataGrid.ItemsSource)
            {
                if (galririoDraftingView.Check)
                    _list.Add(galririoDraftingView);
            }
            DialogResult = true;

            Close();
        }

        public List<ModelViews.GalririoDraftingView> GetList()
        {
            return _list;
        }
    }
}
