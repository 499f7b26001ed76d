/*
 * Reads one setting from the Windows registry by probing user policies, machine policies, then the
 * user and machine software branches, and stopping at the first hit. The Scope flags decide which
 * hives are probed. If nothing is found under KeyName, the same search runs under a legacy key
 * name. TryGetValue caches the result for the typed getters, while GetValues reads a subkey named
 * after ValueName and does not cache.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;
using Microsoft.Win32;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class GroupPolicy : IGroupPolicy
{
  public bool? Present { get; private set; }
  public object? Data { get; private set; }
  public RegScope Scope { get; }
  public string KeyName { get; private set; }
  public string ValueName { get; private set; }

  private readonly string? legacyKeyName;
  private const string RenvivanKeyPrefix = @"Renvivan\Horizon";
  private const string LegacyKeyPrefix = @"EvteTo, Inc.\EvteTo VDM";

  /// <summary>
  /// This is the search order, so user policies override machine policies and policies override
  /// plain software settings. The third element allows a retry in the 32-bit registry view when the
  /// default view has no value.
  /// </summary>
  private ValueTuple<RegistryHive, string, bool>[] policyLocations = [
    (RegistryHive.CurrentUser, @"software\Policies\", false),
    (RegistryHive.LocalMachine, @"software\Policies\", false),
    (RegistryHive.CurrentUser, @"software\", true),
    (RegistryHive.LocalMachine, @"software\", true)];


  public GroupPolicy(string keyName, string valueName, RegScope hive = RegScope.ALL,
                     string? legacyKeyName = null)
  {
    this.KeyName = keyName;
    this.ValueName = valueName;
    this.Scope = hive;
    // When no legacy name is given, one is derived only if KeyName contains RenvivanKeyPrefix, by
    // putting LegacyKeyPrefix in its place; otherwise there is no legacy fallback.
    this.legacyKeyName = legacyKeyName ?? (keyName.Contains(RenvivanKeyPrefix)
        ? keyName.Replace(RenvivanKeyPrefix, LegacyKeyPrefix)
        : null);
  }

  /// <summary>
  /// Returns true at the first location whose hive Scope allows and that holds the value. When
  /// nothing is found, value stays default.
  /// </summary>
  private bool GetRegistryValue<T>(string regKeyName, out T? value)
  {
    value = default;

    foreach ((var hive, var keyName, var ignoreLocalMachinePolicies) in this.policyLocations)
    {
      var fullKeyName = $"{keyName}{regKeyName}";
      // Each location names a single hive, so at most one of these two blocks runs per iteration.
      if (this.Scope.HasFlag(RegScope.HKCU) && hive == RegistryHive.CurrentUser) // HKCU
      {
        if (Essentials.Registry.GetKeyValue(hive, fullKeyName, RegistryView.Default, this.ValueName, out value)
            || (ignoreLocalMachinePolicies && Essentials.Registry.GetKeyValue(hive, fullKeyName, RegistryView.Registry32, this.ValueName, out value)))
        {
          return true;
        }
      }

      if (this.Scope.HasFlag(RegScope.HKLM) && hive == RegistryHive.LocalMachine) // HKLM
      {
        if (Essentials.Registry.GetKeyValue(hive, fullKeyName, RegistryView.Default, this.ValueName, out value)
            || (ignoreLocalMachinePolicies && Essentials.Registry.GetKeyValue(hive, fullKeyName, RegistryView.Registry32, this.ValueName, out value)))
        {
          return true;
        }
      }
    }

    return false;
  }

  private bool GetRegistryValue<T>(out T? value)
  {
    if (this.GetRegistryValue(this.KeyName, out value))
    {
      return true;
    }

    return this.legacyKeyName is not null && this.GetRegistryValue(this.legacyKeyName, out value);
  }


  public bool TryGetValue<T>(out T? value)
  {
    value = default;

    // A cached miss makes every later call return false without reading the registry. A cached hit
    // is reused only if Data casts to T; otherwise the registry is read again and the cache is
    // replaced.
    if (this.Present.HasValue)
    {
      if (this.Present is false)
        return false;
      else if (this.Data.TryCastValue<T>(out value))
        return true;
    }

    this.Present = this.GetRegistryValue(out value);
    this.Data = value;

    return this.Present.Value;
  }


  /// <summary>
  /// On a miss the default is returned, so GetValue&lt;int&gt;(5) yields 5 when no location holds
  /// the value.
  /// </summary>
  [return: NotNullIfNotNull(nameof(defaultValue))]
  public T? GetValue<T>(T? defaultValue = null) where T : struct
  {
    return this.TryGetValue(out T val) ? val : defaultValue;
  }

  public string? GetValue()
  {
    return this.TryGetValue(out string? val) ? val : null;
  }

  public string[]? GetMultiStringValue()
  {
    return this.TryGetValue(out string[]? val) ? val : null;
  }

  public System.Security.SecureString? GetSecureValue()
  {
    return this.TryGetValue(out System.Security.SecureString? val) ? val : null;
  }



  /// <summary>
  /// This method treats ValueName as a subkey below regKeyName and returns the list from the first
  /// location where the read succeeds.
  /// </summary>
  private IEnumerable<T?>? GetValues<T>(string regKeyName)
  {
    foreach ((var hive, var keyName, var ignoreLocalMachinePolicies) in this.policyLocations)
    {
      var fullKeyName = $"{keyName}{regKeyName}\\{this.ValueName}";
      if (this.Scope.HasFlag(RegScope.HKCU) && hive == RegistryHive.CurrentUser) // HKCU
      {
        if (Essentials.Registry.GetKeyValues(hive, fullKeyName, RegistryView.Default, out List<T?> keyValue)
            || (ignoreLocalMachinePolicies && Essentials.Registry.GetKeyValues(hive, fullKeyName, RegistryView.Registry32, out keyValue)))
        {
          return keyValue;
        }
      }

      if (this.Scope.HasFlag(RegScope.HKLM) && hive == RegistryHive.LocalMachine) // HKLM
      {
        if (Essentials.Registry.GetKeyValues(hive, fullKeyName, RegistryView.Default, out List<T?> keyValue)
            || (ignoreLocalMachinePolicies && Essentials.Registry.GetKeyValues(hive, fullKeyName, RegistryView.Registry32, out keyValue)))
        {
          return keyValue;
        }
      }
    }

    return null;
  }

  public IEnumerable<T?>? GetValues<T>()
  {
    var values = this.GetValues<T>(this.KeyName);
    if (values is not null)
    {
      return values;
    }

    // The legacy key is searched only when the current key yields null.
    return this.legacyKeyName is not null ? this.GetValues<T>(this.legacyKeyName) : null;

  }
}
