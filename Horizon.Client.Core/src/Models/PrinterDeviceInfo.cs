/*
 * Holds the data for one printer shown for selection: its name, whether it is the default, whether
 * it is enabled and whether it is selected. It can be built from separate values, from an
 * IPrinterDeviceInfo or from a HorizonPrinterDeviceInfo. Only IsSelected raises PropertyChanged.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using System.ComponentModel;

namespace Horizon.Client.Models
{
    public class PrinterDeviceInfo : IPrinterDeviceInfo, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string? propertyName = null)
        {
            // The event is raised only when at least one handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _isSelected;

        public PrinterDeviceInfo()
        {

        }

        /// <summary>
        /// The constructors that take values all set IsEnabled to true; the parameterless one
        /// leaves it false.
        /// </summary>
        public PrinterDeviceInfo(string name, bool isDefault, bool isSelected)
        {
            Name = name;
            IsDefault = isDefault;
            IsSelected = isSelected;
            IsEnabled = true;
        }

        public PrinterDeviceInfo(IPrinterDeviceInfo pdInfo)
        {
            Name = pdInfo.Name;
            IsDefault = pdInfo.IsDefault;
            IsSelected = pdInfo.IsSelected;
            IsEnabled = true;
        }
        public PrinterDeviceInfo(HorizonPrinterDeviceInfo hpInfo)
        {
            Name = hpInfo.Name;
            IsDefault = hpInfo.IsDefault;
            IsSelected = hpInfo.IsSelected;
            IsEnabled = true;
        }

        public string Name { get; set; }
        public bool IsDefault { get; set; }
        public bool IsEnabled { get; set; }

        public bool IsSelected {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // No name is passed, so propertyName is null and listeners are not told which
                // property changed.
                OnPropertyChanged();
            }
        }
    }
}
