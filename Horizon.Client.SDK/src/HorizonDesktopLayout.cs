using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Defiles the desktop layout options.
    /// </summary>
    public enum HorizonDesktopLayout
    {
        /// <summary>
        /// MultiMonitor
        /// </summary>
        [Display(Name = "DesktopLayout.MultiMonitor")]
        MultiMonitor = 1,
        /// <summary>
        /// Fullscreen
        /// </summary>
        [Display(Name = "DesktopLayout.Fullscreen")]
        Fullscreen = 2,
        /// <summary>
        /// Maximized.
        /// </summary>
        [Display(Name = "DesktopLayout.Maximized")]
        Maximized = 3,
        /// <summary>
        /// WindowSmall
        /// </summary>
        [Display(Name = "DesktopLayout.WindowSmall")]
        WindowSmall = 4,
        /// <summary>
        /// Windows
        /// </summary>
        [Display(Name = "DesktopLayout.Windowed")]
        Windowed = 5,
        /// <summary>
        /// Fullscreen on a single display.
        /// </summary>
        [Display(Name = "DesktopLayout.FullscreenSingle")]
        FullscreenSingle = 6,
        /// <summary>
        /// Fullscreen on the selected display.
        /// </summary>
        [Display(Name = "DesktopLayout.FullscreenSelected")]
        FullscreenSelected = 7,
    }
}
