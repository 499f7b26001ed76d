/*
 * Describes an audio output device by a GUID string and a description, compares two instances by
 * both values, and shows the description as its text.
 */
using System;

namespace Horizon.Client.SDK;

public class HorizonAudioOutDeviceInfo : IEquatable<HorizonAudioOutDeviceInfo?>
{
    public HorizonAudioOutDeviceInfo(string? guid, string? description)
    {
        Guid = guid;
        Description = description;
    }

    /// <summary>
    /// Both backing fields marshal as UTF-8 C string pointers when the object crosses to native
    /// code.
    /// </summary>
    [field: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
    public string? Guid { get; private set; }

    [field: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPUTF8Str)]
    public string? Description { get; private set; }

    public override bool Equals(object? obj)
    {
        return Equals(obj as HorizonAudioOutDeviceInfo);
    }

    public override int GetHashCode()
    {
        // A null part hashes as 0, and XOR keeps the hash equal for any two instances that Equals
        // treats as equal.
        var hashCode = (Guid == null ? 0 : Guid.GetHashCode()) ^ (Description == null ? 0 : Description.GetHashCode());
        return hashCode;
    }

    public bool Equals(HorizonAudioOutDeviceInfo? other)
    {
        return other is not null && Guid == other.Guid && Description == other.Description;
    }

    public override string? ToString()
    {
        return Description;
    }
}
