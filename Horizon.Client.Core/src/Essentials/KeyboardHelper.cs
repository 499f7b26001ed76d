/*
 * Exposes touch-keyboard control through KeyboardHelper.Current, which creates the default
 * implementation on first use unless SetCurrent installed another. The implementation drives the
 * Windows touch keyboard through the COM ITipInvocation interface, whose Toggle flips its
 * visibility. IntegrateTouchAutoTrigger registers class handlers on every TextBox that record
 * whether the keyboard is wanted and restart a 100 ms dispatcher timer. When the timer fires, the
 * recorded wish is compared with the TopLevel's InputPane state, and Toggle is called only on a
 * mismatch. All of that state is static, so it is shared by every instance.
 */
using System;
using System.CommandLine;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Avalonia.Controls;
using Avalonia.Controls.Platform;
using Avalonia.Input;
using Horizon.Client.Extensions;

namespace Horizon.Client.Essentials
{
    /// <summary>
    /// Both members default to no-ops, so an implementation may supply either one alone.
    /// </summary>
    public interface IKeyboardHelper
    {
        public void ToggleTouchKeyboard() { }
        public void IntegrateTouchAutoTrigger() { }
    }

    public static class KeyboardHelper
    {
        private static IKeyboardHelper? current;
        /// <summary>
        /// SetCurrent replaces the instance at any time, including after the default has been
        /// created.
        /// </summary>
        public static IKeyboardHelper? Current => current ?? (current = new KeyboardHelperImplmentation());

        internal static void SetCurrent(IKeyboardHelper implementation)
        {
            current = implementation;
        }
    }

    public sealed partial class KeyboardHelperImplmentation : IKeyboardHelper
    {
        /// <summary>
        /// COM interface bound by its IID; casting the created COM object to it performs the
        /// QueryInterface.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("37c994e7-432b-4834-a2f7-dce1f13b834b")]
        internal interface ITipInvocation
        {
            void Toggle(IntPtr hwnd);
        }

        /// <summary>
        /// Builds the executable path from CommonProgramW6432 and throws FileNotFoundException if
        /// the file is missing. It launches the executable, then toggles the keyboard against the
        /// desktop window. If the COM object lacks ITipInvocation, the method returns after the
        /// launch; the object is released in every case.
        /// </summary>
        public void ToggleTouchKeyboard()
        {
            string keyboardPath = Path.Combine(Platform.Current.GetEnvironmentVariable("CommonProgramW6432"), "microsoft shared", "ink", "TabTip.exe");
            if (!FileSystem.Current.FileExists(keyboardPath))
            {
                throw new FileNotFoundException($"File not found: {keyboardPath}");
            }
            keyboardPath.LaunchApp();

            object obj = new UIHostNoLaunch();
            try
            {
                var tipInvocation = obj as ITipInvocation;
                if (tipInvocation == null)
                {
                    return;
                }
                tipInvocation.Toggle(Windows.Win32.PInvoke.GetDesktopWindow());
            }
            finally
            {
                if (obj != null)
                {
                    Marshal.ReleaseComObject(obj);
                }
            }
        }

        // This hooks TextBox.PointerPressed and TextBox.LostFocus, then after a short delay
        // reconciles InputPane.State with the requested visibility.
        // _touchKbdWantOpen is evaluated by that coalesced sync pass.
        private static bool _touchAutoTriggerIntegrated;
        /// <summary>
        /// Last requested state: set true by a touch or pen press in any TextBox, set false when
        /// any TextBox loses focus, and read only when the timer fires.
        /// </summary>
        private static bool _touchKbdWantOpen;
        /// <summary>
        /// TopLevel of the most recently pressed TextBox; focus loss does not clear it, so a close
        /// request acts on the window where the keyboard was last requested.
        /// </summary>
        private static TopLevel? _touchKbdTopLevel;
        /// <summary>
        /// Created by the first schedule request and reused for every later one.
        /// </summary>
        private static Avalonia.Threading.DispatcherTimer? _touchKbdTimer;

