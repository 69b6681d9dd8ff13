/*
 * Shows a signal-type filter dialog for a device and, on submit, collects the chosen type codes
 * and may draw the device with them. Both constructors load extra layer names from a shared text
 * file into a combo box, creating the folder and an empty file first if either is missing. Every
 * check-box Checked or Unchecked handler rebuilds the code list from the current control state,
 * and submit rebuilds it once more before use. With the device constructor, submit hands the list
 * to DrawDevice. With the bool constructor, submit only fills the list, which the caller then
 * reads through GetTypesOfSignal.
 */
using static TelneBex.AADB;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TelneBex.GUI
{
    /// <summary>
    /// Interaction logic for ChangeFilters.xaml
    /// </summary>
    public partial class ChangeFilters : Window
    {
        public ChangeFilters(Additional.Device dv, UIApplication uiapp, List<string> hoList, List<string> soList)
        {
            InitializeComponent();
            
            _dv = dv;
            _uiapp = uiapp;
            _hoList = hoList;
            _soList = soList;

            customLayers = new List<CustomLayer>();

            // Both the folder and the file are ensured before reading, so the first run gets an
            // empty layer list instead of an exception; Close releases the handle that File.Create
            // leaves open.
            if (!System.IO.Directory.Exists(_layersFolderPath)) System.IO.Directory.CreateDirectory(_layersFolderPath);
            if (!System.IO.File.Exists(_layersPath)) { System.IO.File.Create(_layersPath).Close(); }
            string[] lines = System.IO.File.ReadAllLines(_layersPath);

            foreach (string line in lines)
            {
                try
                {
                    // Only an empty line or a single space is skipped, so a line of two spaces or
                    // a tab still becomes a layer with that raw text as its name.
                    if (line == "" || line == " ") continue;
                    customLayers.Add(new CustomLayer { IsSelected = false, Layer = line });
                }
                catch { }
            }
            // The combo box gets a new list holding the same CustomLayer objects, so ticking an
            // item in the box sets IsSelected on the objects GetSelectedTypes later reads.
            CustomLayerComboBox.ItemsSource = customLayers.ToList();
        }

        /// <summary>
        /// The argument is ignored and _doNothing is always set to true, so submitting this dialog
        /// never draws anything and only fills the list for GetTypesOfSignal.
        /// </summary>
        public ChangeFilters(bool doNothing)
        {
            InitializeComponent();
            _doNothing = true;

            customLayers = new List<CustomLayer>();

            if (!System.IO.Directory.Exists(_layersFolderPath)) System.IO.Directory.CreateDirectory(_layersFolderPath);
            if (!System.IO.File.Exists(_layersPath)) { System.IO.File.Create(_layersPath).Close(); }
            string[] lines = System.IO.File.ReadAllLines(_layersPath);

            foreach (string line in lines)
            {
                try
                {
                    if (line == "" || line == " ") continue;
                    customLayers.Add(new CustomLayer { IsSelected = false, Layer = line });
                }
                catch { }
            }
            CustomLayerComboBox.ItemsSource = customLayers.ToList();
        }

        /// <summary>
        /// Returns the live field rather than a copy, so a reference taken before submit changes
        /// whenever GetSelectedTypes runs again.
        /// </summary>
        public List<string> GetTypesOfSignal()
        {
            return this._typeOfSignal;
        }

        /// <summary>
        /// Rebuilds the list from scratch on each call. Fixed codes come first, in the order of the
        /// checks below rather than click order, followed by ticked custom layers in combo box
        /// order. For example, ticking Fibre, then Video digital, then a custom layer "X" gives
        /// VideoD, Fibre, X.
        /// </summary>
        private void GetSelectedTypes()
        {
            // Clearing first keeps repeated calls from each check-box event from piling up
            // duplicate codes.
            this._typeOfSignal.Clear();

            if (VideoDigitalCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("VideoD");
            }

            if (AudioDigitalCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("AudioD");
            }

            if (VideoAnalogCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("VideoA");
            }

            if (AudioAnalogCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("AudioA");
            }

            if (NetworkCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("LAN");
            }

            if (ControlCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("CTRL");
            }

            if (SyncCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("Sync");
            }

            if (FibreCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("Fibre");
            }

            if (PowerSupplyCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("PWR");
            }

            if (DataCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("Data");
            }

            if (PoeCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("PoE");
            }

            if (RfCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("RF");
            }

            if (HybridCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("Hybrid");
            }

            if (IntercomCheckBox.IsChecked == true)
            {
                this._typeOfSignal.Add("Intercom");
            }

            // Custom layers raise no handler in this class when ticked, so their state is only
            // picked up the next time this method runs.
            foreach (CustomLayer item in CustomLayerComboBox.Items)
            {
                if (item.IsSelected)
                {
                    this._typeOfSignal.Add(item.Layer);
                }
            }
        }

        /// <summary>
        /// One toggle drives every fixed check box and every custom layer to the same state. Custom
        /// layer changes made here reach the code list only when GetSelectedTypes next runs, which
        /// submit always does.
        /// </summary>
        private void SelectAllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectAllCheckBox.IsChecked == true)
            {
                VideoDigitalCheckBox.IsChecked = true;
                AudioDigitalCheckBox.IsChecked = true;
                VideoAnalogCheckBox.IsChecked = true;
                AudioAnalogCheckBox.IsChecked = true;
                NetworkCheckBox.IsChecked = true;
                ControlCheckBox.IsChecked = true;
                FibreCheckBox.IsChecked = true;
                SyncCheckBox.IsChecked = true;
                PowerSupplyCheckBox.IsChecked = true;
                DataCheckBox.IsChecked = true;
                PoeCheckBox.IsChecked = true;
                RfCheckBox.IsChecked = true;
                HybridCheckBox.IsChecked = true;
                IntercomCheckBox.IsChecked = true;

                foreach (CustomLayer item in CustomLayerComboBox.Items)
                {
                    item.IsSelected = true;
                }
            }
            else
            {
                VideoDigitalCheckBox.IsChecked = false;
                AudioDigitalCheckBox.IsChecked = false;
                VideoAnalogCheckBox.IsChecked = false;
                AudioAnalogCheckBox.IsChecked = false;
                NetworkCheckBox.IsChecked = false;
                ControlCheckBox.IsChecked = false;
                FibreCheckBox.IsChecked = false;
                SyncCheckBox.IsChecked = false;
                PowerSupplyCheckBox.IsChecked = false;
                DataCheckBox.IsChecked = false;
                PoeCheckBox.IsChecked = false;
                RfCheckBox.IsChecked = false;
                HybridCheckBox.IsChecked = false;
                IntercomCheckBox.IsChecked = false;

                foreach (CustomLayer item in CustomLayerComboBox.Items)
                {
                    item.IsSelected = false;
                }
            }
        }

        private void VideoDigitalCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void VideoAnalogCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void AudioDigitalCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void AudioAnalogCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void NetworkCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void ControlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void SyncCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void FibreCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void DataCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void PowerSupplyCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void PoeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void RfCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void HybridCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void IntercomCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void VideoDigitalCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void VideoAnalogCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void AudioDigitalCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void AudioAnalogCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void NetworkCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void ControlCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void SyncCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void FibreCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void DataCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void PowerSupplyCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void PoeCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void RfCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void HybridCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        private void IntercomCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            GetSelectedTypes();
        }

        /// <summary>
        /// Setting DialogResult to true lets the modal caller see a confirmed result. The list is
        /// still rebuilt after Close, because the controls keep their values, and this picks up
        /// custom layer ticks that raised no event.
        /// </summary>
        private void SubmitBTN_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();

            GetSelectedTypes();

            if (!_doNothing)
            {
                // Built only for the work its constructor does; the instance is not kept. The true
                // argument and both name lists pass through unchanged from the first constructor.
                DrawDevice drw = new DrawDevice(_dv, _uiapp.ActiveUIDocument, this._typeOfSignal, true, _hoList, _soList);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        private Additional.Device _dv;
        private UIApplication _uiapp;
        private List<string> _hoList;
        private List<string> _soList;
        /// <summary>
        /// Filled in place by GetSelectedTypes and returned as the same instance by
        /// GetTypesOfSignal.
        /// </summary>
        List<string> _typeOfSignal = new List<string>();
        bool _doNothing = false;
        /// <summary>
        /// Public and static, so other code can read or redirect the layer file; it must lie inside
        /// _layersFolderPath for the constructors' folder check to cover it.
        /// </summary>
        public static string _layersPath = @"C:\Users\Public\SharedLibrary\Settings\Layers.txt";
        public static string _layersFolderPath = @"C:\Users\Public\SharedLibrary\Settings\";
        List<CustomLayer> customLayers = new List<CustomLayer>();
    }
}
