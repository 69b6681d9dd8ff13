using TelneBex.Additional;
using TelneBex.Additional.Connectors;
using TelneBex.GUI.Connectors;
using TelneBex.Geometry;
using TelneBex.Revit;
using TelneBex.Revit.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DotNetKit.Windows.Controls;
using DocumentFormat.OpenXml.Spreadsheet;
using Newtonsoft.Json;
using SpreadsheetLight;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using TelneBex.Additional.LiveRouter;

namespace TelneBex.GUI
{
    public partial class SchemesManager : Window
    {
    }
}
