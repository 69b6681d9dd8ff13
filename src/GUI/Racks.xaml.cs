using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using static TelneBex.Additional.GalririoCablesViewModel;
using static TelneBex.Additional.RalvazoItemsViewModel;
using TelneBex.Options;
using TelneBex.Properties;
using TelneBex.Revit;
using TelneBex.SQLite;
using Group = Autodesk.Revit.DB.Group;
using View = Autodesk.Revit.DB.View;

namespace TelneBex.GUI
{
  /// <summary>
  /// Lógica de interacción para Racks.xaml
  /// </summary>
  public partial class Racks : Window
  {
    private UIApplication _uiapp;
    private List<ElementId> _racks = new List<ElementId>();
    private GalririoItem _avi;
    private List<string> _hoList;
    private List<string> _soList;

    private static string _addressOfBases = @"C:\Users\Public\SharedLibrary";
    /// <summary>
    /// Matches any run of non-digits, so a typed character is refused if it is not 0-9.
    /// </summary>
    private static readonly Regex _regex = new Regex("[^0-9]+"); //regex that matches disallowed text


    public Racks(GalririoItem avi, UIApplication uiapp, List<string> hoList, List<string> soList)
    {
      InitializeComponent();
      _avi = avi;
      _uiapp = uiapp;
      // Rack groups in the active view; several groups can share one Sysname, one per face, so the
      // list shows each name once.
      _racks = GalririoItemsMethods.GetRacks(uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);
      _soList = soList;
      _hoList = hoList;

      var racksNames = new List<string>();

      foreach (var r in _racks)
      {
        var gr = (Group)uiapp.ActiveUIDocument.Document.GetElement(r);
        var rack = GroupClass.GetDataGalririoItem(gr);
        if (!racksNames.Contains(rack.Sysname)) racksNames.Add(rack.Sysname);
      }

      // Añadimos el ItemsSource
      RacksListBox.ItemsSource = racksNames;



      //Seleccionamos el primero de la lista para que se 
      //actualice la vista previa de preview text box.
      try
      {
        // Selecting the first rack so the preview updates; with no racks the index stays unset and
        // the error is swallowed.
        RacksListBox.SelectedIndex = 0;

      }
      catch (Exception)
      {
        //ignored
      }
    }

    private static bool IsTextAllowed(string text)
    {
      return !_regex.IsMatch(text);
    }

    /// <summary>
    /// Deletes every rack-placed device group whose Sysname matches, each in its own transaction,
    /// so a resubmit acts like a reconfigure.
    /// </summary>
    private void DeleteGroups(GalririoItem avi)
    {
      // Cogemos todos los grupos de devices que haya en la vista.
      var groups = GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, _uiapp.ActiveUIDocument.ActiveView);

      // De los grupos que acabamos de coger, los recorremos y borramos aquellos que coincidan con la posición
      // actual de la ventana PopUp.
      foreach (var g in groups)
      {

        var gr = (Group)_uiapp.ActiveUIDocument.Document.GetElement(g);
        var placed = GroupClass.GetDataGalririoItem(gr);

        if (placed.Sysname == avi.Sysname)
        {

          using (var t = new Transaction(_uiapp.ActiveUIDocument.Document, "Remove previous version"))
          {
            t.Start();
            _uiapp.ActiveUIDocument.Document.Delete(g);
            t.Commit();
          }

        }
      }

    }

    /// <summary>
    /// Order matters: the input and size are read, old placements are deleted, the window closes,
    /// the device is drawn per face, and then the views are refreshed. An input or size that
    /// can't be read is reported before anything is deleted, and the window stays open.
    /// </summary>
    private void SubmitBTN_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Cogemos el valor del Rack seleccionado.
        var rackInput = RacksListBox.SelectedItem.ToString();

        // Cogemos el valor de Unit.
        int unitInput = Convert.ToInt32(StartUnitTextBox.Text);


        double width = 0;
        double height = 0;
        double depth = 0;

        // Nos guardamos las posiciones de los checkboxes en una lista.
        List<string> positions = new List<string>();
        if (FrontCheckBox.IsChecked==true) positions.Add("Front");
        if (SideCheckBox.IsChecked == true) positions.Add("Side");
        if (RearCheckBox.IsChecked == true) positions.Add("Rear");

