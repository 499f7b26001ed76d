/*
 * Holds fixed window-chrome dimensions in unscaled units and exposes the active ISystemParameters,
 * creating SystemParametersImplementation on first use unless SetCurrent installed another.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Essentials
{
    public class SystemParameters
    {
        private static ISystemParameters? current;

        // Values copied from https://stackoverflow.com/questions/12609856/sizing-a-wpf-window-to-its-client-area#:~:text=WindowTitleBarHeight%3A-,The%20standard%20height%20for%20a%20title%20bar%20in%20Windows%208,28%20%2B%206%20%2B%201%20%3D%2035%20pixels.
        public const double WindowTitleBarHeight = 28;
        /// <summary>
        /// A title bar of 28, one border of 6 and a top border of 1 sum to 35, the unscaled frame
        /// height that GetWindowFrameSize multiplies by monitor scaling.
        /// </summary>
        public const double WindowFrameBorderSize = 6;
        public const double WindowFrameBorderTop = 1;
        public const int ShadeBarHeight = 36;
        public const int BorderHeightRounding = 2;
        public const double ShadeBarExtraHeight = 38;

        public static ISystemParameters Current => current ?? (current = new SystemParametersImplementation());

        internal static void SetCurrent(ISystemParameters implementation) => 
            current = implementation;
    }
}
