namespace Horizon.Client.Essentials
{
    public interface IDisplaySwitch
    {
        /// <summary>
        /// Opens the system's display switching.
        /// </summary>
        void DisplaySwitch();
    }
}
