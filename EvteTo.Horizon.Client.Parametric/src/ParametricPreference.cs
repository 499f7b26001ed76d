/*
 * Holds the settings for one parametric launch and exposes them through IParametricPreference. A
 * resolver builds an Options object and passes it to SetOptions. SetOptions copies each secret
 * field into a SecureString property and then asks Options to clear its own copies. Nearly every
 * other property reads or writes that same Options instance, and those reads return null until it
 * is set. The pipeline reads the properties and records its outcome in Error and ExitCode.
 * ClearSensitiveInfo wipes the SecureString values and drops them.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric
{
    class ParametricPreference : IParametricPreference
    {
        /// <summary>
        /// StartArgs keeps the caller's array itself, not a copy, and Copy passes that same array
        /// to the new instance; IsStartup can only be set here.
        /// </summary>
        public ParametricPreference(string[] args, bool isStartup)
        {
            StartArgs = args;
            IsStartup = isStartup;
        }

        /// <summary>
        /// This is null until SetOptions runs. Until then the ?. getters return null and the
        /// write-through setters do nothing. TitanBroker and DisplayName read it without ?., so
        /// they need SetOptions to have been given a non-null Options first.
        /// </summary>
        Options options;

        /// <summary>
        /// The reference is stored first, then each non-null secret string becomes a SecureString
        /// property; a null source leaves that property's earlier value untouched.
        /// ClearSensitiveData must stay after the conversions, because the conversions read the
        /// very strings it is asked to clear.
        /// </summary>
        public void SetOptions(Options options)
        {
            this.options = options;

            // Convert sensitive data immediately, then clear original data
            if (options?.Password != null)
            {
                Password = options.Password.ToSecureString();
            }
            if (options?.SmartCardPIN != null)
            {
                SmartCardPIN = options.SmartCardPIN.ToSecureString();
            }
            if (options?.SamlArtifact != null)
            {
                SAMLart = options?.SamlArtifact.ToSecureString();
            }
            if (options?.OAuthCode != null)
            {
                OAuthCode = options?.OAuthCode.ToSecureString();
            }
            if (options?.RefreshToken != null)
            {
                RefreshToken = options?.RefreshToken.ToSecureString();
            }
            if (options?.Ota != null)
            {
                Ota = options?.Ota.ToSecureString();
            }
            if (options?.LaunchContext != null)
            {
                LaunchContext = options?.LaunchContext.ToSecureString();
            }

            // Clear original string data after conversion
            options?.ClearSensitiveData();
        }

        // Parametric type
        public ParametricType ParametricType { get; internal set; }

        // Startup or runtime
        public bool IsStartup { get; private set; }

        // Parametric operation result
        public string Error { get; set; }
        /// <summary>
        /// UriResolver stores BadParameters here when the URI cannot be parsed, and otherwise
        /// stores whatever the pipeline returns.
        /// </summary>
        public ExitCode? ExitCode { get; set; }

        // The following properties are implementation of IParametricPreference interface
        public string ServerURL
        {
            get => options?.ServerURL;
            // Writes through to the Options object, which instances made by Copy share, so they
            // see the change too; with no Options yet, the value is dropped.
            set
            {
                if (options != null)
                {
                    options.ServerURL = value;
                }
            }
        }

        public bool? Unattended
        {
            get => options?.Unattended;
        }

        /// <summary>
        /// Reads the same option as UnauthenticatedAccessEnabled further down.
        /// </summary>
        public bool? UnauthenticatedAccess
        {
            get => options?.UnauthenticatedAccessEnabled;
        }

        public bool? LoginAsCurrentUser
        {
            get => options?.LoginAsCurrentUser;
        }

        public bool? EntraAuthLogin
        {
            get => options?.EntraAuthLogin;
        }
        public bool? LaunchMinimized
        {
            get => options?.LaunchMinimized;
        }

        public bool? NonInteractive
        {
            get => options?.NonInteractive;
        }
        public bool? InstallShortcutsThenQuit
        {
            get => options?.InstallShortcutsThenQuit;
        }
        public bool? HideClientAfterLaunchSession
        {
            get => options?.HideClientAfterLaunchSession;
        }

        /// <summary>
        /// Reads DesktopName first and falls back to AppName. The setter writes both, so after a
        /// set the getter returns that value.
        /// </summary>
        public string Entitlement
        {
            get => options?.DesktopName ?? options?.AppName;
            set
            {
                if (options != null)
                {
                    options.DesktopName = value;
                    options.AppName = value;
                }
            }
        }

        public RemoteProtocol? AppProtocol
        {
            // The string is parsed, and a result of RemoteProtocol.PCoIP is reported as null, as
            // if no protocol were given; any other result passes through. For example, an
            // appProtocol URI value that parses to PCoIP yields null here, matching the discard
            // warning UriResolver logs.
            get => options?.AppProtocol?.ValueToRemoteProtocol() == RemoteProtocol.PCoIP ? null : options?.AppProtocol?.ValueToRemoteProtocol();
        }

        public RemoteProtocol? DesktopProtocol
        {
            // Applies the same PCoIP-to-null rule as AppProtocol, this time to the desktop
            // protocol string.
            get => options?.DesktopProtocol?.ValueToRemoteProtocol() == RemoteProtocol.PCoIP ? null : options?.DesktopProtocol?.ValueToRemoteProtocol();
        }

        public DesktopLayout? DesktopLayout {
            get
            {
                // Only the layout is wanted here, so the width and height outputs are thrown away;
                // DesktopSize reads them instead.
                return options?.DesktopLayout?.ValueToDesktopLayout(out _, out _);
            }
            internal set
            {
                if (options != null)
                {
                    // Stores the enum's ToString text, or null when value is null, in the Options
                    // object.
                    options.DesktopLayout = value?.ToString();
                }
            }
        }

        public DesktopSize? DesktopSize
        {
            get
            {
                int? width = null;
                int? height = null;
                // A size exists only when the layout string parses as Fullscreen and the parse
                // also filled both width and height. For example, Fullscreen with 1920 and 1080
                // gives DesktopSize(1920, 1080). Any other layout, a missing dimension or a
                // missing Options gives null.
                if (options?.DesktopLayout?.ValueToDesktopLayout(out width, out height) == EvteTo.Horizon.Client.Contracts.DesktopLayout.Fullscreen &&
                    width.HasValue && height.HasValue)
                {
                    return new DesktopSize(width.Value, height.Value);
                }
                return null;
            }
        }

        public IList<int> Monitors
        {
            get
            {
                var monitors = options?.Monitors;
                // A missing monitor string gives null; only a string that is present is converted
                // to indexes.
                if (monitors == null) return null;
                return monitors.ValueToMonitorIndexes();
            }
        }

        public ApplicationReconnectBehavior? AppReconnectBehavior
        {
            // With no Options, the ?. chain stops before the parse call and the result is null.
            get => options?.AppSessionReconnectionBehavior.ParseApplicationReconnectBehavior();
        }

        public string IDPUrl => options?.vIDMURL;

        public string SPID => options?.spID;

        public string TitanVersion => options?.TitanVersion;

        public string TitanBroker {
            get
            {
                return options.TitanBroker;
            }
        }

        public string DisplayName {
            get
            {
                return options.DisplayName;
            }
        }

        /// <summary>
        /// SetOptions fills this and the other SecureString properties from Options; they keep
        /// their values until ClearSensitiveInfo or a later SetOptions with a non-null source.
        /// </summary>
        public SecureString Ota { get; private set; }

        public SecureString SAMLart { get; private set; }

        public SecureString OAuthCode { get; private set; }

        public string RedirectUrl => options?.RedirectUrl;

        public SecureString LaunchContext { get; private set; }

        public string UnauthenticatedAccessAccount => options?.UnauthenticatedAccessAccount;

        public string UserName {
            get => options?.UserName;
            internal set
            {
                if (options != null)
                {
                    options.UserName = value;
                }
            }
        }

        public bool? LockUserName => options?.LockUserName;

        public SecureString Password { get; private set; }

        public string DomainName => options?.DomainName;

        public string HorizonId {
            get => options?.HorizonId;
            internal set
            {
                if (options != null)
                {
                    options.HorizonId = value;
                }
            }
        }

        public string Mid {
            get => options?.Mid;
            internal set
            {
                if (options != null)
                {
                    options.Mid = value;
                }
            }
        }

        public string UsernameHint => options?.UsernameHint;

        public SecureString SmartCardPIN { get; private set; }

        public bool ? SingleAutoConnect => options?.SingleAutoConnect;

        public bool? AutoConnectUsbOnStartup {
            get => options?.ConnectUsbOnStartup;
            internal set
            {
                if (options != null)
                {
                    options.ConnectUsbOnStartup = value;
                }
            }
        }

        public bool? AutoConnectUsbOnInsert {
            get => options?.ConnectUsbOnInsert;
            internal set
            {
                if (options != null)
                {
                    options.ConnectUsbOnInsert = value;
                }
            }
        }

        public string Url => options?.URL;

        public string TokenUserName => options?.TokenUserName;

        public IList<string> FilePaths => options?.FilePaths;

        public string AppCmdLine => options?.Args;

        public string MachineName => options?.MachineName;

        public string SessionGUID => options?.SessionGUID;

        public string Ticket => options?.Ticket;

        /// <summary>
        /// Treats both a missing Options and an unset flag as false.
        /// </summary>
        public bool IsShadowSession => options?.IsCollabSession ?? false;

        public SecureString RefreshToken { get; private set; }

        public int? LanguageId => options?.LanguageId;

        // CLI only options
        public string Action => options?.Action;
        public string File => options?.File;
        public bool? ListMonitors => options?.ListMonitors;
        public bool? PrintEnvironmentInfo => options?.PrintEnvironmentInfo;
        public bool? Shutdown => options?.Shutdown;
        public bool? Uninstall => options?.Uninstall;
        public bool? UnauthenticatedAccessEnabled => options?.UnauthenticatedAccessEnabled;

        // add by Horizon URI scheme, not in CLI unless following options description list
        public string SupportTextFile => options?.SupportText;

        public bool ? UseExisting => options?.UseExisting;

        /// <summary>
        /// Declared nullable but never null here, because a missing Options or flag becomes false.
        /// </summary>
        public bool? NoHorizonAddins => options?.NoHorizonAddins ?? false;

        // 新增的属性
        public string[] StartArgs { get; internal set; }

        /// <summary>
        /// Each SecureString is cleared in place before its reference is dropped, so its contents
        /// are wiped rather than left for the collector, and the property then reads null. The
        /// secrets that Copy duplicated with SecureString.Copy are separate objects and keep their
        /// contents.
        /// </summary>
        public void ClearSensitiveInfo()
        {
            Ota?.Clear();
            Ota = null;

            SAMLart?.Clear();
            SAMLart = null;

            OAuthCode?.Clear();
            OAuthCode = null;

            Password?.Clear();
            Password = null;

            SmartCardPIN?.Clear();
            SmartCardPIN = null;

            RefreshToken?.Clear();
            RefreshToken = null;

            LaunchContext?.Clear();
            LaunchContext = null;
        }

        /// <summary>
        /// The copy shares the same Options object, so setters on either instance change both. The
        /// Copy calls give it its own SecureString instances for those secrets. ParametricType,
        /// Error and ExitCode are carried over as they stand.
        /// </summary>
        public ParametricPreference Copy()
        {
            return new ParametricPreference(StartArgs, IsStartup)
            {
                options = options,

                SAMLart = SAMLart?.Copy(),
                OAuthCode = OAuthCode?.Copy(),
                Password = Password?.Copy(),
                SmartCardPIN = SmartCardPIN?.Copy(),
                RefreshToken = RefreshToken?.Copy(),

                Ota = Ota,

                // Copy parametric operation results
                ParametricType = ParametricType,
                Error = Error,
                ExitCode = ExitCode
            };
        }
    }
}
