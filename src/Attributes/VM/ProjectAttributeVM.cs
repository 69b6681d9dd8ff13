/*
 * Turns a list of equipment items into an observable collection of attribute rows (Sysname,
 * Manufacturer, Model) that a view can bind to. Both the constructor and the update method build a
 * fresh collection through the static GetProjectAttributes and assign it through the property
 * setter. That setter raises PropertyChanged, so bound views switch to the new collection.
 */
using TelneBex.Additional;
using TelneBex.Attributes.Classes;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace TelneBex.Attributes.VM
{
    public class ProjectAttributeVM : INotifyPropertyChanged
    {
        #region VMBaseProperty
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion

        #region VM Property
        ObservableCollection<ProjectAttributeItem> projectAttributeItems = new ObservableCollection<ProjectAttributeItem>();
        public ObservableCollection<ProjectAttributeItem> ProjectAttributeItems
        {
            get
            {
                return projectAttributeItems;
            }
            set
            {
                // The setter raises the event even when the same instance is assigned again.
                projectAttributeItems = value;
                OnPropertyChanged("ProjectAttributeItems");
            }
        }
        #endregion

        public ProjectAttributeVM(List<GalririoItem> equipmentList)
        {
            ProjectAttributeItems = GetProjectAttributes(equipmentList);
        }

        /// <summary>
        /// Обновление
        /// </summary>
        /// <param name="equipmentList"></param>
        public void ProjectAttributeVMUpdate(List<GalririoItem> equipmentList)
        {
            // The whole collection is replaced, not edited in place, so handlers attached to the
            // old collection's CollectionChanged never see the new rows.
            ProjectAttributeItems = GetProjectAttributes(equipmentList);
        }

        /// <summary>
        /// Привод логики к Атрибутам для получения Атрибутов из GalririoItem оборудования ОПС
        /// </summary>
        /// <param name="equipmentList"></param>
        /// <returns></returns>
        public static ObservableCollection<ProjectAttributeItem> GetProjectAttributes (List<GalririoItem> equipmentList)
        {
            ObservableCollection<ProjectAttributeItem> projectAttributes = new ObservableCollection<ProjectAttributeItem>();

            // A null list throws here. An empty list gives an empty collection.
            foreach (GalririoItem item in equipmentList)
            {
                // Items with a null or empty Sysname get no row, and the rest keep their order.
                // For example, the items "A", "" and "B" become two rows, "A" then "B".
                if (!string.IsNullOrEmpty(item.Sysname))
                {
                    ProjectAttributeItem attributeItem = new ProjectAttributeItem();

                    attributeItem.Sysname = item.Sysname;
                    attributeItem.Manufacturer = item.Manufacturer;
                    attributeItem.Model = item.Model;
                    projectAttributes.Add(attributeItem);
                }
            }

            return projectAttributes;
        }
    }
}
