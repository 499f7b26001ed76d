namespace Horizon.Client.Contracts
{
    /// <summary>
    /// ViewsService manages UI views and their navigation. ViewsService is similar
    /// to a resource locator, it keeps views(ID and Region) information and notify
    /// interested parties when things changes.
    /// </summary>
    public interface IViewsService
    {
        #region ViewNames
        /// <summary>
        /// Compare against these names, not literal strings, so the registered names stay in one
        /// place.
        /// </summary>
        string ClientSettingsView { get; }

        string ServersView { get; }

        string ServerAuthenticationView { get; }

        string AuthenticationFailedView { get; }

        string NewServerView { get; }

        string AuthenticatingView { get; }

        string ServerConnectingView { get; }

        string ConnectFailedView { get; }

        string ServerLoggingOutView { get; }

        string ServerEntitlementsView { get; }

        string ServerEntitlementsAllView { get; }

        string RefreshingView { get; }

        string ServerEntitlementsFavoriteView { get; }

        string NotInComplianceErrorView { get; }

        string ServerSettingsView { get; }

        string LaunchingView { get; }

        string LaunchFailedView { get; }

        string CertificateErrorView { get; }

        string PeerCertificateView { get; }

        string AboutView { get; }

        string Fido2GetPinCodeView { get; }

        string Fido2SetPinCodeView { get; }

        string Fido2OperateSecurityKeyView { get; }

        string Fido2SetPinSuccessView { get; }

        string Fido2SelectCredentialView { get; }

        string AutoUpdateView { get; }

        string GeneralSettingView { get; }

        string StorageSharingSettingView { get; }

        string UsbRedirectionSettingView { get; }

        string SessionUsbSettingView { get; }

        string BlastSettingView { get; }

        string PluginUpdateSettingView { get; }

        string InstallationErrorHelpView { get; }

        string RtavSettingView { get; }

        string VIPSettingView { get; }

        string ApplicationSettingView { get; }

        string MultiLaunchSettingView { get; }

        string ShortcutsSettingView { get; }
        string PrivacySettingView { get; }
        string SecuritySettingView { get; }
        string SecurityAdvancedSettingView { get; }
        string CodeMonitorErrorView { get; }
        string ResumingFromWakeUpProgressView { get; }
        string ResumingFromWakeUpWarningView { get; }
        string DesktopsSettingView { get; }
        string DesktopSettingView { get; }
        string DesktopAdvancedSettingView { get; }
        string ApplicationGeneralSettingView { get; }
        string ApplicationDisplaySettingView { get; }
        string DriveSharingSettingView { get; }
        string StorageDriveRedirectionSettingView { get; }

        string AppResumptionConfirmView { get; }

        /// <summary>
        /// Views for renaming folders and editing which entitlements they hold.
        /// </summary>
        string EditEntitlementFolderNameView { get; }
        string EditFolderEntitlementsView { get; }
        string EntitlementFoldersView { get; }
        string FolderEntitlementsView { get; }

        string BrokerSessionTimeoutWarningView { get; }
        string BrokerSessionTimeoutView { get; }

        string SmartCardRemovedView { get; }

        string CertificatesDetailsView { get; }

        /// <summary>
        /// OOBE entries are the first-run flow: welcome, feature pages, then done.
        /// </summary>
        string OOBEMainView { get; }

        string OOBEMainWindow { get; }

        string OOBEWelcomePageView { get; }

        string OOBEDonePageView { get; }

        string OOBEDriveSharingPageView { get; }

        string OOBEGeolocationPageView { get; }

        string OOBEMsTeamsPageView { get; }

        string NetworkValidationFailedView { get; }
        string SwitchProtocolView { get; }

        string ScreenCaptureConfirmView { get; }

        string KeyMappingsSettingView { get; }

        string KeyboardKeyMappingView { get; }

        string MouseKeyMappingView { get; }

        string HorizonShortcutsKeyMappingView { get; }

        string EditKeyMappingView { get; }

        string FileCopyView { get; }

        string KeyloggerBlockingHelperView { get; }

        #endregion

        // need to run after ui framework initialization, where locator is loaded.
        void RegisterViews();
    }

    /// <summary>
    /// None is -1, so default(OverlayContentType) is Reconnecting, not None.
    /// </summary>
    public enum OverlayContentType
    {
        None = -1,
        Reconnecting = 0,
        NetworkLost = 1
    }

    public enum SettingType
    {
        General,
        Blast,
        PluginUpdate,
        AudioAndVideo,
        Privacy,
        DriveSharing,
        KeyMappings,
        Security,
        Desktops,
        Applications,
        MultiLaunch,
        VIP,
        About,
        SoftwareUpdate
    }

    // which type are contorl lauching desktops w/ or w/o full resolution
    public enum ParametricType
    {
        User = 0,
        CLI = 1,
        URI = 2,
        API = 3
    }

    public enum RtavMicrophoneOption
    {
        All = 0,
        Default = 1,
        Preferred = 2
    }

    /// <summary>
    /// Values overlap ISession.LogoffAfterDisconnectMins: -1 immediate, 0 never, and 1 the least
    /// positive minute count.
    /// </summary>
    public enum LogoffAfterDisconnectValue
    {
        Immediately = -1,
        Never = 0,
        MinMinutes = 1
    }

    /// <summary>
    /// Unsupported is 0 and so is the default value.
    /// </summary>
    public enum KeyloggerBlockingState
    {
        /// <summary>
        /// Feature is not supported by the endpoint or the remote server.
        /// </summary>
        Unsupported = 0,

        /// <summary>
        /// Keylogger Blocking is enabled.
        /// </summary>
        On,

        /// <summary>
        /// Keylogger Blocking is disabled.
        /// </summary>
        Off,

        /// <summary>
        /// Trurning Keylogger Blocking on.
        /// </summary>
        TurningOn,

        /// <summary>
        /// Trurning Keylogger Blocking off.
        /// </summary>
        TurningOff,

        /// <summary>
        /// Keylogger blocking is on and waiting for client restart.
        /// </summary>
        OnButRestartNeeded,

        /// <summary>
        /// Keylogger Blocking is disabled and waiting for client restart.
        /// </summary>
        TurningOffAndRestartNeeded,

        /// <summary>
        /// Keylogger Blocking state is unknown.
        /// </summary>
        Error,
    }
}
