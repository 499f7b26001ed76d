/*
 * Copies the title, information text and quit-client flag from a native warning struct into
 * read-only properties.
 */
namespace Horizon.Client.SDK;

using Horizon.Client.SDK.NativeApi;

public class HorizonResumingFromWakeUpWarning(HzResumingFromWakeUpWarning warning)
{
    public string Title { get; } = warning.title;

    public string Information { get; } = warning.info;

    public bool QuitClient { get; } = warning.quitClient;
}
