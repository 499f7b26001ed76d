/*
 * Handles the client's macOS application callbacks: dock reopen, opening a file, GetURL Apple
 * events, and launch and termination. Most handlers resolve services from the Prism container when
 * called and pass text to IParametricLauncher as a one-element argument array. Before launch
 * finishes, it installs the sendEvent: hook from CustomSendEvent and registers for GetURL Apple
 * events. On termination it detaches the window manager from that hook. A URL whose server differs
 * from the current one opens in a separate app instance instead of the running one.
 */
using CoreFoundation;

using Foundation;

using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Extensions;
using Horizon.Client.UI;

using Microsoft.Extensions.Logging;

using Prism.Events;
using Prism.Ioc;

using AppKit;

using ObjCRuntime;

namespace Horizon.Client.Platforms.Macos;

  public class AppDelegate : NSApplicationDelegate
    {
        private ILogger? logger;

        /// <summary>
        /// Resolved lazily on first use, so the container must be set up before any handler logs.
        /// </summary>
        private ILogger Logger => this.logger ??= ContainerLocator.Current.Resolve<ILoggerFactory>().CreateLogger<AppDelegate>();

        /// <summary>
        /// Returning null adds no custom items to the dock menu.
        /// </summary>
        public override NSMenu? ApplicationDockMenu(NSApplication sender)
        {
            return null;
        }

        public override bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows)
        {
            // Acts only when no window is visible: it clears the background flag, then publishes
            // ClientShowEvent. A failure in either step is logged and the reopen still goes ahead.
            if (!hasVisibleWindows)
            {
                this.Logger.LogInformation("Dock icon clicked with no visible windows. Showing client.");
                try
                {
                    ContainerLocator.Current.Resolve<IServerService>().IsBackground = false;
                    ContainerLocator.Current.Resolve<IEventAggregator>().GetEvent<ClientShowEvent>().Publish();
                }
                catch (Exception ex)
                {
                    this.Logger.LogWarning(ex, "Failed to show client on dock icon click.");
                }
            }

            // Returning true lets AppKit carry on with its default reopen handling.
            return true;
        }

        public override bool OpenFile(NSApplication sender, string filename)
        {
            // The file's text, decoded as UTF-8, is what goes to the launcher, not the file path.
            var fileContent = NSString.FromData(NSFileManager.DefaultManager.Contents(filename), NSStringEncoding.UTF8);
            // Returning false tells AppKit the file was not opened.
            if (fileContent == null)
            {
                return false;
            }

            ContainerLocator.Current.Resolve<IParametricLauncher>().Launch([fileContent.ToString()], false);
            return true;
        }

        public override void WillFinishLaunching(NSNotification notification)
        {
            // The sendEvent: hook is installed here, before the run loop dispatches events, along
            // with the window manager it uses for events that carry no window.
            CustomSendEvent.Initialize();
            CustomSendEvent.SetWindowManager(ContainerLocator.Current.Resolve<IWindowManager>());

            // The selector string must match the Export name on HandleGetURLEvent, or URL events
            // reach no handler.
            NSAppleEventManager.SharedAppleEventManager.SetEventHandler(
                this,
                new Selector("handleGetURLEvent:withReplyEvent:"),
                AEEventClass.Internet,
                AEEventID.GetUrl);

        }

        public override void WillTerminate(NSNotification notification)
        {
            // With the manager cleared, events without their own window pass straight to AppKit
            // during shutdown.
            CustomSendEvent.SetWindowManager(null);
        }

        /// <summary>
        /// Exported so Objective-C code can send launchViewURI: to the delegate; the URI is handled
        /// by the running instance.
        /// </summary>
        [Export("launchViewURI:")]
        public void launchViewURI(string viewURI)
        {
            ContainerLocator.Current.Resolve<IParametricLauncher>().Launch([viewURI], false);
        }

        [Export("handleGetURLEvent:withReplyEvent:")]
        private void HandleGetURLEvent(NSAppleEventDescriptor descriptor, NSAppleEventDescriptor replyEvent)
        {
            string keyDirectObjectString = "----";
            // Packs the four characters into a 32-bit four-character code, first character in the
            // high byte, as Apple event keywords are built. This keyword selects the event's
            // direct parameter, which holds the URL.
            uint keyDirectObject = (uint)keyDirectObjectString[0] << 24 | 
                                   (uint)keyDirectObjectString[1] << 16 | 
                                   (uint)keyDirectObjectString[2] << 8 | 
                                   (uint)keyDirectObjectString[3];

            var directObject = descriptor.ParamDescriptorForKeyword(keyDirectObject);
            string? urlString = directObject?.StringValue;
            
            // An event with no direct parameter or an empty string is ignored.
            if (string.IsNullOrEmpty(urlString))
            {
                return;
            }

            // For example, while connected to one server, a link for another server starts a fresh
            // instance, and a link for the same server goes to the launcher here.
            if (this.ShouldLaunchNewInstance(urlString))
            {
                LaunchNewInstance(urlString);
            }
            else
            {
                ContainerLocator.Current.Resolve<IParametricLauncher>().Launch([urlString], false);
            }
        }

        private bool ShouldLaunchNewInstance(string urlString)
        {
            try
            {
                var currentServerUri = ContainerLocator.Current.Resolve<IServerService>().Current?.Uri;

                return urlString.TargetsDifferentServer(currentServerUri);
            }
            catch (Exception ex)
            {
                this.Logger.LogWarning(ex, "Failed to determine whether to launch new instance for URI '{Uri}'.", urlString);
                // Any failure falls back to handling the URL in the current instance.
                return false;
            }
        }

        private void LaunchNewInstance(string urlString)
        {
            this.Logger.LogInformation("Launching new client instance for URI targeting a different server.");

            var config = NSWorkspaceOpenConfiguration.Create();
            // Forces a second process of the same bundle even though one is running. The URL
            // reaches it as a launch argument, and the new instance is brought to the front.
            config.CreatesNewApplicationInstance = true;
            config.Arguments = [urlString];
            config.Activates = true;

            NSWorkspace.SharedWorkspace.OpenApplication(
                NSBundle.MainBundle.BundleUrl,
                config,
                (app, error) =>
                {
                    // The completion runs asynchronously after the launch attempt. When app is
                    // null the launch failed, so only the error is logged.
                    if (app != null)
                    {
                        this.Logger.LogInformation("New client instance launched with PID {Pid}.", app.ProcessIdentifier);
                    }
                    else
                    {
                        this.Logger.LogError("Failed to launch new client instance: {Error}.", error?.LocalizedDescription);
                    }
                });
        }
    }
