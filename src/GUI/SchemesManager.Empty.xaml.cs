using TelneBex.Additional;
using TelneBex.Geometry;
using TelneBex.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DotNetKit.Windows.Controls;
using DocumentFormat.OpenXml.Spreadsheet;
using Newtonsoft.Json;
using SpreadsheetLight;
using System.Windows;
using System.Windows.Controls;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;

namespace TelneBex.GUI
{
    public partial class SchemesManager : Window
    {
    }
}
