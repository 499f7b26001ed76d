namespace Horizon.Client.Contracts
{
    /// <summary>
    /// This is to move away the UI logic from the service level.
    /// The viewmodels should implement it to watch any change, and render themselves.
    /// </summary>
    public interface IViewObserver
    {
        /// <summary>
        /// regionName identifies the UI area and target the view now shown in it.
        /// </summary>
        void OnViewChanged(string regionName, string target);
    }
}
