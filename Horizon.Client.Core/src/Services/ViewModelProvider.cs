/*
 * Registers a naming convention with Prism that maps a view type to its view model type.
 * Initialize must run before views are auto-wired.
 */
using System;
using System.Globalization;
using System.Reflection;
using Prism.Mvvm;

namespace Horizon.Client.Services
{
    public static class ViewModelProvider
    {
        private static string CurrentAssemblyName { get; } = typeof(ViewModelProvider).Assembly.FullName!;

        private static Type? DefaultViewTypeToViewModel(Type viewType)
        {
            var viewTypename = viewType.FullName!.Replace(".Views.", ".ViewModels.");
            // Example: Horizon.Client.Views.LoginView becomes
            // Horizon.Client.ViewModels.LoginViewModel. A name not ending in View, such as
            // Views.Settings, becomes ViewModels.SettingsViewModel.
            var suffix = viewTypename.EndsWith("View") ? "Model" : "ViewModel";

            // This assembly is searched first, then the view's own assembly. A null result from
            // both means no view model type matched.
            return GetViewModelType(viewTypename, suffix, CurrentAssemblyName) ??
                   GetViewModelType(viewTypename, suffix, viewType.GetTypeInfo().Assembly.FullName!);
        }

        private static Type? GetViewModelType(string viewName, string suffix, string assemblyName) =>
            Type.GetType(string.Format(CultureInfo.InvariantCulture, "{0}{1}, {2}", viewName, suffix, assemblyName));

        public static void Initialize()
        {
            ViewModelLocationProvider.SetDefaultViewTypeToViewModelTypeResolver(DefaultViewTypeToViewModel);
        }
    }
}
