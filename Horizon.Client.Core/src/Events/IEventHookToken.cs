using System;
namespace Horizon.Client.Events
{
    /// <summary>
    /// Registration of an event hook; disposing it removes the hook.
    /// </summary>
    public interface IEventHookToken : IDisposable
    {
    }
}
