/*
 * Backs a settings page where the user picks a preferred RTAV webcam, microphone and speaker, and
 * toggles the Bluetooth toolbar icon. Each navigation to the view clears two cached policy flags
 * and rebuilds the three picker lists from IRtavService and IAudioOutService. Each Update method
 * keeps the previous selection when its id is still listed, and otherwise falls back to its Init
 * method, which maps the service's stored preference onto the new list. The Preferred property
 * setters write the user's choice back to the services, so the lists must exist before those
 * setters run. The reset command asks for confirmation through IDialogService, then clears the
 * cached flags and refreshes picker visibility.
 */
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using Prism.Commands;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using EvteToString = Horizon.Client.Assets.Resources;

namespace Horizon.Client.ViewModels.Settings;

public class RtavSettingViewModel : NavigationViewModelBase
{
    /// <summary>
    /// Id of the synthetic first webcam entry; the PreferredWebcam setter recognizes this id and
    /// clears the service preference instead of storing the entry.
    /// </summary>
    private const string DeviceIdAll = "All";

    #region - Fields -

    private readonly IPreference preference;

    private readonly IGroupPolicies groupPolicies;

    private readonly IArmOsDisabledFeatures armOsDisabledFeatures;

    private readonly IRtavService rtavService;

    private readonly IAudioOutService audioOutService;

    private readonly IDialogService dialogService;

    private readonly Microsoft.Extensions.Logging.ILogger logger;

    /// <summary>
    /// Picker state rebuilt by the Update methods; these stay null until the first OnNavigatedTo,
    /// which is why the Available getters use null-conditional access.
    /// </summary>
    private List<HorizonRtavDeviceInfo> webcamList;
    private HorizonRtavDeviceInfo preferredWebcam;
    private List<HorizonRtavDeviceInfo> microphoneList;
    private HorizonRtavDeviceInfo preferredMicrophone;
    private List<HorizonAudioOutDeviceInfo> audioOutDeviceList;
    private HorizonAudioOutDeviceInfo preferredAudioOutDevice;

    /// <summary>
    /// Cached resolution of the effective policy value. Lazily computed on the first read
    /// of <see cref="IsMultiDeviceRtavSelectionActive"/> and cleared whenever the view is
    /// navigated to (<see cref="OnNavigatedTo"/>).
    /// </summary>
    private bool? cachedMultiDeviceRtavSelectionActive;
    /// <summary>
    /// Cached the same way for IsResetDevicePreferencesVisible; cleared on navigation and pinned to
    /// false after a confirmed reset.
    /// </summary>
    private bool? cachedResetDevicePreferencesVisible;

    /// <summary>
    /// Created on the first read of ResetDevicePreferencesCommand, so bindings share one instance.
    /// </summary>
    private DelegateCommand resetDevicePreferencesCommand;

    #endregion

    #region - Constructors -

    public RtavSettingViewModel(
        IRtavService rtavService,
        IAudioOutService audioOutService,
        IPreference preference,
        IGroupPolicies groupPolicies,
        IArmOsDisabledFeatures armOsDisabledFeatures,
        IDialogService dialogService,
        ILoggerFactory loggerFactory)
    {
        this.rtavService = rtavService;
        this.audioOutService = audioOutService;
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.armOsDisabledFeatures = armOsDisabledFeatures;
        this.dialogService = dialogService;
        // Used only by the reset command to log failures it swallows.
        this.logger = loggerFactory.GetLogger<RtavSettingViewModel>();
    }

    #endregion

    public IPreference Preference => preference;

    public IGroupPolicies GroupPolicies => groupPolicies;

