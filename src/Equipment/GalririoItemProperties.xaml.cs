using System.Windows;
using TelneBex.Additional;

namespace TelneBex.Equipment
{
    /// <summary>
    /// Interaction logic for GalririoItemProperties.xaml
    /// </summary>
    public partial class GalririoItemProperties : Window
    {
        private GalririoItem _item;

        /// <summary>
        /// The text boxes are bound to a copy of the item, so the row passed in keeps its values
        /// and GetGalririoItem returns the edited copy.
        /// </summary>
        public GalririoItemProperties(GalririoItem item)
        {
            InitializeComponent();
            _item = RalvazoItemsViewModel.GalririoItemsMethods.CopyGalririoItem(item);
            DataContext = _item;
        }

        private void OkBTN_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        public GalririoItem GetGalririoItem()
        {
            return _item;
        }
    }
}
