namespace Horizon.Client.UI
{
    /// <summary>
    /// The button that closed a dialog; None when it was closed otherwise.
    /// </summary>
    public enum DialogResult
    {
        None,
        Primary,
        Secondary
    }
}
