namespace TelneBex.Tables.GUI
{
    /// <summary>
    /// A column a table is drawn with; HeaderText names a GalririoItem property.
    /// </summary>
    public class GalririoItemHeader
    {
        public string HeaderText { get; set; }
    }
}
