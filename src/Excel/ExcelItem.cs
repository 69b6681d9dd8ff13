namespace TelneBex.Excel
{
    /// <summary>
    /// A row of the imported equipment spreadsheet with its comparison state.
    /// </summary>
    public class ExcelItem
    {
        public string Model { get; set; }
        public string Quantity { get; set; }
        public string State { get; set; }
    }

    /// <summary>
    /// A device already drawn, keyed by "Manufacturer Model".
    /// </summary>
    public class DrawingDevice
    {
        public string Sysname { get; set; }
        public string Model { get; set; }
    }
}
