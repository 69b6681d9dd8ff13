/*
 * Holds one cable's data as text: its number, the system name, connector, description, location
 * and model at its Out and In ends, and its type, length and colour.
 */
namespace TelneBex.Additional
{
    public class GalririoCable
    {
        public string CableNumber { get; set; }

        public string SysnameOut { get; set; }
        public string ConnectorOut { get; set; }
        public string DescriptionOut { get; set; }
        public string LocationOut { get; set; }
        public string ModelOut { get; set; }

        public string SysnameIn { get; set; }
        public string ConnectorIn { get; set; }
        public string DescriptionIn { get; set; }
        public string LocationIn { get; set; }
        public string ModelIn { get; set; }

        public string CableType { get; set; }
        public string CableLength { get; set; }
        public string CableColor { get; set; }

        /// <summary>
        /// The end of the cable a label is drawn at.
        /// </summary>
        public static class LocationOnCable
        {
            public const string Start = "Start";
            public const string End = "End";
        }

        /// <summary>
        /// Sets only CableColor, to "White"; every other property stays null.
        /// </summary>
        public GalririoCable()
        {
            CableColor = "White";
        }
        /// <summary>
        /// Copies the first ConnectorInfo into the Out properties and the second into the In
        /// properties, and sets CableType and CableLength to empty strings; CableColor stays null
        /// here, unlike in the parameterless constructor.
        /// </summary>
        public GalririoCable(string cableNumber, ConnectorInfo co, ConnectorInfo ci)
        {
            CableNumber = cableNumber;

            SysnameOut = co.Sysname;
            ConnectorOut = co.Connector;
            DescriptionOut = co.Description;
            LocationOut = co.Location;
            ModelOut = co.Model;

            SysnameIn = ci.Sysname;
            ConnectorIn = ci.Connector;
            DescriptionIn = ci.Description;
            LocationIn = ci.Location;
            ModelIn = ci.Model;

            CableType = "";
            CableLength = "";
        }
    }
}
