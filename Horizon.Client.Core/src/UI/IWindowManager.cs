/*
 * Supplies the main window, which dialogs use as their owner.
 */
namespace Horizon.Client.UI
{
    public interface IWindowManager
    {
        IWindow? MainWindow { get; }
    }
}
