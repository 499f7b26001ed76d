using Avalonia.Input;

namespace Horizon.Client.Essentials
{
    public interface IKeyMapping
    {
        /// <summary>
        /// Virtual-key code of the platform for a key.
        /// </summary>
        uint VirtualKeyFromKey(Key key);
    }
}
