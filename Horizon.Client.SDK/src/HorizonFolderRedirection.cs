/*
 * The constructor creates a fresh native folder-redirection setting, sets the removable-media
 * flag, then adds each shared folder path in order, and disposal frees it.
 * HorizonFolderRedirectionItem is a plain managed class with no native handle.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Horizon folder redirection shared folder path and setting
/// </summary>
public class HorizonFolderRedirectionItem
{
    public bool AllowAutoUnshare { get; set; }
    public string? SharingFrom { get; set; }
};

/// <summary>
/// Horizon folder sharing setting
/// </summary>
public class HorizonFolderRedirectionSetting : HorizonObject
{
    public HorizonFolderRedirectionSetting(bool allowAccessRemovable, IEnumerable<string> folderList) : base(HzFolderRedirSetting.Create())
    {
        HzFolderRedirSetting.SetAllowAccessRemovable(Handle, allowAccessRemovable);
        // A null folderList adds no folders instead of throwing.
        foreach (string path in folderList ?? Enumerable.Empty<string>())
        {
            HzFolderRedirSetting.AddSharedFolder(Handle, path);
        }
    }

    protected override void DisposeHandle()
    {
        HzFolderRedirSetting.Free(Handle);
    }
}
