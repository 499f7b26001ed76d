/*
 * Wraps native plugin information, reading each property from the native handle on every access.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK
{
    public class HorizonPluginInfo : HorizonObject, IHorizonPluginInfo
    {
        /// <summary>
        /// The constructor stores the handle returned by HzPluginInfo.Clone, not the one passed in.
        /// Because ownsHandle defaults to true, that stored handle is freed on disposal.
        /// </summary>
        public HorizonPluginInfo(IntPtr handle) : base(HzPluginInfo.Clone(handle))
        {
        }

        protected override void DisposeHandle()
        {
            HzPluginInfo.Free(Handle);
        }

        public string Name => HzPluginInfo.GetName(Handle);

        public string InstalledVersion => HzPluginInfo.GetInstalledVersion(Handle);

        public string Version => HzPluginInfo.GetVersion(Handle);

        public string Id => HzPluginInfo.GetId(Handle);

        public bool UpToDate => HzPluginInfo.IsUpToDate(Handle);

        public bool IsInstallWithoutClient => HzPluginInfo.IsInstallWithoutClient(Handle);
    }
}
