/*
 * One grid row for a stored link: its Sysname, target element id, and Exists flag, which defaults
 * to "Yes".
 */
using Autodesk.Revit.DB;

namespace TelneBex.Views
{
    public class GalririoViewConnect
    {
        public string Sysname { get; set; }
        public ElementId ID { get; set; }
        public string Exists { get; set; }

        public GalririoViewConnect()
        {
            Exists = "Yes";
        }
    }
}
