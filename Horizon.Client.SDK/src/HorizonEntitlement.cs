using Horizon.Client.SDK.Extensions;
using Horizon.Client.SDK.NativeApi;
using System.Security;

namespace Horizon.Client.SDK;

/// <summary>
/// Interface for an entitled horizon item(desktop/application)
/// </summary>
/// <remarks>This interface can support getting/updating portions of the Local mode settings ITEM-SETTING; In order to get/update all settings from a ITEM-SETTING use the GetSetting()/EffectuateChanges() calls on the HorizonServer instance </remarks>
public class HorizonEntitlement : HorizonObject, IHorizonEntitlement
{
    /// <summary>
    /// When ownsHandle is false the handle is cloned, so this instance always owns exactly one
    /// handle of its own and the caller still frees the handle it passed. When ownsHandle is true
    /// the handle is taken over and freed on dispose.
    /// </summary>
    public HorizonEntitlement(nint handle, bool ownsHandle) : base(ownsHandle ? handle : NativeApi.HzEntitlement.Clone(handle)) { }

    /// <summary>
    /// Frees the handle this instance owns, either the one taken over or the clone made in the
    /// constructor.
    /// </summary>
    protected override void DisposeHandle()
    {
        NativeApi.HzEntitlement.Free(Handle);
    }

    /// <summary>
    /// Session ID of the entitlement, can be null
    /// </summary>
    public string? SessionId => NativeApi.HzEntitlement.GetSessionId(Handle);

    /// <summary>
    /// Entitlement ID
    /// </summary>
    public string Id => NativeApi.HzEntitlement.GetId(Handle)!;

    /// <summary>
    /// Entitlement Name to display
    /// </summary>
    public string Name => NativeApi.HzEntitlement.GetName(Handle)!;

    /// <summary>
    /// The source for the entitlement, either local or remote
    /// </summary>
    public HorizonEntitlementSource Source => NativeApi.HzEntitlement.GetSource(Handle);

    /// <summary>
    /// The source id for the entitlement. For remote sources it can be remote pool id. For local sources it's a unique identifier for the particular source.
    /// </summary>
    public string OriginId => NativeApi.HzEntitlement.GetOriginId(Handle)!;

    /// <summary>
    /// The preferred higher DPI of the remote desktop.
    /// It takes effect only when the Remote Resolution is used also.
    /// And the RemoteSystemDPI and PreferredRemoteResolution will be ignored when the HDR-Enhanced Rendering is enabled.
    /// </summary>
    public int PreferredRemoteSystemDPI { get => NativeApi.HzEntitlement.GetPreferredRemoteSystemDPI(Handle); set => NativeApi.HzEntitlement.SetPreferredRemoteSystemDPI(Handle, value); }

    /// <summary>
    /// The read-only remote system DPI of the remote monitor.
    /// It takes effect only when HDR-Enhanced Rendering is enabled.
    /// </summary>
    public int RemoteSystemDPI { get => NativeApi.HzEntitlement.GetRemoteSystemDPI(Handle); set => NativeApi.HzEntitlement.SetRemoteSystemDPI(Handle, value); }

    /// <summary>
    /// The read-only remote resolution of the remote monitor.
    /// </summary>
    public HorizonSize RemoteResolution { get => NativeApi.HzEntitlement.GetRemoteResolution(Handle).ToHorizonSize(); set => NativeApi.HzEntitlement.SetRemoteResolution(Handle, value.ToHzSize()); }

    /// <summary>
    /// Preferred Resolution for Remote Desktop.
    /// </summary>
    public HorizonSize PreferredRemoteResolution { get => NativeApi.HzEntitlement.GetPreferredRemoteResolution(Handle).ToHorizonSize(); set => NativeApi.HzEntitlement.SetPreferredRemoteResolution(Handle, value.ToHzSize()); }

    /// <summary>
    /// Control whether 'Full Resolution for Retina display'' has to be always enabled or disabled depending on the current monitor
    /// </summary>
    public bool FullResolutionForRetinaEnabled { set => NativeApi.HzEntitlement.SetFullResolutionForRetinaEnabled(Handle, value); }

