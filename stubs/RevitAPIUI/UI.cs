// Part of a plain stand-in for Revit's API, used to compile and test the add-in without Revit; it is not Revit itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
            activeUIDocument.Application = this;
        }

        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        UIApplication application;

        public UIDocument(Document document)
        {
            Document = document ?? throw new Exceptions.ArgumentNullException("document");
            Selection = new Selection.Selection(document);
        }

        public Document Document { get; }
        public View ActiveView => Document.ActiveView;
        public Selection.Selection Selection { get; }

        public UIApplication Application
        {
            get => application ?? new UIApplication(this);
            internal set => application = value;
        }

        // There is no screen to zoom; the ids must still be elements of the document.
        public void ShowElements(ICollection<ElementId> elementIds)
        {
            if (elementIds == null) throw new Exceptions.ArgumentNullException("elementIds");
            if (elementIds.Any(id => Document.GetElement(id) == null))
                throw new Exceptions.ArgumentException("An element to show is not in the document.");
        }
    }

    public static class TaskDialog
    {
        /// <summary>
        /// Only writes a line to the console, where Revit shows a modal dialog and returns a
        /// TaskDialogResult; here nothing waits for the user and no result comes back.
        /// </summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine("[TaskDialog] " + title + ": " + mainInstruction);
        }
    }
}
