/*
 * Tray-menu commands that only publish events on the aggregator; subscribers do the work.
 * CommunityToolkit generates ShowClientCommand, AboutCommand, SettingsCommand and ExitCommand from
 * these methods.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Platforms.Windows;

/// <summary>
/// The application's data context on Windows: the tray menu's commands.
/// </summary>
public partial class AppModel(IEventAggregator eventAggregator) : ObservableObject
{
    [RelayCommand]
    private void ShowClient() => eventAggregator.GetEvent<ClientShowEvent>().Publish();

    [RelayCommand]
    private void About() => eventAggregator.GetEvent<AboutViewNavigationEvent>().Publish();

    [RelayCommand]
    private void Settings() => eventAggregator.GetEvent<ClientSettingsNavigationEvent>().Publish(new NavigationParameters());

    [RelayCommand]
    private void Exit() => eventAggregator.GetEvent<ShutdownEvent>().Publish();
}
