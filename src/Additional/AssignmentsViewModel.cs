/*
 * Holds the assignments for a Revit document and view in an observable collection for binding. The
 * constructor and the update method both fetch a fresh list from
 * RevitAssignmentClass.GetAssignments and swap it in whole, so the setter's PropertyChanged is
 * what lets a bound view pick up the new list.
 */
using TelneBex.Additional;
using Autodesk.Revit.DB;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace TelneBex.Additional
{
    public class AssignmentsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        ObservableCollection<EquipmentAssignmentClass> assignments = new ObservableCollection<EquipmentAssignmentClass>();
        public ObservableCollection<EquipmentAssignmentClass> Assignments
        {
            get => assignments;
            // Replacing the whole collection raises no CollectionChanged on the old one, so this
            // notification is the only signal bindings get.
            set
            {
                assignments = value;
                OnPropertyChanged(nameof(Assignments));
            }
        }
        public AssignmentsViewModel(Document doc, View view)
        {
            Assignments = TelneBex.Assignments.RevitAssignmentClass.GetAssignments(doc, view);
        }
        public void AssignmentsViewModelUpdate(Document doc, View view)
        {
            Assignments = TelneBex.Assignments.RevitAssignmentClass.GetAssignments(doc, view);
        }

        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") =>
             PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
