/*
 * Application-wide commands for about, help, update checks, settings, dark and light theme
 * switching and copying, exposed as ICommand properties for binding.
 */
using System.Windows.Input;
using Prism.Commands;

namespace Horizon.Client.Contracts;

public interface IApplicationCommands
{
    ICommand AboutCommand { get; }
    ICommand HelpCommand { get; }
    ICommand CheckForUpdatesCommand { get; }
    ICommand SettingsCommand { get; }
    ICommand DarkModeCommand { get; }
    ICommand LightModeCommand { get; }
    ICommand CopyCommand { get; }
} 
