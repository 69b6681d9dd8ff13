/*
 * Plain data holders for patch panels, termination panels, racks and connectors, with every value
 * kept as text. A Connector can be built from the ConnectorInfo read at a schematic point; it
 * copies the connector and description text and starts with a quantity of one.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using View = Autodesk.Revit.DB.View;
using Document = Autodesk.Revit.DB.Document;


namespace TelneBex.Additional
{
    public class PatchPanel
    {
        public string Sysname { get; set; }
        public string Connector { get; set; }
        public string Quantity { get; set; }
        public string A { get; set; }
        public string B { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Depth { get; set; }
        public string Number { get; set; }
    }
    public class TerminationPanel
    {
        public string Sysname { get; set; }
        public List <string> Connectors { get; set; }
        public string A { get; set; }
        public string B { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Depth { get; set; }
        public string Number { get; set; }
    }
    public class Rack
    {
        public string Rackname { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string Depth { get; set; }
        public string View { get; set; }
    }

    public class Connector
    {
        public ElementId Id { get; set; }
        public string Layer { get; set; }
        public string Quantity { get; set; }
        public string ConnectorInfo { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Every text field starts empty rather than null. Id stays null until it is set.
        /// </summary>
        public Connector()
        {
            Layer = ""; 
            Quantity = "";
            ConnectorInfo = "";
            Description = "";
        }
        /// <summary>
        /// ci must not be null, because both of its fields are read. Layer starts empty and
        /// Quantity starts at "1".
        /// </summary>
        public Connector(ConnectorInfo ci)
        {
            Layer = ""; 
            Quantity = "1";
            ConnectorInfo = ci.Connector; 
            Description = ci.Description;             
        }
    }
    //объект для каждого Коннектора в схеме
    public class ConnectorInfo
    {
        public string Sysname { get; set; }
        public string Location { get; set; }
        public string Connector { get; set; }
        public string Description { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// All five fields start as empty strings, so readers never meet null unless a caller sets
        /// one.
        /// </summary>
        public ConnectorInfo()
        {
            Sysname = "";
            Location = "";
            Connector = "";
            Description = "";
            Model = "";
        }
    }
}
