/*
 * Parses a user-supplied desktop layout string into a HorizonDesktopLayout, either from a fixed
 * keyword or from a WIDTHxHEIGHT size that also returns the window dimensions through out
 * parameters. TryParseDesktopLayout wraps the parser in the usual Try pattern, so both follow the
 * same rules, and an unrecognized string gives null or false.
 */
using System;
using System.Globalization;

namespace Horizon.Client.SDK.Extensions
{
    public static class HorizonDesktopLayoutExtensions
    {
        public static HorizonDesktopLayout? ParseDesktopLayout(this string? value, out int? windowedWidth, out int? windowedHeight)
        {
            // Both sizes are cleared first, so they stay null for keyword layouts and for any
            // input that fails to parse.
            windowedWidth = null;
            windowedHeight = null;
            if (string.IsNullOrEmpty(value))
                return null;

            // Matching ignores case because the input is upper-cased before comparison, and each
            // layout accepts either a long or a short keyword.
            switch (value.ToUpper())
            {
                case "WINDOWLARGE":
                case "LARGE":
                    return HorizonDesktopLayout.Maximized;

                case "WINDOWSMALL":
                case "SMALL":
                    return HorizonDesktopLayout.WindowSmall;

                case "FULLSCREEN":
                case "FULL":
                    return HorizonDesktopLayout.Fullscreen;

                case "MULTIMONITOR":
                case "ALL":
                    return HorizonDesktopLayout.MultiMonitor;

                default:
                    {
                        // Any other value is tried as a size: "1280x720" splits into "1280" and
                        // "720" and returns Windowed with those sizes. More or fewer than one X, a
                        // non-number, or a zero or negative side falls through to null.
                        var sizes = value.ToUpper().Split("X", StringSplitOptions.None);
                        if (sizes.Length == 2)
                        {
                            // Parsing uses the current culture and allows thousands separators, so
                            // under en-US "1,920x1,080" also gives 1920 by 1080.
                            var numberStyles = NumberStyles.Integer | NumberStyles.AllowThousands;
                            if (int.TryParse(sizes[0], numberStyles, CultureInfo.CurrentCulture, out var width) && width > 0 &&
                                int.TryParse(sizes[1], numberStyles, CultureInfo.CurrentCulture, out var height) && height > 0)
                            {
                                windowedWidth = width;
                                windowedHeight = height;
                                return HorizonDesktopLayout.Windowed;
                            }
                        }

                        break;
                    }
            }

            return null;
        }

        /// <summary>
        /// Returns true only when a layout was recognized; the out sizes are non-null only for
        /// Windowed.
        /// </summary>
        public static bool TryParseDesktopLayout(this string? value, out HorizonDesktopLayout? desktopLayout, out int? windowedWidth, out int? windowedHeight)
        {
            desktopLayout = value.ParseDesktopLayout(out windowedWidth, out windowedHeight);
            return desktopLayout.HasValue;
        }
    }
}
