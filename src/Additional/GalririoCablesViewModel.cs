/*
 * Builds the list of cables shown in a Revit view and exposes it for binding. Each text note in
 * the view is parsed into a GalririoCable, and a later note with a cable number already taken is
 * dropped. Cables that share an endpoint with another cable end are coloured yellow, and the
 * result is sorted by cable number. The view model replaces its whole collection on construction
 * and on each update, raising a change notification so bound views pick up the new list.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TelneBex.Additional
{
    public class GalririoCablesViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the caller's member name unless a name is passed; the null
        /// check skips raising when nothing is subscribed.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        public ObservableCollection<GalririoCable> GalririoCables
        {
            get { return galririoCables; }
            // Bindings are told of a refresh only through this setter, because each refresh
            // assigns a new collection instead of editing the old one.
            set
            {
                galririoCables = value;
                OnPropertyChanged(nameof(GalririoCables));
            }
        }
        ObservableCollection<GalririoCable> galririoCables = new ObservableCollection<GalririoCable>();
        public GalririoCablesViewModel(Document doc, View view)
        {
            GalririoCables = GalririoCablesMethods.GetGalririoCables(doc, view);
        }

        /// <summary>
        /// Rebuilds from the document again; any changes made to the previous collection's items
        /// are discarded with it.
        /// </summary>
        public void GalririoCablesUpdate(Document doc, View view)
        {
            GalririoCables = GalririoCablesMethods.GetGalririoCables(doc, view);
        }

        public static class GalririoCablesMethods
        {
            /// <summary>
            /// Returns the text notes visible in the view; any exception gives an empty list
            /// instead of propagating.
            /// </summary>
            public static List<ElementId> GetCables(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    return collector.OfClass(typeof(TextNote))
                        .Select(v => v.Id)
                        .ToList();
                }
                catch
                {
                    return new List<ElementId>();
                }
            }
            /// <summary>
            /// Returns groups in the view whose name contains the marker text, matched
            /// case-sensitively; failures give an empty list.
            /// </summary>
            public static List<ElementId> GetCablesGroupsIds(Document doc, View view)
            {
                try
                {
                    FilteredElementCollector collector = new FilteredElementCollector(doc, view.Id);
                    return collector.OfClass(typeof(Group))
                        .ToList()
                        .FindAll(x => x.Name.Contains("GALRIRIO_AdvancedCabling"))
                        .Select(v => v.Id)
                        .ToList();
                }
                catch
                {
                    return new List<ElementId>();
                }
            }

            public static System.Collections.ObjectModel.ObservableCollection<GalririoCable> GetGalririoCables(Document doc, View view)
            {

                ObservableCollection<GalririoCable> items = new ObservableCollection<GalririoCable>();
                var galririoCablesIds = GetCables(doc, view);
                foreach (var cableId in galririoCablesIds)
                {
                    TextNote textNote = (TextNote)doc.GetElement(cableId);
                    // This query is lazy, so Contains sees items added in earlier iterations; the
                    // first note with a given cable number wins and later ones are skipped.
                    var itemCableNumbers = items.Select(x => x.CableNumber);
                    try
                    {
                        // A note whose parse throws is left out of the list.
                        GalririoCable item = TelneBex.Revit.GroupClass.GetDataGalririoCable(textNote);
                        if (itemCableNumbers.Contains(item.CableNumber))
                            continue;
                        items.Add(item);
                    }
                    catch (Exception)
                    { }
                }
                // Counts how many cable ends use each endpoint key built from sysname, description
                // and connector; a Panel end adds no count.
                Dictionary<string, int> endpointCounts = new Dictionary<string, int>();
                List<string> sharedEndpoints = new List<string>();
                foreach (var cable in items)
                {
                    try
                    {
                        string sysOut = $"{cable.SysnameOut} {cable.DescriptionOut} {cable.ConnectorOut}";
                        if (cable.ModelOut == "Panel")
                            sysOut = "";
                        string sysIn = $"{cable.SysnameIn} {cable.DescriptionIn} {cable.ConnectorIn}";
                        if (cable.ModelIn == "Panel")
                            sysIn = "";
                        if (sysOut != "")
                        {
                            if (endpointCounts.ContainsKey(sysOut))
                                endpointCounts[sysOut] += 1;
                            else
                                endpointCounts.Add(sysOut, 1);
                        }
                        if (sysIn != "")
                        {
                            if (endpointCounts.ContainsKey(sysIn))
                                endpointCounts[sysIn] += 1;
                            else
                                endpointCounts.Add(sysIn, 1);
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                // Example: cables 1 (A to B) and 2 (A to C) with the same out key give A a count
                // of 2, so both get marked; a cable whose two ends build one key also reaches 2.
                foreach (var sys in endpointCounts)
                {
                    if (sys.Value > 1)
                        sharedEndpoints.Add(sys.Key);
                }
                foreach (var cab in items)
                {
                    try
                    {
                        // A Panel end has no dictionary entry, so only the other end can mark
                        // the cable.
                        string sysOut = $"{cab.SysnameOut} {cab.DescriptionOut} {cab.ConnectorOut}";
                        string sysIn = $"{cab.SysnameIn} {cab.DescriptionIn} {cab.ConnectorIn}";
                        // Short-circuiting means the in end is only checked when the out end is
                        // not shared; unmatched cables keep whatever colour parsing set.
                        if ((endpointCounts.TryGetValue(sysOut, out int countOut) && countOut > 1) || (endpointCounts.TryGetValue(sysIn, out int countIn) && countIn > 1))
                        {
                            cab.CableColor = "Yellow";
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                // Sorts by CableNumber with its default comparer into a fresh collection, which
                // callers assign to the bound property.
                items = new ObservableCollection<GalririoCable>(items.OrderBy(i => i.CableNumber));
                return items;
            }
        }
    }
}
