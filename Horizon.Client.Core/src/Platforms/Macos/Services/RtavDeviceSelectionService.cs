/*
 * Lets the user pick webcams and microphones for RTAV redirection and stores the choice through
 * the multi-device preference service. ShowDeviceSelectionPopupAsync returns early when the group
 * policy is off or a remembered preference with devices exists. Otherwise it builds a title panel
 * and a checkbox content panel and shows them in a dialog owned by the main window. On OK,
 * HandleDeviceSelection reads the checked boxes back from the panel through their Tag values; any
 * other result saves an empty preference. Inside BuildContentPanel, local functions share captured
 * state so that Select All's tri-state and the OK button's enabled state follow the device
 * checkboxes.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Horizon.Client.Assets;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Horizon.Client.Models; // for DeviceSelectionTag type

namespace Horizon.Client.Platforms.Macos.Services
{
    public class RtavDeviceSelectionService : IRtavDeviceSelectionService
    {
        private readonly ILogger logger;
        private readonly IGroupPolicies groupPolicies;
        private readonly IDialogService dialogService;
        private readonly IWindowManager windowManager;
        private readonly IHorizonClient horizonClient;
        private readonly IMultiDeviceRtavPreferenceService multiDeviceRtavPreferenceService;

        public RtavDeviceSelectionService(
            ILoggerFactory loggerFactory,
            IGroupPolicies groupPolicies,
            IDialogService dialogService,
            IWindowManager windowManager,
            IHorizonClient horizonClient,
            IMultiDeviceRtavPreferenceService multiDeviceRtavPreferenceService)
        {
            logger = loggerFactory.GetLogger<RtavDeviceSelectionService>();
            this.groupPolicies = groupPolicies;
            this.dialogService = dialogService;
            this.windowManager = windowManager;
            this.horizonClient = horizonClient;
            this.multiDeviceRtavPreferenceService = multiDeviceRtavPreferenceService;
        }

        /// <summary>
        /// Delete any temporary (non-persisted) device/multi-device RTAV preferences. Called on app shutdown.
        /// </summary>
        public void ClearTemporaryPreferencesOnShutdown()
        {
            multiDeviceRtavPreferenceService.ClearTemporaryPreferencesOnShutdown();
        }

        /// <summary>
        /// This function will show the popup to select the devices for RTAV redirection.
        /// </summary>
        public async Task ShowDeviceSelectionPopupAsync()
        {
            // Comparing with != true treats an unset (null) policy the same as a disabled one.
            if (groupPolicies.EnableMultiDeviceRTAVSelection != true)
            {
                logger.For().Info("Multi-device RTAV selection feature is disabled. Skipping popup.");
                return;
            }
            try
            {
                Action<Action<bool>> wireOkEnabledSetter;
                MultiDeviceRtavPreference? savedPreferences = multiDeviceRtavPreferenceService.LoadPreferences();
                // All three conditions must hold to skip the popup; a remembered preference with
                // no devices selected still shows it again.
                if (savedPreferences != null && savedPreferences.RememberPreference && savedPreferences.HasDevicesSelected())
                {
                    logger.For().Info("Found saved device preferences with 'Remember' enabled. Skipping popup and applying saved selections.");
                    multiDeviceRtavPreferenceService.LogPreferences(savedPreferences);
                    return;
                }

                if (savedPreferences == null)
                {
                    logger.For().Info("No saved preferences found. Showing RTAV device selection popup.");
                }
                else
                {
                    logger.For().Info("Saved preferences found but 'Remember' is off. Showing RTAV device selection popup.");
                }

                StackPanel titlePanel = BuildTitlePanel();
                // The panels are built before the main-window check, so when no window exists they
                // are discarded and nothing is saved.
                StackPanel contentPanel = BuildContentPanel(out List<CheckBox> deviceCheckBoxes, out CheckBox rememberCheckBox, out wireOkEnabledSetter);
                if (windowManager.MainWindow == null)
                {
                    logger.For().Warn("Cannot show RTAV device selection popup: main window unavailable. Preferences unchanged.");
                    return;
                }
                // wireOkEnabledSetter is passed so the dialog can supply its own OK-enable
                // callback; until that happens, checkbox changes only update the Select All state.
                var dialogResult = await dialogService.ShowContentAsync(
                    titlePanel,
                    contentPanel,
                    Resources.OK_Text,
                    Resources.Cancel_Text,
                    "✕",
                    DialogButton.Primary,
                    windowManager.MainWindow,
                    null,
                    new[] { "DeviceSelection" },
                    null,
                    false,
                    wireOkEnabledSetter
                );
                // Every result other than Primary, including Cancel and the close button, takes
                // the else branch.
                if (dialogResult == DialogResult.Primary)
                {
                    HandleDeviceSelection(contentPanel, rememberCheckBox);
                }
                else
                {
                    // Because RememberPreference is false, the skip check at the top fails on the
                    // next call and the popup is shown again.
                    MultiDeviceRtavPreference defaultPrefs = new()
                    {
                        RememberPreference = false,
                        SelectedWebcamDevices = new List<SelectedDeviceInfo>(),
                        SelectedMicrophoneDevices = new List<SelectedDeviceInfo>(),
                        SelectedAudioDevices = new List<SelectedDeviceInfo>()
                    };
                    multiDeviceRtavPreferenceService.SavePreferences(defaultPrefs);
                    logger.For().Info("User dismissed the RTAV device selection popup. Saved empty device preferences. No devices will be redirected.");
                }
                logger.For().Debug("RTAV device selection popup closed.");
            }
            catch (Exception ex)
            {
                // Only the message is logged and the exception is swallowed, so awaiting callers
                // complete normally even when the dialog fails.
                logger.For().Error("Failed to show RTAV device selection popup: {ErrorMessage}", ex.Message);
            }
        }

        private StackPanel BuildTitlePanel()
        {
            StackPanel panel = new StackPanel
            {
                Spacing = 4
            };
            panel.Children.Add(new TextBlock
            {
                Text = Resources.RtavDeviceSelectionTitle_Text,
                FontSize = 22,
                FontWeight = FontWeight.SemiBold,
                TextWrapping = TextWrapping.Wrap
            });
            TextBlock subtitle = new TextBlock
            {
                Text = Resources.RtavDeviceSelectionSubtitle_Text,
                FontSize = 14,
                Foreground = new SolidColorBrush(Color.Parse("#424242")),
                TextWrapping = TextWrapping.Wrap,
                LineHeight = 20
            };
            // When the application defines an IBrush resource with this key, it replaces the
            // hard-coded grey; otherwise the fallback colour stays.
            if (Avalonia.Application.Current?.TryFindResource("TextSecondaryBrush", out object? textSecondaryObj) == true)
            {
                if (textSecondaryObj is IBrush secondaryBrush)
                {
                    subtitle.Foreground = secondaryBrush;
                }
            }
            panel.Children.Add(subtitle);
            return panel;
        }

        private StackPanel BuildWarningPanel()
        {
            StackPanel warningPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Spacing = 8,
                Margin = new Thickness(0, 14, 0, 0)
            };
            Path iconPath = new Path
            {
                Width = 20,
                Height = 20,
                Stretch = Stretch.Uniform,
                Fill = new SolidColorBrush(Color.Parse("#C49000")),
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 2, 0, 0),
            };
            // If the geometry resource is missing or not a Geometry, the path has no Data and
            // draws nothing, but it still occupies its 20x20 slot.
            if (Avalonia.Application.Current?.TryFindResource("Warning/2px", out object? warningObj) == true)
            {
                if (warningObj is Geometry geo)
                {
                    iconPath.Data = geo;
                }
            }
            warningPanel.Children.Add(iconPath);
            TextBlock warningText = new TextBlock
            {
                Text = Resources.RtavDeviceSelectionAdminDefaultWarning_Text,
                FontSize = 14,
                Foreground = new SolidColorBrush(Color.Parse("#604101")),
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
                // Limit maximum width for better line wrapping
                MaxWidth = 300
            };
            // Same fallback pattern as the icon: the themed brush is used when present, otherwise
            // the hard-coded colour stays.
            if (Avalonia.Application.Current?.TryFindResource("PluginUpdateWarningTipTextBrush", out object? warnTextBrush) == true)
            {
                if (warnTextBrush is IBrush brush)
                {
                    warningText.Foreground = brush;
                }
            }
            warningPanel.Children.Add(warningText);
            return warningPanel;
        }

        /// <summary>
        /// Returns the panel along with the device checkboxes in display order, the Remember
        /// checkbox, and a hook. The caller passes the hook a callback, which then receives true or
        /// false after each device checkbox change.
        /// </summary>
        private StackPanel BuildContentPanel(out List<CheckBox> deviceCheckBoxes, out CheckBox rememberCheckBox, out Action<Action<bool>> wireOkEnabledSetter)
        {
            StackPanel panel = new StackPanel
            {
                Spacing = 6
            };
            deviceCheckBoxes = new List<CheckBox>();
            CheckBox? selectAllCheckBox = null;
            // Setting selectAllCheckBox.IsChecked from code raises IsCheckedChanged. This flag
            // makes that handler ignore such updates. Without it, a computed indeterminate state
            // would be treated as "not true" and would uncheck every device.
            bool isUpdatingSelectAllState = false;
            Action<bool>? okEnabledAction = null;
            // C# does not allow out parameters to be captured by local functions or lambdas, so
            // the closures use this local alias of the same list.
            List<CheckBox> localDeviceCheckBoxes = deviceCheckBoxes;
            void UpdateSelectAllTriState()
            {
                if (selectAllCheckBox == null)
                {
                    return;
                }
                isUpdatingSelectAllState = true;
                if (localDeviceCheckBoxes.Count == 0)
                {
                    selectAllCheckBox.IsChecked = false;
                }
                else
                {
                    // For example, with 3 device boxes: 3 checked gives true, 0 gives false, and 1
                    // or 2 give null, the indeterminate state.
                    int checkedCount = localDeviceCheckBoxes.Count(cb => cb.IsChecked == true);
                    selectAllCheckBox.IsChecked = checkedCount == localDeviceCheckBoxes.Count
                        ? true
                        : checkedCount == 0 ? false : null; // tri-state
                }
                isUpdatingSelectAllState = false;
            }
            // This runs on every device checkbox change, so OK is enabled exactly when at least
            // one device is checked.
            void RefreshOkStateInternal()
            {
                UpdateSelectAllTriState();
                bool anyChecked = localDeviceCheckBoxes.Any(cb => cb.IsChecked == true);
                okEnabledAction?.Invoke(anyChecked);
            }
            // Select All checkbox at top
            selectAllCheckBox = new CheckBox
            {
                Content = Resources.RtavDeviceSelectionSelectAll_Text,
                IsChecked = false,
                IsThreeState = true,
                FontSize = 14,
                Margin = new Thickness(0, 2, 0, 2),
                Tag = "SelectAllDevices"
            };
            // Only a true state checks every device; false or null unchecks them all. A user click
            // that lands on the indeterminate state therefore clears every device, after which the
            // device handlers set Select All back to false.
            selectAllCheckBox.IsCheckedChanged += (_, __) =>
            {
                if (isUpdatingSelectAllState)
                {
                    return; // ignore programmatic updates
                }
                bool setAll = selectAllCheckBox.IsChecked == true;
                foreach (CheckBox cb in localDeviceCheckBoxes)
                {
                    cb.IsChecked = setAll;
                }
            };
            panel.Children.Add(selectAllCheckBox);
            // ToList takes a snapshot of the client's list; a null or empty list skips both the
            // section header and the log line.
            List<HorizonRtavDeviceInfo>? webcams = horizonClient.RtavWebcamList?.ToList();
            if (webcams != null && webcams.Any())
            {
                panel.Children.Add(new TextBlock { Text = Resources.RtavDeviceSelectionVideoDevices_Text, FontSize = 14, FontWeight = FontWeight.SemiBold, Margin = new Thickness(0, 12, 0, 2) });
                logger.For().Info("Found {Count} webcam devices.", webcams.Count);
                foreach (HorizonRtavDeviceInfo device in webcams)
                {
                    // The Type strings "Webcam" and "Microphone" must match the literals in
                    // HandleDeviceSelection, or checked devices are silently dropped from the
                    // result.
                    CheckBox checkBox = new CheckBox
                    {
                        Content = device.Name,
                        IsChecked = false,
                        FontSize = 14,
                        Tag = new DeviceSelectionTag
                        {
                            Type = "Webcam",
                            DeviceId = device.Id,
                            DeviceName = device.Name
                        }
                    };
                    // Attach local handler
                    var localHandler = new EventHandler<Avalonia.Interactivity.RoutedEventArgs>((_, __) => RefreshOkStateInternal());
                    // Every device checkbox routes through RefreshOkStateInternal, which keeps
                    // Select All and the OK state in step even when Select All itself changed the
                    // box.
                    checkBox.IsCheckedChanged += localHandler;
                    panel.Children.Add(checkBox);
                    deviceCheckBoxes.Add(checkBox);
                }
            }
            // Microphones are appended after webcams in the same panel and the same
            // deviceCheckBoxes list, so Select All and the OK state cover both groups.
            List<HorizonRtavDeviceInfo>? microphones = horizonClient.RtavMicrophoneList?.ToList();
            if (microphones != null && microphones.Any())
            {
                panel.Children.Add(new TextBlock { Text = Resources.RtavDeviceSelectionAudioDevices_Text, FontSize = 14, FontWeight = FontWeight.SemiBold, Margin = new Thickness(0, 12, 0, 2) });
                logger.For().Info("Found {Count} microphone devices.", microphones.Count);

                foreach (HorizonRtavDeviceInfo mic in microphones)
                {
                    CheckBox checkBox = new CheckBox
                    {
                        Content = mic.Name,
                        IsChecked = false,
                        FontSize = 14,
                        Tag = new DeviceSelectionTag
                        {
                            Type = "Microphone",
                            DeviceId = mic.Id,
                            DeviceName = mic.Name
                        }
                    };
                    var localHandler = new EventHandler<Avalonia.Interactivity.RoutedEventArgs>((_, __) => RefreshOkStateInternal());
                    checkBox.IsCheckedChanged += localHandler;
                    panel.Children.Add(checkBox);
                    deviceCheckBoxes.Add(checkBox);
                }
            }
            // With no devices, only the placeholder text is added; no box can be checked, so
            // anyChecked never becomes true and Select All stays false.
            if (deviceCheckBoxes.Count == 0)
            {
                panel.Children.Add(new TextBlock { Text = Resources.RtavDeviceSelectionNoDevices_Text, FontStyle = FontStyle.Italic, FontSize = 13 });
            }
            // Sync Select All state now that deviceCheckBoxes are populated
            UpdateSelectAllTriState();
            // The string Tag lets HandleDeviceSelection recognise this box while it walks the
            // panel's children.
            CheckBox rememberCheckBox1 = new CheckBox
            {
                Content = Resources.RtavDeviceSelectionRememberPreference_Text,
                IsChecked = false,
                FontSize = 14,
                FontWeight = FontWeight.Bold,
                Margin = new Thickness(0, 14, 0, 0),
                Tag = "RememberPreference"
            };
            // The box is created through a local variable and then assigned to the out parameter,
            // which the caller later reads to decide whether to persist.
            rememberCheckBox = rememberCheckBox1;
            panel.Children.Add(rememberCheckBox);
            // The warning panel is added last, below the Remember checkbox; it contains no
            // checkbox, so HandleDeviceSelection passes over it.
            panel.Children.Add(BuildWarningPanel());
            // Provide hook so dialog can disable OK initially
            wireOkEnabledSetter = (setter) =>
            {
                // The setter is only stored here and is not called with the current state; it
                // first fires on the next device checkbox change.
                okEnabledAction = setter;
            };
            return panel;
        }

        /// <summary>
        /// Only the panel's direct children are inspected. The Select All box has the string Tag
        /// "SelectAllDevices", which matches neither branch, so it is ignored. Device tags with an
        /// empty DeviceId are also skipped.
        /// </summary>
        private void HandleDeviceSelection(StackPanel stackPanel, CheckBox rememberCheckBox)
        {
            List<SelectedDeviceInfo> selectedWebcams = new List<SelectedDeviceInfo>();
            List<SelectedDeviceInfo> selectedMicrophones = new List<SelectedDeviceInfo>();
            // IsChecked is a nullable bool, so comparing with true maps both unchecked and null to
            // false.
            bool rememberPreference = rememberCheckBox.IsChecked == true;

            foreach (var child in stackPanel.Children)
            {
                if (child is CheckBox checkBox)
                {
                    if (checkBox.IsChecked == true && checkBox.Tag != null)
                    {
                        if (checkBox.Tag is string tagStr && tagStr == "RememberPreference")
                        {
                            continue; // skip remember checkbox
                        }
                        if (checkBox.Tag is DeviceSelectionTag tag)
                        {
                            if (tag.Type == "Microphone" && !string.IsNullOrEmpty(tag.DeviceId))
                            {
                                selectedMicrophones.Add(new SelectedDeviceInfo { Id = tag.DeviceId, Name = tag.DeviceName });
                            }
                            else if (tag.Type == "Webcam" && !string.IsNullOrEmpty(tag.DeviceId))
                            {
                                selectedWebcams.Add(new SelectedDeviceInfo { Id = tag.DeviceId, Name = tag.DeviceName });
                            }
                        }
                    }
                }
            }
            // Only webcam and microphone lists are passed; the service receives the Remember flag
            // and decides how to apply or persist the selection.
            multiDeviceRtavPreferenceService.HandleDeviceSelection(selectedWebcams, selectedMicrophones, rememberPreference);
        }
    }
}
