/*
 * Looks up one policy setting in the registry by key path and value name, with the Scope flags
 * deciding whether current-user hives, local-machine hives or both are searched. The first
 * location in policyLocations that yields the value wins. When nothing is found and the key path
 * contains "Renvivan\Horizon", the lookup is repeated with that segment replaced by "EvteTo,
 * Inc.\EvteTo VDM". Scalar reads go through TryGetValue, which keeps the outcome in Present and
 * Data. GetValues instead reads every value under a subkey named by ValueName, and it never
 * caches.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Security;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.Preferences
{
    public class GroupPolicy : IGroupPolicy
    {
        private readonly IRegistryService regService;
        public bool? Present { get; private set; }
        public object Data { get; private set; }
        public RegScope Scope
        {
            get;
        }
        public string KeyName { get; private set; }
        public string ValueName { get; private set; }

        /// <summary>
        /// Order sets priority: user policy beats machine policy, which beats the plain software
        /// keys. Only the last two entries can retry in the 32-bit view, and only when the process
        /// is 64-bit.
        /// </summary>
        private (RegistryHive HIVE, string KEY, bool IsKeyIn64BitContext)[] policyLocations = 
        [
            (RegistryHive.CurrentUser, @"software\Policies\", false),
            (RegistryHive.LocalMachine, @"software\Policies\", false),
            (RegistryHive.CurrentUser, @"software\", Environment.Is64BitProcess),
            (RegistryHive.LocalMachine, @"software\", Environment.Is64BitProcess),
        ];

        public GroupPolicy(IRegistryService regService, string keyName, string valueName, RegScope scope = RegScope.User | RegScope.Machine)
        {
            KeyName = keyName;
            ValueName = valueName;
            Scope = scope;
            this.regService = regService;
        }

        /// <summary>
        /// An entry is tried only when its hive matches an enabled Scope flag. With Scope =
        /// Machine, both CurrentUser entries are skipped, so the first path read is HKLM
        /// "software\Policies\" + regkeyName.
        /// </summary>
        private bool GetRegistryValue<T>(string regkeyName, out T value)
        {
            value = default(T);
            foreach (var (HIVE, KEY, IsKeyIn64BitContext) in policyLocations)
            {
                string key = KEY + regkeyName;
                if (Scope.HasFlag(RegScope.User) && HIVE == RegistryHive.CurrentUser)
                {
                    // The default view is read first. The Registry32 retry runs only when the
                    // default view fails on an entry flagged for the 64-bit context.
                    if (regService.GetKeyValue<T>(HIVE, key, RegistryView.Default, ValueName, out value)
                        || (IsKeyIn64BitContext && regService.GetKeyValue(HIVE, key, RegistryView.Registry32, ValueName, out value)))
                    {
                        return true;
                    }
                }
                if (Scope.HasFlag(RegScope.Machine) && HIVE == RegistryHive.LocalMachine)
                {
                    if (regService.GetKeyValue<T>(HIVE, key, RegistryView.Default, ValueName, out value)
                        || (IsKeyIn64BitContext && regService.GetKeyValue(HIVE, key, RegistryView.Registry32, ValueName, out value)))
                    {
                        return true;                        
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Fallback example: "Renvivan\Horizon\Client" becomes "EvteTo, Inc.\EvteTo VDM\Client".
        /// Contains is case-sensitive, and Replace rewrites every occurrence.
        /// </summary>
        private bool GetRegistryValue<T>(out T value)
        {
            value = default(T);
            if (!GetRegistryValue(KeyName, out value))
            {
                // If the key contains "Renvivan\Horizon", the legacy EvteTo key
                // is used as a fallback when the value is not found.
                if (KeyName.Contains(@"Renvivan\Horizon"))
                {
                    string evtetoKeyName = KeyName.Replace(@"Renvivan\Horizon", @"EvteTo, Inc.\EvteTo VDM");
                    if (GetRegistryValue(evtetoKeyName, out value))
                    {
                        return true;
                    }
                }
            }
            else
            {   
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null Present means no lookup has happened yet. A cached false returns false without
        /// touching the registry again. A cached true is reused only if Data converts to T;
        /// otherwise the registry is read again as T, and both Present and Data are overwritten.
        /// </summary>
        public bool TryGetValue<T>(out T value)
        {
            value = default(T);
            if (Present.HasValue)
            {
                if (!Present.Value)
                {
                    return false;
                }
                if (Data.TryCastValue(out value))
                {
                    return true;
                }
            }
            Present = GetRegistryValue(out value);            
            Data = value;

            return (bool)Present;
        }

        /// <summary>
        /// Returns defaultValue, which is null unless given, when the setting is absent.
        /// </summary>
        public T? GetValue<T>(T? defaultValue = null) where T : struct
        {
            if (!TryGetValue<T>(out T value))
            {
                return defaultValue;
            }
            return value;
        }

        public string? GetValue()
        {
            if (TryGetValue(out string? value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Shares the cache with the other getters, so a value first read as another type is read
        /// again as string[].
        /// </summary>
        public string[]? GetMultiStringValue()
        {
            if (TryGetValue(out string[]? value))
            {
                return value;
            }
            return null;
        }

        public SecureString? GetSecureValue()
        {
            if (TryGetValue(out SecureString? value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// ValueName is appended as a subkey rather than used as a value name. For example,
        /// "software\Policies\" + "A\B" + "\" + "List" gives "software\Policies\A\B\List". All
        /// values under it are returned as one list, from the first location that succeeds.
        /// </summary>
        private IEnumerable<T>? GetValues<T>(string regkeyName)
        {
            foreach (var (HIVE, KEY, IsKeyIn64BitContext) in policyLocations)
            {
                string key = KEY + regkeyName + @"\" + ValueName;
                if (Scope.HasFlag(RegScope.User) && HIVE == RegistryHive.CurrentUser)
                {
                    List<T>? values;
                    if (regService.GetKeyValues(HIVE, key, RegistryView.Default, out values)
                        || (IsKeyIn64BitContext && regService.GetKeyValues(HIVE, key, RegistryView.Registry32, out values)))
                    {
                        return values;
                    }
                }
                if (Scope.HasFlag(RegScope.Machine) && HIVE == RegistryHive.LocalMachine)
                {
                    List<T>? values;
                    if (regService.GetKeyValues(HIVE, key, RegistryView.Default, out values)
                        || (IsKeyIn64BitContext && regService.GetKeyValues(HIVE, key, RegistryView.Registry32, out values)))
                    {
                        return values;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Falls back to the legacy key the same way as the scalar lookup and returns its result
        /// directly, null if that also finds nothing.
        /// </summary>
        public IEnumerable<T>? GetValues<T>()
        {
            var values = GetValues<T>(KeyName);

            if (values == null)
            {
                // If the key contains "Renvivan\Horizon", the legacy EvteTo key
                // is used as a fallback when the values are not found.
                if (KeyName.Contains(@"Renvivan\Horizon"))
                {
                    string evtetoKeyName = KeyName.Replace(@"Renvivan\Horizon", @"EvteTo, Inc.\EvteTo VDM");
                    return GetValues<T>(evtetoKeyName);
                }
            }
            else
            {
                return values;
            }
            return null;
        }
    }
}
