/*
 * Holds one host-to-guest input mapping for the keyboard and mouse settings, parsing each side's
 * mapping string into a KeyMappingInfo and deriving the mapping's category and display strings
 * from those two objects. Changes to Enabled raise PropertyChanged so bound views can update.
 */
using System.ComponentModel;

namespace Horizon.Client.Models;

/// <summary>
/// Represents a key combination for Keyboard/Mouse Settings
/// </summary>
public class KeyMapping : INotifyPropertyChanged
{
    private bool enabled;

    public bool Enabled
    {
        get => enabled;
        // Raises PropertyChanged on every assignment, even when the value does not change.
        set
        {
            enabled = value;
            OnPropertyChanged(nameof(Enabled));
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public KeyMappingInfo HostMappingInfo { get; set; }
    public KeyMappingInfo GuestMappingInfo { get; set; }
    public bool IsDuplicated { get; set; }

    /// <summary>
    /// Checks run in order, so "_NoOp" wins over everything else. If that string does not match and
    /// ApplicationCommandId is not null, the result is Application. Mouse needs a button above zero
    /// on both sides: host button 2 with guest button 0 falls through to Keyboard.
    /// </summary>
    public KeyMappingDefs.MappingType Type => GuestMappingInfo.MappingString.Equals("_NoOp") ?
        KeyMappingDefs.MappingType.Hidden :
        GuestMappingInfo.ApplicationCommandId != null ? KeyMappingDefs.MappingType.Application :
        HostMappingInfo.MouseButton > 0 && GuestMappingInfo.MouseButton > 0 ?
        KeyMappingDefs.MappingType.Mouse :
        KeyMappingDefs.MappingType.Keyboard;
    /// <summary>
    /// The flag passed to LocalizedStringWithModifiers is true for the host side and false for the
    /// guest side.
    /// </summary>
    public string HostKeyCombinationString => HostMappingInfo.LocalizedStringWithModifiers(true);
    public string GuestDisplayString => GuestMappingInfo.LocalizedStringWithModifiers(false);

    public KeyMapping(bool enabled, string fromHost, string toGuest)
    {
        Enabled = enabled;
        HostMappingInfo = new(fromHost);
        GuestMappingInfo = new(toGuest);
        IsDuplicated = false;
    }

    public KeyMapping(KeyMapping other)
    {
        Enabled = other.Enabled;
        HostMappingInfo = other.HostMappingInfo;
        GuestMappingInfo = other.GuestMappingInfo;
        IsDuplicated = other.IsDuplicated;
    }

    /// <summary>
    /// IsDuplicated is left out, so two mappings that differ only in that flag are equal. The info
    /// objects are compared with ==.
    /// </summary>
    public override bool Equals(object? obj)
    {
        return obj is KeyMapping other &&
               Enabled == other.Enabled &&
               HostMappingInfo == other.HostMappingInfo &&
               GuestMappingInfo == other.GuestMappingInfo;
    }

    /// <summary>
    /// Combines the same three fields that Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(Enabled, HostMappingInfo, GuestMappingInfo);
    }

    public string Description()
    {
        return $"Enabled: {Enabled}, " +
               $"FromHost: {HostMappingInfo.MappingString}, " +
               $"ToGuest: {GuestMappingInfo.MappingString}, " +
               $"IsDuplicated: {IsDuplicated}";
    }

    public string DetailedDescription()
    {
        return $"Enabled: {Enabled}, " +
               $"HostMappingInfo: {HostMappingInfo.Description()}, " +
               $"GuestMappingInfo: {GuestMappingInfo.Description()}, " +
               $"IsDuplicated: {IsDuplicated}";
    }

    public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
}