    /// <summary>
    /// Preserves the user's prior <see cref="PreferredWebcam" /> selection when
    /// <see cref="IRtavService.WebcamList" /> is refreshed and the device still exists in the list.
    /// </summary>
    private void UpdateWebcams()
    {
        // Captured before the list is replaced; the selection is later restored by matching Id,
        // not by reference.
        var previousId = preferredWebcam?.Id;

        webcamList = [];
        var webcams = rtavService.WebcamList;
        // The "All" entry is prepended only when at least one webcam is reported; otherwise the
        // list holds just the no-device entry, so webcamList is never empty after this method.
        if (webcams is not null && webcams.Count > 0)
        {
            webcamList.Add(new HorizonRtavDeviceInfo(DeviceIdAll, EvteToString.AudioOutDeviceAll_Text));
            foreach (var device in webcams)
            {
                webcamList.Add(device);
            }
        }

        if (!HasWebcamDevices)
        {
            webcamList.Add(rtavService.NoInstalledWebcamDevice);
        }

        // Raised before the selection is restored, so a bound picker already has the new items
        // when its selected item changes.
        RaisePropertyChanged(nameof(WebcamList));

        if (!string.IsNullOrEmpty(previousId))
        {
            var kept = webcamList.FirstOrDefault(d => d.Id == previousId);
            if (kept is not null)
            {
                // Goes through the setter, so the kept entry is also written back to rtavService;
                // the Init paths assign the field directly, which is why PreferredWebcam is raised
                // explicitly below.
                PreferredWebcam = kept;
            }
            else
            {
                InitPreferredWebcam();
            }
        }
        else
        {
            InitPreferredWebcam();
        }

        RaisePropertyChanged(nameof(PreferredWebcam));
        RaisePropertyChanged(nameof(WebcamAvailable));
    }

    /// <summary>
    /// Synchronizes the preferred webcam with the service's preferred device.
    /// </summary>
    private void InitPreferredWebcam()
    {
        if (!HasWebcamDevices)
        {
            // With no webcams, index 0 is the no-device placeholder added by UpdateWebcams.
            preferredWebcam = webcamList[0];
            if (!IsMultiDeviceRtavSelectionActive)
            {
                rtavService.PreferredWebcam = null;
            }

            return;
        }

        if (preferredWebcam is not null && WebcamList.Contains(preferredWebcam))
        {
            return;
        }

        // Defaults to index 0, the "All" entry, unless the service's stored webcam is still
        // listed. Example: list [All, CamA, CamB] with stored Id equal to CamB's selects CamB; a
        // stored device that is no longer listed leaves All.
        preferredWebcam = webcamList[0];
        var target = rtavService.PreferredWebcam;
        if (target is null)
        {
            return;
        }

        var found = webcamList.FirstOrDefault(d => d.Id == target.Id);
        if (found is not null)
        {
            preferredWebcam = found;
        }
    }

    /// <summary>
    /// Preserves the user's prior <see cref="PreferredMicrophone" /> selection when
    /// <see cref="IRtavService.MicrophoneList" /> is refreshed and the match still exists.
    /// </summary>
    private void UpdateMicrophones()
    {
        var previousId = preferredMicrophone?.Id;

        microphoneList = [];
        var microphones = rtavService.MicrophoneList;
        if (microphones is not null && microphones.Count > 0)
        {
            // Index 0 is the All entry and index 1 the Default entry, both supplied by the
            // service, followed by the reported devices in service order.
            microphoneList.Add(rtavService.AllMicrophoneDevice);
            microphoneList.Add(rtavService.DefaultMicrophoneDevice);
            foreach (var device in microphones)
            {
                microphoneList.Add(device);
            }
        }

        if (!HasMicrophoneDevices)
        {
            microphoneList.Add(rtavService.NoInstalledMicrophoneDevice);
        }

        RaisePropertyChanged(nameof(MicrophoneList));

        if (!string.IsNullOrEmpty(previousId))
        {
            var kept = microphoneList.FirstOrDefault(d => d.Id == previousId);
            if (kept is not null)
            {
                PreferredMicrophone = kept;
            }
            else
            {
                InitPreferredMicrophone();
            }
        }
        else
        {
            InitPreferredMicrophone();
        }

        RaisePropertyChanged(nameof(PreferredMicrophone));
        RaisePropertyChanged(nameof(MicrophoneAvailable));
    }

