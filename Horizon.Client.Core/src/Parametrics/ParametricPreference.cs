/*
 * Builds a read-only launch preference from a parsed ParametricOption set. During construction
 * each option is copied, parsed into a Horizon enum, or wrapped in a SecureString, and a few
 * values are derived: layout, window size, entitlement, the shadow flag and TLS settings. The FIPS
 * flag is stored before the protocol string because the TLS defaults depend on it. The TLS version
 * range is never stored; it is rebuilt on each read from the FIPS flag, the protocol string and
 * DisableTLSv13.
 */
using System.Security;

using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;

namespace Horizon.Client.Parametrics
{
    internal class ParametricPreference : IParametricPreference
    {
        /// <summary>
        /// Backing field for SslProtocolString; after construction it holds either the given string
        /// or a FIPS-dependent default, and never null.
        /// </summary>
        private string? _sslStringProtocol;

        public ParametricPreference(ParametricType parametricType, ParametricOption options, bool isFipsEnabled)
        {
            ParametricType = parametricType;
            // This must be assigned before SslProtocolString further down, because that setter
            // reads IsFipsEnabled to pick its default.
            IsFipsEnabled = isFipsEnabled;
            Action = options.Action;
            AppCmdLine = options.Args;
            AppReconnectBehavior = options.AppSessionReconnectionBehavior?.ParseApplicationReconnectBehavior();
            AllSessionsDisconnectedBehavior = options.AllSessionsDisconnectedBehavior?.ParseAllSessionsDisconnectedBehavior();
            AutoConnectUsbOnStartup = options.ConnectUsbOnStartup;
            AutoConnectUsbOnInsert = options.ConnectUsbOnInsert;
            AzureActiveDirectoryLogin = options.AzureActiveDirectoryLogin;
            CertSerialNumber = options.CertSerialNumber;
            // Both values are pre-initialised because the conditional call below is skipped when
            // DesktopLayout is null, which would otherwise leave the out arguments unassigned.
            int? width = default;
            int? height = default;
            DesktopLayout = options.DesktopLayout?.ParseDesktopLayout(out width, out height);
            // The order of overrides matters: the parsed layout comes first, then IsFullScreen,
            // then AllMonitors, so the last true flag wins; with both flags true the result is
            // MultiMonitor.
            if (options.IsFullScreen == true)
            {
                DesktopLayout = HorizonDesktopLayout.Fullscreen;
            }
            if (options.AllMonitors == true)
            {
                DesktopLayout = HorizonDesktopLayout.MultiMonitor;
            }
            // A size is kept only if the final layout is Windowed and both dimensions were parsed.
            // For example, a windowed layout with a size plus IsFullScreen true ends as
            // Fullscreen, and HorizonSize stays null.
            if (DesktopLayout == HorizonDesktopLayout.Windowed && width.HasValue && height.HasValue)
            {
                HorizonSize = new HorizonSize(width.Value, height.Value);
            }
            // A parsed value of Blast is stored as null; any other parse result is stored exactly
            // as returned.
            DesktopProtocol = options.DesktopProtocol.ParseProtocol() == HorizonProtocol.Blast ? null : options.DesktopProtocol.ParseProtocol();
            AppProtocol = options.AppProtocol.ParseProtocol() == HorizonProtocol.Blast ? null : options.AppProtocol.ParseProtocol();
            DisplayName = options.DisplayName;
            DomainName = options.DomainName;
            CipherString = options.CipherString;
            CipherSuites = options.CipherSuites;
            // If the option is absent, TLS 1.3 is disabled exactly when FIPS mode is on.
            DisableTLSv13 = options.DisableTLSv13 ?? IsFipsEnabled;
            // This assignment goes through the private setter, which replaces null with a default
            // protocol list.
            SslProtocolString = options.SslProtocolString;
            // A non-blank ShadowSessionName wins; otherwise DesktopName is used, then AppName. For
            // example, a blank ShadowSessionName with DesktopName null and AppName "Calc" gives
            // "Calc".
            Entitlement = string.IsNullOrWhiteSpace(options.ShadowSessionName) ? (options.DesktopName ?? options.AppName) : options.ShadowSessionName;
            EnableMMR = options.EnableMMR;
            FilePaths = options.FilePaths;
            SkipCRLRevocationCheck = options.SkipCRLRevocationCheck;
            HideClientAfterLaunchSession = options.HideClientAfterLaunchSession;
            HorizonId = options.HorizonId;
            IDPUrl = options.vIDMURL;
            // This follows the Entitlement rule: a non-blank ShadowSessionName marks a shadow
            // session even when IsCollabSession is false or absent. The result is never null.
            IsShadowSession = options.IsCollabSession == true || !string.IsNullOrWhiteSpace(options.ShadowSessionName);
            LaunchMinimized = options.LaunchMinimized;
            LockUserName = options.LockUserName;
            LockServer = options.LockServer;
            LoginAsCurrentUser = options.LoginAsCurrentUser;
            MachineName = options.MachineName;
            Mid = options.Mid;
            // For example, a parsed list 1, 2 becomes 0, 1. A null option or a null parse result
            // leaves Monitors null.
            Monitors = options.Monitors?.PraseIntList()?.Select(v => v - 1)?.ToList();  // Convert the input from one-based user expectation to zero-based SDK.
            NoRenvivanAddins = options.NoRenvivanAddins;
            // Secret values are converted to SecureString; an absent option stays null.
            Ota = options.Ota?.ToSecureString();
            Once = options.IsOnce;
            Password = options.Password?.ToSecureString();
            RefreshToken = options.RefreshToken?.ToSecureString();
            SAMLart = options.SamlArtifact?.ToSecureString();
            OAuthCode = options.OAuthCode?.ToSecureString();
            RedirectUrl = options.RedirectUrl;
            LaunchContext = options.LaunchContext?.ToSecureString();
            SessionGUID = options.SessionGUID;
            ServerURL = options.ServerURL;
            Shutdown = options.Shutdown;
            SingleAutoConnect = options.SingleAutoConnect;
            SmartCardPIN = options.SmartCardPIN?.ToSecureString();
            SPID = options.spID;
            Ticket = options.Ticket;
            TitanVersion = options.TitanVersion;
            TitanBroker = options.TitanBroker;
            TokenUserName = options.TokenUserName;
            Passcode = options.Passcode?.ToSecureString();
            UnauthenticatedAccess = options.UnauthenticatedAccessEnabled;
            UnauthenticatedAccessAccount = options.UnauthenticatedAccessAccount;
            Url = options.URL;
            UseExisting = options.UseExisting;
            UserName = options.UserName;
            UsernameHint = options.UsernameHint;
            NoMenuBar = options.NoMenubar;
        }

