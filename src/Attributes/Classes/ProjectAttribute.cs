namespace TelneBex.Attributes.Classes
{
    /// <summary>
    /// A row of the project-attribute Devices table; ParameterForeign is the parameter's name.
    /// </summary>
    public class ProjectAttribute
    {
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Value { get; set; }
        public string ParameterForeign { get; set; }
    }

    /// <summary>
    /// A device row of the project-attribute grid.
    /// </summary>
    public class ProjectAttributeItem
    {
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
    }
}
