/*
 * Reads Windows registry values by hive, path and view; both methods return bool and hand the
 * result back through an out parameter.
 */
using Microsoft.Win32;
using System.Collections.Generic;

namespace Horizon.Client.Essentials
{
    public interface IRegistry
    {
        bool GetKeyValue<T>(RegistryHive hive, string path, RegistryView view, string valueName, out T value);
        bool GetKeyValues<T>(RegistryHive hive, string path, RegistryView view, out List<T> values);
    }
}
