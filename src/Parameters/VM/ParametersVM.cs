using TelneBex.Additional;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelneBex.Parameters.VM
{
    /// <summary>
    /// A row of the library-parameter grid: the parameters belong to a manufacturer and model.
    /// </summary>
    public class ParametersItem
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
    }

    public class ParametersVM
    {
        public ObservableCollection<ParametersItem> ParametersItems { get; }

        /// <summary>
        /// One row per manufacturer and model among the items; items with no model are left out.
        /// </summary>
        public ParametersVM(List<GalririoItem> equipmentList)
        {
            ParametersItems = new ObservableCollection<ParametersItem>(equipmentList
                .Where(item => !string.IsNullOrEmpty(item.Model))
                .GroupBy(item => (item.Manufacturer, item.Model))
                .Select(group => new ParametersItem { Manufacturer = group.Key.Manufacturer, Model = group.Key.Model }));
        }
    }
}