        public ParametricType ParametricType { get; private init; }
        public string? Action { get; private init; }
        public string? AppCmdLine { get; private init; }
        public HorizonProtocol? AppProtocol { get; private init; }
        public ApplicationReconnectBehavior? AppReconnectBehavior { get; private init; }
        public AllSessionsDisconnectedBehavior? AllSessionsDisconnectedBehavior { get; private init; }
        public bool? AutoConnectUsbOnStartup { get; private init; }
        public bool? AutoConnectUsbOnInsert { get; private init; }
        public bool? AzureActiveDirectoryLogin { get; private init; }
        public string? CertSerialNumber { get; private init; }
        public string? CipherString { get; private init; }
        public string? CipherSuites { get; private init; }
        public HorizonDesktopLayout? DesktopLayout { get; private init; }
        public HorizonProtocol? DesktopProtocol { get; private init; }
        public bool DisableTLSv13 { get; private init; }
        public string? DisplayName { get; private init; }
        public string? DomainName { get; private init; }
        /// <summary>
        /// The range is computed on every read. It starts from TlsDefaultSettings for the FIPS
        /// mode, then sets the minimum and maximum from three inputs: whether TLS 1.1 and TLS 1.2
        /// appear in SslProtocolString, and the DisableTLSv13 flag.
        /// </summary>
        public HorizonTlsVerRange? TlsVerRange
        {
            get
            {
                var tlsVerRange = TlsDefaultSettings.GetTlsVersionRange(IsFipsEnabled);
                var isTlsv11Enabled = this.isTlsv11Enabled();
                var isTlsv12Enabled = this.isTlsv12Enabled();

                tlsVerRange.SetMinVersion(IsFipsEnabled, isTlsv11Enabled, isTlsv12Enabled, DisableTLSv13);
                tlsVerRange.SetMaxVersion(IsFipsEnabled, isTlsv11Enabled, isTlsv12Enabled, DisableTLSv13);

                return tlsVerRange;
            }
        }

