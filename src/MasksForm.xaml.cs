/*
 * Collects mask options from the window's controls and passes them, with the Revit application, to
 * a new `MaskClass`, hiding the window while that runs.
 */
using TelneBex.Geometry;
using System.Windows;

namespace TelneBex
{
    /// <summary>
    /// Lógica de interacción para MasksForm.xaml
    /// </summary>
    public partial class MasksForm : Window
    {
        private Autodesk.Revit.UI.UIApplication _uiapp;
        public MasksForm(Autodesk.Revit.UI.UIApplication uiapp)
        {
            InitializeComponent();
            _uiapp = uiapp;
        }

        /// <summary>
        /// The shape stays "Rectangle" when no shape radio button is checked, and the size is
        /// "Single" unless the double-size button is checked.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            string geometry = "Rectangle";
            string size = "Single";

            if (RoundedRectangleRBTN.IsChecked == true)
            {
                geometry = "Rounded";
            }
            else if (HexagonRBTN.IsChecked == true)
            {
                geometry = "Hexagon";
            }
            else if (RectangleRBTN.IsChecked == true)
            {
                geometry = "Rectangle";
            }



            bool connectors = (bool)ConnectorsBoxesCheckBox.IsChecked;

            if (DoubleSizeRBTN.IsChecked == true)
            {
                size = "Double";
            }

            // The object is built only for the work its constructor does with these options; the
            // reference is not kept after the window is shown again.
            MaskClass masked = new MaskClass(geometry, connectors, size, _uiapp);

            this.ShowDialog();
        }
    }
}