    /// <summary>
    /// Control whether 'Auto-Connect USB Device When Inserted' has to be enabled or disabled
    /// </summary>
    public bool AutoConnectUsbOnInsert { get => NativeApi.HzEntitlement.GetAutoConnectUsbOnInsert(Handle); set => NativeApi.HzEntitlement.SetAutoConnectUsbOnInsert(Handle, value); }

    /// <summary>
    /// Control whether 'Auto-Connect USB Device On Startup' has to be enabled or disabled
    /// </summary>
    public bool AutoConnectUsbOnStartup { get => NativeApi.HzEntitlement.GetAutoConnectUsbOnStartup(Handle); set => NativeApi.HzEntitlement.SetAutoConnectUsbOnStartup(Handle, value); }

    /// <summary>
    /// Flag indicating if this desktop entitlement is marked as Favorite
    /// </summary>
    public bool IsFavorite { get => NativeApi.HzEntitlement.IsFavorite(Handle); set => NativeApi.HzEntitlement.SetFavorite(Handle, value); }

    /// <summary>
    /// Set the desktop-specific monitor setting.
    /// This has higher precedence than the global monitors setting.
    /// This setting only applies to the applications whose multi-session-mode is MULTI_SESSION_ALLOW,
    /// and no effect on others.
    /// The item in this list is the index of display in the monitor list sent to the server.
    ///
    /// NOTE: This setting only validates when the Layout is set to FullscreenSelected
    /// </summary>
    public IList<int> Monitors
    {
        // A null list is sent as a null array with count 0, the same count an empty list gives.
        set => NativeApi.HzEntitlement.SetMonitors(Handle, value?.ToArray(), value?.Count ?? 0);
    }

    /// <summary>
    /// Gets and Sets the desktop-specific setting for the desktop view size.
    /// This setting doesn't take any effect after calling Connect() to launch the desktop.
    /// This setting only applies to the FullScreen/Maximized desktop.
    /// On the asymmetry-dpi clients (RetinaMac / Wyse), it means the physical pixel dimension.
    /// On the other clients, it means the logic dimension. <br/>
    /// If its value keeps 0 (default), the views size will be calculated using the desktop's monitor configuration. <br />
    /// You can get the view size from a launching desktop through the IHorizonSession::GetDisplayResolution(<b>DisplayResolutionKey::VIEW_WIDTH / VIEW_HEIGHT</b>)
    /// method after connection established. <br />
    /// It only applies to the desktop that can be launched into multiple remote sessions.
    /// </summary>
    public HorizonSize ViewSize
    {
        get => NativeApi.HzEntitlement.GetViewSize(Handle).ToHorizonSize();
        set => NativeApi.HzEntitlement.SetViewSize(Handle, value.ToHzSize());
    }

    /// <summary>
    /// Provides the connection status of this entitlement
    /// </summary>
    public HorizonEntitlementConnectionState ConnectionState => NativeApi.HzEntitlement.GetConnectionState(Handle);

    /// <summary>
    /// Gets and Sets the desktop-specific setting for the Desktop Layout
    /// </summary>
    public HorizonDesktopLayout DesktopLayout { get => NativeApi.HzEntitlement.GetDesktopLayout(Handle); set => NativeApi.HzEntitlement.SetDesktopLayout(Handle, value); }

    /// <summary>
    /// The supported protocols for the entitlement
    /// </summary>
    public HorizonProtocol[] SupportedProtocols
    {
        get
        {
            // Room for at most three protocols. The native call fills up to protocols.Length
            // entries and returns how many it stored.
            HorizonProtocol[] protocols = new HorizonProtocol[3];
            int storedCount = NativeApi.HzEntitlement.GetSupportedProtocols(Handle, protocols, protocols.Length);
            // A nonzero count trims the array to that length, so two stored protocols give a
            // two-element array. When the count is 0, the three-element buffer is returned
            // unchanged.
            if (storedCount != 0)
            {
                Array.Resize(ref protocols, storedCount);
            }
            return protocols;
        }
    }

    /// <summary>
    /// Gets and Sets the preferred protocol.
    /// Only takes effect if the protocol is present in SupportedProtocols
    /// </summary>
    public HorizonProtocol PreferredProtocol { get => NativeApi.HzEntitlement.GetPreferredProtocol(Handle); set => NativeApi.HzEntitlement.SetPreferredProtocol(Handle, value); }

