/*
 * Gives every screen of the client a navigation name and registers, in the dependency container,
 * the view class that each name stands for. Each property returns its own name, so a name, the
 * property that holds it and the view class found for it are the same string. RegisterViews reads
 * those names back through IViewsService by reflection and matches them against the concrete types
 * of the views namespace. It registers each match under its name, then adds kiosk and sign-out
 * views by fixed names and sign-in views under their screen names. These names can be resolved
 * from the container only after RegisterViews has run.
 */
using System.Reflection;
using Horizon.Client.Contracts;

namespace Horizon.Client.Services;

/// <summary>
/// Each view name is the name of its property, and of the view class that shows it.
/// </summary>
public class ViewsService(IContainerExtension container) : IViewsService
{
    /// <summary>
    /// Each value comes from nameof, so renaming a property renames its navigation key too. If no
    /// class in the views namespace then has that name, RegisterViews leaves the key unregistered
    /// without any error.
    /// </summary>
    public string ClientSettingsView => nameof(ClientSettingsView);
    public string ServersView => nameof(ServersView);
    public string ServerAuthenticationView => nameof(ServerAuthenticationView);
    public string AuthenticationFailedView => nameof(AuthenticationFailedView);
    public string NewServerView => nameof(NewServerView);
    public string AuthenticatingView => nameof(AuthenticatingView);
    public string ServerConnectingView => nameof(ServerConnectingView);
    public string ConnectFailedView => nameof(ConnectFailedView);
    public string ServerLoggingOutView => nameof(ServerLoggingOutView);
    public string ServerEntitlementsView => nameof(ServerEntitlementsView);
    public string ServerEntitlementsAllView => nameof(ServerEntitlementsAllView);
    public string RefreshingView => nameof(RefreshingView);
    public string ServerEntitlementsFavoriteView => nameof(ServerEntitlementsFavoriteView);
    public string NotInComplianceErrorView => nameof(NotInComplianceErrorView);
    public string ServerSettingsView => nameof(ServerSettingsView);
    public string LaunchingView => nameof(LaunchingView);
    public string LaunchFailedView => nameof(LaunchFailedView);
    public string CertificateErrorView => nameof(CertificateErrorView);
    public string PeerCertificateView => nameof(PeerCertificateView);
    public string AboutView => nameof(AboutView);
    public string Fido2GetPinCodeView => nameof(Fido2GetPinCodeView);
    public string Fido2SetPinCodeView => nameof(Fido2SetPinCodeView);
    public string Fido2OperateSecurityKeyView => nameof(Fido2OperateSecurityKeyView);
    public string Fido2SetPinSuccessView => nameof(Fido2SetPinSuccessView);
    public string Fido2SelectCredentialView => nameof(Fido2SelectCredentialView);
    public string AutoUpdateView => nameof(AutoUpdateView);
    public string GeneralSettingView => nameof(GeneralSettingView);
    public string StorageSharingSettingView => nameof(StorageSharingSettingView);
    public string UsbRedirectionSettingView => nameof(UsbRedirectionSettingView);
    public string SessionUsbSettingView => nameof(SessionUsbSettingView);
    public string BlastSettingView => nameof(BlastSettingView);
    public string PluginUpdateSettingView => nameof(PluginUpdateSettingView);
    public string InstallationErrorHelpView => nameof(InstallationErrorHelpView);
    public string RtavSettingView => nameof(RtavSettingView);
    public string VIPSettingView => nameof(VIPSettingView);
    public string ApplicationSettingView => nameof(ApplicationSettingView);
    public string MultiLaunchSettingView => nameof(MultiLaunchSettingView);
    public string ShortcutsSettingView => nameof(ShortcutsSettingView);
    public string PrivacySettingView => nameof(PrivacySettingView);
    public string SecuritySettingView => nameof(SecuritySettingView);
    public string SecurityAdvancedSettingView => nameof(SecurityAdvancedSettingView);
    public string CodeMonitorErrorView => nameof(CodeMonitorErrorView);
    public string ResumingFromWakeUpProgressView => nameof(ResumingFromWakeUpProgressView);
    public string ResumingFromWakeUpWarningView => nameof(ResumingFromWakeUpWarningView);
    public string DesktopsSettingView => nameof(DesktopsSettingView);
    public string DesktopSettingView => nameof(DesktopSettingView);
    public string DesktopAdvancedSettingView => nameof(DesktopAdvancedSettingView);
    public string ApplicationGeneralSettingView => nameof(ApplicationGeneralSettingView);
    public string ApplicationDisplaySettingView => nameof(ApplicationDisplaySettingView);
    public string DriveSharingSettingView => nameof(DriveSharingSettingView);
    public string StorageDriveRedirectionSettingView => nameof(StorageDriveRedirectionSettingView);
    public string AppResumptionConfirmView => nameof(AppResumptionConfirmView);
    public string EditEntitlementFolderNameView => nameof(EditEntitlementFolderNameView);
    public string EditFolderEntitlementsView => nameof(EditFolderEntitlementsView);
    public string EntitlementFoldersView => nameof(EntitlementFoldersView);
    public string FolderEntitlementsView => nameof(FolderEntitlementsView);
    public string BrokerSessionTimeoutWarningView => nameof(BrokerSessionTimeoutWarningView);
    public string BrokerSessionTimeoutView => nameof(BrokerSessionTimeoutView);
    public string SmartCardRemovedView => nameof(SmartCardRemovedView);
    public string CertificatesDetailsView => nameof(CertificatesDetailsView);
    public string OOBEMainView => nameof(OOBEMainView);
    /// <summary>
    /// A key need not end in View: this one is registered like the rest, as long as a type of
    /// exactly this name exists under the views namespace.
    /// </summary>
    public string OOBEMainWindow => nameof(OOBEMainWindow);
    public string OOBEWelcomePageView => nameof(OOBEWelcomePageView);
    public string OOBEDonePageView => nameof(OOBEDonePageView);
    public string OOBEDriveSharingPageView => nameof(OOBEDriveSharingPageView);
    public string OOBEGeolocationPageView => nameof(OOBEGeolocationPageView);
    public string OOBEMsTeamsPageView => nameof(OOBEMsTeamsPageView);
    public string NetworkValidationFailedView => nameof(NetworkValidationFailedView);
    public string SwitchProtocolView => nameof(SwitchProtocolView);
    public string ScreenCaptureConfirmView => nameof(ScreenCaptureConfirmView);
    public string KeyMappingsSettingView => nameof(KeyMappingsSettingView);
    public string KeyboardKeyMappingView => nameof(KeyboardKeyMappingView);
    public string MouseKeyMappingView => nameof(MouseKeyMappingView);
    public string HorizonShortcutsKeyMappingView => nameof(HorizonShortcutsKeyMappingView);
    public string EditKeyMappingView => nameof(EditKeyMappingView);
    public string FileCopyView => nameof(FileCopyView);
    public string KeyloggerBlockingHelperView => nameof(KeyloggerBlockingHelperView);

