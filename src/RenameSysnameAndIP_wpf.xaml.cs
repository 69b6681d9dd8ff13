using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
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
        /// Lists the devices of the active view. Copies keep the values from before the edits.
        /// </summary>
        public RenameSysnameAndIP_wpf(UIApplication uiapp)
        {
            InitializeComponent();

            _uiapp = uiapp;
            _aivm = new RalvazoItemsViewModel(uiapp.ActiveUIDocument.Document, uiapp.ActiveUIDocument.ActiveView);
            _oldItems = _aivm.GalririoItems.Select(RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem).ToList();
            DataContext = _aivm;
        }

        /// <summary>
        /// For each edited row, every group of the view that holds the old Sysname has its Sysname
        /// label changed and is regrouped with the new Sysname and IP stored, as the Schemes
        /// Manager does. The groups are read before any change, so names can be swapped.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            Document doc = _uiapp.ActiveUIDocument.Document;
            var groups = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(doc, _uiapp.ActiveUIDocument.ActiveView)
                .Select(id => (Group)doc.GetElement(id)).ToDictionary(g => g, g => g.GetDataGalririoItem());

            for (int i = 0; i < _oldItems.Count; i++)
            {
                GalririoItem item = _aivm.GalririoItems[i];
                if (item.Sysname == _oldItems[i].Sysname && item.IP == _oldItems[i].IP) continue;

                foreach (var pair in groups.Where(x => x.Value.Sysname == _oldItems[i].Sysname))
                {
                    string groupName = pair.Key.Name;
                    GalririoItem newItem = RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(pair.Value);
                    newItem.Sysname = item.Sysname;
                    newItem.IP = item.IP;

                    ICollection<ElementId> members;
                    using (Transaction t = new Transaction(doc, "Change Galririo Item"))
                    {
                        t.Start();
                        members = GroupClass.ChangeGroupSysname(doc, pair.Key, pair.Value, newItem);
                        t.Commit();
                    }
                    using (Transaction t = new Transaction(doc, "Create new groups"))
                    {
                        t.Start();
                        GroupClass.StoreData(GroupClass.MakeGroup(doc, groupName, members), newItem);
                        t.Commit();
                    }
                }
            }
            Close();
        }
    }
}
