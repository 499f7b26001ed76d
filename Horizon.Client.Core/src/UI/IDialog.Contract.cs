namespace Horizon.Client.UI
{
    /// <summary>
    /// A dialog that has been shown.
    /// </summary>
    public interface IDialog
    {
    }
}
