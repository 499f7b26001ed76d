/*
 * Adds a parameterless change notification on top of ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Horizon.Client.ViewModels
{
    public class ViewModelBase : ObservableObject
    {
        /// <summary>
        /// When called with no argument from inside a property, the caller's own member name is
        /// used as the property name.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
