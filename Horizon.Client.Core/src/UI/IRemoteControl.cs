/*
 * Declares an empty interface that serves only as a type.
 */
namespace Horizon.Client.UI
{
    public interface IRemoteControl
    {
    }
}