    /// <summary>
    /// Synchronizes the preferred microphone with the service's preferred device.
    /// If <see cref="HasMicrophoneDevices" /> is false, the "no installed device" entry is preferred.
    /// </summary>
    private void InitPreferredMicrophone()
    {
        if (!HasMicrophoneDevices)
        {
            // Index 0 is the no-device placeholder here.
            preferredMicrophone = microphoneList[0];
            if (!IsMultiDeviceRtavSelectionActive)
            {
                rtavService.PreferredMicrophone = null;
            }

            return;
        }

        if (preferredMicrophone is not null && microphoneList.Contains(preferredMicrophone))
        {
            return;
        }

        preferredMicrophone = microphoneList[0];
        var target = rtavService.PreferredMicrophone;
        if (target is null)
        {
            return;
        }

        // First pass matches on Id alone and ignores entries whose Id is null; with no match the
        // selection falls back to index 0.
        preferredMicrophone = microphoneList.FirstOrDefault(d => d.Id is not null && d.Id == target.Id);
        if (preferredMicrophone is null)
        {
            preferredMicrophone = microphoneList[0];
            return;
        }

        // Second pass prefers an entry whose Option also matches. Example: target (m1, B) with
        // entries (m1, A) and (m1, B) first picks (m1, A), then settles on (m1, B); without an
        // exact match the first Id match stays.
        var exact = microphoneList.FirstOrDefault(d => d.Id == target.Id && d.Option == target.Option);
        if (exact is not null)
        {
            preferredMicrophone = exact;
        }
    }

    /// <summary>
    /// Preserves the user's prior <see cref="PreferredAudioOutDevice" />
    /// selection when <see cref="IAudioOutService.DeviceList" /> is refreshed and the match still exists.
    /// The index 0 of <see cref="audioOutDeviceList"/> is "All" option and index 1 selection is the default option.
    /// </summary>
    private void UpdateAudioOutDevices()
    {
        // Audio-out entries are identified by Guid rather than Id.
        var previousId = preferredAudioOutDevice?.Guid;

        audioOutDeviceList = [];
        // All and Default are added unconditionally at indexes 0 and 1, so AudioOutDeviceAvailable
        // (count above 2) holds only when at least one real device exists.
        audioOutDeviceList.Add(audioOutService.AllDevice);
        audioOutDeviceList.Add(audioOutService.DefaultDevice);
        var devices = audioOutService.DeviceList;
        if (devices is not null && devices.Count > 0)
        {
            // Sorted by Description using current-culture, case-insensitive comparison, with null
            // descriptions ordered as empty. Example: "speakers" and "Headset" list as Headset,
            // speakers.
            foreach (var device in devices.OrderBy(d => d.Description ?? string.Empty, StringComparer.CurrentCultureIgnoreCase))
            {
                audioOutDeviceList.Add(device);
            }
        }

        RaisePropertyChanged(nameof(AudioOutDeviceList));

        if (!string.IsNullOrEmpty(previousId))
        {
            var kept = audioOutDeviceList.FirstOrDefault(d => d.Guid == previousId);
            if (kept is not null)
            {
                PreferredAudioOutDevice = kept;
            }
            else
            {
                InitPreferredAudioOutDevice();
            }
        }
        else
        {
            InitPreferredAudioOutDevice();
        }

        RaisePropertyChanged(nameof(PreferredAudioOutDevice));
        RaisePropertyChanged(nameof(AudioOutDeviceAvailable));
    }