        // Devices and chassis take their size from the manufacturer's database, returned as "W?H?D"
        // and read with invariant culture; for example "19?1.75?12" gives width 19, height 1.75,
        // depth 12.
        if (_avi.Type == "Device" || _avi.Type == "Chassis")
        {
          // Cogemos el valor del dispositvo, que nos dirá que Width, Height y Depth tiene.
          var size = SQLiteMethods.ReturnValue("Data Source=" + _addressOfBases + "\\" + _avi.Manufacturer + ".xml;Version=3",
            "SELECT Width || '?' || Height || '?' || Depth from Full_Table WHERE upper(Manufacturer) =  '" + _avi.Manufacturer.ToUpper().Replace("'", "''") + "' AND upper(Model) = '" + _avi.Model.ToUpper().Replace("'", "''") + "'");

          var sizeSplit = size.Split('?');
          width = XmlConvert.ToDouble(sizeSplit[0]);
          height = XmlConvert.ToDouble(sizeSplit[1]);
          depth = XmlConvert.ToDouble(sizeSplit[2]);
        }

        else if (_avi.Type == "Patch Panel" || _avi.Type == "Termination Panel")
        {
          // Panels carry their size in the model text, as in "Width 19, Depth 4, Height 2"; the
          // order must be Width, Depth, Height.
          const string regex = "(Width )(\\d+)(, )(Depth )(\\d+)(, )(Height )(\\d+)";
          Regex rx = new Regex(regex, RegexOptions.IgnoreCase);

          // Find matches.
          Match match = rx.Match(_avi.Model);

          width = XmlConvert.ToDouble(match.Groups[2].Value);
          depth = XmlConvert.ToDouble(match.Groups[5].Value);
          height = XmlConvert.ToDouble(match.Groups[8].Value);

        }





        // Once the input and the size are read, the groups that match the device are deleted,
        // as a Reconfigure does.
        DeleteGroups(_avi);

        // Cerramos la ventana ya
        Close();


        // Recorremos las posiciones seleccionas y para cada una de ellas dibujamos en la posición
        // Que marca la slide en la posición height que le corresponde.
        foreach (var g in _racks)
        {
          // Each rack group is one face (Front, Side or Rear) of a named rack, held in its Model
          // field.
          var gr = (Group)_uiapp.ActiveUIDocument.Document.GetElement(g);
          var rackFace = GroupClass.GetDataGalririoItem(gr);

          // Miramos si front está activado o no, para pasAr el valor correcto as la clase.
          bool front = positions.Contains("Front");

          // If para recorrer solo el rack seleccionado.
          if (rackFace.Sysname == rackInput)
          {
            // Recorremos las posiciones y si coincide con el rack que queremos, dibujamos el equipo en la posición seleccionada.
            if (positions.Contains(rackFace.Model))
            {
              // Side faces get depth instead of width and an empty location label.
              if (rackFace.Model == "Side")
              {
                // No le pasamos el unit si es un side.
                DrawDeviceInRack drawSide = new DrawDeviceInRack(_avi, _uiapp.ActiveUIDocument, height, depth, gr, unitInput, true, front, "");
              }
              else
              {

                // Unit is padded to two digits, e.g. rack "R1", unit 3, face Front gives "R1, Unit
                // 03, Front".
                string location = String.Format("{0}, Unit {1}, {2}", rackInput, unitInput.ToString("D2"), rackFace.Model);

                DrawDeviceInRack drawFrontBack = new DrawDeviceInRack(_avi, _uiapp.ActiveUIDocument, height, width, gr, unitInput, false, front, location);
                // This label is later copied into cable ends that point to this device.
                _avi.Location = location;
              }
            }
          }
        }

        // Despues de que se haya reconfigurado hay que reconfigurar
        // todos los cables, dispositivos y racks.
        var draftingViews = new List<ViewDrafting>();

        // Compprobamos si use only active view esta activo, para pintar solamente
        // en la vista activa o en todas las existentes.
        if (Properties.Settings.Default.UseOnlyActiveDraftingView)
        {
          // If the active view is not a drafting view, the list stays empty and nothing is
          // refreshed.
          if (_uiapp.ActiveUIDocument.ActiveView is ViewDrafting activeView) 
            {
              draftingViews.Add(activeView);
          }
        }
        else
        {
          draftingViews = new FilteredElementCollector(_uiapp.ActiveUIDocument.Document)
            .OfClass(typeof(ViewDrafting))
            .Cast<ViewDrafting>().ToList();
        }



