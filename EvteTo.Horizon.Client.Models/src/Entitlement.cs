/*
 * Adapts an SDK entitlement object to the contracts IEntitlement interface for one server. Most
 * members read or write the SDK object directly and convert SDK enums and sizes to contract types
 * through extension methods in both directions. Auto-connect is the exception, because it is kept
 * on the server and keyed by Id. The protocol setter checks the supported list before writing, and
 * Raw hands out the wrapped SDK object to callers that need SDK-only members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using SDK = EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    using EvteTo.Horizon.Client.SdkExtensions;
    using EvteTo.Horizon.Client.SDK;

    public class Entitlement : IEntitlement
    {
        private readonly ILogger logger;
        private IServer server;
        private SDK.IHorizonEntitlement entitlement;

        public Entitlement(IServer server, SDK.IHorizonEntitlement entitlement, ILogger logger)
        {
            this.server = server;
            this.entitlement = entitlement;
            this.logger = logger;
        }

        public string Id
        {
            get
            {
                return this.entitlement.Id;
            }
        }

        public string Name
        {
            get
            {
                return this.entitlement.Name;
            }
        }

        /// <summary>
        /// Type-checked access to the wrapped SDK object. It throws InvalidCastException when that
        /// object is not a T, which includes the case where it is null.
        /// </summary>
        public T Raw<T>() where T : class
        {
            if (!(this.entitlement is T))
            {
                throw new InvalidCastException($"Can not cast Entitlement to {typeof(T)}.");
            }
            return this.entitlement as T;
        }

        /// <summary>
        /// Write-only pass-throughs: the broker URL and the secrets go into the SDK object and
        /// cannot be read back through this class.
        /// </summary>
        public string BrokerUrl { set { this.entitlement.BrokerUrl = value; } }

        public SecureString DSpecToken { set { this.entitlement.DSpecToken = value; } }

        public SecureString SamlArtifact { set { this.entitlement.SamlArtifact = value; } }

        public SecureString LaunchContext { set { this.entitlement.LaunchContext = value; } }

        public bool IsDesktop => this.entitlement.IsDesktop;

        public EvteTo.Horizon.Client.Contracts.EntitlementSource Source => this.entitlement.Source.ToSource();

        public bool IsCollaboration => this.entitlement.IsCollaboration;

        public bool IsApplication => this.entitlement.IsApplication;

        public bool IsApplicationSession => this.entitlement.IsApplicationSession;

        public bool HasRemotableAssests => this.entitlement.HasRemotableAssests;

        /// <summary>
        /// Not stored on the entitlement: both reads and writes go to the server's auto-connect
        /// setting for this Id.
        /// </summary>
        public bool IsAutoConnect {
            get
            {
                return this.server.IsAutoConnectTo(this.Id);
            }
            set
            {
                this.server.SetAutoConnect(this.Id, value);
            }
        }

        public bool IsFavorite
        {
            get
            {
                return this.entitlement.IsFavorite;
            }
            set
            {
                this.entitlement.IsFavorite = value;
            }
        }

        public bool AutoConnectUsbOnStartup
        {
            get
            {
                return this.entitlement.AutoConnectUsbOnStartup;
            }
            set
            {
                this.entitlement.AutoConnectUsbOnStartup = value;
            }
        }

        public bool AutoConnectUsbOnInsert
        {
            get
            {
                return this.entitlement.AutoConnectUsbOnInsert;
            }
            set
            {
                this.entitlement.AutoConnectUsbOnInsert = value;
            }
        }

        /// <summary>
        /// Each tuple is a pair of ints handed to the SDK unchanged, and the set form drops
        /// duplicate pairs before the call.
        /// </summary>
        public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList)
        {
            this.entitlement.SetAutoConnectUsbDevicesOnStartup(vidpidList);
        }

        public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList)
        {
            this.entitlement.SetAutoConnectUsbDevicesOnInsert(vidpidList);
        }

        public bool IsMultiLaunchMode
        {
            get
            {
                return this.entitlement.IsMultiLaunchMode;
            }
            set
            {
                this.entitlement.IsMultiLaunchMode = value;
            }
        }

        /// <summary>
        /// True only for applications whose SDK mode is Enforced; desktops always give false.
        /// </summary>
        public bool IsMultiLaunchEnforcedOn => (this.IsApplication) && (this.entitlement.AppMultiSessionMode == HorizonAppMultiSessionMode.HorizonAppMultiSessionMode_Enforced);

        /// <summary>
        /// True for applications in SingleSession or MultiSession mode, so both Enforced mode and
        /// non-applications report that the setting cannot be changed.
        /// </summary>
        public bool MultiLaunchChangeAllowed => (this.IsApplication) && ((this.entitlement.AppMultiSessionMode == HorizonAppMultiSessionMode.HorizonAppMultiSessionMode_SingleSession) ||
                                                    (this.entitlement.AppMultiSessionMode == HorizonAppMultiSessionMode.HorizonAppMultiSessionMode_MultiSession));

        /// <summary>
        /// Compares the mode's underlying value with zero instead of with a named member, so any
        /// nonzero value on an application counts.
        /// </summary>
        public bool CanMultiLaunch => (this.IsApplication) && (uint)this.entitlement.AppMultiSessionMode != 0U;

        public bool CanPreLaunch => this.entitlement.CanPreLaunch;

        public bool CanLogoff => this.entitlement.CanLogoff;

        public bool CanReset => this.entitlement.CanReset;

        public bool CanRestart => this.entitlement.CanRestart;

        public bool CanAutoConnect => this.entitlement.CanAutoConnect;

        /// <summary>
        /// Reads PreferredProtocol, which can differ from DefaultProtocol.
        /// </summary>
        public RemoteProtocol Protocol
        {
            get
            {
                return this.entitlement.PreferredProtocol.ToRemoteProtocol();
            }
            // Falls back to the first supported protocol when the supported list is non-empty and
            // lacks the requested one. Example: with supported [A, B], setting C stores A and logs
            // the change. With an empty list, any value is stored as given.
            set
            {
                if (SupportedProtocols?.Count > 0 && !SupportedProtocols.Contains(value))
                {
                    logger.For().Info("Changed to use first allowed protocol {Protocol0} as the specified {Protocol} is not allowed.", SupportedProtocols[0], value);
                    entitlement.PreferredProtocol = SupportedProtocols[0].ToHorizonProtocol();
                }
                else
                {
                    this.entitlement.PreferredProtocol = value.ToHorizonProtocol();
                }
            }
        }

        public RemoteProtocol DefaultProtocol => this.entitlement.DefaultProtocol.ToRemoteProtocol();

        /// <summary>
        /// Builds a new list on every read, so the setter above converts the SDK list each time it
        /// reads this property, and changes made to a returned list never reach the SDK object.
        /// </summary>
        public IList<RemoteProtocol> SupportedProtocols
        {
            get
            {
                IList<RemoteProtocol> protocol = new List<RemoteProtocol>();
                foreach (HorizonProtocol p in this.entitlement.SupportedProtocols.OrEmpty())
                {
                    protocol.Add(p.ToRemoteProtocol());
                }
                return protocol;
            }
        }

        /// <summary>
        /// The layout, size and resolution properties convert on each get and set through paired
        /// extension methods, and nothing is cached here.
        /// </summary>
        public DesktopLayout DesktopLayout
        {
            get
            {
                return this.entitlement.DesktopLayout.ToDesktopLayout();
            }
            set
            {
                this.entitlement.DesktopLayout = value.ToHorizonDesktopLayout();
            }
        }

        public DesktopSize DesktopSize
        {
            get
            {
                return this.entitlement.ViewSize.ToDesktopSize();
            }
            set
            {
                this.entitlement.ViewSize = value.ToHorizonSize();
            }
        }

        public IList<int> Monitors { get { return this.entitlement.Monitors; } set { this.entitlement.Monitors = value; } }

        public DesktopSize PreferredRemoteResolution
        {
            get
            {
                return this.entitlement.PreferredRemoteResolution.ToDesktopSize();
            }
            set
            {
                this.entitlement.PreferredRemoteResolution = value.ToHorizonSize();
            }
        }

        public DesktopSize RemoteResolution
        {
            get
            {
                return this.entitlement.RemoteResolution.ToDesktopSize();
            }
            set
            {
                this.entitlement.RemoteResolution = value.ToHorizonSize();
            }
        }

        public int RemoteSystemDPI { get { return this.entitlement.RemoteSystemDPI; } set { this.entitlement.RemoteSystemDPI = value; } }

        public int PreferredRemoteSystemDPI { get { return this.entitlement.PreferredRemoteSystemDPI; } set { this.entitlement.PreferredRemoteSystemDPI = value; } }
        public string OriginId => this.entitlement.OriginId;
        public string SessionId => this.entitlement.SessionId;

        public EntitlementConnectionState ConnectionState => this.entitlement.ConnectionState.ToConnectionState();

        public string GetAppPreferredIcon()
        {
            return this.entitlement.GetAppPreferredIcon();
        }

        public string GetJumpListIconWithPath()
        {
            return this.entitlement.GetJumpListIconWithPath();
        }

        /// <summary>
        /// Both shortcut methods call the same SDK CreateShortcuts with a different location and
        /// return its result.
        /// </summary>
        public bool CreateDesktopShortcut()
        {
            return this.entitlement.CreateShortcuts(SDK.HorizonShortcutLocation.HorizonShortcutLocation_Desktop);
        }

        public bool CreateStartMenuShortcut()
        {
            return this.entitlement.CreateShortcuts(SDK.HorizonShortcutLocation.HorizonShortcutLocation_StartMenu);
        }

        public void AddRedirectUrl(string redirectUrl)
        {
            this.entitlement.AddRedirectUrl(redirectUrl);
        }

        /// <summary>
        /// Copies the list into an array for the SDK. filePaths must not be null, and an empty list
        /// passes an empty array.
        /// </summary>
        public void SetFilePathList(IList<string> filePaths)
        {
            string[] filePathItems = new string[filePaths.Count];
            filePaths.CopyTo(filePathItems, 0);
            this.entitlement.SetFilePathList(filePathItems);
        }

        public void SetAppCommandLine(string appCmdLine)
        {
            this.entitlement.SetAppCommandLine(appCmdLine);
        }

        public void SetMachineName(string machineName)
        {
            this.entitlement.SetMachineName(machineName);
        }

        public bool IsItemInEntitlementFolder(string name)
        {
            return this.entitlement.IsItemInEntitlementFolder(name);
        }

        public IList<String> GetEntitlementFolders()
        {
            return this.entitlement.GetEntitlementFolders();
        }

        public bool SupportEntitlementFolders()
        {
            return this.entitlement.SupportFolders();
        }
    }
}
