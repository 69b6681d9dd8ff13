using System.Collections.Generic;
using System.Linq;
using TelneBex.Attributes.Classes;
using TelneBex.Attributes.Static;
using TelneBex.SQLite;

namespace TelneBex.Attributes.Excel
{
    /// <summary>
    /// Exports the project attributes of GalririoParameters.sqlite3 in the layout the Schemes Manager
    /// imports: sysname, manufacturer and model, then one column per attribute.
    /// </summary>
    public static class ProjectAttributesExcel
    {
        public static void ExportToExcelProjectAttributes(List<ProjectAttributeItem> attributeItems, string drawingFilepath)
        {
            string path = TelneBex.Excel.Excel.AskPath("Project Attributes");
            if (path != null)
            {
                WriteProjectAttributes(attributeItems, drawingFilepath, path);
            }
        }

        internal static void WriteProjectAttributes(List<ProjectAttributeItem> attributeItems, string drawingFilepath, string path)
        {
            List<string> columns = new List<string> { "Sysname", "Manufacturer", "Model" };
            columns.AddRange(SQLiteMethods.ReturnList("Data Source=" + drawingFilepath + "\\GalririoParameters.sqlite3",
                "SELECT * FROM Parameters", "parameter"
            ));

            TelneBex.Excel.Excel.WriteSheet(columns, attributeItems.Select(item => new object[] { item.Sysname, item.Manufacturer, item.Model }
                .Concat(ProjectAttributesMethods.GetProjectAttributes(drawingFilepath, item.Sysname).Select(x => x.Value)).ToArray()), "Project Attributes", path);
        }
    }
}
