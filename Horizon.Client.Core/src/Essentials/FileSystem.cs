/*
 * Exposes an IFileSystem through an OverridableSingleton whose default factory constructs
 * FileSystemImplementation. SetCurrent passes an override, which may be null, to that holder.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Horizon.Client.SDK;

namespace Horizon.Client.Essentials;

public static class FileSystem
{
    private static readonly OverridableSingleton<IFileSystem> holder =
        new(() => new FileSystemImplementation());
    
    public static IFileSystem Current => holder.Current;

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static void SetCurrent(IFileSystem? implementation) => holder.SetOverride(implementation);
}
