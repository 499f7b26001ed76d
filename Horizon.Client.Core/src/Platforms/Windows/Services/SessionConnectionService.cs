/*
 * Extends the shared session connection service on Windows by filling RDP settings from group
 * policy just before a session connects. The hook runs the base setup first, then, only for RDP
 * sessions, copies each policy value onto the session's remote context, using a fixed fallback
 * whenever the policy is unset.
 */
using Horizon.Client.Platforms.Windows.Contracts;
using Microsoft.Extensions.Logging;
using System.Text.Json;
using Horizon.Client.Contracts;
using IContainerExtension = Prism.Ioc.IContainerExtension;

namespace Horizon.Client.Platforms.Windows.Services;
public class SessionConnectionService : global::Horizon.Client.Services.SessionConnectionService
{
    private readonly IGroupPolicies groupPolicies;

    public SessionConnectionService(IClientService clientService, IContainerExtension container,
          IGroupPolicies groupPolicies, ILoggerFactory loggerFactory, IPreference preference)
          : base(clientService, container, groupPolicies, loggerFactory, preference)
    {
        this.groupPolicies = groupPolicies;
    }

    protected override void SetupSessionBeforeConnect(ISession session)
    {
        base.SetupSessionBeforeConnect(session);
        // Runs after the base setup, so values set here replace any the base setup wrote to the
        // same properties.
        SetupRdpSettings(session);
    }

    private void SetupRdpSettings(ISession session)
    {
        // Other protocols leave the RDP fields on the remote context untouched.
        if (session.Protocol != SDK.HorizonProtocol.RDP)
        {
            return;
        }
        var context = session.RemoteContext;
        // Each line takes the policy value when set and otherwise the literal after ??; color
        // depth falls back to 32, audio redirection mode to 0 and keyboard hook mode to 2.
        context.RdpColorDepth = groupPolicies.RdpColorDepth ?? 32;
        context.RdpAudioRedirectionMode = groupPolicies.RdpAudioRedirectionMode ?? 0;
        context.RdpKeyboardHookMode = groupPolicies.RdpKeyboardHookMode ?? 2;
        // Bitmap cache sizes fall back to the default value of their type.
        context.RdpBitmapCacheSize = groupPolicies.RdpBitmapCacheSize ?? default;
        context.RdpBitmapVirtualCacheSize = groupPolicies.RdpBitmapVirtualCacheSize ?? default;
        context.RdpBitmapVirtualCache16BppSize = groupPolicies.RdpBitmapVirtualCache16BppSize ?? default;
        context.RdpBitmapVirtualCache24BppSize = groupPolicies.RdpBitmapVirtualCache24BppSize ?? default;
        context.RdpBitmapVirtualCache32BppSize = groupPolicies.RdpBitmapVirtualCache32BppSize ?? default;
        // Visual-effect disables and enhanced graphics default to off, so effects stay on unless
        // policy turns them off.
        context.RdpDisableWallpaper = groupPolicies.RdpDisableWallpaper ?? false;
        context.RdpDisableFullWindowDrag = groupPolicies.RdpDisableFullWindowDrag ?? false;
        context.RdpDisableMenuAnimations = groupPolicies.RdpDisableMenuAnimations ?? false;
        context.RdpDisableTheming = groupPolicies.RdpDisableTheming ?? false;
        context.RdpEnableEnhancedGraphics = groupPolicies.RdpEnableEnhancedGraphics ?? false;
        context.RdpDisableCursorShadow = groupPolicies.RdpDisableCursorShadow ?? false;
        // Drive, audio, printer, port, smart card and clipboard redirection default to on.
        context.RdpRedirectDrives = groupPolicies.RdpRedirectDrives ?? true;
        context.RdpAudioRedirectionEnable = groupPolicies.RdpAudioRedirectionEnable ?? true;
        context.RdpRedirectPrinters = groupPolicies.RdpRedirectPrinters ?? true;
        context.RdpRedirectPorts = groupPolicies.RdpRedirectPorts ?? true;
        context.RdpRedirectSmartCards = groupPolicies.RdpRedirectSmartCards ?? true;
        context.RdpRedirectClipboard = 
            groupPolicies.RdpRedirectClipboard ?? true;
        context.RdpEnableCompression = groupPolicies.RdpEnableCompression ?? true;
        context.RdpShadowBitmap = groupPolicies.RdpShadowBitmap ?? true;
        // Persistent caching, auto-reconnect, audio capture and CredSSP stay off unless policy
        // enables them.
        context.RdpCachePersistenceActive = groupPolicies.RdpCachePersistenceActive ?? false;
        context.RdpRedirectPlugAndPlayDevices = groupPolicies.RdpRedirectPlugAndPlayDevices ?? true;
        context.RdpFontSmoothing = groupPolicies.RdpFontSmoothing ?? true;
        context.RdpDesktopComposition = groupPolicies.RdpDesktopComposition ?? true;
        context.RdpEnableAutoReconnect = groupPolicies.RdpEnableAutoReconnect ?? false;
        context.RdpRedirectAudioCapture = groupPolicies.RdpRedirectAudioCapture ?? false;
        context.RdpEnableCredSspSupport = groupPolicies.RdpEnableCredSspSupport ?? false;
    }
}
