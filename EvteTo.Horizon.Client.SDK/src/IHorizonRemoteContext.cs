/*
 * Declares what a remote desktop context exposes: a native-pointer indexer, RDP display, audio,
 * keyboard, bitmap cache, visual optimization and device redirection settings as plain int and
 * bool properties, two native window handles, and the session it belongs to. The indexer and
 * window handles use pointer types, so any code touching them must be compiled with unsafe code
 * enabled.
 */
using System.Runtime.CompilerServices;

namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonRemoteContext
    {
        /// <summary>
        /// IndexerName changes the compiled name of this indexer from the default Item to
        /// InternalImpl, so languages without indexer syntax see get_InternalImpl, while C# callers
        /// still write ctx[p].
        /// </summary>
        [IndexerName("InternalImpl")]
        unsafe NativeStruct* this[NativeStruct* p0] { get; }

        // RDP Graphic properties
        int RdpColorDepth { get; set; }

        // RDP Audio properties
        int RdpAudioRedirectionMode { get; set; }

        // RDP Keyboard properties
        int RdpKeyboardHookMode { get; set; }

        // RDP Caching properties
        int RdpBitmapCacheSize { get; set; }
        /// <summary>
        /// The cache sizes are plain ints, so the type enforces no range or unit on them.
        /// </summary>
        int RdpBitmapVirtualCacheSize { get; set; }
        int RdpBitmapVirtualCache16BppSize { get; set; }
        int RdpBitmapVirtualCache24BppSize { get; set; }
        int RdpBitmapVirtualCache32BppSize { get; set; }

        // RDP Optimization properties
        bool RdpDisableWallpaper { get; set; }
        bool RdpDisableFullWindowDrag { get; set; }
        bool RdpDisableMenuAnimations { get; set; }
        bool RdpDisableTheming { get; set; }
        bool RdpEnableEnhancedGraphics { get; set; }
        bool RdpDisableCursorShadow { get; set; }

        // RDP Local Resources properties
        bool RdpRedirectDrives { get; set; }
        bool RdpAudioRedirectionEnable { get; set; }
        bool RdpRedirectPrinters { get; set; }
        bool RdpRedirectPorts { get; set; }
        bool RdpRedirectSmartCards { get; set; }
        bool RdpRedirectClipboard { get; set; }

        // RDP Other properties
        bool RdpEnableCompression { get; set; }
        bool RdpShadowBitmap { get; set; }
        bool RdpCachePersistenceActive { get; set; }
        bool RdpRedirectPlugAndPlayDevices { get; set; }
        bool RdpFontSmoothing { get; set; }
        bool RdpDesktopComposition { get; set; }
        bool RdpEnableAutoReconnect { get; set; }
        bool RdpRedirectAudioCapture { get; set; }
        bool RdpEnableCredSspSupport { get; set; }

        /// <summary>
        /// Both handles are raw pointers that can be read and replaced, and nothing here records
        /// who owns the windows.
        /// </summary>
        unsafe HWND__* RemoteWindow { get; set; }
        unsafe HWND__* TopWindow { get; set; }

        //
        // HorizonSession instance associated to this ctx.
        //
        IHorizonSession HorizonSession { get; set; }
    }
}
