/*
 * Holds one item row read by Visio.GetVisioData: identity text, an X/Y position, block and panel
 * sizes, and connector lists.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace TelneBex.Visio
{
    public class GalririoItemCoordinates
    {
        public string Type { get; set; }
        public string Counter { get; set; }
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Filled by splitting one cell on ", ".
        /// </summary>
        public List<string> Filters { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public string Location { get; set; }
        public string IP { get; set; }
        public string Note { get; set; }
        public string Power { get; set; }
        public string Quantity { get; set; }
        public double BlockWidth { get; set; }
        public double PanelWidth { get; set; }
        /// <summary>
        /// ConnectorsIn and ConnectorsInDistances come from separate cells split on "----".
        /// Unparsable distances are dropped, so the two lists can differ in length.
        /// </summary>
        public List<string> ConnectorsIn { get; set; }
        public List<double> ConnectorsInDistances { get; set; }
        public List<string> ConnectorsOut { get; set; }
        public List<double> ConnectorsOutDistances { get; set; }
        public double BlockHeight { get; set; }
        public string FeatherNote { get; set; }
        public List<GalririoItemCoordinates> Children { get; set; }
    }
}
