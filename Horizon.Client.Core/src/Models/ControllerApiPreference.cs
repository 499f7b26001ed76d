/*
 * Holds launch preferences for requests of the API parametric type: protocols, USB behaviour,
 * desktop layout, window hiding and size, plus credentials kept as SecureString values.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using System.Security;

namespace Horizon.Client.Models;

internal class ControllerApiPreference : IParametricPreference
{
    /// <summary>
    /// Fixed to API, so every instance reports the same parametric type.
    /// </summary>
    public ParametricType ParametricType => ParametricType.API;

    public HorizonProtocol? AppProtocol { get; set; }

    public bool? AutoConnectUsbOnStartup { get; set; }

    public bool? AutoConnectUsbOnInsert { get; set; }

    public HorizonProtocol? DesktopProtocol { get; set; }

    public HorizonDesktopLayout? DesktopLayout { get; set; }

    public bool? HideClientAfterLaunchSession { get; set; }

    public HorizonSize? HorizonSize { get; private set; }

    public SecureString Password { get; private set; }

    public SecureString? SAMLart { get; set; }

    public SecureString SmartCardPIN { get; private set; }
}
