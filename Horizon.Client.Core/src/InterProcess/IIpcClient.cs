/*
 * Sends a batch of string messages to a named pipe and returns bool.
 */
namespace Horizon.Client.InterProcess
{
    public interface IIpcClient
    {
        bool SendMessage(string pipeName, string[] messages);
    }
}