    /// <summary>
    /// Registers, for navigation under each name, the view class of this assembly that has the
    /// name; names with no view class stay unregistered.
    /// </summary>
    public void RegisterViews()
    {
        // Collects every non-abstract type whose namespace starts with Horizon.Client.Views
        // (ordinal, so case-sensitive, and sub-namespaces count too), keyed by its simple name
        // without namespace. Two types with the same simple name in different sub-namespaces would
        // make ToDictionary throw on the duplicate key. They are grouped instead, and only the
        // first in GetTypes order is kept; the other can never be registered.
        var views = typeof(ViewsService).Assembly.GetTypes()
            .Where(t => t.Namespace?.StartsWith("Horizon.Client.Views", StringComparison.Ordinal) == true && !t.IsAbstract)
            .GroupBy(t => t.Name)
            .ToDictionary(g => g.Key, g => g.First());
        // Reflects over IViewsService, not this class, so only names declared on the interface are
        // registered. A property added only here is never seen.
        foreach (var property in typeof(IViewsService).GetProperties(BindingFlags.Public | BindingFlags.Instance))
        {
            var name = (string)property.GetValue(this)!;
            // Example: the property ServersView returns "ServersView". If the dictionary holds a
            // class of that name, it is registered under "ServersView"; otherwise the loop moves
            // on.
            if (views.TryGetValue(name, out var view))
            {
                // Registered as object under the name, which is how a named navigation target is
                // resolved. Asking the container for object with this name yields a new instance
                // of the view class each time.
                container.Register(typeof(object), view, name);
            }
        }

        // Kiosk progress screens and sign-out confirmations are navigated to and shown by their own names.
        foreach (var name in new[] { "KioskConnectingView", "KioskLaunchingView", "SignoutConfirmView", "ServerLogOffConfirmView" })
        {
            // Unlike the loop above, this uses the indexer, so a missing class throws
            // KeyNotFoundException. That stops registration of everything after it, including all
            // the sign-in screens.
            container.Register(typeof(object), views[name], name);
        }

        // Sign-in screens are navigated to inside the sign-in page by their screen names.
        foreach (var (screen, name) in new[]
        {
            (AuthenticationScreenNames.AnonymousAuth, "AnonymousLoginView"), (AuthenticationScreenNames.Disclaimer, "DisclaimerView"),
            (AuthenticationScreenNames.OAuthCode, "OAuthCodeView"), (AuthenticationScreenNames.PeerCertificate, "PeerCertificateView"),
            (AuthenticationScreenNames.SecurIdNextTokencode, "SecurIdNextTokencodeAuthView"), (AuthenticationScreenNames.SecurIdPasscode, "SecurIdPasscodeAuthView"),
            (AuthenticationScreenNames.SecurIdPinChange, "SecurIdPinChangeAuthView"), (AuthenticationScreenNames.SecurIdWait, "SecurIdWaitAuthView"),
            (AuthenticationScreenNames.SmartCardAuth, "SmartCardAuthView"), (AuthenticationScreenNames.X509CertificateAuth, "SmartCardSelectCertificatesView"),
            (AuthenticationScreenNames.WindowPassword, "WindowsPasswordAuthView"), (AuthenticationScreenNames.WindowPasswordChange, "WindowsPasswordChangeAuthView"),
        })
        {
            // Registered under the screen name, not the class name, so the sign-in page navigates
            // with AuthenticationScreenNames values. For example, X509CertificateAuth resolves to
            // SmartCardSelectCertificatesView. PeerCertificateView is reachable both by its own
            // name and by AuthenticationScreenNames.PeerCertificate. A missing class throws here
            // too.
            container.Register(typeof(object), views[name], screen);
        }
    }
}
