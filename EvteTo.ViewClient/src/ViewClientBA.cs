namespace EvteTo.ViewClient
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Threading;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using System.Windows.Data;
    using System.Globalization;
    using EvteTo.ViewClient.Models;
    using EvteTo.ViewClient.ViewModels;
    using EvteTo.ViewClient.Views;
    using System.Threading;
    using Microsoft.Win32;
    using System.Diagnostics;
    using EvteTo.ViewClient.Utilities;

    /// <summary>
    /// custom UX class for Horizon.
    /// For reference see - http://wixtoolset.org/documentation/manual/v3/bundle/custom_ba.html 
    /// </summary>
    class ViewClientBA : BootstrapperApplication
    {
        // The client's process name that is running when the client is active
        private const string ClientProcessName = "horizon-client";

        /// <summary>
        /// Captured on the thread that runs Run, so InvokeShutdown on it ends the Dispatcher.Run
        /// loop further down.
        /// </summary>
        public static Dispatcher BootstrapperDispatcher { get; private set; }

        // mutex to ensure single instance of setup in a single machine
        public static Mutex Mutex { get; private set; }

        public static Model Model { get; private set; }

        public static InstallViewModel InstallViewModel { get; private set; }

        // culture used for rendering */
        public static CultureInfo Culture { get; private set; }

        // reference to the bootstrapper API to log and evaluate conditions */
        public static Engine engine;

        // helper method to log for this class
        public static void LogMessage(string message, string methodName)
        {
            // Requires engine to be assigned, which Run does before its first log call.
            engine.Log(LogLevel.Standard, methodName + ": " + message);
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 1 is always the direct
        /// caller and the logged name is the right one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetMethodName() {
            // Frame 0 is this method itself and frame 1 is whoever called it.
            return new StackTrace().GetFrame(1).GetMethod().Name;
        }

        // Logs the zoom transparency notice when the plugin is selected.
        private void LogZoomTransparencyNotice() {
            // The notice is only logged for install-type actions, and only when the plugin was
            // selected.
            if (Model.Command.Action == LaunchAction.Uninstall || Model.Command.Action == LaunchAction.Repair) {
                return;
            }
            if (!InstallViewModel.ZoomVDIPluginSelected) {
                return;
            }
            string zoomNoticeHeader = EvteTo.ViewClient.Properties.Resources.ZoomVDIPlugin_Header;
            string zoomNoticeMessage = EvteTo.ViewClient.Properties.Resources.ZoomVDIPlugin_Body;
            LogMessage("Zoom VDI Plugin Management auto-update telemetry transparency notice: " + zoomNoticeHeader + " -- " + zoomNoticeMessage, GetMethodName());
        }

        // Called when the setup executable is launched. This method creates the custom bootstrap UI.
        protected override void Run()
        {
            bool mutexCreated;

            // Assigned before anything else so LogMessage works from the next line on.
            engine = this.Engine;

            LogMessage("Launching custom Renvivan UX", GetMethodName());

            BootstrapperDispatcher = Dispatcher.CurrentDispatcher;

            Model = new Model(this);

            // The view model takes the model, so the model has to be built first.
            InstallViewModel = new InstallViewModel(Model);

            // Try reading the language/culture specified. If something is wrong in the
            // specification, we'll use default - LP */
            try
            {
                // UILanguage is expected to hold a numeric locale id such as "1033". A non-numeric
                // or unknown id throws and falls through to the English default.
                Culture = new CultureInfo(Convert.ToInt32(Model.UILanguage));
            }
            catch (Exception ex)
            {
                LogMessage("WARNING: Unable to find language/culture: " + ex.ToString(), GetMethodName());
                // The model is reset as well, so later readers of UILanguage agree with Culture.
                Model.UILanguage = "1033"; // The UX language default to "English" if the ui_language is empty in the setup command line*/
                Culture = new CultureInfo(1033);
            }

            // Set before any window exists so every resource string resolves in the chosen
            // language.
            Properties.Resources.Culture = Culture;

            this.Engine.Detect();

            // Prevent UI from showing for a short time before fully loading (ugly white area until css is applied on chrome)
            System.Threading.Thread.Sleep(500);

            // Initialize WPF application before any UI
            if (Application.Current == null)
            {
                // Creating the Application sets Application.Current for the process. The local
                // variable itself is never read.
                Application app = new Application();
            }

            // Apply theme as early as possible before any window is created
            Utilities.ThemeManager.ApplyTheme();

            // Start watching for Windows theme changes during installation
            Utilities.ThemeManager.StartWatching();

            // Stop watching when the bootstrapper dispatcher shuts down
            BootstrapperDispatcher.ShutdownStarted += (s, e) =>
            {
                // StopWatching is reached from both the dispatcher shutdown and the process exit,
                // so it may run more than once.
                Utilities.ThemeManager.StopWatching();
            };

            // Also stop watching when the process exits
            System.AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                Utilities.ThemeManager.StopWatching();
            };

            LogMessage("Applied UI theme (dark mode: " + Utilities.ThemeManager.IsDarkMode() + ")", GetMethodName());

            // handle help */
            if (Model.Command.Action == LaunchAction.Help)
            {
                UsageWindow uw = new UsageWindow();

                // Blocks until the usage window is closed.
                uw.ShowDialog();

                BootstrapperDispatcher.InvokeShutdown();
                LogMessage("Help text displayed, exiting...", GetMethodName());
                this.Engine.Quit(0);
                return;
            } // done handling help

            // In extraction mode the process quits before the mutex and the compatibility checks
            // below.
            if (InstallViewModel.Extracting)
            {
                LogMessage("Install mode 'extracting', exiting...", GetMethodName());
                this.Engine.Quit(0);
                return;
            }

            /**
             * we don't like multiple instances since there are race
             * conditions we introduce vendor generic mutex since view will
             * eventually happen to be used for another product
             *
             */
            ViewClientBA.Mutex = new Mutex(true, "6EF357B7-D644-4288-9951-67C7B5D4EE98", out mutexCreated);
            string errorText = null;
			
			// The junction scan runs on every launch, but its result is only used when every
			// earlier check passes.
			var conflictLinkPaths = Compatibility.FindInvolvedJunctionLinkDirectory();

            // Only the first failing check sets errorText, so the order of this chain is the
            // priority of the messages. A second instance is still allowed to uninstall. The mutex
            // is kept in a static property, so the process holds it until it exits.
            if (!mutexCreated && Model.Command.Action != LaunchAction.Uninstall)
            {
                errorText = EvteTo.ViewClient.Properties.Resources.MultipleInstancesRunning;
            }
            else if (!Compatibility.IsSupportedOS())
            {
                errorText = EvteTo.ViewClient.Properties.Resources.UnsupportedOSMessage;
            }
            else if (!Compatibility.IsSupportedArch)
            {
                errorText = EvteTo.ViewClient.Properties.Resources.UnsupportedArchMessage;
            }
            else if (InstallViewModel.downgrade)
            {
                errorText = EvteTo.ViewClient.Properties.Resources.DowngradeMessage;
            }
            else if (InstallViewModel.State == InstallViewModel.InstallState.Failed)
            {
                // Invalid change from a decorator or extension
                if (Model.Command.Action == LaunchAction.Uninstall ||
                    Model.Command.Action == LaunchAction.Repair ||
                    Model.Command.Action == LaunchAction.Modify)
                {
                    // A failed state during uninstall, repair or modify is reported as an invalid
                    // change. Any other action gets the generic error.
                    errorText = EvteTo.ViewClient.Properties.Resources.InvalidChange;
                }
                else
                {
                    errorText = EvteTo.ViewClient.Properties.Resources.UnknownError;
                }
            }
            else
            {
                Command Modelcommand;

                // Each add-on check only blocks the Install action, and the goto skips the
                // remaining checks, so the first match wins. Repair and modify pass through.
                if (InstallViewModel.URLRedirectionEnabled
                    && InstallViewModel.URLRedirectionAlreadyInstalledByViewAgent)
                {
                    Modelcommand = Model.Command;
                    if (LaunchAction.Install == Modelcommand.Action)
                    {
                        errorText = EvteTo.ViewClient.Properties.Resources.URLRedirectionAlreadyInstalledByViewAgent;
                        goto cannot_install;
                    }
                }

                if (InstallViewModel.URLRedirectionEnabled
                    && Compatibility.Is_View_Agent_71_Installed())
                {
                    Modelcommand = Model.Command;
                    if (LaunchAction.Install == Modelcommand.Action)
                    {
                        errorText = EvteTo.ViewClient.Properties.Resources.URLRedirectionIsNotCompatibleWithViewAgent71;
                        goto cannot_install;
                    }
                }

                if (InstallViewModel.URLRedirectionEnabled &&
                    InstallViewModel.SecureBootEnabled &&
                    Compatibility.IncompatibleWithOldClient(InstallViewModel.PreviousClientVersion))
                {
                    Modelcommand = Model.Command;
                    if (LaunchAction.Install == Modelcommand.Action)
                    {
                        errorText = EvteTo.ViewClient.Properties.Resources.URLRedirectionIsNotCompatibleWithOldClient;
                        goto cannot_install;
                    }
                }

                if (InstallViewModel.UNCRedirectionEnabled
                    && InstallViewModel.UNCRedirectionAlreadyInstalledByViewAgent)
                {
                    Modelcommand = Model.Command;
                    if (LaunchAction.Install == Modelcommand.Action) {
                        errorText = EvteTo.ViewClient.Properties.Resources.UNCRedirectionAlreadyInstalledByViewAgent;
                        goto cannot_install;
                    }
                }

                if (InstallViewModel.UNCRedirectionEnabled
                    && Compatibility.Is_View_Agent_71_Installed())
                {
                    Modelcommand = Model.Command;
                    if (LaunchAction.Install == Modelcommand.Action)
                    {
                        errorText = EvteTo.ViewClient.Properties.Resources.UNCRedirectionIsNotCompatibleWithViewAgent71;
                        goto cannot_install;
                    }
                }

                if (InstallViewModel.UNCRedirectionEnabled &&
                    InstallViewModel.SecureBootEnabled &&
                    Compatibility.IncompatibleWithOldClient(InstallViewModel.PreviousClientVersion))
                {
                    Modelcommand = Model.Command;
                    if (LaunchAction.Install == Modelcommand.Action)
                    {
                        errorText = EvteTo.ViewClient.Properties.Resources.UNCRedirectionIsNotCompatibleWithOldClient;
                        goto cannot_install;
                    }
                }

                // With the paths C:\a and C:\b, the inserted text is a newline, "• C:\a", a
                // newline, "• C:\b" and a trailing newline.
                if (conflictLinkPaths?.Count > 0)
                {
                    string lineHeader = $"{Environment.NewLine}• ";
                    errorText = String.Format(Properties.Resources.JunctionDirLinkError, $"{lineHeader}{String.Join(lineHeader, conflictLinkPaths)}{Environment.NewLine}");
                    LogMessage($"Installation blocked due to security vulnerability. Junction directory found: \"{String.Join("; ", conflictLinkPaths)}\"", GetMethodName());
                }
            }

// Reached either by falling through the checks or by a goto. A null errorText means every check
// passed.
cannot_install:
            if (Model.Command.Display == Display.Passive ||
                Model.Command.Display == Display.Full) {

                LogMessage("Creating the UI", GetMethodName());

                MainWindow mainWindow = new MainWindow();

                Model.SetWindowHandle(mainWindow);

                mainWindow.Show();

                // Log the transparency notice if needed for the Zoom plugin addon. 
                this.LogZoomTransparencyNotice();

                // When there is an error only the error dialog is shown, and the running-client
                // check is skipped.
                if (!string.IsNullOrEmpty(errorText))
                {
                    ErrorWindow ew = new ErrorWindow(errorText);
                    ew.ShowDialog();
                }
                else
                {
                    // Retry checks the process list again. Cancel turns into a failure. Ignore
                    // goes on while the client is still running.
                    while (true)
                    {
                        if (Process.GetProcessesByName(ClientProcessName).Length > 0)
                        {
                            RetryWindow rw = new RetryWindow(Properties.Resources.ClientProcessRunning);
                            rw.ShowDialog();
                            if (System.Windows.Forms.DialogResult.Cancel == rw.result)
                            {
                                errorText = Properties.Resources.ClientProcessRunning;
                                break;
                            }
                            else if (System.Windows.Forms.DialogResult.Ignore == rw.result)
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            if (!String.IsNullOrEmpty(errorText))
            {
                // Every error path exits with 1603, the Windows Installer fatal-error code, in all
                // display modes.
                LogMessage("ERROR: " + errorText, GetMethodName());
                BootstrapperDispatcher.InvokeShutdown();
                this.Engine.Quit(1603);
                return;
            } // done handling any error

            // Passive and silent runs plan right away. In Full mode planning is left to the main
            // window.
            if (Display.Full != Model.Command.Display)
            {
                LaunchAction action = Model.Bootstrapper.Command.Action;
                LogMessage("Invoking plan in non-interactive mode for " + action.ToString(), GetMethodName());
                Model.PlanAction(action);
                // DON'T create any window, simply invoke the engine's run message loop */
            }
            // Blocks until BootstrapperDispatcher is shut down, so the log copy and Quit only run
            // after that.
            Dispatcher.Run();
            LogMessage("Install finished.", GetMethodName());
            this.CopyInstallerLogs();
            // FinalResult becomes the process exit code.
            this.Engine.Quit(Model.FinalResult);
        }

        // Helper method to copy the additional client installer logs
        private void CopyInstallerLogs()
        {
            string destDirectory = @"C:\ProgramData\Renvivan\Horizon\logs";

            LogMessage("Copying client installation log files to " + destDirectory, GetMethodName());

            // Create the dest directory if it doesn't exist yet
            if (!Directory.Exists(destDirectory))
            {
                try {
                    // If the folder cannot be created, no log is copied. The failure is only
                    // logged.
                    Directory.CreateDirectory(destDirectory);
                } catch (Exception ex) {
                    LogMessage("ERROR: " + ex.Message, GetMethodName());
                    return;
                }
            }

            // Copy the WiX bundle log files
            List<string> wixLogFiles = new List<string>();
            wixLogFiles.Add("WixBundleLog");
            // Each package has its own log and rollback log variable, named WixBundleLog_<Id> and
            // WixBundleRollbackLog_<Id>.
            foreach (var package in Model.baData.Data.Packages)
            {
                wixLogFiles.Add("WixBundleLog_" + package.Id);
                wixLogFiles.Add("WixBundleRollbackLog_" + package.Id);
            }
            foreach (var item in wixLogFiles)
            {
                // A log variable may be absent, for example a rollback log when no rollback
                // happened. Absent ones are skipped.
                if (this.Engine.StringVariables.Contains(item))
                {
                    var sourceFile = this.Engine.StringVariables[item];
                    if (File.Exists(sourceFile))
                    {
                        FileInfo sourceFileInfo = new FileInfo(sourceFile);
                        CopyFileIfExists(sourceFile, Path.Combine(destDirectory, sourceFileInfo.Name));
                    }
                }
            }

            // Copy the setup Admin and user tool logs
            var adminToolLogFile = Path.Combine(Path.GetTempPath(), "vminst.log");

            // Write a copy to the ProgramData\Renvivan\Horizon\logs directory, and move the original to %TEMP%
            string adminToolLogFileCopyName = "vminst_" + DateTime.Now.ToString("yyyyMMddhhmmss") + ".log";
            // The copy must come before the move, because after the move the source file no longer
            // exists. Both targets share one timestamped name, such as vminst_20240102030405.log.
            CopyFileIfExists(adminToolLogFile, Path.Combine(destDirectory, adminToolLogFileCopyName));
            CopyFileIfExists(adminToolLogFile, Path.Combine(Path.GetTempPath(), adminToolLogFileCopyName), isMove: true);

            // Copy the user tool log(s)
            foreach (var file in Directory.GetFiles(Path.GetTempPath(), "Renvivan*Experience*Management*.log"))
            {
                FileInfo sourceFileInfo = new FileInfo(file);
                string dest = Path.Combine(destDirectory, sourceFileInfo.Name);
                CopyFileIfExists(file, dest);
            }

            // Copy the VC redist installer log(s)
            foreach (var file in Directory.GetFiles(Path.GetTempPath(), "dd_vcredist*.log"))
            {
                FileInfo sourceFileInfo = new FileInfo(file);
                string dest = Path.Combine(destDirectory, sourceFileInfo.Name);
                CopyFileIfExists(file, dest);
            }
        }

        // Helper method to copy or move a file if it exists
        private void CopyFileIfExists(string sourceFile, string destFile, bool isMove = false)
        { 
            // Never overwrites an existing destination. Copy or move errors are logged and
            // swallowed, so a failed copy does not stop the rest.
            if (File.Exists(sourceFile) && !File.Exists(destFile)) {
                try {
                    if (!isMove) {
                        File.Copy(sourceFile, destFile);
                    } else {
                        File.Move(sourceFile, destFile);
                    }
                } catch (Exception ex) {
                    LogMessage("ERROR: " + ex.Message, GetMethodName());
                }
            }
        }
    }

    /// <summary>
    /// Converter used to map object property values to a visibility value
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class InvertBooleanToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, including null, counts as false and gives Visible.
            bool bValue = false;
            if (value is bool)
            {
                bValue = (bool)value;
            }
            else if (value is bool?)
            {
                bool? tmp = (bool?)value;
                bValue = tmp.GetValueOrDefault();
            }

            if (null != parameter)
            {
                // The parameter must be a string "True" or "False". Any other string makes
                // bool.Parse throw, and a non-string fails the cast.
                if (bool.Parse((string)parameter))
                {
                    bValue = !bValue;
                }
            }

            // True maps to Collapsed, the reverse of the standard boolean-to-visibility mapping.
            if (bValue)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden and Collapsed both read back as false.
            bool bValue = (value is Visibility && (Visibility)value == Visibility.Visible);
            if (null != parameter)
            {
                // Unlike Convert, this expects the parameter to be a boxed bool rather than a
                // string.
                if ((bool)parameter)
                {
                    bValue = !bValue;
                }
            }
            return bValue;
        }
    }

    public class BooleanValueInverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return ! (bool) value;
            }

            // Values that are not bool pass through unchanged in both directions.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return ! (bool)value;
            }

            return value;
        }
    }

    /// <summary>
    /// Splits text on the {TEXT_SPLITTER} marker and returns the segment whose index is the
    /// parameter. For example, "Hello{TEXT_SPLITTER}World" with parameter "1" gives "World", and
    /// with "2" it gives the whole string.
    /// </summary>
    public class TextSegmentationConverter : IValueConverter
    {
        private readonly string TextSplitter = "{TEXT_SPLITTER}";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (! (value is string))
            {
                return value;
            }
            else
            {
                string stringValue = value as string;

                if (string.IsNullOrWhiteSpace(stringValue) || !stringValue.Contains(TextSplitter))
                {
                    return value;
                }

                string[] splittedStringValue = stringValue.Split(new string[] { TextSplitter }, StringSplitOptions.None);
                uint textIndex;

                // A missing or non-numeric parameter returns the whole text, marker included.
                if (null != parameter && uint.TryParse(parameter.ToString(), out textIndex))
                {
                    if (textIndex >= splittedStringValue.Length)
                    {
                        return value;
                    }

                    return splittedStringValue[textIndex];
                }

                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a value coming back from the target is ignored.
            return Binding.DoNothing;
        }
    }
} // end namespace ViewClientBA