    /// <summary>
    /// Synchronizes the preferred device depending on the <see cref="audioOutService"/>.<see cref="IAudioOutService.DeviceOption"/> type and preferred devices.
    /// </summary>
    private void InitPreferredAudioOutDevice()
    {
        if (!AudioOutDeviceAvailable)
        {
            // With no real devices, the selection reflects only the stored option: All maps to
            // index 0 and any other option maps to Default at index 1.
            preferredAudioOutDevice = audioOutService.DeviceOption == HorizonAudioOutDeviceOption.All ? audioOutDeviceList[0] : audioOutDeviceList[1];
            return;
        }

        if (PreferredAudioOutDevice is not null && (audioOutDeviceList?.Contains(PreferredAudioOutDevice) ?? false))
        {
            return;
        }

        // Default is the fallback when the stored option is Custom and no description matches.
        preferredAudioOutDevice = audioOutDeviceList[1];
        switch (audioOutService.DeviceOption)
        {
            case HorizonAudioOutDeviceOption.Default:
                preferredAudioOutDevice = audioOutDeviceList[1];
                break;
            case HorizonAudioOutDeviceOption.All:
                preferredAudioOutDevice = audioOutDeviceList[0];
                break;
            default:
                foreach (var device in audioOutDeviceList)
                {
                    // A Custom preference is matched by Description against the service's
                    // PreferredDeviceList, and the first list entry that matches wins. The scan
                    // starts at index 0, so the All and Default entries are compared too.
                    if (audioOutService.PreferredDeviceList?.FirstOrDefault(d => d.Description == device.Description) is not null)
                    {
                        preferredAudioOutDevice = device;
                        break;
                    }
                }

                break;
        }
    }

    #region - Properties -

    public string PreferredWebcamTitle => string.Format(EvteToString.RtavPreferredDeviceTitle_Format, EvteToString.RtavWebcamStr_Text);

    public string PreferredMicrophoneTitle => string.Format(EvteToString.RtavPreferredDeviceTitle_Format, EvteToString.RtavMicrophoneStr_Text);

    public string BluetoothText => EvteToString.ShowBluetoothInDesktopToolbarMenu_Text;

    /// <summary>
    /// Whether the Bluetooth icon is shown in the desktop Shadebar.
    /// When <c>ShowBluetoothIcon</c> is configured via GP, this reflects the GP value.
    /// </summary>
    public bool BluetoothIconVisibilityForShadebar
    {
        // A group policy value, when present, overrides the user preference. The setter still
        // writes the preference, but the getter keeps returning the policy value;
        // IsBluetoothToggleEnabled disables the toggle in that case.
        get => groupPolicies.ShowBluetoothIcon ?? preference.ShowBluetoothIcon;
        set
        {
            preference.ShowBluetoothIcon = value;
            RaisePropertyChanged(nameof(BluetoothIconVisibilityForShadebar));
        }
    }

    /// <summary>
    /// Whether the Bluetooth Settings toggle section is visible on this platform. Always true.
    /// </summary>
    public bool BluetoothSettingVisibility => true;

    /// <summary>
    /// Whether the Bluetooth toggle should allow user interaction.
    /// Disabled when ShowBluetoothIcon is configured via group policy.
    /// </summary>
    public bool IsBluetoothToggleEnabled => !(groupPolicies.ShowBluetoothIcon.HasValue);

    public string PreferredAudioOutDeviceTitle => string.Format(EvteToString.RtavPreferredDeviceTitle_Format, EvteToString.AudioOutSpeakerStr_Text);

    public List<HorizonRtavDeviceInfo> WebcamList => webcamList;

    public HorizonRtavDeviceInfo PreferredWebcam
    {
        get => preferredWebcam;
        set
        {
            // SetProperty returns false for an unchanged value, so reselecting the same entry does
            // not write to the service.
            if (!SetProperty(ref preferredWebcam, value))
            {
                return;
            }

            if (WebcamAvailable)
            {
                // The "All" entry clears the specific webcam preference.
                if (value?.Id == DeviceIdAll)
                {
                    rtavService.PreferredWebcam = null;
                }
                else
                {
                    rtavService.PreferredWebcam = value;
                }
            }
            else if (!HasWebcamDevices && !IsMultiDeviceRtavSelectionActive)
            {
                rtavService.PreferredWebcam = null;
            }
        }
    }