    /// <summary>
    /// Returns the Default protocol to be used while establishing connection.
    /// This is read-only.
    /// </summary>
    public HorizonProtocol DefaultProtocol => NativeApi.HzEntitlement.GetDefaultProtocol(Handle);

    /// <summary>
    /// The multi-session-mode of the application.
    /// This property is supplied by the server if the multi-session-mode is enabled.
    /// If the multi-session-mode is not enabled, this property will returns HORIZON_MULTI_SESSION_DEFAULT,
    /// and the effective attribute values will be inherited from the desktop or global settings.
    /// Otherwise, the user defined setting of the application will be overrite the inherited one,
    /// and the user defined setting of the desktop will be overrite the global user defined setting.
    /// This property is read-only on the IHorizonEntitlement instance,
    /// the one fetchs from zero client session should not call the function with different Id.
    /// </summary>
    public HorizonAppMultiSessionMode AppMultiSessionMode => NativeApi.HzEntitlement.GetAppMultiSessionMode(Handle);

    /// <summary>
    /// Gets or sets a value indicating whether multi-launch mode is enabled for this entitlement.
    /// </summary>
    /// <remarks>
    /// When the multi-launch mode is enabled, you can use each entitlement to launch serveral sessions.
    /// Otherwise, only one session is allowed to be launched(cannot launch an new session through the same entitlement.)
    /// Thus when the flag is disable, the connection command and all session commands (such as showFullscreen and Disconnect) must contain the sessionId.
    /// </remarks>
    public bool IsMultiLaunchMode { get => NativeApi.HzEntitlement.IsMultiLaunchMode(Handle); set => NativeApi.HzEntitlement.SetMultiLaunchMode(Handle, value); }

    /// <summary>
    /// Check if ths session is Collaboration mode.
    /// </summary>
    public bool IsCollaboration => NativeApi.HzEntitlement.IsCollaboration(Handle);

    /// <summary>
    /// Check if the session can be restarted.
    /// </summary>
    public bool CanRestart => NativeApi.HzEntitlement.CanRestart(Handle);

    /// <summary>
    /// Check if the session can be reset.
    /// </summary>
    public bool CanReset => NativeApi.HzEntitlement.CanReset(Handle);

    /// <summary>
    /// Check if the session can be logged off.
    /// </summary>
    public bool CanLogoff => NativeApi.HzEntitlement.CanLogoff(Handle);

    /// <summary>
    /// Check if the session application can be pre-launched.
    /// </summary>
    public bool CanPreLaunch => NativeApi.HzEntitlement.CanPreLaunch(Handle);

    /// <summary>
    /// Check if any remotable assets are configured for the desktop.
    /// This flag shall be used to determine if the desktop type entitlement
    /// can have any remotable assets, which will typically depend on the policy
    /// and admin configuration.
    ///
    /// Fetchable is required for checking this condition. Hence "RefreshEntitlements"
    /// needs to be called prior to checking this flag.
    /// </summary>
    public bool HasRemotableAssests => NativeApi.HzEntitlement.HasRemotableAssests(Handle);

    /// <summary>
    /// The SAML artifact to encapsulate the authentication logic on the server side.
    /// </summary>
    public SecureString SamlArtifact { set => NativeApi.HzEntitlement.SetSamlArtifact(Handle, value.ToPlainString() ?? ""); }

    /// <summary>
    /// Context for server-side SSO web launch
    /// </summary>
    public SecureString LaunchContext { set => NativeApi.HzEntitlement.SetLaunchContext(Handle, value.ToPlainString() ?? ""); }

    /// <summary>
    /// This API returns if the session is SessionApplication. This is used to catersian where in the UI accordingly.
    /// </summary>
    public bool IsApplicationSession => NativeApi.HzEntitlement.IsApplicationSession(Handle);

    /// <summary>
    /// This API returns if the session is Published Application (not NON_PUBLISHED, SESSION_APPLICATION or BROKER_APPLICATION)
    /// </summary>
    public bool IsApplication => NativeApi.HzEntitlement.IsApplication(Handle);

