/*
 * Static entry point that creates the default console helper lazily on first access. SetCurrent
 * replaces it, and passing null makes the next access build a fresh default.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Horizon.Client.Essentials;

public static class ConsoleHelper
{
    static IConsoleHelper? current;

    public static IConsoleHelper Current
    {
        get => current ??= new ConsoleHelperImplementation();
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static void SetCurrent(IConsoleHelper? implementation) => current = implementation;

    public static void AttachConsole() => Current?.AttachConsole();

    public static void DetachConsole() => Current?.DetachConsole();
}
