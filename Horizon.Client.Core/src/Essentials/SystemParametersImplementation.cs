/*
 * Computes window and display sizes for a monitor by adding scaled frame chrome to a display size
 * and capping the result at the monitor's working area.
 */
using Horizon.Client.Contracts;
using System;
using Avalonia;

namespace Horizon.Client.Essentials
{
    internal sealed class SystemParametersImplementation : ISystemParameters
    {
        /// <summary>
        /// Static field shared by every instance; it is returned as the WindowFrameBorderSize
        /// property.
        /// </summary>
        private static Size windowFrameBorderSize = new Size(6, 6);

        public double WindowTitleBarHeight => 28;

        public Size WindowFrameBorderSize => windowFrameBorderSize;

        /// <summary>
        /// At scaling 1.5 with a 1920x1080 display, the frame is 18x52.5, giving 1938x1132.5; each
        /// dimension is then capped separately by the working area.
        /// </summary>
        public Size GetWindowSize(IMonitor monitor, Size displaySize)
        {
            Size frameSize = GetWindowFrameSize(monitor);
            Size windowSize = frameSize + displaySize;

            Size workingArea = monitor.WorkingArea.Size;

            double width = Math.Min(workingArea.Width, windowSize.Width);
            double height = Math.Min(workingArea.Height, windowSize.Height);

            return new Size(width, height);
        }

        /// <summary>
        /// The largest display that still fits the working area once the scaled frame is added
        /// back.
        /// </summary>
        public Size GetWindowLargeDisplaySize(IMonitor monitor)
        {
            Size frameSize = GetWindowFrameSize(monitor);
            Size maxDisplaySize = monitor.WorkingArea.Size - frameSize;

            return maxDisplaySize;
        }

        public Size GetWindowSmallDisplaySize(IMonitor monitor)
        {
            // A fixed 640x480 scaled by the monitor, giving 960x720 at 1.5.
            return new Size(640 * monitor.Scaling, 480 * monitor.Scaling);
        }

        /// <summary>
        /// The width counts two side borders; the height counts this class's 28-unit title bar plus
        /// one border and the top border, all multiplied by the monitor's scaling.
        /// </summary>
        private Size GetWindowFrameSize(IMonitor monitor)
        {
            double scaling = monitor.Scaling;
            double borderWidth = SystemParameters.WindowFrameBorderSize * scaling * 2;
            double borderHeight = (WindowTitleBarHeight + SystemParameters.WindowFrameBorderSize + SystemParameters.WindowFrameBorderTop) * scaling;
            return new Size(borderWidth, borderHeight);
        }
    }
}
