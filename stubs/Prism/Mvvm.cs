// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Avalonia;
using Prism.Ioc;

namespace Prism.Mvvm;

public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value))
        {
            return false;
        }

        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public static class ViewModelLocationProvider
{
    private static Func<Type, Type?> viewTypeToViewModelType = _ => null;

    public static void SetDefaultViewTypeToViewModelTypeResolver(Func<Type, Type?> viewTypeToViewModelTypeResolver) =>
        viewTypeToViewModelType = viewTypeToViewModelTypeResolver;

    /// <summary>
    /// A view with no DataContext of its own gets the view model its type maps to, built by the container.
    /// </summary>
    internal static void AutoWireViewModel(object view, IContainerProvider container)
    {
        if (view is StyledElement { DataContext: null } element && viewTypeToViewModelType(view.GetType()) is { } viewModelType)
        {
            element.DataContext = container.Resolve(viewModelType);
        }
    }
}