    /// <summary>
    /// Whether the webcam picker should be displayed.
    /// </summary>
    public bool WebcamAvailable
    {
        get
        {
            if (IsMultiDeviceRtavSelectionActive)
            {
                return false;
            }

            // The placeholder is added only when no webcams exist, so checking index 0 is enough
            // to tell an empty list from a real one.
            return webcamList?.Count > 0 && webcamList.ElementAtOrDefault(0) != rtavService.NoInstalledWebcamDevice;
        }
    }

    public List<HorizonRtavDeviceInfo> MicrophoneList => microphoneList;

    public HorizonRtavDeviceInfo PreferredMicrophone
    {
        get => preferredMicrophone;
        set
        {
            if (!SetProperty(ref preferredMicrophone, value))
            {
                return;
            }

            if (MicrophoneAvailable)
            {
                // The entry is stored as given, including the All and Default entries, unlike the
                // webcam setter, which maps its All entry to null.
                rtavService.PreferredMicrophone = value;
            }
            else if (!HasMicrophoneDevices && !IsMultiDeviceRtavSelectionActive)
            {
                rtavService.PreferredMicrophone = null;
            }
        }
    }

    /// <summary>
    /// Read live from the service rather than from the built list, so the result can differ from
    /// webcamList if the service list changed since the last Update.
    /// </summary>
    private bool HasWebcamDevices => rtavService.WebcamList?.Count > 0;

    private bool HasMicrophoneDevices => rtavService.MicrophoneList?.Count > 0;

    /// <summary>
    /// Whether the microphone picker should be displayed.
    /// </summary>
    public bool MicrophoneAvailable
    {
        get
        {
            if (IsMultiDeviceRtavSelectionActive)
            {
                return false;
            }

            return microphoneList?.Count > 0 && microphoneList.ElementAtOrDefault(0) != rtavService.NoInstalledMicrophoneDevice;
        }
    }

    public List<HorizonAudioOutDeviceInfo> AudioOutDeviceList => audioOutDeviceList;

    public HorizonAudioOutDeviceInfo PreferredAudioOutDevice
    {
        get => preferredAudioOutDevice;
        set
        {
            // Unlike the other pickers, the setter continues even when the value is unchanged, so
            // restoring a kept entry rewrites the service state. For All, that rewrite copies the
            // current DeviceList.
            SetProperty(ref preferredAudioOutDevice, value);
            if (!AudioOutDeviceAvailable)
            {
                return;
            }

            // Equals is compared against the service's own Default and All entries. Default clears
            // the list, All stores the whole DeviceList, and any other value becomes a one-element
            // Custom list, or a null Custom list when the value is null.
            if (value?.Equals(audioOutService.DefaultDevice) == true)
            {
                audioOutService.PreferredDeviceList = null;
                audioOutService.DeviceOption = HorizonAudioOutDeviceOption.Default;
            }
            else if (value?.Equals(audioOutService.AllDevice) == true)
            {
                audioOutService.PreferredDeviceList = audioOutService.DeviceList;
                audioOutService.DeviceOption = HorizonAudioOutDeviceOption.All;
            }
            else
            {
                audioOutService.PreferredDeviceList = value is not null ? [value] : null;
                audioOutService.DeviceOption = HorizonAudioOutDeviceOption.Custom;
            }
        }
    }

    /// <summary>
    /// The first two entries are always All and Default, so a count above 2 means at least one real
    /// device.
    /// </summary>
    public bool AudioOutDeviceAvailable => audioOutDeviceList?.Count > 2;

    /// <summary>
    /// Whether the audio-out picker row should be displayed.
    /// Hidden when multiple RTAV audio-out is disabled.
    /// </summary>
    public bool IsAudioOutDeviceVisible => armOsDisabledFeatures?.DisabledRTAVMultipleAudioOut != true;

