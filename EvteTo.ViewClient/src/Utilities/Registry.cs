/*
 * Wraps Microsoft.Win32 registry access for a chosen hive and view: reading single values as
 * objects or strings, writing, deleting values and keys, testing whether a key exists, listing
 * subkeys and copying all values of a key into a dictionary. The methods that touch the registry
 * catch exceptions, log them through ViewClientBA.LogMessage with the calling method's name, and
 * report failure as null, false or an empty array instead of throwing. ReadRegistryValue builds on
 * ReadRegistryObject, ReadRegistryValueWithFallback tries the 64-bit view and then the 32-bit one,
 * and ReadRegistryValueWithLegacy adds a second key path on top of that.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace EvteTo.ViewClient.Utilities
{
    class Registry
    {
        /// <summary>
        /// Passed as the writable flag to OpenSubKey, since deleting a value or a subkey needs its
        /// parent key opened for writing.
        /// </summary>
        private const Boolean WRITE_ACCESS = true;

        /// <summary>
        /// Read the value of a registry value.
        /// Returns null on an error.
        /// </summary>
        public static object ReadRegistryObject(RegistryHive hive, RegistryView view, string key, string name)
        {
            try
            {
                // The key is opened read-only; OpenSubKey returns null for a missing key, which
                // falls through to the final null, and GetValue returns null for a missing value,
                // so callers cannot tell the two cases apart from the result.
                RegistryKey hkey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view).OpenSubKey(key);
                if (hkey != null)
                {
                    return hkey.GetValue(name);
                }
            }
            catch (System.ArgumentException)
            {
                ViewClientBA.LogMessage("ERROR: invalid argument.", ViewClientBA.GetMethodName());
            }
            catch (System.UnauthorizedAccessException)
            {
                ViewClientBA.LogMessage("WARNING: unauthorized access.", ViewClientBA.GetMethodName());
            }
            catch (System.NullReferenceException)
            {
                ViewClientBA.LogMessage("INFO: Did not find registry value: [" + hive.ToString() + "\\" + key + "] \"" + name + "\"", ViewClientBA.GetMethodName());
            }
            catch (System.Exception exc)
            {
                ViewClientBA.LogMessage("WARNING: unknown exception: " + exc.GetType(), ViewClientBA.GetMethodName());
            }
            return null;
        }

        /// <summary>
        /// Read the value of a registry value.
        /// Returns null on an error.
        /// </summary>        
        public static string ReadRegistryValue(RegistryHive hive, RegistryView view, string key, string name)
        {
            object value = ReadRegistryObject(hive, view, key, name);
            if (value != null)
            {
                // A REG_MULTI_SZ comes back as string[]; it is joined with NUL separators, e.g.
                // {"a","b"} becomes "a\0b". Any other value, REG_BINARY's byte[] included, goes
                // through ToString.
                if (value is string[])
                    return String.Join("\0", (string[])value);
                else
                    return value.ToString();               
            }
            // Null here covers a missing key, a missing value and any error already logged by
            // ReadRegistryObject.
            return null;
        }

        public static string ReadRegistryValueWithFallback(RegistryHive hive, string key, string name)
        {
            // An empty string counts as missing just like null, so a value that is empty in the
            // 64-bit view is read again from the 32-bit view; for example, "" in the 64-bit view
            // and "x" in the 32-bit view returns "x".
            string value = ReadRegistryValue(hive, RegistryView.Registry64, key, name);
            if (string.IsNullOrEmpty(value))
            {
                value = ReadRegistryValue(hive, RegistryView.Registry32, key, name);
            }
            return value;
        }

        public static string ReadRegistryValueWithLegacy(RegistryHive hive, string key, string legacyKey, string name)
        {
            // The primary key is tried in both views first, and legacyKey is read, again in both
            // views, only if that yields null or empty, so up to four registry reads can happen;
            // each result is logged with its value text.
            string value = ReadRegistryValueWithFallback(hive, key, name);
            ViewClientBA.LogMessage("Read key " + key + " with " + name + " result: " + value, ViewClientBA.GetMethodName());

            if (string.IsNullOrEmpty(value))
            {
                value = ReadRegistryValueWithFallback(hive, legacyKey, name); //for upgrade scenario
                ViewClientBA.LogMessage("Read key " + legacyKey + " with " + name + " result: " + value, ViewClientBA.GetMethodName());
            }
            return value;
        }     

        /// <summary>
        /// Set the value of a registry value.
        /// Returns true on success; false on failure.
        /// </summary>
        public static Boolean WriteRegistryValue(RegistryHive hive, RegistryView view, string key, string name, Object value)
        {
            try
            {
                // CreateSubKey opens the key for writing and creates it, along with any missing
                // intermediate keys, when it does not exist, so writing to a new path needs no
                // separate create step.
                RegistryKey hkey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view).CreateSubKey(key);
                if (hkey != null)
                {
                    // SetValue picks the registry type from the value's .NET type, for example an
                    // int is stored as REG_DWORD and a string[] as REG_MULTI_SZ; a null value
                    // throws ArgumentNullException, which derives from ArgumentException and so
                    // lands in the first handler.
                    hkey.SetValue(name, value);
                    return true;
                }
            }
            catch (System.ArgumentException)
            {
                ViewClientBA.LogMessage("ERROR: invalid argument.", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                ViewClientBA.LogMessage("WARNING: unauthorized access.", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.NullReferenceException)
            {
                ViewClientBA.LogMessage("INFO: Did not find registry key: [" + hive.ToString() + "\\" + key + "]", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.Exception exc)
            {
                ViewClientBA.LogMessage("WARNING: unknown exception: " + exc.GetType(), ViewClientBA.GetMethodName());
                return false;
            }
            // Reached only when CreateSubKey returned null without throwing.
            ViewClientBA.LogMessage("ERROR: unable to create key.", ViewClientBA.GetMethodName());
            return false;
        }

        /// <summary>
        /// Deletes the specified value name from the selected registry key.
        /// Returns true on success; false on failure.
        /// </summary>
        public static Boolean DeleteRegistryValue(RegistryHive hive, RegistryView view, string key, string name)
        {
            try
            {
                RegistryKey hkey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view).OpenSubKey(key, WRITE_ACCESS);
                if (hkey != null)
                {
                    // DeleteValue throws ArgumentException when the value does not exist, so a
                    // missing value is logged as an invalid argument and returns false, while a
                    // missing key skips the delete and returns true.
                    hkey.DeleteValue(name);
                }
            }
            catch (System.ArgumentException)
            {
                ViewClientBA.LogMessage("ERROR: invalid argument.", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                ViewClientBA.LogMessage("WARNING: unauthorized access.", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.NullReferenceException)
            {
                ViewClientBA.LogMessage("INFO: Did not find registry key: [" + hive.ToString() + "\\" + key + "]", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.Exception exc)
            {
                ViewClientBA.LogMessage("WARNING: unknown exception: " + exc.GetType(), ViewClientBA.GetMethodName());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Deletes the specified key name, in selected parent key.
        /// Returns true on success; false on failure.
        /// </summary>
        public static Boolean DeleteRegistryKey(RegistryHive hive, RegistryView view, string keyParent, string key)
        {
            try
            {
                RegistryKey hkey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view).OpenSubKey(keyParent, WRITE_ACCESS);
                if (hkey != null)
                {
                    // DeleteSubKey throws ArgumentException when the subkey is missing and
                    // InvalidOperationException, caught by the general handler, when it still has
                    // child keys, so it only deletes an existing subkey with no children; a
                    // missing parent key skips the delete and returns true.
                    hkey.DeleteSubKey(key);
                }
            }
            catch (System.ArgumentException)
            {
                ViewClientBA.LogMessage("ERROR: invalid argument.", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                ViewClientBA.LogMessage("WARNING: unauthorized access.", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.NullReferenceException)
            {
                ViewClientBA.LogMessage("INFO: Did not find registry key: [" + hive.ToString() + "\\" + key + "]", ViewClientBA.GetMethodName());
                return false;
            }
            catch (System.Exception exc)
            {
                ViewClientBA.LogMessage("WARNING: unknown exception: " + exc.GetType(), ViewClientBA.GetMethodName());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check if registry key exists
        /// Returns true if exists; false if does not exist or error
        /// </summary>
        public static bool CheckIfRegistryKeyExists(RegistryHive hive, RegistryView view, string key)
        {
            try
            {
                // Only tests whether the key can be opened read-only; any exception, including a
                // SecurityException from denied access, is logged and yields false, so false does
                // not prove that the key is absent.
                return (Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view).OpenSubKey(key) != null);
            }
            catch (System.ArgumentException)
            {
                ViewClientBA.LogMessage("ERROR: invalid argument.", ViewClientBA.GetMethodName());
            }
            catch (System.Security.SecurityException)
            {
                ViewClientBA.LogMessage("WARNING: unauthorized access.", ViewClientBA.GetMethodName());
            }
            catch (System.Exception exc)
            {
                ViewClientBA.LogMessage("WARNING: unknown exception: " + exc.GetType(), ViewClientBA.GetMethodName());
            }
            return false;
        }

        /// <summary>
        /// Obtain a list of subkeys of a registry key.
        /// Returns an empty list if error.
        /// </summary>
        public static string[] GetSubKeyNames(RegistryHive hive, RegistryView view, string key)
        {
            // Returned both for a missing key and after any caught exception, so callers cannot
            // tell these cases from a key that simply has no subkeys.
            string[] ret = new string[] { };
            try
            {
                RegistryKey hkey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view).OpenSubKey(key);
                if (hkey != null)
                {
                    return hkey.GetSubKeyNames();
                }
            }
            catch (System.ArgumentException)
            {
                ViewClientBA.LogMessage("ERROR: invalid argument.", ViewClientBA.GetMethodName());
            }
            catch (System.Security.SecurityException)
            {
                ViewClientBA.LogMessage("WARNING: unauthorized access.", ViewClientBA.GetMethodName());
            }
            catch (System.Exception exc)
            {
                ViewClientBA.LogMessage("WARNING: unknown exception: " + exc.GetType(), ViewClientBA.GetMethodName());
            }
            return ret;
        }

        /// <summary>
        /// Reads all key and values
        /// </summary>
        public static bool GetAllKeyValues(RegistryHive hive, RegistryView view, string key, Dictionary<string, string> outList)
        {
            try
            {
                RegistryKey hkey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, view).OpenSubKey(key);
                if (hkey != null)
                {
                    string[] valueNames = hkey.GetValueNames();
                    foreach (var valueName in valueNames)
                    {
                        object obj = hkey.GetValue(valueName);
                        // A null value becomes an empty string, and a REG_MULTI_SZ string array is
                        // joined with NUL separators as in ReadRegistryValue.
                        string value = "";
                        if (obj != null)
                        {
                            if (obj is string[])
                                value = String.Join("\0", (string[])obj);
                            else
                                value = obj.ToString();
                        }
                        // Add throws ArgumentException if outList already holds this name, which
                        // is caught and logged as an invalid argument; entries added before that
                        // remain in outList and the method returns false.
                        outList.Add(valueName, value);
                    }
                }
                // Also reached when the key is missing, in which case nothing is added, so true
                // means that no exception occurred rather than that any values were found.
                return true;
            }
            catch (System.ArgumentException)
            {
                ViewClientBA.LogMessage("ERROR: invalid argument.", ViewClientBA.GetMethodName());
            }
            catch (System.Security.SecurityException)
            {
                ViewClientBA.LogMessage("WARNING: unauthorized access.", ViewClientBA.GetMethodName());
            }
            catch (System.Exception exc)
            {
                ViewClientBA.LogMessage("WARNING: unknown exception: " + exc.GetType(), ViewClientBA.GetMethodName());
            }
            return false;
        }

    }
}
