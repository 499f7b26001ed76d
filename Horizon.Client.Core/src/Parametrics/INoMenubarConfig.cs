namespace Horizon.Client.Parametrics
{
    /// <summary>
    /// Whether the window decorations are hidden (--noMenubar).
    /// </summary>
    public interface INoMenubarConfig
    {
        bool HideMenubar { get; }
    }
}