    /// <summary>
    /// This API returns if the session and entitlement is Desktop (not NON_PUBLISED or DESKTOP) and not Published Application
    /// </summary>
    public bool IsDesktop => NativeApi.HzEntitlement.IsDesktop(Handle);

    /// <summary>
    /// Adds a URL (like DHCP for a terminal client), which can be used to redirect your Client to in case of [RedirectRequested](Horizon.Client.SDK.IHorizonServerEvents.RedirectRequested) callback.
    /// If there is no URL left, then the client could not redirect to anywhere.
    /// </summary>
    /// <param name="url">The URL which can be used for redirecting the client</param>
    public void AddRedirectUrl(string url)
    {
        NativeApi.HzEntitlement.AddRedirectUrl(Handle, url);
    }

    /// <summary>
    /// Clears all available URLs, which are used for reconnecting your client to server(s). You should it do it just before calling <b>StartSession</b>, so you can decide where the client will be connected to.
    /// </summary>
    public void ClearRedirectUrls()
    {
        NativeApi.HzEntitlement.ClearRedirectUrls(Handle);
    }

    /// <summary>
    /// Check if the USB will be automatically connected when starting the remote desktop
    /// or inserting the USB if 'AutoConnectUsbOnStartup' and/or 'AutoConnectUsbOnInsert'
    /// is enabled.
    /// </summary>
    public bool CanAutoConnect => NativeApi.HzEntitlement.CanAutoConnect(Handle);

    /// <summary>
    /// An icon path of the JumpList with the "filePath" and "iconID" set.
    /// This is essentially the same as using the getJumpListIconWithPath, except in that case the string for
    /// the icon path must be freed.
    /// </summary>
    public string? JumpListIconPath { get; }

    /// <summary>
    /// Creates the desktop shortcuts at the given locations
    /// </summary>
    public bool CreateShortcuts(HorizonShortcutLocation locations)
    {
        return NativeApi.HzEntitlement.CreateShortcuts(Handle, locations);
    }

    /// <summary>
    /// Returns path to application preferred icon on disk
    /// </summary>
    public string? AppPreferredIcon { get => NativeApi.HzEntitlement.GetAppPreferredIcon(Handle); }


    /// <summary>
    /// String for the icon path of the JumpList, it returns a string containing the "&lt;filePath&gt;&#44;&lt;iconId&gt;".
    /// This API is for cross-platform uses where the UI needs the location of the command string instead of the specific file and icon id.
    /// When done with string, the string must be freed.
    /// </summary>
    public string? JumpListIconWithPath { get => NativeApi.HzString.Get(NativeApi.HzEntitlement.GetJumpListIconWithPath(Handle)); }

    /// <summary>
    /// String for the icon path of the shortcut
    /// </summary>
    public string? ShortcutIconPath { get => NativeApi.HzString.Get(NativeApi.HzEntitlement.GetShortcutIconPath(Handle)); }

    /// <summary>
    /// Gets a list of URLs for redirect entitlements.
    /// </summary>
    /// <returns></returns>
    public string[]? GetRedirectUrls()
    {
        // The native string list is wrapped and disposed when the method returns, so its items are
        // copied into a managed array first.
        using var handle = new HorizonStringList(NativeApi.HzEntitlement.GetRedirectUrls(Handle));
        // An empty list gives null rather than an empty array, so callers test for null and not
        // for Length 0.
        return handle is not null && handle.LongCount() > 0 ? handle!.ToArray() : null;
    }

    /// <summary>
    /// Command line options to be passed to the application.
    /// </summary>
    public void SetAppCommandLine(string appCmdLine)
    {       
        NativeApi.HzEntitlement.SetAppCommandLine(Handle, appCmdLine);
    }

