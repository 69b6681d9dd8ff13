using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using TelneBex.Additional;
using TelneBex.Properties;
using DotNetKit.Windows.Controls;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace TelneBex
{
    /// <summary>
    /// Interaction logic for AADB.xaml
    /// </summary>
    public partial class AADB : Window
    {
        #region Global Variables        
        //This path contains a file that indicates GALRIRIO where to place modeled object whatever on Revit project. Object placements, flags, visibilities, etc
        public static string _layersPath = @"C:\Users\Public\SharedLibrary\Settings\Layers.txt";
        /// <summary>
        /// Folder that holds the file in _layersPath; both paths must be kept in step if either
        /// moves.
        /// </summary>
        public static string _layersFolderPath = @"C:\Users\Public\SharedLibrary\Settings\";

        //Defines a regular expression filter for detection of wrongs or forbiden characters
        private static readonly Regex _regex = new Regex("[^0-9]+"); //regex that matches disallowed text
        #endregion //Global Variables

        #region Properties        
        /// <summary>
        /// Layer row for a checkbox list; only IsSelected raises change notifications, so a Layer
        /// set after binding does not refresh the view.
        /// </summary>
        public class CustomLayer : INotifyPropertyChanged
        {
            private bool isSelected;
            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    // Raising only on a real change keeps two-way bindings from echoing the same
                    // value back and forth.
                    if (isSelected != value)
                    {
                        isSelected = value;
                        OnPropertyChanged(nameof(IsSelected));
                    }
                }
            }
            public string Layer { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //Properties 
    }
}
