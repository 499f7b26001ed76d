using System;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Threading;

namespace EvteTo.ViewClient.Utilities
{
    /// <summary>
    /// Follows the Windows app light or dark setting by swapping one merged theme dictionary in the
    /// application resources.
    /// </summary>
    public static class ThemeManager
    {
        private const string PersonalizeKey       = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";
        private const string AppsUseLightThemeValue = "AppsUseLightTheme";

        private const string LightThemeUri = "pack://application:,,,/ViewClientBA;component/Views/LightTheme.xaml";
        private const string DarkThemeUri  = "pack://application:,,,/ViewClientBA;component/Views/DarkTheme.xaml";

        // Track the dispatcher that called StartWatching so we can marshal the preference-change callback
        private static Dispatcher watcherDispatcher;
        private static bool watching;

        /// <summary>Returns true if Windows is currently using the dark app theme.</summary>
        public static bool IsDarkMode()
        {
            try
            {
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PersonalizeKey))
                {
                    if (key != null)
                    {
                        object val = key.GetValue(AppsUseLightThemeValue);
                        // The value is a DWORD, which arrives as int; any other type or absence
                        // falls through and means light.
                        if (val is int intVal)
                            return intVal == 0; // 0 = dark theme, 1 = light theme
                    }
                }
            }
            catch (Exception)
            {
                // Registry key may be absent on older Windows versions – default to light
            }
            return false;
        }

        /// <summary>Applies the correct theme resource dictionary to Application.Current.</summary>
        public static void ApplyTheme()
        {
            var app = Application.Current;
            if (app == null) return;

            // The dictionary is created before the old ones are removed, so a bad URI throws while
            // the current theme is still in place.
            string uri = IsDarkMode() ? DarkThemeUri : LightThemeUri;
            var newDict = new ResourceDictionary { Source = new Uri(uri, UriKind.Absolute) };

            var merged = app.Resources.MergedDictionaries;

            // Remove any existing theme dictionaries
            for (int i = merged.Count - 1; i >= 0; i--)
            {
                var src = merged[i].Source;
                if (src == null) continue;
                if (src.OriginalString.Contains("LightTheme.xaml") ||
                    src.OriginalString.Contains("DarkTheme.xaml"))
                {
                    merged.RemoveAt(i);
                }
            }

            // Added last, so its keys take precedence over earlier merged dictionaries.
            merged.Add(newDict);
        }

        /// <summary>
        /// Subscribes to <see cref="SystemEvents.UserPreferenceChanged"/> so the theme
        /// is re-applied automatically whenever the user switches between light/dark mode.
        /// Must be called from the UI thread (or the current dispatcher will be captured).
        /// </summary>
        public static void StartWatching()
        {
            // The guard stops a second subscription, which would make each change apply the theme
            // twice.
            if (watching) return;
            watcherDispatcher = Dispatcher.CurrentDispatcher;
            SystemEvents.UserPreferenceChanged += OnUserPreferenceChanged;
            watching = true;
        }

        /// <summary>Unsubscribes from user preference change notifications.</summary>
        public static void StopWatching()
        {
            if (!watching) return;
            SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
            watching = false;
            watcherDispatcher = null;
        }

        /// <summary>
        /// SystemEvents raises this on its own thread, so the WPF resource change must go through
        /// the captured dispatcher.
        /// </summary>
        private static void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // A theme switch is reported in the General category; the other categories are
            // ignored.
            if (e.Category != UserPreferenceCategory.General) return;

            var d = watcherDispatcher;
            // Copied to a local so that a StopWatching on another thread cannot null the field
            // between the check and the call.
            if (d == null || d.HasShutdownStarted) return;

            d.BeginInvoke(new Action(() => ApplyTheme()), DispatcherPriority.Background);
        }
    }
}
