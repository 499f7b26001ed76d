namespace Horizon.Client.SDK;

public partial class HorizonRemoteHost
{
    /// <summary>
    /// On Linux the host view has no engine window of its own; a new view size becomes the
    /// remote resolution.
    /// </summary>
    private void ResizeViewOverride(int width, int height)
        => remoteContext.RemoteResolutionChanged(width, height);
}
