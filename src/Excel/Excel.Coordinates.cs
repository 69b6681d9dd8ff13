using System.Collections.Generic;
using System.Linq;
using TelneBex.Additional;
using TelneBex.GUI;

namespace TelneBex.Excel
{
    public static partial class Excel
    {
        /// <summary>
        /// Nothing is written when the save dialog is cancelled, and the caller gets no signal
        /// either way.
        /// </summary>
        public static void ExportCoordinatesSpreadSheet(List<SchemesManager.GalririoItemCoordinates> coordinates, List<string> columns, string sheetName)
        {
            string path = AskPath(sheetName);
            if (path != null)
            {
                WriteCoordinates(coordinates, columns, sheetName, path);
            }
        }

        /// <summary>
        /// The layout that Visio.GetVisioData reads back. Counter is the row's place in the list from 1,
        /// so it points at the row after it; lists are joined with ", " (filters) or "----".
        /// </summary>
        internal static void WriteCoordinates(List<SchemesManager.GalririoItemCoordinates> coordinates, List<string> columns, string sheetName, string path)
        {
            // Named columns are read from the coordinates. Any other name is read as a
            // GalririoItem property of the row's item, and a name that matches neither gives an
            // empty cell.
            WriteSheet(columns, coordinates.Select((c, i) => columns.Select(column => column switch
            {
                "Counter" => (i + 1).ToString(),
                "Filters" => Join(", ", c.Filters),
                "X" => c.X,
                "Y" => c.Y,
                "BlockWidth" => c.BlockWidth,
                "PanelWidth" => c.PanelWidth,
                "ConnectorsIns" => Join("----", c.ConnectorsIn),
                "DistancesIns" => Join("----", c.ConnectorsInDistances),
                "ConnectorsOuts" => Join("----", c.ConnectorsOut),
                "DistancesOuts" => Join("----", c.ConnectorsOutDistances),
                "BlockHeight" => c.BlockHeight,
                _ => typeof(GalririoItem).GetProperty(column)?.GetValue(c.Item)
            }).ToArray()), sheetName, path);
        }

        private static object Join<T>(string separator, List<T> list)
        {
            // A null list and an empty list both give an empty cell.
            return list == null ? "" : string.Join(separator, list);
        }
    }
}
