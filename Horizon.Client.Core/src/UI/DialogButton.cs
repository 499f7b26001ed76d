namespace Horizon.Client.UI
{
    /// <summary>
    /// A button of a dialog.
    /// </summary>
    public enum DialogButton
    {
        None,
        Primary,
        Close
    }
}
