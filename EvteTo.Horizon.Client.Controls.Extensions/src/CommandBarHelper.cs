/*
 * Attached properties let a ModernWpf CommandBar swap the glyph of its overflow button (the
 * template element named EllipsisIcon) for a custom geometry and brush, and put the stock look
 * back when switched off. The property-change callbacks do no drawing themselves: they queue
 * UpdateCommandBarOverflowIcon on the dispatcher at Background priority, so it runs after the
 * template's visual tree exists. That method takes a one-time snapshot of the first icon it finds:
 * its geometry, size, foreground and the padding of its enclosing Border. Every CommandBar shares
 * that snapshot, and the off branch restores from it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    public class CommandBarHelper
    {
        /// <summary>
        /// Master switch. Its callback queues an update only when a custom geometry or foreground
        /// is also set, and it waits for Loaded if the bar has not loaded yet.
        /// </summary>
        public static readonly DependencyProperty CustomizeOverflowIconProperty =
            DependencyProperty.RegisterAttached("CustomizeOverflowIcon", typeof(bool), typeof(CommandBarHelper),
                new PropertyMetadata(false, new PropertyChangedCallback(CustomizeOverflowIconChanged)));
        public static bool GetCustomizeOverflowIcon(DependencyObject dp)
        {
            return (bool)dp.GetValue(CustomizeOverflowIconProperty);
        }

        public static void SetCustomizeOverflowIcon(DependencyObject dp, bool value)
        {
            dp.SetValue(CustomizeOverflowIconProperty, value);
        }

        /// <summary>
        /// Replacement geometry for the overflow glyph. A change queues an update only while
        /// CustomizeOverflowIcon is true.
        /// </summary>
        public static readonly DependencyProperty CustomizedOverflowIconDataProperty =
            DependencyProperty.RegisterAttached("CustomizedOverflowIconData", typeof(Geometry), typeof(CommandBarHelper),
                new PropertyMetadata(null, new PropertyChangedCallback(CustomizeOverflowIconDataChanged)));
        public static Geometry GetCustomizedOverflowIconData(DependencyObject dp)
        {
            return (Geometry)dp.GetValue(CustomizedOverflowIconDataProperty);
        }

        public static void SetCustomizedOverflowIconData(DependencyObject dp, Geometry value)
        {
            dp.SetValue(CustomizedOverflowIconDataProperty, value);
        }

        /// <summary>
        /// Brush for the overflow glyph. As with the geometry, a change queues an update only while
        /// the switch is on.
        /// </summary>
        public static readonly DependencyProperty CustomizedForegroundProperty =
            DependencyProperty.RegisterAttached("CustomizedForeground", typeof(Brush), typeof(CommandBarHelper),
                new PropertyMetadata(null, new PropertyChangedCallback(CustomizeOverflowForegroundChanged)));
        public static Brush GetCustomizedForeground(DependencyObject dp)
        {
            return (Brush)dp.GetValue(CustomizedForegroundProperty);
        }

        public static void SetCustomizedForeground(DependencyObject dp, Brush value)
        {
            dp.SetValue(CustomizedForegroundProperty, value);
        }

        /// <summary>
        /// Filled once, from the first EllipsisIcon seen while Data is still null, and never
        /// refreshed afterwards.
        /// </summary>
        private static OverflowIconInfo originalOverflowIcon;
        private struct OverflowIconInfo
        {
            public Geometry Data { get; set; }
            public Thickness Padding { get; set; }
            public Brush Foreground { get; set; }
            public double Height { get; set; }
            public double Width { get; set; }
        }
        private static void UpdateCommandBarOverflowIcon(CommandBar commandBar)
        {
            if (commandBar == null) return;

            // The icon lives inside the CommandBar template, so the method does nothing until an
            // element named EllipsisIcon of type FontIconFallback can be found.
            if (VisualTreeUtility.FindDescendantByName(commandBar, "EllipsisIcon") is not
                FontIconFallback ellipsisIcon) return;

            // The nearest Border above the icon; its Padding is saved and changed together with
            // the icon.
            var ellipsisIconBorder = VisualTreeUtility.FindAscendant<Border>(ellipsisIcon);
            if (originalOverflowIcon.Data == null)
            {
                originalOverflowIcon.Data = ellipsisIcon.Data;
                originalOverflowIcon.Height = ellipsisIcon.Height;
                originalOverflowIcon.Width = ellipsisIcon.Width;
                originalOverflowIcon.Foreground = ellipsisIcon.Foreground;
                originalOverflowIcon.Padding = ellipsisIconBorder.Padding;
            }
            // If the template icon itself had no Data, there is nothing to restore to, so the icon
            // is left untouched.
            if (originalOverflowIcon.Data == null) return;

            if (GetCustomizeOverflowIcon(commandBar))
            {
                var customizedOverflowIconData = GetCustomizedOverflowIconData(commandBar);
                // Geometry and foreground are applied independently, and a null for either leaves
                // that part as it is. For example, setting only a brush recolors the stock
                // ellipsis.
                if (customizedOverflowIconData != null)
                {
                    ellipsisIcon.Data = customizedOverflowIconData;
                    // A custom geometry always gets a fixed 20 by 20 size and Border padding of
                    // 0,12,12,0 (left, top, right, bottom), replacing the captured values.
                    ellipsisIcon.Height = 20;
                    ellipsisIcon.Width = 20;
                    ellipsisIconBorder.Padding = new Thickness(0, 12, 12, 0);
                }
                var customizedForeground = GetCustomizedForeground(commandBar);
                if (customizedForeground != null)
                {
                    ellipsisIcon.Foreground = customizedForeground;
                }
            }
            else
            {
                // Switch off: the snapshot's geometry, size, foreground and padding are written
                // back.
                ellipsisIcon.Data = originalOverflowIcon.Data;
                ellipsisIcon.Height = originalOverflowIcon.Height;
                ellipsisIcon.Width = originalOverflowIcon.Width;
                ellipsisIcon.Foreground = originalOverflowIcon.Foreground;
                ellipsisIconBorder.Padding = originalOverflowIcon.Padding;
            }
        }

        private static void CustomizeOverflowIconDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var commandBar = d as CommandBar;
            // Background priority lets pending layout and template work finish first, so the
            // descendant search can see the icon.
            if (GetCustomizeOverflowIcon(commandBar))
            {
                commandBar.Dispatcher.BeginInvoke(() =>
                {
                    UpdateCommandBarOverflowIcon(commandBar);
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private static void CustomizeOverflowForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var commandBar = d as CommandBar;
            if (GetCustomizeOverflowIcon(commandBar))
            {
                commandBar.Dispatcher.BeginInvoke(() =>
                {
                    UpdateCommandBarOverflowIcon(commandBar);
                }, System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private static void CustomizeOverflowIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // With neither a geometry nor a foreground set, a change of the switch does nothing.
            // This includes turning it off, so no restore happens in that case.
            if (GetCustomizedOverflowIconData(d) == null
                && GetCustomizedForeground(d) == null)
            {
                return;
            }

            var commandBar = d as CommandBar;
            // Before Loaded the template tree may not exist yet, so the update is attached to the
            // Loaded event. Each such change adds another handler.
            if (!commandBar.IsLoaded)
            {
                commandBar.Loaded += (o, a) =>
                {
                    commandBar.Dispatcher.BeginInvoke(() =>
                    {
                        UpdateCommandBarOverflowIcon(commandBar);
                    }, System.Windows.Threading.DispatcherPriority.Background);
                };
                return;
            }
            // Already loaded: queue the update directly, for either value of the switch.
            commandBar.Dispatcher.BeginInvoke(() =>
            {
                UpdateCommandBarOverflowIcon(commandBar);
            }, System.Windows.Threading.DispatcherPriority.Background);
        }
    }
}
