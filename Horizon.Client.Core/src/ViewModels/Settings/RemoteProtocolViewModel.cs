using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Localization;

namespace Horizon.Client.ViewModels.Settings;

/// <summary>
/// Represents the view model for a remote protocol option.
/// </summary>
public class RemoteProtocolViewModel : BindableBase, IRemoteProtocolView
{
    private readonly IStringLocalizer localizer;

    /// <summary>
    /// Gets the remote protocol.
    /// </summary>
    public HorizonProtocol Protocol { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="RemoteProtocolViewModel"/> class.
    /// </summary>
    /// <param name="protocol">Remote protocol.</param>
    /// <param name="localizer">String localizer.</param>
    public RemoteProtocolViewModel(HorizonProtocol? protocol, IStringLocalizer localizer)
    {
        // A null protocol falls back to PCOIP.
        this.Protocol = protocol ?? HorizonProtocol.PCoIP;
        this.localizer = localizer;
    }

    /// <inheritdoc />
    public override string ToString()
    {
        // The display text comes from the localizer, so a picker showing these items follows the
        // current culture.
        return this.localizer.GetDisplayName(this.Protocol);
    }
}
