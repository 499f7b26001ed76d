/*
 * Static facade over IRegistry that creates RegistryImplementation on first use unless SetCurrent
 * installed another. The implementation opens a base key for a hive and registry view, opens the
 * subkey path, and converts values to T through TryCastValue. Exceptions are swallowed and
 * reported through the boolean result, and both keys are closed in finally blocks.
 */
using Microsoft.Win32;
using System.Collections.Generic;
using Horizon.Client.Extensions;

namespace Horizon.Client.Essentials
{
    public static class Registry
    {
        private static IRegistry current;
        public static IRegistry Current => current ?? (current = new RegistryImplementation());

        internal static void SetCurrent(IRegistry implementation) =>
            current = implementation;


        public static bool GetKeyValue<T>(RegistryHive hive, string path, RegistryView view, string valueName, out T value)
            => Current.GetKeyValue(hive, path, view, valueName, out value);

        public static bool GetKeyValues<T>(RegistryHive hive, string path, RegistryView view, out List<T> values)
            => Current.GetKeyValues(hive, path, view, out values);
    }

    public class RegistryImplementation : IRegistry
    {
        /// <summary>
        /// Returns true only when the base key, subkey and named value all exist and the value
        /// converts to T; otherwise the value stays default. Any exception also gives false.
        /// </summary>
        public bool GetKeyValue<T>(RegistryHive hive, string path, RegistryView view, string valueName, out T value)
        {
            RegistryKey root = null;
            RegistryKey key = null;
            bool success = false;
            value = default;
            try
            {
                root = RegistryKey.OpenBaseKey(hive, view);
                if (root != null)
                {
                    key = root.OpenSubKey(path);
                    var keyValue = key?.GetValue(valueName);
                    if (keyValue != null && keyValue.TryCastValue(out value))
                        success = true;
                }
            }
            catch (System.Exception e)
            {
                // intentionally blank
            }
            finally
            {
                // The subkey is closed before its root; both calls are null-safe when opening
                // failed.
                key?.Close();
                root?.Close();
            }
            return success;
        }

        /// <summary>
        /// Success means the subkey opened, not that anything converted: a key whose values all
        /// fail the cast returns true with an empty list. A missing key gives false with a null
        /// list. An exception during the loop returns true with the values collected so far.
        /// </summary>
        public bool GetKeyValues<T>(RegistryHive hive, string path, RegistryView view, out List<T> values)
        {
            RegistryKey root = null;
            RegistryKey key = null;
            values = null;
            try
            {
                root = RegistryKey.OpenBaseKey(hive, view);
                if (root != null)
                {
                    key = root.OpenSubKey(path);
                    if (key != null)
                    {
                        values = new();
                        foreach (var name in key.GetValueNames())
                        {
                            // Values are added in the order GetValueNames returns them, and their
                            // names are discarded.
                            if (key.GetValue(name).TryCastValue(out T value))
                            {
                                values.Add(value);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // intentionally blank
            }
            finally
            {
                key?.Close();
                root?.Close();
            }
            return values != null;
        }
    }
}
