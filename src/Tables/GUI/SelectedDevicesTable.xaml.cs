using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.UI;
using TelneBex.Additional;

namespace TelneBex.Tables.GUI
{
    public partial class SelectedDevicesTable : Window
    {
        private readonly List<GalririoItem> _devices;
        private readonly UIDocument _uidoc;

        /// <summary>
        /// Lists the devices and one ticked box per GalririoItem property the table can show.
        /// </summary>
        public SelectedDevicesTable(List<GalririoItem> devices, UIDocument uidoc)
        {
            InitializeComponent();

            _devices = devices;
            _uidoc = uidoc;
            DevicesDataGrid.ItemsSource = devices;
            foreach (string header in new[] { "Type", "Sysname", "Manufacturer", "Model", "Description", "Quantity", "Power", "IP", "Location" })
            {
                HeadersListBox.Items.Add(new CheckBox { Content = header, IsChecked = true });
            }
        }

        /// <summary>
        /// Draws the devices with the ticked columns, in list order, at a point the user picks.
        /// </summary>
        private void DrawTableBTN_Click(object sender, RoutedEventArgs e)
        {
            List<GalririoItemHeader> headers = HeadersListBox.Items.Cast<CheckBox>()
                .Where(x => x.IsChecked.GetValueOrDefault())
                .Select(x => new GalririoItemHeader { HeaderText = x.Content.ToString() }).ToList();

            Hide();
            try
            {
                Table.DrawTable(headers, DrawHeadersCheckBox.IsChecked.GetValueOrDefault(), _devices, _uidoc);
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
            }
            Close();
        }
    }
}