    /// <summary>
    /// Set the USB devices that should be auto-connected when inserting
    /// </summary>
    /// <remarks>Shall be called after connection to a remote desktop(session) has established.</remarks>
    public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>>? vidpidList)
    {
        // A null set is handled like an empty one: an empty array with count 0 is still passed to
        // the native call.
        int count = vidpidList?.Count ?? 0;
        // Array elements start zeroed and are overwritten slot by slot below.
        HorizonUsbDeviceId[] ids = new HorizonUsbDeviceId[count];

        if (count > 0)
        {
            int index = 0;
            // HashSet compares Tuple values, so a repeated (vid, pid) pair appears only once and
            // index never passes count. Item1 is the vendor id and Item2 is the product id.
            foreach (var pair in vidpidList!)
            {
                ids[index].vid = pair.Item1;
                ids[index].pid = pair.Item2;
                ++index;
            }
        }
        // Count() on an array equals its Length, which here is the number of distinct pairs.
        NativeApi.HzEntitlement.SetAutoConnectUsbDevicesOnInsert(Handle, ids, ids.Count());
    }

    /// <summary>
    /// Set the USB devices that should be auto-connected at startup
    /// </summary>
    /// <remarks>Shall be called after connection to a remote desktop(session) has established.</remarks>
    public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>>? vidpidList)
    {
        // Same conversion as SetAutoConnectUsbDevicesOnInsert: a null or empty set passes an empty
        // array with count 0.
        int count = vidpidList?.Count ?? 0;
        HorizonUsbDeviceId[] ids = new HorizonUsbDeviceId[count];

        if (count > 0)
        {
            int index = 0;
            // Each distinct pair fills one slot. Item1 goes to vid and Item2 goes to pid.
            foreach (var pair in vidpidList!)
            {
                ids[index].vid = pair.Item1;
                ids[index].pid = pair.Item2;
                ++index;
            }
        }
        NativeApi.HzEntitlement.SetAutoConnectUsbDevicesOnStartup(Handle, ids, ids.Count());
    }

    /// <summary>
    /// allow the user to specify the filePath list for cloud entitlement file association
    /// this could be used to to support jump list or other kind of association
    /// </summary>
    /// <param name="filePaths">array of string pointers for file paths.</param>
    public void SetFilePathList(string[]? filePaths)
    {
        // A null or empty array makes no native call at all. The USB setters above differ here,
        // since they still pass an empty list.
        if (filePaths is not null && filePaths.Length > 0)
        {
            // The native string list is freed when this block ends, right after SetFilePathList
            // returns.
            using var handle = new HorizonStringList(filePaths);
            NativeApi.HzEntitlement.SetFilePathList(Handle, handle.Handle);
        }
    }

    /// <summary>
    /// Sets the desired audio output device name and audio output device id that the Horizon Client should select for your desktop.
    /// </summary>
    /// <remarks>Input: Desired Audio output device name and audio device id.</remarks>
    public void SetAudioOutDevice(string? audioOutName, string? audioOutId)
    {
        NativeApi.HzEntitlement.SetAudioOutDevice(Handle, audioOutName, audioOutId);
    }

    public override string? ToString()
    {
        // The display name is returned, so lists and debug views show Name and not the type name.
        return Name;
    }

    /// <summary>
    /// Checks if the given name exist in an Entitlement Folder
    /// </summary>
    /// <param name="name">name of the app or desktop or folder</param>
    /// <returns>True if the name exists in any of the folder</returns>
    public bool IsItemInEntitlementFolder(string name)
    {
        return NativeApi.HzEntitlement.IsItemInEntitlementFolder(Handle, name);
    }

    /// <summary>
    /// Retrieves all the entitlement folders and its metadata
    /// </summary>
    /// <returns>A list of entitlement folders</returns>
    public IList<IHorizonEntitlementFolder> GetEntitlementFolders()
    {
        // Folders are created through the replaceable factory, so a custom factory decides the
        // concrete folder type.
        IList<IHorizonEntitlementFolder> folderList = new List<IHorizonEntitlementFolder>();
        // The handle list is released with HzEntitlementFolder.FreeList when the using block ends.
        // Each folder object therefore has to hold its own handle, and the default factory clones
        // it.
        using (var handleList = new HorizonList(NativeApi.HzEntitlement.GetEntitlementFolders(Handle), NativeApi.HzEntitlementFolder.FreeList))
        {
            foreach (nint folderHandle in handleList)
            {
                folderList.Add(HorizonFactory.CreateEntitlementFolder(folderHandle));
            }
        }
        return folderList;
    }

    /// <summary>
    /// Checks if the entitlement supports folders
    /// </summary>
    /// <returns>True if entitlement supports folders</returns>
    public bool SupportEntitlementFolders()
    {
        return NativeApi.HzEntitlement.IsFoldersSupported(Handle);
    }
}
