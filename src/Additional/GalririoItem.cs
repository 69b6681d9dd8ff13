/*
 * Holds one device record with its descriptive fields, element links and parameter lists, and can
 * be built empty or copied from another item or from a Visio coordinates record. Both copy
 * constructors take only the text fields, defaulting a missing IP, note or power to empty and a
 * missing quantity to one; element ids and parameter lists are not copied.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace TelneBex.Additional
{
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
        /// Replaces Parameters with the list looked up from the file for the given manufacturer and
        /// model, not those stored on the item.
        /// </summary>
        public void GetParameters(string filePath, string manufacturer, string model)
        {
            Parameters = TelneBex.Parameters.Static.ParametersMethods.GetParameters(filePath, manufacturer, model);
        }
        /// <summary>
        /// Replaces ProjectAttributes with the file's attributes for the given sysname.
        /// </summary>
        public void GetProjectAttributes(string filePath, string sysname)
        {
            ProjectAttributes = TelneBex.Attributes.Static.ProjectAttributesMethods.GetProjectAttributes(filePath, sysname);
        }
        public GalririoItem() 
        {}

        /// <summary>
        /// Description, location, manufacturer, model, type and sysname are copied as they are, so
        /// nulls stay null.
        /// </summary>
        public GalririoItem(GalririoItem item)
        {
            Description = item.Description;
            IP = item.IP != null ? item.IP : "";
            Location = item.Location;
            Manufacturer = item.Manufacturer;
            Model = item.Model;
            Note = item.Note != null ? item.Note : "";
            Power = item.Power != null ? item.Power : "";
            Quantity = item.Quantity != null ? item.Quantity : "1";
            Type = item.Type;
            Sysname = item.Sysname;
        }

        public GalririoItem(TelneBex.Visio.GalririoItemCoordinates coordinates)
        {
            Description = coordinates.Description;
            IP = coordinates.IP != null ? coordinates.IP : "";
            Location = coordinates.Location;
            Manufacturer = coordinates.Manufacturer;
            Model = coordinates.Model;
            Note = coordinates.Note != null ? coordinates.Note : "";
            Power = coordinates.Power != null ? coordinates.Power : "";
            Quantity = coordinates.Quantity != null ? coordinates.Quantity : "1";
            Type = coordinates.Type;
            Sysname = coordinates.Sysname;
        }
    }
}
