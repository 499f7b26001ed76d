/*
 * Keeps the user's chosen RTAV webcams, microphones and audio outputs as lists of id strings, and
 * the remember flag marks that a selection exists. During a session, HandleDeviceSelection either
 * clears everything or saves the selection with its remember flag. At shutdown,
 * ClearTemporaryPreferencesOnShutdown removes a selection that was saved without remember.
 * LoadPreferences rebuilds device entries from the stored ids and takes each name from the id
 * text. Every save and every clear ends with Synchronize.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.Platforms.Macos.Preferences;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Macos.Services;

/// <summary>
/// Reads/writes the multi-device RTAV selection to the rtav preferences domain, which the native C++ RTAV layer also reads.
/// </summary>
public class MultiDeviceRtavPreferenceService : IMultiDeviceRtavPreferenceService
{
    /// <summary>
    /// Renaming a key leaves values saved under the old name unread and uncleared.
    /// </summary>
    private const string RememberPreferenceKey = "multiDeviceRTAVRememberPreference";
    private const string WebcamIdsKey = "multiDeviceRTAVWebcamIds";
    private const string MicrophoneIdsKey = "multiDeviceRTAVMicrophoneIds";
    private const string AudioOutIdsKey = "multiDeviceRTAVAudioOutIds";

    private const string RtavPlistDomain = "com.renvivan.rtav";

    private readonly IUserDefaults userDefaults;
    private readonly ILogger logger;

    public MultiDeviceRtavPreferenceService(ILoggerFactory loggerFactory)
        : this(new UserDefaults(RtavPlistDomain), loggerFactory)
    {
    }

    /// <summary>
    /// The store is a parameter so any IUserDefaults can be supplied; the public constructor passes
    /// a UserDefaults opened on the rtav domain.
    /// </summary>
    internal MultiDeviceRtavPreferenceService(IUserDefaults userDefaults, ILoggerFactory loggerFactory)
    {
        this.userDefaults = userDefaults;
        logger = loggerFactory.GetLogger<MultiDeviceRtavPreferenceService>();
    }

    public MultiDeviceRtavPreference? LoadPreferences()
    {
        var remember = userDefaults.GetBool(RememberPreferenceKey);
        // A missing remember key means nothing was saved, so the method returns null even if id
        // lists exist. Otherwise, missing lists load as empty.
        if (remember == null)
        {
            return null;
        }

        return new MultiDeviceRtavPreference
        {
            RememberPreference = remember.Value,
            SelectedWebcamDevices = ToDeviceInfoList(userDefaults.GetListString(WebcamIdsKey)),
            SelectedMicrophoneDevices = ToDeviceInfoList(userDefaults.GetListString(MicrophoneIdsKey)),
            SelectedAudioDevices = ToDeviceInfoList(userDefaults.GetListString(AudioOutIdsKey))
        };
    }

    public void SavePreferences(MultiDeviceRtavPreference preference)
    {
        // These setters take the value before the key. A remember value of false is still written,
        // which lets the shutdown clean-up tell a temporary selection from none.
        userDefaults.SetBool(preference.RememberPreference, RememberPreferenceKey);
        userDefaults.SetListString(ToIdList(preference.SelectedWebcamDevices), WebcamIdsKey);
        userDefaults.SetListString(ToIdList(preference.SelectedMicrophoneDevices), MicrophoneIdsKey);
        userDefaults.SetListString(ToIdList(preference.SelectedAudioDevices), AudioOutIdsKey);
        userDefaults.Synchronize();
    }

    public void ClearPreferences()
    {
        userDefaults.Remove(RememberPreferenceKey);
        userDefaults.Remove(WebcamIdsKey);
        userDefaults.Remove(MicrophoneIdsKey);
        userDefaults.Remove(AudioOutIdsKey);
        userDefaults.Synchronize();
    }

    public bool HasSavedPreferences()
    {
        try
        {
            // The key's presence, not its value, counts as saved, and any exception from the store
            // reads as nothing saved.
            return userDefaults.Exists(RememberPreferenceKey);
        }
        catch
        {
            return false;
        }
    }

    public void ClearTemporaryPreferencesOnShutdown()
    {
        try
        {
            var preference = LoadPreferences();
            // Only a loaded selection with remember off is cleared. A missing or remembered
            // selection is left alone, and failures are logged only as warnings.
            if (preference != null && !preference.RememberPreference)
            {
                ClearPreferences();
                logger.For().Info("Cleared temporary multi-device RTAV preferences on shutdown.");
            }
        }
        catch (Exception ex)
        {
            logger.For().Warn("Failed to clear temporary multi-device RTAV preferences: {ErrorMessage}", ex.Message);
        }
    }

    public void HandleDeviceSelection(
        List<SelectedDeviceInfo> selectedWebcams,
        List<SelectedDeviceInfo> selectedMicrophones,
        bool rememberPreference)
    {
        // Any exception, including one from the store, is logged as an error and not passed to the
        // caller.
        try
        {
            logger.For().Info("HandleDeviceSelection: processing user selections.");

            // Audio outputs are not passed in, so SavePreferences writes whatever the model holds
            // by default, stored as an empty list when that is null.
            var preference = new MultiDeviceRtavPreference
            {
                RememberPreference = rememberPreference,
                SelectedWebcamDevices = selectedWebcams,
                SelectedMicrophoneDevices = selectedMicrophones,
            };

            // No RTAV device selected — leave webcam/mic on the admin-default routing instead of pinning devices.
            if (!preference.HasDevicesSelected())
            {
                ClearPreferences();
                logger.For().Info(
                    "No RTAV devices were selected. Clearing any saved multi-device preference and using admin-default device routing for this session.");
                return;
            }

            // The selection is saved either way. Remember only changes the log line here; the
            // shutdown clean-up is what later removes a selection that was not remembered.
            SavePreferences(preference);

            if (rememberPreference)
            {
                logger.For().Info(
                    "Multi-device RTAV preferences saved permanently (Remember=true). Mic={MicCount}, Webcam={WebcamCount}.",
                    preference.SelectedMicrophoneDevices.Count, preference.SelectedWebcamDevices.Count);
            }
            else
            {
                logger.For().Info(
                    "Multi-device RTAV preferences saved temporarily (Remember=false). Will be cleared on client exit. Mic={MicCount}, Webcam={WebcamCount}.",
                    preference.SelectedMicrophoneDevices.Count, preference.SelectedWebcamDevices.Count);
            }

            LogPreferences(preference);
        }
        catch (Exception ex)
        {
            logger.For().Error("Failed to handle device selection: {ErrorMessage}", ex.Message);
        }
    }

    public void LogPreferences(MultiDeviceRtavPreference rtavPreference)
    {
        try
        {
            // Webcams are listed first, then microphones, one line per device; audio outputs are
            // not logged.
            if (rtavPreference.SelectedWebcamDevices.Any())
            {
                logger.For().Info(
                    "Multi-device webcam selection: {Count} device(s) selected.",
                    rtavPreference.SelectedWebcamDevices.Count);

                foreach (var device in rtavPreference.SelectedWebcamDevices)
                {
                    logger.For().Info(
                        "  Webcam: {DeviceName} (ID: {DeviceId})",
                        device.Name, device.Id);
                }
            }
            else
            {
                logger.For().Info("No webcam devices selected in multi-device preferences.");
            }

            if (rtavPreference.SelectedMicrophoneDevices.Any())
            {
                logger.For().Info(
                    "Multi-device microphone selection: {Count} device(s) selected.",
                    rtavPreference.SelectedMicrophoneDevices.Count);

                foreach (var device in rtavPreference.SelectedMicrophoneDevices)
                {
                    logger.For().Info(
                        "  Microphone: {DeviceName} (ID: {DeviceId})",
                        device.Name, device.Id);
                }
            }
            else
            {
                logger.For().Info("No microphone devices selected in multi-device preferences.");
            }

            logger.For().Info(
                "Multi-device RTAV preferences saved to plist. Native C++ RTAV layer will read and apply them. Webcam={WebcamCount}, Mic={MicCount}.",
                rtavPreference.SelectedWebcamDevices.Count,
                rtavPreference.SelectedMicrophoneDevices.Count);
        }
        catch (Exception ex)
        {
            logger.For().Error("Failed to log multi-device preferences: {ErrorMessage}", ex.Message);
        }
    }

    private static List<string> ToIdList(IEnumerable<SelectedDeviceInfo>? devices)
    {
        // A null sequence becomes an empty list, so a device key is never written with null.
        return devices?.Select(d => d.Id).ToList() ?? [];
    }

    private static List<SelectedDeviceInfo> ToDeviceInfoList(List<string>? ids)
    {
        // Only ids are stored, so reloaded names come from ExtractName, and any display name not
        // encoded in the id is lost.
        return ids?.Select(id => new SelectedDeviceInfo { Id = id, Name = ExtractName(id) }).ToList() ?? [];
    }

    /// <summary>Extracts the name before the first '#', falling back to the whole id when there is no name before a '#'.</summary>
    private static string ExtractName(string compositeId)
    {
        var separator = compositeId.IndexOf('#');
        // "Cam#12" gives "Cam". "#12" has its separator at 0 and is returned whole. An id with no
        // '#' gets -1 and is returned unchanged.
        return separator > 0 ? compositeId[..separator] : compositeId;
    }
}