        /// <summary>
        /// Runs once per process thanks to the static flag. Class handlers fire for every TextBox,
        /// and the final true argument makes them fire even when the TextBox has already marked the
        /// event handled.
        /// </summary>
        public void IntegrateTouchAutoTrigger()
        {
            if (_touchAutoTriggerIntegrated)
                return;

            _touchAutoTriggerIntegrated = true;

            // Touch and pen activation: mouse input must not summon the touch keyboard.
            TextBox.PointerPressedEvent.AddClassHandler<TextBox>((textBox, e) =>
            {
                if (e.Pointer.Type != PointerType.Touch && e.Pointer.Type != PointerType.Pen)
                    return;

                _touchKbdWantOpen = true;
                // The press only records intent; the actual toggle waits for the debounced sync.
                _touchKbdTopLevel = TopLevel.GetTopLevel(textBox);
                ScheduleTouchKbdSync();
            }, Avalonia.Interactivity.RoutingStrategies.Bubble, true);

            // Whichever request, open or close, arrives last within the 100 ms window decides what
            // the sync does.
            TextBox.LostFocusEvent.AddClassHandler<TextBox>((_, _) =>
            {
                _touchKbdWantOpen = false;
                ScheduleTouchKbdSync();
            }, Avalonia.Interactivity.RoutingStrategies.Bubble, true);
        }

        /// <summary>
        /// Restarting the timer on every call debounces requests: a press at 0 ms and a focus loss
        /// at 40 ms give a single sync at about 140 ms, using the false value.
        /// </summary>
        private static void ScheduleTouchKbdSync()
        {
            if (_touchKbdTimer == null)
            {
                _touchKbdTimer = new Avalonia.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(100),
                };
                _touchKbdTimer.Tick += (_, _) =>
                {
                    // Stopping inside the tick makes the timer one-shot until the next schedule
                    // request.
                    _touchKbdTimer.Stop();
                    SyncTouchKbdState();
                };
            }

            _touchKbdTimer.Stop();
            _touchKbdTimer.Start();
        }

        /// <summary>
        /// Toggle flips rather than sets, so it is called only when the pane state disagrees with
        /// the request. No recorded TopLevel, or a TopLevel without an InputPane, skips the sync.
        /// </summary>
        private static void SyncTouchKbdState()
        {
            var inputPane = _touchKbdTopLevel?.InputPane;
            if (inputPane is null)
                return;

            if (_touchKbdWantOpen && inputPane.State == InputPaneState.Closed)
                ToggleTouchKbdState();
            else if (!_touchKbdWantOpen && inputPane.State == InputPaneState.Open)
                ToggleTouchKbdState();
        }

        /// <summary>
        /// Needs the native handle of the recorded TopLevel and does nothing without one. COM
        /// failures are ignored while closing. While opening, they fall back to starting the
        /// executable through the shell, located via CommonProgramW6432 or else the
        /// CommonProgramFiles special folder. Every other failure is traced rather than thrown, so
        /// nothing escapes into the timer callback.
        /// </summary>
        private static void ToggleTouchKbdState()
        {
            IntPtr hwnd = _touchKbdTopLevel?.TryGetPlatformHandle()?.Handle ?? IntPtr.Zero;
            if (hwnd == IntPtr.Zero)
                return;

            try
            {
                var tip = new UIHostNoLaunch();
                try
                {
                    ((ITipInvocation)tip).Toggle(hwnd);
                }
                finally
                {
                    Marshal.ReleaseComObject(tip);
                }
            }
            catch (COMException) when (!_touchKbdWantOpen)
            {
                // The keyboard is being closed anyway, so a failed toggle is ignored.
            }
            catch (COMException ex)
            {
                // Fall back to launching TabTip.exe ourselves.
                try
                {
                    string commonProgramW6432 = Platform.Current.GetEnvironmentVariable("CommonProgramW6432");
                    if (string.IsNullOrEmpty(commonProgramW6432))
                    {
                        commonProgramW6432 = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                    }
                    if (string.IsNullOrEmpty(commonProgramW6432))
                    {
                        Trace.WriteLine("ToggleTouchKbdState: unable to locate Common Program Files path for TabTip.exe.");
                        return;
                    }
                    var psi = new ProcessStartInfo(Path.Combine(commonProgramW6432,
                        "microsoft shared", "ink", "TabTip.exe"))
                    {
                        UseShellExecute = true,
                    };
                    Process.Start(psi);
                }
                catch (FileNotFoundException ex2)
                {
                    Trace.WriteLine($"ToggleTouchKbdState: failed to start TabTip.exe: {ex2}");
                }
                catch (Win32Exception ex2)
                {
                    Trace.WriteLine($"ToggleTouchKbdState: failed to start TabTip.exe: {ex2}");
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"ToggleTouchKbdState: unexpected error toggling touch keyboard: {ex}");
            }
        }
    }
}
