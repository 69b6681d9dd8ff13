namespace TelneBex.Excel_SM
{
    /// <summary>
    /// A device row of the Schemes Manager equipment list; Model is "Manufacturer Model".
    /// </summary>
    public class SMExcelItem
    {
        public string Sysname { get; set; }
        public string Model { get; set; }
        public string State { get; set; }
    }
}
