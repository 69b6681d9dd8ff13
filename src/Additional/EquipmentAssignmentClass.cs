/*
 * Models one equipment assignment row and a view model that loads those rows from the file named
 * by the AssignmentFile setting. Every refresh, filtered or not, reads the file again through
 * XML.ReadEverythingFrom and replaces EquipAssigns, so filters never stack on an earlier result.
 * UpdateWithFilter treats the literal "No Filter" as no family filter and an empty text as no
 * description filter.
 */
using Autodesk.Revit.DB;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace TelneBex.Additional
{
    public class EquipmentAssignmentClass
    {
        public string Family { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
        public ElementId Id { get; set; }
    }
    public class EquipmentAssignmentViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") =>
             PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        ObservableCollection<EquipmentAssignmentClass> equipAssigns = new ObservableCollection<EquipmentAssignmentClass>();
        public ObservableCollection<EquipmentAssignmentClass> EquipAssigns
        {
            get => equipAssigns;
            set
            {
                equipAssigns = value;
                OnPropertyChanged(nameof(EquipAssigns));
            }
        }
        public EquipmentAssignmentViewModel()
        {
            EquipAssigns = XML.ReadEverythingFrom(Properties.Settings.Default.AssignmentFile);
        }
        public void ViewModelUpdate()
        {
            EquipAssigns = XML.ReadEverythingFrom(Properties.Settings.Default.AssignmentFile);
        }
        /// <summary>
        /// Picks one of four branches from whether filter is "No Filter" and whether text is empty.
        /// Family must equal filter exactly, while the description test is a case-insensitive
        /// substring match through ToLower. Example: filter "Camera" and text "dome" keeps only
        /// rows with Family "Camera" whose Description contains "dome", "Dome" or "DOME".
        /// </summary>
        public void UpdateWithFilter(string filter, string text)
        {
            if (filter == "No Filter" && string.IsNullOrEmpty(text))
            {
                EquipAssigns = XML.ReadEverythingFrom(Properties.Settings.Default.AssignmentFile);
            }
            else if (filter != "No Filter" && string.IsNullOrEmpty(text))
            {
                // Assigning the reloaded list here and the filtered copy below raises
                // PropertyChanged twice per call.
                EquipAssigns = XML.ReadEverythingFrom(Properties.Settings.Default.AssignmentFile);
                var filteredItem = EquipAssigns.Where(x => x.Family == filter);
                var newEquipAssign = new ObservableCollection<EquipmentAssignmentClass>();
                // The matches are copied into a new collection so the bound property receives a
                // fresh ObservableCollection holding only them.
                foreach (var assignment in filteredItem) newEquipAssign.Add(assignment);
                EquipAssigns = newEquipAssign;
            }
            else if (filter == "No Filter" && !string.IsNullOrEmpty(text))
            {
                EquipAssigns = XML.ReadEverythingFrom(Properties.Settings.Default.AssignmentFile);
                var filteredItem = EquipAssigns.Where(x => x.Description.ToLower().Contains(text.ToLower()));
                var newEquipAssign = new ObservableCollection<EquipmentAssignmentClass>();
                foreach (var assignment in filteredItem) newEquipAssign.Add(assignment);
                EquipAssigns = newEquipAssign;
            }
            else
            {
                EquipAssigns = XML.ReadEverythingFrom(Properties.Settings.Default.AssignmentFile);
                var filteredItem = EquipAssigns.
                    Where(x => x.Description.ToLower().Contains(text.ToLower()) &&
                               x.Family == filter);
                var newEquipAssign = new ObservableCollection<EquipmentAssignmentClass>();
                foreach (var assignment in filteredItem) newEquipAssign.Add(assignment);
                EquipAssigns = newEquipAssign;
            }
        }
    }
}
