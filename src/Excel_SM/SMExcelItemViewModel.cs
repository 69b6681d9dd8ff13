using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using SpreadsheetLight;
using TelneBex.Additional;
using TelneBex.Revit;
using TelneBex.SQLite;
using View = Autodesk.Revit.DB.View;

namespace TelneBex.Excel_SM
{
    public class SMExcelItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") =>
             PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        ObservableCollection<SMExcelItem> smExcelItems = new ObservableCollection<SMExcelItem>();
        public ObservableCollection<SMExcelItem> SMExcelItems
        {
            get => smExcelItems;
            set
            {
                // Replacing the collection raises PropertyChanged so bound views switch to the new
                // list.
                smExcelItems = value;
                OnPropertyChanged(nameof(SMExcelItems));
            }
        }

        public void ExcelItemUpdate(Document doc, View view, string file)
        {
            SMExcelItems = GetSMExcelItems(doc, view, file);
        }

        /// <summary>
        /// Reads the "Device" rows of the equipment list the Schemes Manager exports, finding the
        /// columns by their headers. A row whose model the manufacturer's catalogue lacks is "Not
        /// In Database"; otherwise it is "OK" when a device with its Sysname and model is drawn
        /// in the view, "Different" when that Sysname is drawn as another model, and empty when
        /// the Sysname is not drawn.
        /// </summary>
        public static ObservableCollection<SMExcelItem> GetSMExcelItems(Document doc, View view, string filePath)
        {
            var smExcelItems = new ObservableCollection<SMExcelItem>();
            // Every id is cast to Group, so GetDevices must return group ids. Any failure here
            // reaches the caller.
            var drawingItems = RalvazoItemsViewModel.GalririoItemsMethods.GetDevices(doc, view)
                .Select(id => ((Group)doc.GetElement(id)).GetDataGalririoItem()).ToList();

            SLDocument excelDoc = new SLDocument(filePath);
            var xlStats = excelDoc.GetWorksheetStatistics();
            var headers = new List<string>();
            // Headers run from column 1 to the last used one; IndexOf + 1 later turns a header
            // position back into a column number.
            for (int i = 1; i <= xlStats.EndColumnIndex; i++)
            {
                headers.Add(excelDoc.GetCellValueAsString(1, i));
            }

            // Column order does not matter, only that all four headers appear in row 1.
            if (!new[] { "Type", "Sysname", "Manufacturer", "Model" }.All(headers.Contains))
            {
                MessageBox.Show($"It does not seem to be a Schemes Manager Equipment List" +
                    $"\nPlease, choose another tab. " +
                       $"Operation stopped");
                return smExcelItems;
            }

            for (int i = 2; i <= xlStats.EndRowIndex; i++)
            {
                // Rows of any other type produce no item.
                if (excelDoc.GetCellValueAsString(i, headers.IndexOf("Type") + 1) != "Device") continue;

                string manufacturer = excelDoc.GetCellValueAsString(i, headers.IndexOf("Manufacturer") + 1);
                string model = excelDoc.GetCellValueAsString(i, headers.IndexOf("Model") + 1);
                var equipment = new SMExcelItem
                {
                    Sysname = excelDoc.GetCellValueAsString(i, headers.IndexOf("Sysname") + 1),
                    Model = manufacturer + " " + model
                };
                // If several drawn devices share this Sysname, only the first is compared.
                var drawn = drawingItems.FirstOrDefault(x => x.Sysname == equipment.Sysname);

                // The same lookup the import makes before drawing the device.
                if (!File.Exists(@"C:\Users\Public\SharedLibrary\" + manufacturer + ".xml"))
                {
                    equipment.State = "Not In Database";
                }
                else
                {
                    try
                    {
                        // The result is discarded. Only whether the lookup throws matters, and a
                        // throw marks the row "Not In Database".
                        SQLiteMethods.GetDeviceInfo(manufacturer, "Full_Table", manufacturer, model);
                        if (drawn != null)
                        {
                            // The concatenation runs before ==, and the match is exact and
                            // case-sensitive, so "Abc X1" and "abc X1" give "Different".
                            equipment.State = drawn.Manufacturer + " " + drawn.Model == equipment.Model ? "OK" : "Different";
                        }
                    }
                    catch (Exception)
                    {
                        equipment.State = "Not In Database";
                    }
                }
                smExcelItems.Add(equipment);
            }
            return smExcelItems;
        }
    }
}