    #endregion

    /// <summary>
    /// Clears the cached policy state and reloads the device lists whenever the view is shown.
    /// </summary>
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        // Both caches are cleared before the lists are rebuilt, so the Init methods and setters
        // re-read policy during this navigation.
        cachedMultiDeviceRtavSelectionActive = null;
        cachedResetDevicePreferencesVisible = null;
        RaisePropertyChanged(nameof(IsResetDevicePreferencesVisible));
        // Re-read the RTAV device lists on each navigation so the current
        // webcams/microphones/speakers are reflected in the picker.
        UpdateWebcams();
        UpdateMicrophones();
        UpdateAudioOutDevices();
    }

    /// <summary>
    /// Cached until the next <see cref="OnNavigatedTo" />.
    /// </summary>
    private bool IsMultiDeviceRtavSelectionActive
    {
        get
        {
            if (cachedMultiDeviceRtavSelectionActive is not null)
            {
                return cachedMultiDeviceRtavSelectionActive.Value;
            }

            cachedMultiDeviceRtavSelectionActive = EvaluateMultiDeviceRtavSelectionActive();
            return cachedMultiDeviceRtavSelectionActive.Value;
        }
    }

    private bool EvaluateMultiDeviceRtavSelectionActive()
    {
        _ = groupPolicies.EnableMultiDeviceRTAVSelection.GetValueOrDefault();
        return false;
    }

    /// <summary>
    /// Evaluated once per navigation and then served from cache; the reset command sets the cache
    /// to false directly.
    /// </summary>
    public bool IsResetDevicePreferencesVisible
    {
        get
        {
            if (cachedResetDevicePreferencesVisible is not null)
            {
                return cachedResetDevicePreferencesVisible.Value;
            }

            cachedResetDevicePreferencesVisible = EvaluateResetDevicePreferencesVisible();
            return cachedResetDevicePreferencesVisible.Value;
        }
    }

    private bool EvaluateResetDevicePreferencesVisible()
    {
        _ = groupPolicies.EnableMultiDeviceRTAVSelection.GetValueOrDefault();
        return false;
    }

    /// <summary>
    /// Prompt the user to confirm resetting the RTAV device preferences. On confirm the cached
    /// policy state is cleared and the reset action is hidden.
    /// </summary>
    public DelegateCommand ResetDevicePreferencesCommand =>
        resetDevicePreferencesCommand ??= new DelegateCommand(async () =>
        {
            try
            {
                // Only DialogResult.Primary, the reset button, counts as confirmation; any other
                // result returns without changing state.
                var result = await dialogService.ShowContentAsync(
                    EvteToString.RtavDeviceReset_Title,
                    EvteToString.RtavResetDevicePreferencesBody_Text,
                    EvteToString.RtavResetNow_Text,
                    EvteToString.Cancel_Text,
                    "X",
                    DialogButton.Primary,
                    null,
                    null,
                    ["DeviceReset"]);
                if (result != DialogResult.Primary)
                {
                    return;
                }

                // The multi-device flag is cleared so it is re-evaluated on the next read. Reset
                // visibility is set to false directly, which hides the action until the next
                // navigation clears the cache.
                cachedMultiDeviceRtavSelectionActive = null;
                cachedResetDevicePreferencesVisible = false;

                // Notify the pickers so their visibility refreshes immediately.
                RaisePropertyChanged(nameof(WebcamAvailable));
                RaisePropertyChanged(nameof(MicrophoneAvailable));
                RaisePropertyChanged(nameof(IsResetDevicePreferencesVisible));
            }
            catch (Exception ex)
            {
                // The command wraps an async lambda that runs as async void, so any exception that
                // escaped here would not reach the caller; failures from the dialog or the
                // notifications are logged and swallowed.
                logger.LogError(ex, "Failed to reset multi-device RTAV preferences");
            }
        });

}
