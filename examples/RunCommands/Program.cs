using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

// Does Revit's part: reads the add-in manifest, loads the assembly it names, creates each command
// and calls Execute on a document whose active view is a drafting view.
class Program
{
    static void Main(string[] args)
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory;
        string manifest = args.Length > 0 ? args[0] : Path.Combine(folder, "TelneBex.addin");

        var document = new Document { PathName = Path.Combine(Path.GetTempPath(), "Project.rvt") };
        document.ActiveView = document.AddElement(new ViewDrafting { Name = "Schematic" });
        // One document and command data serve every command, so later commands see earlier
        // changes.
        var commandData = new ExternalCommandData(new UIApplication(new UIDocument(document)));

        foreach (XElement addIn in XDocument.Load(manifest).Root.Elements("AddIn").Where(a => (string)a.Attribute("Type") == "Command"))
        {
            // The assembly path is resolved from the manifest's folder, not the working directory.
            string assembly = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addIn.Element("Assembly"));
            string className = (string)addIn.Element("FullClassName");
            Console.Write(addIn.Element("Name").Value + " (" + className + "): ");
            try
            {
                // CreateInstance returns null when the class is not found. Execute then throws
                // NullReferenceException, which the catch reports for this add-in only.
                var command = (IExternalCommand)Assembly.LoadFrom(assembly).CreateInstance(className);
                string message = "";
                Result result = command.Execute(commandData, ref message, new ElementSet());
                Console.WriteLine(result + (message == "" ? "" : " - " + message));
            }
            catch (Exception e)
            {
                Console.WriteLine("threw " + e.GetType().FullName + ": " + e.Message);
            }
        }
    }
}
