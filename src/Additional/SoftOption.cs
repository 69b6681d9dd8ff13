/*
 * Two plain records of option data keyed by manufacturer, model and option name. HardOption adds
 * inputs, outputs and power, all stored as text.
 */
namespace TelneBex.Additional
{
public class SoftOption
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OptName { get; set; }
        public string Comment { get; set; }
    }
    public class HardOption
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string OptName { get; set; }
        public string Comment { get; set; }
        public string INs { get; set; }
        public string OUTs { get; set; }
        public string Power { get; set; }
    }
}
