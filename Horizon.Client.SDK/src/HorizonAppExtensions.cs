/*
 * Holds an application's name, id and string key-value extensions, and a string-keyed dictionary
 * of such entries.
 */
using System.Collections.Generic;

namespace Horizon.Client.SDK;

public struct HorizonAppExtension
{
    public string ApplicationName { get; set; }

    public string ApplicationId { get; set; }

    public Dictionary<string, string> Extensions { get; set; }
}

public class HorizonAppExtensions : Dictionary<string, HorizonAppExtension>
{
}
