using System;
using System.Collections.Generic;
using System.Security;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// These objects represent the entitlement.
    /// </summary>
    /// <remarks>
    /// Client code can use this interface to setup properties of an entitlement.
    /// e.g. remote desktop system and preferred desktop layout.
    /// </remarks>
    public interface IHorizonEntitlement : IHorizonObject, IDisposable
    {
        ///<summary>
        /// The source of the enttilement.
        ///</summary>
        HorizonEntitlementSource Source { get; }

        ///<summary>
        /// Origin Id.
        ///</summary>
        string OriginId { get; }

        ///<summary>
        /// The preferred agent DPI value.
        ///</summary>
        int PreferredRemoteSystemDPI { get; set; }

        ///<summary>
        /// The session Id.
        ///</summary>
        string SessionId { get; }

        ///<summary>The DPI value to be configured in the remote system after connect.</summary>
        int RemoteSystemDPI { get; set; }

        ///<summary>The resolution to be configured in the remote system after connect.</summary>
        HorizonSize RemoteResolution { get; set; }

        ///<summary>The preferred resolution to be configured in the remote system after connect.</summary>
        HorizonSize PreferredRemoteResolution { get; set; }

        /// <summary>
        /// Set full resolution for retina display.
        /// </summary>
        bool FullResolutionForRetinaEnabled { set; }

        /// <summary>
        /// The associated devices to be connected when new data is available.
        /// </summary>
        bool AutoConnectUsbOnInsert { get; set; }

        /// <summary>
        /// The associated devices to be connected to the remote system on start.
        /// </summary>
        bool AutoConnectUsbOnStartup { get; set; }

        ///<summary>The preferred state of favorite (aka starred) flag.</summary>
        bool IsFavorite { get; set; }

        ///<summary>Monitors IDs.</summary>
        IList<int> Monitors { set; }

        ///<summary>Window size for maximized mode.</summary>
        HorizonSize ViewSize { get; set; }

        ///<summary>Connection state.</summary>
        HorizonEntitlementConnectionState ConnectionState { get; }

        ///<summary>The type of the session layout.</summary>
        HorizonDesktopLayout DesktopLayout { get; set; }

        ///<summary>The supported protocols that available for the launching item.</summary>
        HorizonProtocol[] SupportedProtocols { get; }

        ///<summary>The preferred protocol.</summary>
        HorizonProtocol PreferredProtocol { get; set; }

        ///<summary>Returns the associated starting protocol.</summary>
        HorizonProtocol DefaultProtocol { get; }

        ///<summary>Specifies the maximum number of application instances that a user is allowed to have open at the same time, or during the current application-launch session.</summary>
        HorizonAppMultiSessionMode AppMultiSessionMode { get; }

        ///<summary>Whether the launched application is a multi-launch.</summary>
        bool IsMultiLaunchMode { get; set; }

        /// <summary>Indicates whether this is a collaborative session.</summary>
        bool IsCollaboration { get; }

        /// <summary>Indicates whether this session supports restart.</summary>
        bool CanRestart { get; }

        ///<summary>Indicates whether this session supports reset.</summary>
        bool CanReset { get; }

        ///<summary>Indicates whether this session supports logoff.</summary>
        bool CanLogoff { get; }

        /// <summary>
        /// Indicates session prelaunch is allowed for the current user and entitlement
        /// </summary>
        bool CanPreLaunch { get; }

        ///<summary>Indicates whether the session has remote assets.</summary>
        bool HasRemotableAssests { get; }

        ///<summary>The SAML artifact token.</summary>
        SecureString SamlArtifact { set; }

        ///<summary>The launch context.</summary>
        SecureString LaunchContext { set; }

        ///<summary>Indicates whether the entitlement is a remote application for single remote application mode.</summary>
        bool IsApplicationSession { get;  }

        /// <summary>Indicates whether the entitlement is an application.</summary>
        bool IsApplication { get;  }

        /// <summary>Indicates whether the entitlement is a desktop.</summary>
        bool IsDesktop { get; }

        ///<summary>Entitlement Resource ID.</summary>
        string Id { get; }

        /// <summary>
        /// Entitlement Resource Name.
        /// </summary>
        string Name { get; }

        /// <summary>Add redirect url.</summary>
        void AddRedirectUrl(string url);

        /// <summary>
        /// Get the list of redirect urls.
        /// </summary>
        string[] GetRedirectUrls();

        /// <summary>
        /// Clear redirect urls.
        /// </summary>
        void ClearRedirectUrls();

        ///<summary>Save the list of files to be opened by the remote application.</summary>
        void SetFilePathList(string[] filePaths);

        ///<summary>Save application command-line.</summary>
        void SetAppCommandLine(string appCmdLine);

        ///<summary>Preferred icon of an application.</summary>
        string AppPreferredIcon { get; }

        ///<summary>Associated file of application for aggregator.</summary>
        string JumpListIconWithPath { get; }

        ///<summary>Indicates whether an entitlement can be updated on auto-connect(launch on logon) mode.</summary>
        bool CanAutoConnect { get; }

        ///<summary>Associated file of application for aggregator.</summary>
        string JumpListIconPath { get; }

        /// <summary>Create shortcuts for entitlement.</summary>
        bool CreateShortcuts(HorizonShortcutLocation locations);

        ///<summary>
        /// set HorizonClientAutoUsbDevicesOnStartup per entitlement.
        ///</summary>
        void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList);
         
        ///<summary>
        /// set HorizonClientAutoUsbDevicesOnInsert per entitlement.
        ///</summary>
        void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList);

		///<summary>Returns a string that represents the entitlement.</summary>
        string ToString();

        /// <summary>
        /// Check if new default folder contains a resource.
        /// </summary>
        /// <param name="name">The resource name.</param>
        bool IsItemInEntitlementFolder(String name);

        ///<summary>
        /// Returns the folders - new default and existing folders like favorites for session.
        ///</summary>
        IList<IHorizonEntitlementFolder> GetEntitlementFolders();

        /// <summary>
        /// Supports new default folder for session.
        /// </summary>
        bool SupportEntitlementFolders();
    }
}
