/*
 * Holds a pair of manufacturer names and a flag that marks the pair for default export. Only the
 * flag raises PropertyChanged, so a bound view refreshes when it changes.
 */
using TelneBex.Properties;
using System.ComponentModel;
using System.Data.SQLite;

namespace TelneBex.Additional
{
    public class ManufacturerAlias : INotifyPropertyChanged
    {
        private bool _useAsDefaultExport;

        public string Name1 { get; set; }
        public string Name2 { get; set; }

        public bool UseAsDefaultExport
        {
            get => _useAsDefaultExport;

            set
            {
                // Setting the same value again raises no event.
                if (_useAsDefaultExport != value)
                {
                    _useAsDefaultExport = value;
                    OnPropertyChanged(nameof(UseAsDefaultExport));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
