/*
 * Holds one named parameter value for a sysname, manufacturer and model; only Sysname starts
 * non-null, as an empty string.
 */
namespace TelneBex.Additional
{
    public class GalririoItemParameter
    {
        public GalririoItemParameter()
        {
            Sysname = "";
        }
        public string Sysname { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string ParameterForeign { get; set; }
    }
}