        // Si lo que estamos reconfigurando es un dispositivo.
        if (_avi.Type == "Device" || _avi.Type == "Chassis")
        {
          foreach (var vDraft in draftingViews)
          {
            var groups = GalririoItemsMethods.GetDevices(_uiapp.ActiveUIDocument.Document, vDraft);
            GroupClass.ReconfigureGroups(_uiapp.ActiveUIDocument.Document, groups, "GALRIRIO_Device", _avi, _avi, _hoList, _soList);
          }
        }

        // Si lo que estamos reconfigurando es un patch panel
        else if (_avi.Type == "Patch Panel")
        {
          foreach (var vDraft in draftingViews)
          {
            var groups = GalririoItemsMethods.GetPatchPanels(_uiapp.ActiveUIDocument.Document, vDraft);
            GroupClass.ReconfigureGroups(_uiapp.ActiveUIDocument.Document, groups, "GALRIRIO_PatchPanel", _avi, _avi, _hoList, _soList);
          }
        }

        // Si lo que estamos reconfigurando es un termination panel
        else if (_avi.Type == "Termination Panel")
        {
          foreach (var vDraft in draftingViews)
          {
            var groups = GalririoItemsMethods.GetTerminationPanels(_uiapp.ActiveUIDocument.Document, vDraft);
            GroupClass.ReconfigureGroups(_uiapp.ActiveUIDocument.Document, groups, "GALRIRIO_TerminationPanel", _avi, _avi, _hoList, _soList);
          }
        }

        // Hay que reconfigurar el devicesInRacks, por si contenian algo escrito.
        // Si ha sido posible hay que cambiar también los que estaban colocados en el rack con el location.
        foreach (var vDraft in draftingViews)
        {
          var groupsInRacks = GalririoItemsMethods.GetDevicesInRacks(_uiapp.ActiveUIDocument.Document, vDraft);
          GroupClass.ReconfigureGroups(_uiapp.ActiveUIDocument.Document, groupsInRacks, "GALRIRIO_DeviceInRack", _avi, _avi, _hoList, _soList);

          var cables = GalririoCablesMethods.GetCables(_uiapp.ActiveUIDocument.Document, vDraft);

          // Ahora recorremos todos los cables y si coincide el sysname hay que cambiar la location.
          foreach (var c in cables)
          {

            // A cable that has no stored cable data throws and is skipped by the empty catch.
            var cableNote = (TextNote)_uiapp.ActiveUIDocument.Document.GetElement(c);
            try
            {
              var avc = GroupClass.GetDataGalririoCable(cableNote);
              if (avc.SysnameIn == _avi.Sysname)
              {
                avc.LocationIn = _avi.Location;

              }
              if (avc.SysnameOut == _avi.Sysname)
              {
                avc.LocationOut = _avi.Location;
              }

              // Guardamos los datos ya cambiados
              using (var t = new Transaction(_uiapp.ActiveUIDocument.Document, "DrawLines"))
              {
                t.Start();
                GroupClass.StoreDataGalririoCable(cableNote, avc);
                t.Commit();
              }


            }
            catch (Exception) { }

          }
        }


      }
      catch (Exception err)
      {
        TaskDialog.Show("Information", err.Message);
      }
    }

    public bool IsCurrentViewDrafting(View currentView)
    {
      return currentView is ViewDrafting;


    }

    public static void CreateRack()
    {

    }

    private void StartUnitTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
      e.Handled = !IsTextAllowed(e.Text);
    }

    private void FrontCheckBox_Click(object sender, RoutedEventArgs e)
    {
      // Front and Rear exclude each other; Side is allowed only while one of them is checked and
      // is cleared when both are off.
      if (FrontCheckBox.IsChecked == true)
      {
        RearCheckBox.IsEnabled = false;
        SideCheckBox.IsEnabled = true;
      }
      else
      {
        RearCheckBox.IsEnabled = true;
        SideCheckBox.IsChecked = false;
        SideCheckBox.IsEnabled = false;
      }
    }

    private void RearCheckBox_Click(object sender, RoutedEventArgs e)
    {
      if (RearCheckBox.IsChecked == true)
      {
        FrontCheckBox.IsEnabled = false;
        SideCheckBox.IsEnabled = true;
      }
      else
      {
        FrontCheckBox.IsEnabled = true;
        SideCheckBox.IsChecked = false;
        SideCheckBox.IsEnabled = false;
      }
    }

    private void StartUnitTextBox_TextChanged(object sender, TextChangedEventArgs e)
    {

    }
  }
}
