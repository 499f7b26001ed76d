/*
 * Carries an entitlement together with an integer width and height.
 */
using Horizon.Client.SDK;

namespace Horizon.Client.Events;

public class RemoteResolutionChangedEventArgs
{
    public IHorizonEntitlement Entitlement { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
}
