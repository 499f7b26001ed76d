namespace Horizon.Client.UI
{
    /// <summary>
    /// A top-level window of the client.
    /// </summary>
    public interface IWindow
    {
        /// <summary>
        /// Native handle of the window.
        /// </summary>
        nint Handle { get; }

        /// <summary>
        /// Whether the native window still exists.
        /// </summary>
        bool IsWindow { get; }

        bool IsActive { get; }

        void Activate();

        /// <summary>
        /// Brings the window in front of the other windows.
        /// </summary>
        void EnsureForeground();
    }
}
