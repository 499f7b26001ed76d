/*
 * Edits the TLS version range and the two cipher lists on the advanced security page, layering
 * group policy over user preference over built-in defaults. OnNavigatedTo loads each value from
 * the first non-null of those three sources. CanUpdateTlsSetting compares the edited values
 * against the same layered sources to enable Save. Save writes back only values that no policy
 * locks, storing null when a value equals its default so the preference falls back to it.
 * Defaults, slider bounds and ticks are fixed once in the constructor from the FIPS mode at that
 * moment.
 */
using System;
using Avalonia.Collections;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Microsoft.Extensions.Localization;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings;

public partial class SecurityAdvancedSettingViewModel : NavigationViewModelBase
{
    private readonly IPreference preference;
    private readonly IGroupPolicies groupPolicies;
    private readonly IStringLocalizer stringLocalizer;
    private readonly AvaloniaList<int> tlsVersionRangeTicks;

    /// <summary>
    /// Computed in the constructor for the current FIPS mode and used in three places: as the
    /// fallback when loading, as the target of RestoreDefaults, and in Save to decide whether a
    /// value counts as default.
    /// </summary>
    private readonly string defaultCipherString;
    private readonly string defaultCipherSuites;

    private readonly HorizonTlsVerRange defaultHorizonTlsVerRange;
    /// <summary>
    /// Outer bounds of the slider, TLS 1.1 to 1.3, with the lower bound raised to 1.2 in FIPS mode.
    /// This is separate from defaultHorizonTlsVerRange, which is only the initial selection.
    /// </summary>
    private readonly HorizonTlsVerRange sliderHorizonTlsVerRange;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string cipherString;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string cipherSuites;

    private const int RangeSliderWidthFipsMode = 110;
    private const int RangeSliderWidthNonFipsMode = 210;

    public HorizonTlsVersion MinTSliderlsVerion => sliderHorizonTlsVerRange.MinVer;

    public HorizonTlsVersion MaxSliderTlsVerion => sliderHorizonTlsVerRange.MaxVer;

    public AvaloniaList<int> TlsVersionRangeTicks => tlsVersionRangeTicks;

