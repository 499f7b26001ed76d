/*
 * Holds a printer's name and its default, selected and enabled flags, copied from plain values,
 * from another printer info or from an SDK printer record. Only changes to the selection raise
 * PropertyChanged.
 */
using System.ComponentModel;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    public class PrinterDeviceInfo : IPrinterDeviceInfo, INotifyPropertyChanged
    {
        private bool _isSelected;

        /// <summary>
        /// Leaves IsEnabled false, whereas every other constructor sets it to true.
        /// </summary>
        public PrinterDeviceInfo() { }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public PrinterDeviceInfo(string name, bool isDefault, bool isSelected)
        {
            this.Name = name;
            this.IsDefault = isDefault;
            this.IsSelected = isSelected;
            this.IsEnabled = true;
        }

        public PrinterDeviceInfo(IPrinterDeviceInfo pdInfo)
        {
            this.Name = pdInfo.Name;
            this.IsDefault = pdInfo.IsDefault;
            this.IsSelected = pdInfo.IsSelected;
            this.IsEnabled = true;
        }

        public PrinterDeviceInfo(IHorizonPrinterInfo hpInfo)
        {
            this.Name = hpInfo.Name;
            this.IsDefault = hpInfo.IsDefault;
            this.IsSelected = hpInfo.IsSelected;
            this.IsEnabled = true;
        }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// OnPropertyChanged gets no name here, so the event carries a null property name, which
        /// INotifyPropertyChanged listeners treat as all properties having changed.
        /// </summary>
        public bool IsSelected { get => _isSelected; set { _isSelected = value; OnPropertyChanged(); } }
    }
}
