/*
 * Prints a debug dump of settings to the console and then ends the process. Handle runs only when
 * DebugDumpOptions is true: it calls DumpOptions, logs any exception, and exits with code 0 either
 * way. DumpOptions first prints the global preferences under their file path, reached by
 * reflection into non-public members of the injected IPreference. It then prints the command-line
 * options, translated into view.* keys and sorted by key. Reflection failures are logged at debug
 * level and only suppress the preference output; the option dump still runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.Parametrics.Resolvers;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Parametrics.Handlers;

/// <summary>
/// Dumps the preferences file and command line options.
/// </summary>
internal class DebugDumpOptionsHandler : IParametricHandler
{
    /// <summary>
    /// The declaration order sets the number written for view.defaultLaunchItemType: Desktop 0,
    /// ShadowSessionDesktop 1, App 2. Reordering the members changes the output.
    /// </summary>
    private enum LaunchItemType
    {
        Desktop,
        ShadowSessionDesktop,
        App
    }

    private readonly ILogger logger;
    private readonly IPreference preference;

    /// <inheritdoc/>
    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        if (options.DebugDumpOptions != true)
        {
            return false;
        }

        try
        {
            DumpOptions(options);
        }
        catch (Exception ex)
        {
            // Only the exception message is logged, and execution continues to the exit below.
            logger.For().Error("Error while dumping options: {error}", ex.Message);
        }

        // Ends the process with code 0 even after a failed dump, so the return below is not
        // reached.
        Environment.Exit(0);

        return true;
    }

    public DebugDumpOptionsHandler(ILoggerFactory loggerFactory, IPreference preference)
    {
        this.logger = loggerFactory.GetLogger<DebugDumpOptionsHandler>();
        this.preference = preference;
    }

    /// <summary>
    /// Dumps the Horizon preferences file and command line options with convention-based format.
    /// </summary>
    internal void DumpOptions(ParametricOption options)
    {
        DumpPreferencesFromFile();

        var cliOptions = ExtractCliOptions(options);
        if (cliOptions.Count > 0)
        {
            Console.WriteLine("Command-line options:");
            foreach (var option in cliOptions.OrderBy(x => x.Key))
            {
                Console.WriteLine($"    {option.Key}: {option.Value}");
            }
        }
    }

    /// <summary>
    /// Dump the global preferences from the Horizon settings file.
    /// </summary>
    private void DumpPreferencesFromFile()
    {
        try
        {
            if (preference == null)
            {
                return;
            }

            var preferenceType = preference.GetType();
            // Reads the private globalPrefs field of the concrete preference type. If that type
            // has no such field, the value is null and nothing is printed.
            var globalPrefsField = preferenceType.GetField("globalPrefs", BindingFlags.NonPublic | BindingFlags.Instance);
            var globalPrefs = globalPrefsField?.GetValue(preference);
            if (globalPrefs != null)
            {
                DumpGlobalPreferencesWithPath(globalPrefs);
            }
        }
        catch (Exception ex)
        {
            logger.For().Debug("Could not access preference objects: {error}", ex.Message);
        }
    }

    /// <summary>
    /// Dump global preferences with proper path formatting.
    /// </summary>
    private void DumpGlobalPreferencesWithPath(object globalPrefs)
    {
        try
        {
            var prefsType = globalPrefs.GetType();

            // FilePath is looked up on the base type only. When it is absent or not a string, a
            // fixed path under the user profile is printed instead.
            var filePathProperty = prefsType.BaseType?.GetProperty("FilePath", BindingFlags.NonPublic | BindingFlags.Instance);
            var filePath = filePathProperty?.GetValue(globalPrefs) as string
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".renvivan", "horizon-preferences");

            var prefsProperty = prefsType.GetProperty("Preferences", BindingFlags.NonPublic | BindingFlags.Instance);
            var preferences = prefsProperty?.GetValue(globalPrefs) as IEnumerable;

            if (preferences != null)
            {
                var prefItems = new List<(string Key, string Value)>();
                // Entries that are not string-to-string KeyValuePairs are skipped without notice.
                foreach (var pref in preferences)
                {
                    if (pref is KeyValuePair<string, string> kvp)
                    {
                        prefItems.Add((kvp.Key, kvp.Value));
                    }
                }

                // The file header and the trailing blank line appear only when at least one entry
                // was collected.
                if (prefItems.Count > 0)
                {
                    Console.WriteLine($"{filePath}:");
                    foreach (var (key, value) in prefItems.OrderBy(x => x.Key))
                    {
                        Console.WriteLine($"    {key}: {value}");
                    }
                    Console.WriteLine();
                }
            }
        }
        catch (Exception ex)
        {
            logger.For().Debug("Could not dump preferences with path: {error}", ex.Message);
        }
    }

    /// <summary>
    /// Extract CLI options from ParametricOption using CommandLineMapping.
    /// Uses the CommandLineMapping to map property names to their URI keys.
    /// Only includes options that have CLI or URI mappings, excludes properties without these attributes.
    /// </summary>
    private Dictionary<string, string> ExtractCliOptions(ParametricOption options)
    {
        // Keys are case-insensitive, so two mapped names that differ only in case collapse into
        // one entry holding the later value.
        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        var hasOptions = false;

        var properties = typeof(ParametricOption).GetProperties();
        foreach (var property in properties)
        {
            var mapping = CommandLineMapping.GetOption(property.Name);

            // Only include properties that have a mapping (CLI or URI)
            if (!mapping.HasValue)
            {
                continue;
            }

            // Skip DebugDumpOptions itself
            if (property.Name == nameof(ParametricOption.DebugDumpOptions))
            {
                // Its presence alone sets hasOptions, so a run with only this flag still emits
                // view.fromCommand and view.allowDefaultBroker.
                hasOptions = true;
                continue;
            }

            // Skip LockServer; it is reflected in view.allowDefaultBroker below.
            if (property.Name == nameof(ParametricOption.LockServer))
            {
                // LockServer also sets hasOptions regardless of its value.
                hasOptions = true;
                continue;
            }

            if (property.Name is nameof(ParametricOption.DesktopName) or
                nameof(ParametricOption.AppName) or
                nameof(ParametricOption.ShadowSessionName))
            {
                // Launch names are emitted together below through TryResolveLaunchItem instead of
                // as separate keys.
                continue;
            }

            var value = property.GetValue(options);
            if (value == null)
            {
                continue;
            }

            // A false bool is treated like an absent option, so booleans only ever print as TRUE.
            if (value is bool boolValue && !boolValue)
            {
                continue;
            }

            // Item1 of the mapping becomes the key suffix. For example, Item1 x with int value
            // 1033 gives view.x: 1033, and a true value gives view.x: TRUE.
            var viewKey = $"view.{mapping.Value.Item1}";
            var stringValue = value is bool b ? b ? "TRUE" : "FALSE" : value.ToString() ?? "";
            result[viewKey] = stringValue;
            hasOptions = true;
        }

        if (TryResolveLaunchItem(options, out var launchItem, out var launchItemType))
        {
            result["view.defaultLaunchItem"] = launchItem;
            result["view.defaultLaunchItemType"] = ((int) launchItemType).ToString();
            hasOptions = true;
        }

        // Mark the dump as coming from the command line when any options were provided.
        if (hasOptions)
        {
            result["view.fromCommand"] = "TRUE";
            // LockServer true gives FALSE; null or false gives TRUE.
            result["view.allowDefaultBroker"] = (options.LockServer ?? false) ? "FALSE" : "TRUE";
        }

        return result;
    }

    /// <summary>
    /// The desktop name is preferred over the app name, but a shadow session name overrides both,
    /// and whitespace-only names count as absent. For example, DesktopName D and ShadowSessionName
    /// S give S with type 1.
    /// </summary>
    private static bool TryResolveLaunchItem(ParametricOption options, out string launchItem, out LaunchItemType launchItemType)
    {
        launchItem = string.Empty;
        launchItemType = LaunchItemType.Desktop;

        if (!string.IsNullOrWhiteSpace(options.DesktopName))
        {
            launchItem = options.DesktopName;
            launchItemType = LaunchItemType.Desktop;
        }
        else if (!string.IsNullOrWhiteSpace(options.AppName))
        {
            launchItem = options.AppName;
            launchItemType = LaunchItemType.App;
        }

        if (!string.IsNullOrWhiteSpace(options.ShadowSessionName))
        {
            launchItem = options.ShadowSessionName;
            launchItemType = LaunchItemType.ShadowSessionDesktop;
        }

        // Returns false, with an empty launch item, when no name was usable.
        return !string.IsNullOrWhiteSpace(launchItem);
    }
}
