using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.Revit;

namespace TelneBex
{
    public partial class RenameSysnameAndIP_wpf : Window
    {
        private readonly UIApplication _uiapp;
        private readonly RalvazoItemsViewModel _aivm;
        private readonly List<GalririoItem> _oldItems;

        /// <summary>
        /// Lists the devices of the active view, only the rows that have a Sysname (option and
        /// assignment rows have none). Copies keep the values from before the edits.
        /// </summary>
        public RenameSysnameAndIP_wpf(UIApplication uiapp)
        {
            InitializeComponent();

            _uiapp = uiapp;
            _aivm = new RalvazoItemsViewModel(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView);
            _aivm.GalririoItems = new ObservableCollection<GalririoItem>(_aivm.GalririoItems.Where(x => x.Sysname != ""));
            _oldItems = _aivm.GalririoItems.Select(RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem).ToList();
            DataContext = _aivm;
        }

        /// <summary>
        /// The edited rows' groups and cable ends take their new Sysnames and IPs (GroupClass.RenameItems).
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            GroupClass.RenameItems(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView, _oldItems, _aivm.GalririoItems);
            Close();
        }
    }
}
