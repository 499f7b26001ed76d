/*
 * Console attach and detach contract whose default members do nothing, so an implementer may
 * override either one.
 */
namespace Horizon.Client.Essentials;

public interface IConsoleHelper
{
    public void AttachConsole()
    {
    }

    public void DetachConsole()
    {
    }
}