    /// <summary>
    /// Both bounds notify the per-version flags and the cipher unlock flags, because all of them
    /// depend on the selected range. They also re-query Save so it tracks whether the range differs
    /// from the stored one.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TlsV11Enabled))]
    [NotifyPropertyChangedFor(nameof(TlsV12Enabled))]
    [NotifyPropertyChangedFor(nameof(TlsV13Enabled))]
    [NotifyPropertyChangedFor(nameof(CipherStringUnlocked))]
    [NotifyPropertyChangedFor(nameof(CipherSuitesUnlocked))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private HorizonTlsVersion tlsFromVersion;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TlsV11Enabled))]
    [NotifyPropertyChangedFor(nameof(TlsV12Enabled))]
    [NotifyPropertyChangedFor(nameof(TlsV13Enabled))]
    [NotifyPropertyChangedFor(nameof(CipherStringUnlocked))]
    [NotifyPropertyChangedFor(nameof(CipherSuitesUnlocked))]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private HorizonTlsVersion tlsToVersion;

    /// <summary>
    /// A version counts as enabled when it lies inside the inclusive range, which relies on the
    /// enum's ordering. For example, a range from TlsV12 to TlsV13 gives TlsV11 false and TlsV12
    /// and TlsV13 true.
    /// </summary>
    public bool TlsV11Enabled =>
        HorizonTlsVersion.TlsV11 >= TlsFromVersion && HorizonTlsVersion.TlsV11 <= TlsToVersion;

    public bool TlsV12Enabled =>
        HorizonTlsVersion.TlsV12 >= TlsFromVersion && HorizonTlsVersion.TlsV12 <= TlsToVersion;

    public bool TlsV13Enabled =>
        HorizonTlsVersion.TlsV13 >= TlsFromVersion && HorizonTlsVersion.TlsV13 <= TlsToVersion;

    public bool TlsVerRangeUnlocked => groupPolicies.TlsVerRange == null;

    /// <summary>
    /// The cipher string only matters for TLS 1.1 and 1.2. It is editable when no policy sets it
    /// and the range includes one of those versions, so a range of TlsV13 to TlsV13 locks it.
    /// </summary>
    public bool CipherStringUnlocked => groupPolicies.CipherString == null && (TlsV11Enabled || TlsV12Enabled);

    /// <summary>
    /// Cipher suites only matter for TLS 1.3, so they lock whenever 1.3 is outside the range or a
    /// policy sets them.
    /// </summary>
    public bool CipherSuitesUnlocked => groupPolicies.CipherSuites == null && TlsV13Enabled;

    public string CipherStringTitle => IsFIPSMode ?
        (string)stringLocalizer["CipherString.Text"] :
        (string)stringLocalizer["TlsV11V12CipherString.Text"];

    public int RangeSliderWidth => IsFIPSMode ? RangeSliderWidthFipsMode : RangeSliderWidthNonFipsMode;

    /// <summary>
    /// A policy value wins over the preference, and if neither is set FIPS mode is off.
    /// </summary>
    public bool IsFIPSMode => groupPolicies.EnableFIPSMode ?? preference.EnableFIPSMode ?? false;

    // This property indicates whether TLS setting is changed.
    public bool CanUpdateTlsSetting
    {
        get
        {
            // Uses the same precedence as OnNavigatedTo, so right after loading the range matches
            // and Save stays disabled.
            var tlsRange = groupPolicies.TlsVerRange ?? preference?.TlsVerRange ?? defaultHorizonTlsVerRange;

            if (TlsFromVersion != tlsRange.MinVer || TlsToVersion != tlsRange.MaxVer)
            {
                return true;
            }

            var policyCipherString = groupPolicies.CipherString ?? preference?.CipherString ?? defaultCipherString;
            var policyCipherSuites = groupPolicies.CipherSuites ?? preference?.CipherSuites ?? defaultCipherSuites;

            // Uses ordinal comparison, so a case difference or null versus empty counts as a
            // change.
            if (!string.Equals(CipherString, policyCipherString) ||
                !string.Equals(CipherSuites, policyCipherSuites))
            {
                return true;
            }

            return false;
        }
    }

    // This property indicates whether ok to restore defaults.
    public bool RestoreDefaultsUnlocked => TlsVerRangeUnlocked || CipherStringUnlocked || CipherSuitesUnlocked;

    [RelayCommand(CanExecute = nameof(RestoreDefaultsUnlocked))]
    private void RestoreDefaults()
    {
        // Only unlocked values are reset. Assigning through the properties raises change
        // notifications and re-queries Save, but nothing is persisted until Save runs.
        if (groupPolicies.TlsVerRange == null)
        {
            TlsFromVersion = defaultHorizonTlsVerRange.MinVer;
            TlsToVersion = defaultHorizonTlsVerRange.MaxVer;
        }

        if (groupPolicies.CipherString == null)
        {
            CipherString = defaultCipherString;
        }

        if (groupPolicies.CipherSuites == null)
        {
            CipherSuites = defaultCipherSuites;
        }
    }

    [RelayCommand(CanExecute = nameof(CanUpdateTlsSetting))]
    private void Save()
    {
        // Each value is written only if no policy locks it, as in RestoreDefaults.
        if (groupPolicies.TlsVerRange == null)
        {
            // If the range equals the default, the preference is cleared instead of storing a
            // copy, so it follows the default.
            if (TlsFromVersion == defaultHorizonTlsVerRange.MinVer && TlsToVersion == defaultHorizonTlsVerRange.MaxVer)
            {
                preference.TlsVerRange = null;
            }
            else
            {
                preference.TlsVerRange = new HorizonTlsVerRange
                {
                    MinVer = TlsFromVersion,
                    MaxVer = TlsToVersion
                };
            }
        }

        if (groupPolicies.CipherString == null)
        {
            // A blank or default cipher string clears the preference and puts the default back in
            // the field so the page shows the effective value. For example, "  " stores null and
            // the field then shows defaultCipherString.
            if (defaultCipherString.Equals(CipherString) || string.IsNullOrWhiteSpace(CipherString))
            {
                preference.CipherString = null;
                CipherString = defaultCipherString;
            }
            else
            {
                preference.CipherString = CipherString;
            }
        }

        if (groupPolicies.CipherSuites == null)
        {
            if (defaultCipherSuites.Equals(CipherSuites) || string.IsNullOrWhiteSpace(CipherSuites))
            {
                preference.CipherSuites = null;
                CipherSuites = defaultCipherSuites;
            }
            else
            {
                preference.CipherSuites = CipherSuites;
            }
        }

        // After writing, the stored values match the fields, so CanUpdateTlsSetting becomes false.
        // The field setters only notify when a value actually changes, so this explicit call is
        // what disables Save.
        SaveCommand.NotifyCanExecuteChanged();
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Precedence is policy, then preference, then default. Assigning through the properties
        // updates the dependent flags and Save.
        var tlsRange = groupPolicies.TlsVerRange ?? preference?.TlsVerRange ?? defaultHorizonTlsVerRange;

        TlsFromVersion = tlsRange.MinVer;
        TlsToVersion = tlsRange.MaxVer;

        CipherString = groupPolicies.CipherString ?? preference?.CipherString ?? defaultCipherString;
        CipherSuites = groupPolicies.CipherSuites ?? preference?.CipherSuites ?? defaultCipherSuites;
    }

    public SecurityAdvancedSettingViewModel(IPreference preference, IGroupPolicies groupPolicies, IStringLocalizer stringLocalizer)
    {
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.stringLocalizer = stringLocalizer;

        // IsFIPSMode reads groupPolicies and preference, so these calls must come after the fields
        // are assigned above.
        defaultCipherString = TlsDefaultSettings.GetCipherString(IsFIPSMode);
        defaultCipherSuites = TlsDefaultSettings.GetCipherSuites(IsFIPSMode);

        defaultHorizonTlsVerRange = TlsDefaultSettings.GetTlsVersionRange(IsFIPSMode);

        sliderHorizonTlsVerRange = new HorizonTlsVerRange(HorizonTlsVersion.TlsV11, HorizonTlsVersion.TlsV13);
        if (IsFIPSMode)
        {
            // In FIPS mode the slider starts at 1.2 and the tick list leaves out 1.1, so TLS 1.1
            // cannot be selected.
            sliderHorizonTlsVerRange.MinVer = HorizonTlsVersion.TlsV12;
            tlsVersionRangeTicks = [(int)HorizonTlsVersion.TlsV12, (int)HorizonTlsVersion.TlsV13];
        }
        else
        {
            tlsVersionRangeTicks =
            [
                (int)HorizonTlsVersion.TlsV11,
                (int)HorizonTlsVersion.TlsV12,
                (int)HorizonTlsVersion.TlsV13
            ];
        }
    }
}
