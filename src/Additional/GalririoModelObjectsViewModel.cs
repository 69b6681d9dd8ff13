/*
 * Holds the stored device items of one view as a bindable collection. The constructor and
 * ModelObjectsUpdate both query GalririoModelObjectClass for that single view, order the result by
 * Sysname and replace the whole collection. Replacing it raises PropertyChanged, so bound controls
 * pick up the new list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TelneBex.Additional;
using static TelneBex.Views.ModelViews;
using Autodesk.Revit.DB;

namespace TelneBex.Additional
{
    public class GalririoModelObjectsViewModel
    {
        public class ModelObjectsViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills prop with the calling member's name when no argument is
            /// given.
            /// </summary>
            public void OnPropertyChanged([CallerMemberName] string prop = "")
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

            private ObservableCollection<GalririoItem> modelObjects = new ObservableCollection<GalririoItem>();
            public ObservableCollection<GalririoItem> ModelObjects
            {
                get => modelObjects;
                // Bindings are notified only when the collection is replaced; changes inside it
                // are reported by ObservableCollection itself.
                set
                {
                    modelObjects = value;
                    OnPropertyChanged(nameof(ModelObjects));
                }
            }

            public ModelObjectsViewModel(Document doc, View view)
            {
                var items = GalririoModelObjectClass.GetGalririoModelObjects(doc, view, new List<GalririoDraftingView> { new GalririoDraftingView(view) });

                this.ModelObjects = new ObservableCollection<GalririoItem>(items.OrderBy(i => i.Sysname));
            }

            public void ModelObjectsUpdate(Document doc, View view, bool CheckModel = false, List<GalririoDraftingView> ls = null)
            {
                var items = GalririoModelObjectClass.GetGalririoModelObjects(doc, view, new List<GalririoDraftingView> { new GalririoDraftingView(view) });

                this.ModelObjects = new ObservableCollection<GalririoItem>(items.OrderBy(i => i.Sysname));
            }

            private static string _addressOfBases = @"C:\Users\Public\SharedLibrary";
        }
    }
}
