/*
 * Exposes the native client library's remote-context API as P/Invoke declarations, and every
 * method except those on the result struct takes the opaque context handle as its first argument.
 * Most entries are getters and setters for session options such as desktop layout, fullscreen,
 * multimonitor, USB auto-connect, redirection features and a block of RDP settings. Others trigger
 * one-shot actions such as grab requests, screen captures, FIDO2 replies or overlay content. The
 * class holds no fields, so callers keep the handle themselves and pass it on every call until
 * Free.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;

/// <summary>
/// Sequential layout puts the fields in memory in declaration order, and the native return value of
/// EnumerateUsbDevices is read against that order.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct HzUsbDeviceEnumResult { 
    /// <summary>
    /// Redirection state that arrives in the same native call as the list handle.
    /// </summary>
    public HorizonUsbRedirectionState usbSessionState; 
    /// <summary>
    /// Pointer-sized field holding a native address; the struct carries no element count next to
    /// it.
    /// </summary>
    public nint usbDeviceList; 
}

/// <summary>
/// Contains only extern declarations, so nothing here validates arguments; every value reaches
/// native code exactly as the caller passes it.
/// </summary>
internal static class HzRemoteContext {
    /// <summary>
    /// Takes the same handle that every other entry point receives; nothing on the managed side
    /// clears or tracks the handle after this call.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_Free")]
    internal static extern void Free( nint context);

    /// <summary>
    /// The delegate is marshaled to a native function pointer that stays valid only while the
    /// delegate object is reachable, so the caller has to hold a reference for as long as native
    /// code may invoke it; userData is an opaque pointer-sized value handed over unchanged.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_AddEventHandler")]
    internal static extern nint AddEventHandler( nint context, HorizonEventDelegate callback, nint userData);

    /// <summary>
    /// Returns a raw native pointer; this signature gives the managed side no length or ownership
    /// information about it.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetRunningApplications")]
    internal static extern nint GetRunningApplications( nint context);

    /// <summary>
    /// U1 makes the runtime read the native return as a single byte, with zero meaning false and
    /// any other value true; every bool-returning entry here uses the same rule.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_IsSyncToggleKeysSupported")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsSyncToggleKeysSupported( nint context);

    /// <summary>
    /// The mode enum is passed by value as its underlying integer.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetAutoSyncToggleKeysMode")]
    internal static extern void SetAutoSyncToggleKeysMode( nint context,  HorizonToggleKeysSyncMode syncMode);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_IsRelativeMouseSupported")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsRelativeMouseSupported( nint context);

    /// <summary>
    /// The managed name differs from the export name; EntryPoint, not the method name, decides
    /// which export is bound.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetRelativeMouseEnabled")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsRelativeMouseEnabled( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetRelativeMouseEnabled")]
    internal static extern void SetRelativeMouseEnabled( nint context,  bool enabled);

    /// <summary>
    /// Bound to the DnD-named export under a shorter managed name.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_CancelDnDFileCopying")]
    internal static extern void CancelFileCopying( nint context);

    /// <summary>
    /// HorizonDesktopLayout is returned by value here and passed by value to the setter below, so
    /// its managed definition must line up with the native type.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetDesktopLayout")]
    internal static extern HorizonDesktopLayout GetDesktopLayout( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetDesktopLayout")]
    internal static extern void SetDesktopLayout( nint context,  HorizonDesktopLayout value);

    /// <summary>
    /// HzSize comes back by value, so the native result is copied into a managed struct on return.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetInitialViewSize")]
    internal static extern HzSize GetInitialViewSize( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_IsFullscreen")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsFullscreen( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetFullscreen")]
    internal static extern void SetFullscreen( nint context,  bool enabled);

    /// <summary>
    /// Multimonitor state is a single flag; which monitors take part is set separately through
    /// GetMonitors and SetMonitors.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_IsMultimon")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsMultimon( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetMultimon")]
    internal static extern void SetMultimon( nint context,  bool enabled);

    /// <summary>
    /// The int array is blittable, so the marshaler pins it and hands native code the address of
    /// its first element without copying; size and the int result cross as plain 32-bit integers.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetMonitors")]
    internal static extern int GetMonitors( nint context, int[] monitors, int size);

    /// <summary>
    /// Native code receives only the element address, so num carries the count; for example passing
    /// new[] {0, 1} with num 2 exposes both elements, while num 1 exposes only the first.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetMonitors")]
    internal static extern void SetMonitors( nint context, int[] monitors, int num);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_HasRemotableContent")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool HasRemotableContent( nint context);

    /// <summary>
    /// This and the next three setters each switch one client feature with a single flag and return
    /// nothing, so managed code cannot tell from the call whether the change took effect.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetClientMMREnabled")]
    internal static extern void SetClientMMREnabled( nint context,  bool enabled);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetClientHTML5MMREnabled")]
    internal static extern void SetClientHTML5MMREnabled( nint context,  bool enabled);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetClientBCREnabled")]
    internal static extern void SetClientBCREnabled( nint context,  bool enabled);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetClientTeamsOptimizationEnabled")]
    internal static extern void SetClientTeamsOptimizationEnabled( nint context,  bool enabled);

    /// <summary>
    /// The USB auto-connect pairs bind to Get/Set exports while the managed getters use Is names.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetAutoConnectUsbOnStartup")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsAutoConnectUsbOnStartup( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetAutoConnectUsbOnStartup")]
    internal static extern void SetAutoConnectUsbOnStartup( nint context,  bool enabled);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetAutoConnectUsbOnInsert")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsAutoConnectUsbOnInsert( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetAutoConnectUsbOnInsert")]
    internal static extern void SetAutoConnectUsbOnInsert( nint context,  bool enabled);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetAllowDisplayScaling")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsAllowDisplayScaling( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetAllowDisplayScaling")]
    internal static extern void SetAllowDisplayScaling( nint context,  bool allowed);

    /// <summary>
    /// Takes only the handle, so the notification carries no data from managed code.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_NotifyDisplayChanged")]
    internal static extern void NotifyDisplayChanged( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_NotifyStateChanged")]
    internal static extern void NotifyStateChanged( nint context);

    /// <summary>
    /// delayMS is an unsigned 32-bit value, so negative delays cannot be expressed; 0 is passed
    /// through unchanged.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_RequestGrab")]
    internal static extern void RequestGrab( nint context,  uint delayMS);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_RequestUngrab")]
    internal static extern void RequestUngrab( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SendCAD")]
    internal static extern void SendCAD( nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetEnableWebRTCRedirection")]
    internal static extern void SetEnableWebRTCRedirection( nint context,  bool isEnabled);

    /// <summary>
    /// The managed name says Set while the export says Apply; the setting is an opaque handle, and
    /// the one-byte result is the only outcome the caller sees.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_ApplyFolderRedirectionSetting")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SetFolderRedirection( nint context,  nint setting);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetLocalIMEEnabled")]
    internal static extern void SetLocalIMEEnable( nint context,  bool enabled);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetFitToViewer")]
    internal static extern void SetFitToViewer( nint context,  bool fitToViewer);

    /// <summary>
    /// Width and height are plain ints with no range check on this side, so zero or negative values
    /// reach native code unchanged.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetRemoteResolution")]
    internal static extern void SetRemoteResolution( nint context, int newWidth, int newHeight);

    /// <summary>
    /// The DPI value is a plain int passed through unchecked, like the resolution above.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetRemoteDpiScaling")]
    internal static extern void SetRemoteDpiScaling( nint context, int newDpi);

    /// <summary>
    /// The two-field struct is returned by value, so the redirection state and the list handle come
    /// from one call and are read together.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_EnumerateUsbDevices")]
    internal static extern HzUsbDeviceEnumResult EnumerateUsbDevices( nint context);

    /// <summary>
    /// Both arguments are pointer-sized handles passed unchanged; no managed data is marshaled.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetWebrtcSharingPerm")]
    internal static extern void SetWebrtcSharingPerm(nint context, nint result);

    /// <summary>
    /// HzHotKey is passed by value, so its fields are copied for the call.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_RegisterHookedHotKey")]
    internal static extern void RegisterHookedHotKey( nint context,  HzHotKey hotkey);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetSendHookedKeysToHostEnabled")]
    internal static extern void SetSendHookedKeysToHostEnabled( nint context,  bool enabled);

    /// <summary>
    /// Native code receives only a pointer for the device-ID array, so num carries the element
    /// count; the startup list below uses the same shape.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetAutoConnectUsbDevicesOnInsert")]
    internal static extern void SetAutoConnectUsbDevicesOnInsert( nint context,  HorizonUsbDeviceId[] value, int num);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetAutoConnectUsbDevicesOnStartup")]
    internal static extern void SetAutoConnectUsbDevicesOnStartup( nint context,  HorizonUsbDeviceId[] value, int num);

    /// <summary>
    /// Returns a raw pointer-sized handle, like GetRunningApplications.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_EnumerateStorageDrives")]
    internal static extern nint EnumerateStorageDrives(nint context);

    /// <summary>
    /// pinValue uses default string marshaling, which copies it into a temporary NUL-terminated
    /// native buffer released after the call; message is an opaque handle.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_InputFido2PinCode")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool InputFido2PinCode(nint context, nint message, string pinValue);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetFido2PinCode")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SetFido2PinCode(nint context, nint message, string pinValue);

    /// <summary>
    /// selectedIndex is a plain int with no bounds check on this side.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SubmitFido2CredentialSelection")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SubmitFido2CredentialSelection(nint context, nint message, int selectedIndex);

    /// <summary>
    /// The four FIDO2 calls share the context and message handles and report through the same
    /// one-byte bool.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_CancelFido2Operation")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool CancelFido2Operation(nint context, nint message);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_IsScreenCaptureEnabled")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsScreenCaptureEnabled(nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SendScreenCapture")]
    internal static extern void SendScreenCapture(nint context);

    /// <summary>
    /// Takes the capture area as four separate ints rather than a struct; the variant above sends
    /// only the handle.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SendScreenCaptureWithRect")]
    internal static extern void SendScreenCaptureWithRect(nint context, int left, int top, int width, int height);

    /// <summary>
    /// url is marshaled like the FIDO2 PIN strings, as a temporary NUL-terminated copy valid only
    /// during the call.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_AddRedirectUrl")]
    internal static extern void AddRedirectUrl(nint context, string url);

    /// <summary>
    /// The byte array is blittable and pinned for the call, so only its address crosses and
    /// dataLength supplies the count; the two sizes are doubles while the bar heights are ints.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_ShowOverlayContent")]
    internal static extern void ShowOverlayContent(nint context, byte[] data, int dataLength, double width, double height, int titleBarHeight, int toolbarHeight);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_HideOverlayContent")]
    internal static extern void HideOverlayContent(nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetFullResolutionForRetinaEnabled")]
    internal static extern void SetFullResolutionForRetinaEnabled( nint context,  bool enabled);

    /// <summary>
    /// ExactSpelling stops the runtime from probing for A- or W-suffixed variants of the export
    /// name, so only the given name is looked up.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetTopWindow", ExactSpelling = true)]
    internal static extern void SetTopWindow( nint context, nint topWindow);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_GetRemoteWindow")]
    internal static extern nint GetRemoteWindow(nint context);

    /// <summary>
    /// Unlike the other Set toggles in this class, this one returns a one-byte bool to the caller.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteContext_SetGeolocationRedirectionEnabled")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool SetGeolocationRedirectionEnabled(nint context, bool enabled);
    
    /// <summary>
    /// The RDP numeric settings start here; each is a raw int with no managed validation, and these
    /// are declared with ExactSpelling while the RDP toggles below are not.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpColorDepth", ExactSpelling = true)]
    internal static extern void SetRdpColorDepth(nint context, int colorDepth);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpAudioRedirectionMode", ExactSpelling = true)]
    internal static extern void SetRdpAudioRedirectionMode(nint context, int audioMode);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpKeyboardHookMode", ExactSpelling = true)]
    internal static extern void SetRdpKeyboardHookMode(nint context, int keyboardMode);
    
    /// <summary>
    /// This cache size and the three per-depth virtual cache sizes that follow are separate
    /// exports, each taking one int.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpBitmapCacheSize", ExactSpelling = true)]
    internal static extern void SetRdpBitmapCacheSize(nint context, int size);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpBitmapVirtualCacheSize", ExactSpelling = true)]
    internal static extern void SetRdpBitmapVirtualCacheSize(nint context, int size);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpBitmapVirtualCache16BppSize", ExactSpelling = true)]
    internal static extern void SetRdpBitmapVirtualCache16BppSize(nint context, int size);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpBitmapVirtualCache24BppSize", ExactSpelling = true)]
    internal static extern void SetRdpBitmapVirtualCache24BppSize(nint context, int size);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpBitmapVirtualCache32BppSize", ExactSpelling = true)]
    internal static extern void SetRdpBitmapVirtualCache32BppSize(nint context, int size);

    /// <summary>
    /// Each RDP toggle from here on sends one flag and returns nothing.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpDisableWallpaper")]
    internal static extern void SetRdpDisableWallpaper(nint context, bool disabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpDisableFullWindowDrag")]
    internal static extern void SetRdpDisableFullWindowDrag(nint context, bool disabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpDisableMenuAnimations")]
    internal static extern void SetRdpDisableMenuAnimations(nint context, bool disabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpDisableTheming")]
    internal static extern void SetRdpDisableTheming(nint context, bool disabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpEnableEnhancedGraphics")]
    internal static extern void SetRdpEnableEnhancedGraphics(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpDisableCursorShadow")]
    internal static extern void SetRdpDisableCursorShadow(nint context, bool disabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpRedirectDrives")]
    internal static extern void SetRdpRedirectDrives(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpAudioRedirectionEnable")]
    internal static extern void SetRdpAudioRedirectionEnable(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpRedirectPrinters")]
    internal static extern void SetRdpRedirectPrinters(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpRedirectPorts")]
    internal static extern void SetRdpRedirectPorts(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpRedirectSmartCards")]
    internal static extern void SetRdpRedirectSmartCards(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpRedirectClipboard")]
    internal static extern void SetRdpRedirectClipboard(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpEnableCompression")]
    internal static extern void SetRdpEnableCompression(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpShadowBitmap")]
    internal static extern void SetRdpShadowBitmap(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpCachePersistenceActive")]
    internal static extern void SetRdpCachePersistenceActive(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpRedirectPlugAndPlayDevices")]
    internal static extern void SetRdpRedirectPlugAndPlayDevices(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpFontSmoothing")]
    internal static extern void SetRdpFontSmoothing(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpDesktopComposition")]
    internal static extern void SetRdpDesktopComposition(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpEnableAutoReconnect")]
    internal static extern void SetRdpEnableAutoReconnect(nint context, bool enabled);
    
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpRedirectAudioCapture")]
    internal static extern void SetRdpRedirectAudioCapture(nint context, bool enabled);
    
    /// <summary>
    /// No RDP setting in this class has a matching getter, so managed code must keep track of any
    /// value it sets if it needs it later.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRemoteContext_SetRdpEnableCredSspSupport")]
    internal static extern void SetRdpEnableCredSspSupport(nint context, bool enabled);
}