        /// <summary>
        /// This is a case-insensitive substring test on the protocol string. With the non-FIPS
        /// default (the TLS 1.1 and 1.2 strings joined by a colon) it returns true; with the FIPS
        /// default or an empty string it returns false.
        /// </summary>
        private bool isTlsv11Enabled()
        {
            // ToLower runs before the emptiness check, which relies on the setter never storing
            // null.
            string cipherStr = SslProtocolString.ToLower();
            if (string.IsNullOrEmpty(cipherStr))
            {
                return false;
            }

            string searchingStr = HorizonTlsVersion.TlsV11.GetString().ToLower();
            return cipherStr.Contains(searchingStr);
        }

        /// <summary>
        /// This is the same test for TLS 1.2, but an empty protocol string counts as enabled, so
        /// empty input gives 1.1 off and 1.2 on. Both defaults contain the TLS 1.2 string, so both
        /// return true.
        /// </summary>
        private bool isTlsv12Enabled()
        {
            string cipherStr = SslProtocolString.ToLower();
            if (string.IsNullOrEmpty(cipherStr))
            {
                return true;
            }

            string searchingStr = HorizonTlsVersion.TlsV12.GetString().ToLower();
            return cipherStr.Contains(searchingStr);
        }

        /// <summary>
        /// This is a private input to the TLS checks, assigned only by the constructor. A null
        /// value becomes the TLS 1.2 string in FIPS mode, or the TLS 1.1 and 1.2 strings joined
        /// with ':' otherwise; an empty string is kept as it is.
        /// </summary>
        private string? SslProtocolString
        {
            get
            {
                return _sslStringProtocol;
            }

            set
            {
                _sslStringProtocol = value == null
                    ? (IsFipsEnabled
                        ? HorizonTlsVersion.TlsV12.GetString()
                        : HorizonTlsVersion.TlsV11.GetString() + ":" + HorizonTlsVersion.TlsV12.GetString())
                    : value;
            }
        }

        public string? Entitlement { get; private init; }
        public bool? EnableMMR { get; private init; }
        public IList<string>? FilePaths { get; private init; }
        public bool? HideClientAfterLaunchSession { get; private init; }
        public string? HorizonId { get; private init; }
        /// <summary>
        /// This stays null unless the constructor found a Windowed layout with both a width and a
        /// height.
        /// </summary>
        public HorizonSize? HorizonSize { get; private init; } = null;
        public string? IDPUrl { get; private init; }
        public bool? IsShadowSession { get; private init; }
        public bool IsFipsEnabled { get; private init; }
        public bool? LaunchMinimized { get; private init; }
        public bool? LockUserName { get; private init; }
        public bool? LockServer { get; private init; }
        public bool? LoginAsCurrentUser { get; private init; }
        public string? MachineName { get; private init; }
        public string? Mid { get; private init; } = null;
        public IList<int>? Monitors { get; private init; } = null;
        public bool? NoRenvivanAddins { get; private init; }
        public bool? NoMenuBar { get; private init; }
        public SecureString? Ota { get; private init; }
        public SecureString? OAuthCode { get; private init; }
        public bool? Once { get; private init; }
        public SecureString? Password { get; private init; }
        public SecureString? Passcode { get; private init; }
        public SecureString? RefreshToken { get; private init; }
        public string? RedirectUrl { get; private init; }
        public SecureString? SAMLart { get; private init; }
        public SecureString? LaunchContext { get; private init; }
        public string? ServerURL { get; private init; }
        public bool? SkipCRLRevocationCheck { get; private init; }
        /// <summary>
        /// Shutdown and UseExisting use private set instead of init, but in this class only the
        /// constructor assigns them.
        /// </summary>
        public bool? Shutdown { get; private set; }
        public string? SessionGUID { get; private init; } = null;
        public bool? SingleAutoConnect { get; private init; }
        public SecureString? SmartCardPIN { get; private init; }
        public string? SPID { get; private init; }
        public string? Ticket { get; private init; }
        public string? TitanBroker { get; private init; }
        public string? TitanVersion { get; private init; }
        public string? TokenUserName { get; private init; }
        public bool? UnauthenticatedAccess { get; private init; }
        public string? UnauthenticatedAccessAccount { get; private init; }
        public string? Url { get; private init; }
        public bool? UseExisting { get; private set; }
        public string? UserName { get; private init; }
        public string? UsernameHint { get; private init; }
    }
}
