/*
 * Holds one device's data; the canvas drawing reads it, and the model-storage code writes it out
 * and rebuilds it from stored fields.
 */
using System.Collections.Generic;

namespace TelneBex.Additional
{
    public class Device
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Sysname { get; set; }
        /// <summary>
        /// Raw connector text that BlockCalculations.GetConnectors parses; OUTs uses the same
        /// format.
        /// </summary>
        public string INs { get; set; }
        public string OUTs { get; set; }
        /// <summary>
        /// Drawn as "&lt;value&gt; W"; the model storage keeps it as a string and parses it back
        /// when renaming.
        /// </summary>
        public double Power { get; set; }
        public string PowerString { get; set; }
        public string SoftOptions { get; set; }
        public List<string> SoftOptionsList { get; set; }
        public string BlockForm { get; set; }
        public string HardOptions { get; set; }
        public List<string> HardOptionsList { get; set; }
        public string FullName { get; set; }
        public string BlockName { get; set; }
        public string User { get; set; }
        public string Location { get; set; } // Добавляем свойство для Location
        public string IP { get; set; } // Добавляем свойство для IP
        public string Comment { get; set; } // Добавляем свойство для Comment

        /// <summary>
        /// Only Location and IP get a value here; other strings start as null, which storage turns
        /// into empty text for Manufacturer and Model.
        /// </summary>
        public Device()
        {
            Location = ""; // Инициализируем Location пустой строкой
            IP = ""; // Инициализируем IP пустой строкой
        }
    }
}
