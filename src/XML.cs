using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TelneBex.Additional;

namespace TelneBex
{
    /// <summary>
    /// The assignment list kept as an XML file: one Assignment element per row with its Family,
    /// Description and Quantity.
    /// </summary>
    public static class XML
    {
        /// <summary>
        /// Writes an empty list at path; the root element is named after the template file.
        /// </summary>
        public static void CreateXML(string templateName, string path)
        {
            new XDocument(new XElement(Path.GetFileNameWithoutExtension(templateName))).Save(path);
        }

        public static void WriteToXML(string path, EquipmentAssignmentClass item)
        {
            var document = XDocument.Load(path);
            document.Root.Add(new XElement("Assignment",
                new XAttribute("Family", item.Family ?? ""),
                new XAttribute("Description", item.Description ?? ""),
                new XAttribute("Quantity", item.Quantity ?? "")));
            document.Save(path);
        }

        public static void RemoveFromXML(string path, EquipmentAssignmentClass item)
        {
            var document = XDocument.Load(path);
            document.Root.Elements("Assignment")
                .Where(x => (string)x.Attribute("Family") == item.Family && (string)x.Attribute("Description") == item.Description && (string)x.Attribute("Quantity") == item.Quantity)
                .Remove();
            document.Save(path);
        }

        public static ObservableCollection<EquipmentAssignmentClass> ReadEverythingFrom(string path)
        {
            return new ObservableCollection<EquipmentAssignmentClass>(XDocument.Load(path).Root.Elements("Assignment")
                .Select(x => new EquipmentAssignmentClass
                {
                    Family = (string)x.Attribute("Family"),
                    Description = (string)x.Attribute("Description"),
                    Quantity = (string)x.Attribute("Quantity")
                }));
        }
    }
}
