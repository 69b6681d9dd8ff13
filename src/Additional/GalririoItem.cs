using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace TelneBex.Additional
{
    /// <summary>
    /// Device record with its own parameters and project attributes.
    /// </summary>
    public class GalririoItem
    {
        public string Type { get; set; }
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Description { get; set; }
        public string Quantity { get; set; }
        public string Power { get; set; }
        public string IP { get; set; }
        public string Location { get; set; }
        public string Note { get; set; }
        public string ExistsInModel { get; set; }
        public string ExistsInSchematic { get; set; }
        public ElementId Family { get; set; }
        public List<GalririoItemParameter> Parameters { get; set; }
        public List<GalririoItemParameter> ProjectAttributes { get; set; }
        public ElementId ID { get; set; }
        public ElementId ModelObjectId { get; set; }
        /// <summary>
        /// Replaces the whole Parameters list with a fresh lookup by manufacturer and model.
        /// </summary>
        public void GetParameters(string filePath, string manufacturer, string model)
        {
            Parameters = TelneBex.Parameters.Static.ParametersMethods.GetParameters(filePath, manufacturer, model);
        }
        public void GetProjectAttributes(string filePath, string sysname)
        {
            ProjectAttributes = TelneBex.Attributes.Static.ProjectAttributesMethods.GetProjectAttributes(filePath, sysname);
        }
        public GalririoItem() 
        {}

        /// <summary>
        /// Copies only the descriptive fields. Ids, Family, Parameters, ProjectAttributes and the
        /// existence flags stay unset. A missing IP, Note or Power becomes "", and a missing
        /// Quantity becomes "1".
        /// </summary>
        public GalririoItem(GalririoItem avi)
        {
            Description = avi.Description;
            IP = avi.IP != null ? avi.IP : "";
            Location = avi.Location;
            Manufacturer = avi.Manufacturer;
            Model = avi.Model;
            Note = avi.Note != null ? avi.Note : "";
            Power = avi.Power != null ? avi.Power : "";
            Quantity = avi.Quantity != null ? avi.Quantity : "1";
            Type = avi.Type;
            Sysname = avi.Sysname;
        }

        /// <summary>
        /// Same copy rules, applied to a coordinates record.
        /// </summary>
        public GalririoItem(TelneBex.Visio.GalririoItemCoordinates avc)
        {
            Description = avc.Description;
            IP = avc.IP != null ? avc.IP : "";
            Location = avc.Location;
            Manufacturer = avc.Manufacturer;
            Model = avc.Model;
            Note = avc.Note != null ? avc.Note : "";
            Power = avc.Power != null ? avc.Power : "";
            Quantity = avc.Quantity != null ? avc.Quantity : "1";
            Type = avc.Type;
            Sysname = avc.Sysname;
        }
    }
}
