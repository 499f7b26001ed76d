/*
 * Wraps a native Horizon server handle, created from a URI, as a managed object with properties,
 * commands and events. The constructor registers one native event callback. It switches on the
 * event kind, turns the raw args pointer into managed values, and raises the matching C# event
 * through Dispatcher.UI.InvokeAsync, so handlers run later on that dispatcher rather than inside
 * the native callback. The Loaded event also rebuilds a cached entitlement list under a lock, and
 * the Entitlements property hands out copies of it. Most commands forward to HzServer functions
 * through Dispatcher.Invoke, while many getters and some commands call HzServer directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using Horizon.Client.SDK.Extensions;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// HorizonObject supplies the Handle property. Every HzServer call in this class other than
    /// Create passes that native server handle as its first argument.
    /// </summary>
    public class HorizonServer : HorizonObject, IHorizonServer
    {
        /// <summary>
        /// Wrapper around the native event delegate. It is assigned once in the constructor,
        /// disposed in DisposeManaged, and has its finalizer suppressed in DisposeNative.
        /// </summary>
        private HorizonEventCallback eventCallback;
        /// <summary>
        /// Cached entitlements for this server. Each native Loaded event replaces the whole list,
        /// and it stays empty until the first one arrives.
        /// </summary>
        private readonly List<IHorizonEntitlement> entitlements = new List<IHorizonEntitlement>();
        /// <summary>
        /// Guards every read and write of entitlements. The Loaded case writes the list from inside
        /// the native callback, while Entitlements can be read from other threads.
        /// </summary>
        private readonly object entitlementsLock = new object();

        /// <summary>
        /// The native server is created from the URI's string form before the constructor body
        /// runs, so a null uri fails at uri.ToString() and no handle is made. The body wraps a
        /// single lambda that handles all native events. The second lambda given to
        /// HorizonEventCallback calls HzServer.AddEventHandler on this server's handle with
        /// IntPtr.Zero as the user data.
        /// </summary>
        public HorizonServer(Uri uri) : base(HzServer.Create(uri.ToString()), true)
        {
            //
            // Don't let HorizonEventCallback be garbage collected until me (HorizonServer) is collected
            //
            eventCallback = new HorizonEventCallback(
                (hzEvent, args, userData) => {
                    // Declared inside the callback, so each native event gets a fresh variable.
                    // The closures queued below capture that instance, and assigning it again
                    // later in the same event would change what an already queued handler
                    // receives.
                    HorizonError horizonError = null;
                    // Each case that uses args reads it before calling InvokeAsync, and strings
                    // and structs are copied out with Marshal. The queued closures use the
                    // null-conditional Invoke, which is evaluated when the dispatcher runs them. A
                    // handler added after the event was queued but before it runs still receives
                    // it, and an event with no subscribers is dropped.
                    switch (hzEvent)
                    {
                        case HorizonEvent.Connecting:
                            // InvokeAsync only queues the work, so Connecting handlers run after
                            // the native callback has returned.
                            Dispatcher.UI.InvokeAsync(() => Connecting?.Invoke());
                            break;
                        case HorizonEvent.ConnectionFailed:
                            // Marshal.PtrToStringUTF8 returns null for a zero pointer, so the
                            // error's Message can be null here and in the other cases that use it.
                            horizonError = new HorizonError { Message = Marshal.PtrToStringUTF8(args) };
                            Dispatcher.UI.InvokeAsync(() => ConnectionFailed?.Invoke(horizonError));
                            break;
                        case HorizonEvent.LaunchFailed:
                            // This message is decoded with HorizonString.UTF8 rather than
                            // Marshal.PtrToStringUTF8. The broker, network validation and error
                            // code monitor cases further down use the same helper.
                            horizonError = new HorizonError { Message = HorizonString.UTF8(args) };
                            Dispatcher.UI.InvokeAsync(() => LaunchFailed?.Invoke(horizonError));
                            break;
                        case HorizonEvent.Connected:
                            Dispatcher.UI.InvokeAsync(() => Connected?.Invoke());
                            break;
                        case HorizonEvent.Handoff:
                            Dispatcher.UI.InvokeAsync(() => Handoff?.Invoke());
                            break;
                        case HorizonEvent.AuthenticationRequired:
                            // The authentication object is built before queueing, so it reads args
                            // when the event arrives, not when the UI thread runs it.
                            HorizonAuthentication authentication = new HorizonAuthentication(args);
                            Dispatcher.UI.InvokeAsync(() => AuthenticationRequired?.Invoke(authentication));
                            break;
                        case HorizonEvent.AuthenticationFailed:
                            horizonError = new HorizonError { Message = Marshal.PtrToStringUTF8(args) };
                            Dispatcher.UI.InvokeAsync(() => AuthenticationFailed?.Invoke(horizonError));
                            break;
                        case HorizonEvent.Authenticating:
                            Dispatcher.UI.InvokeAsync(() => Authenticating?.Invoke());
                            break;
                        // IdleTimeout and IdleTimeoutWarning carry no payload, so args is not read
                        // for either.
                        case HorizonEvent.IdleTimeout:
                            Dispatcher.UI.InvokeAsync(() => IdleTimeout?.Invoke());
                            break;
                        case HorizonEvent.IdleTimeoutWarning:
                            Dispatcher.UI.InvokeAsync(() => IdleTimeoutWarning?.Invoke());
                            break;
                        case HorizonEvent.LoggedIn:
                            Dispatcher.UI.InvokeAsync(() => LoggedIn?.Invoke());
                            break;
                        // FileInstallInfoAllReady and FileInstallAllDone carry no payload. The
                        // per-file result arrives through FileInstallDone below.
                        case HorizonEvent.FileInstallInfoAllReady:
                            Dispatcher.UI.InvokeAsync(() => FileInstallInfoAllReady?.Invoke());
                            break;
                        case HorizonEvent.FileInstallAllDone:
                            Dispatcher.UI.InvokeAsync(() => FileInstallAllDone?.Invoke());
                            break;
                        case HorizonEvent.FileInstallDone:
                            // The plugin info is created before queueing, so args is read while
                            // the callback is still running.
                            IHorizonPluginInfo pluginInfo = HorizonFactory.CreatePluginInfo(args);
                            Dispatcher.UI.InvokeAsync(() => FileInstallDone?.Invoke(pluginInfo));
                            break;
                        case HorizonEvent.Loaded:
                            // Builds the new entitlement list before taking the lock. The native
                            // list from HzServer.CreateEntitlements is wrapped in a HorizonList
                            // together with HzEntitlement.FreeList. The using block disposes that
                            // wrapper once each element handle has been turned into an
                            // entitlement.
                            IntPtr list = HzServer.CreateEntitlements(Handle);
                            List<IHorizonEntitlement> tmpEntitlements = new List<IHorizonEntitlement>();
                            using (var readonlyList = new HorizonList(list, HzEntitlement.FreeList))
                            {
                                foreach (var handle in readonlyList)
                                {
                                    // Passes false as the factory's second argument, as the
                                    // Launching case does, whereas LookupEntitlement passes true
                                    // for the handles it receives.
                                    tmpEntitlements.Add(HorizonFactory.CreateEntitlement(handle, false));
                                }
                            }
                            // Only the swap is locked, so a reader of Entitlements waits for a
                            // Clear and AddRange rather than for the native calls above. Because
                            // readers copy under the same lock, each copy holds either the whole
                            // old list or the whole new one.
                            lock (entitlementsLock)
                            {
                                entitlements.Clear();
                                entitlements.AddRange(tmpEntitlements);
                            }
                            // Loaded is raised with a null error, and only after the cache has
                            // been replaced. A handler that reads Entitlements sees the list from
                            // this event or from a later one.
                            Dispatcher.UI.InvokeAsync(() => Loaded?.Invoke(null));
                            break;
                        case HorizonEvent.AllIconsReady:
                            Dispatcher.UI.InvokeAsync(() => AllIconsReady?.Invoke());
                            break;
                        case HorizonEvent.LoggingOut:
                            Dispatcher.UI.InvokeAsync(() => LoggingOut?.Invoke());
                            break;
                        case HorizonEvent.LogoutRequired:
                            // The URL is copied out as a string before queueing. A zero pointer
                            // gives LogoutRequired handlers a null URL.
                            string logoutUrl = Marshal.PtrToStringUTF8(args);
                            Dispatcher.UI.InvokeAsync(() => LogoutRequired?.Invoke(logoutUrl));
                            break;
                        case HorizonEvent.LoggedOut:
                            Dispatcher.UI.InvokeAsync(() => LoggedOut?.Invoke());
                            break;
                        case HorizonEvent.Launching:
                            // The entitlement is built from args with the same factory and flag
                            // that the Loaded case uses for each list element.
                            IHorizonEntitlement entitlement =
                                HorizonFactory.CreateEntitlement(args, false);
                            Dispatcher.UI.InvokeAsync(() => Launching?.Invoke(entitlement));
                            break;
                        case HorizonEvent.SessionReadyToConnect:
                            // The session id is traced while the native callback is still running,
                            // so the log line appears before any SessionReadyToConnect handler has
                            // run.
                            HorizonSession session = new HorizonSession(args);
                            HorizonLog.Trace("Got SessionReadyToConnect event: {0}.", session.Id);
                            Dispatcher.UI.InvokeAsync(() => SessionReadyToConnect?.Invoke(session));
                            break;
                        case HorizonEvent.SessionConnected:
                            HorizonLog.Trace("Got SessionConnected event.");
                            Dispatcher.UI.InvokeAsync(() => SessionConnected?.Invoke());
                            break;
                        case HorizonEvent.SessionEnded:
                            // SessionEnded builds a new HorizonSession from its own args. It is a
                            // different object from any session given to SessionReadyToConnect
                            // handlers earlier.
                            HorizonSession session2 = new HorizonSession(args);
                            Dispatcher.UI.InvokeAsync(() => SessionEnded?.Invoke(session2));
                            break;
                        case HorizonEvent.PrelaunchFailed:
                            // Like the other error cases, the message is read as UTF-8 before
                            // queueing.
                            horizonError = new HorizonError { Message = Marshal.PtrToStringUTF8(args) };
                            Dispatcher.UI.InvokeAsync(() => PrelaunchFailed?.Invoke(horizonError));
                            break;
                        case HorizonEvent.GetAuthStatusDone:
                            Dispatcher.UI.InvokeAsync(() => AuthStatusUpdated?.Invoke());
                            break;
                        case HorizonEvent.CertificateError:
                            // Wrapped in HorizonCertificateError, which the CertificateError event
                            // declares through its IHorizonCertificateError interface.
                            HorizonCertificateError error = new HorizonCertificateError(args);
                            Dispatcher.UI.InvokeAsync(() => CertificateError?.Invoke(error));
                            break;
                        // Locked, Unlocked and SmartCardRemoved are forwarded without reading
                        // args.
                        case HorizonEvent.Locked:
                            Dispatcher.UI.InvokeAsync(() => Locked?.Invoke());
                            break;
                        case HorizonEvent.Unlocked:
                            Dispatcher.UI.InvokeAsync(() => Unlocked?.Invoke());
                            break;
                        case HorizonEvent.SmartCardRemoved:
                            Dispatcher.UI.InvokeAsync(() => SmartCardRemoved?.Invoke());
                            break;
                        case HorizonEvent.Launch_Retry:
                            // Marshal.PtrToStructure copies the native HzLaunchRetryInfo into a
                            // managed value before HorizonLaunchRetryInfo wraps it and the wrapper
                            // is queued.
                            HorizonLaunchRetryInfo retryInfo = new HorizonLaunchRetryInfo(
                                Marshal.PtrToStructure<HzLaunchRetryInfo>(args));
                            Dispatcher.UI.InvokeAsync(() => LaunchRetry?.Invoke(retryInfo));
                            break;
                        case HorizonEvent.Error_Warning:
                            // The warning and the five tunnel cases that follow each build a
                            // HorizonError from a UTF-8 string in the same way. They differ only
                            // in the event they raise.
                            HorizonError warningError = new HorizonError
                            {
                                Message = Marshal.PtrToStringUTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => ErrorWarning?.Invoke(warningError));
                            break;
                        case HorizonEvent.Tunnel_General_Error:
                            HorizonError tunnelError = new HorizonError
                            {
                                Message = Marshal.PtrToStringUTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => TunnelGeneralError?.Invoke(tunnelError));
                            break;
                        case HorizonEvent.Tunnel_Reconnect_Disallowed:
                            HorizonError tunnelReconnectDisallowError = new HorizonError
                            {
                                Message = Marshal.PtrToStringUTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => TunnelReconnectDisallowed?.Invoke(tunnelReconnectDisallowError));
                            break;
                        case HorizonEvent.Tunnel_Socket_Error:
                            HorizonError socketError = new HorizonError
                            {
                                Message = Marshal.PtrToStringUTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => TunnelSocketError?.Invoke(socketError));
                            break;
                        case HorizonEvent.Tunnel_Network_Interrupted:
                            HorizonError interruptError = new HorizonError
                            {
                                Message = Marshal.PtrToStringUTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => TunnelNetworkInterrupted?.Invoke(interruptError));
                            break;
                        case HorizonEvent.Tunnel_Disconnected:
                            HorizonError disconnectError = new HorizonError
                            {
                                Message = Marshal.PtrToStringUTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => TunnelDisconnected?.Invoke(disconnectError));
                            break;
                        case HorizonEvent.BrokerSessionTimeoutWarning:
                            // The timeout warning is built by passing args to
                            // HorizonTimeoutWarning. The timeout itself, in the next case, arrives
                            // as a plain message instead.
                            HorizonTimeoutWarning horizonTimeoutWarning = new HorizonTimeoutWarning(args);
                            Dispatcher.UI.InvokeAsync(() => BrokerSessionTimeoutWarning?.Invoke(horizonTimeoutWarning));
                            break;
                        // The timeout message is decoded with HorizonString.UTF8 and delivered to
                        // BrokerSessionTimeout as a HorizonError.
                        case HorizonEvent.BrokerSessionTimeout:
                            HorizonError brokerSessionTimeoutError = new HorizonError
                            {
                                Message = HorizonString.UTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => BrokerSessionTimeout?.Invoke(brokerSessionTimeoutError));
                            break;
                        // This case, BrokerError_NotInCompliance and BrokerError_NotEntitled all
                        // turn args into a HorizonError message the same way. The configuration,
                        // not-authenticated and unsupported-version broker errors are in the
                        // ignored group instead.
                        case HorizonEvent.BrokerError_KillSession:
                            HorizonError brokerErrorKillSession = new HorizonError
                            {
                                Message = HorizonString.UTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => BrokerErrorKillSession?.Invoke(brokerErrorKillSession));
                            break;
                        case HorizonEvent.BrokerError_NotInCompliance:
                            HorizonError brokerErrorNotInCompliance = new HorizonError
                            {
                                Message = HorizonString.UTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => BrokerErrorNotInCompliance?.Invoke(brokerErrorNotInCompliance));
                            break;
                        case HorizonEvent.SessionTrueSSOUnlock:
                            // Both TrueSSO cases hand args to their wrapper type's constructor
                            // before queueing, as the authentication case does.
                            var horizonSessionTrueSSOUnlock = new HorizonSessionTrueSSOUnlock(args);
                            Dispatcher.UI.InvokeAsync(() => SessionTrueSSOUnlock?.Invoke(horizonSessionTrueSSOUnlock));
                            break;
                        case HorizonEvent.TrueSSOUnlockSamlAuthn:
                            var horizonTrueSSOUnlockSamlAuthn = new HorizonTrueSSOUnlockSamlAuthn(args);
                            Dispatcher.UI.InvokeAsync(() => TrueSSOUnlockSamlAuthn?.Invoke(horizonTrueSSOUnlockSamlAuthn));
                            break;
                        // A failed network validation reaches its handlers as a HorizonError whose
                        // message is decoded with HorizonString.UTF8.
                        case HorizonEvent.NetworkValidationFailed:
                            HorizonError networkValidationFailedError = new HorizonError
                            {
                                Message = HorizonString.UTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => NetworkValidationFailed?.Invoke(networkValidationFailedError));
                            break;
                        case HorizonEvent.BrokerError_NotEntitled:
                            HorizonError brokerErrorNotEntitled = new HorizonError
                            {
                                Message = HorizonString.UTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => BrokerErrorNotEntitled?.Invoke(brokerErrorNotEntitled));
                            break;
                        case HorizonEvent.Launch_SwitchProtocol:
                            // Same copy-then-wrap pattern as Launch_Retry, applied to the protocol
                            // switch details in HzSwitchProtocolInfo.
                            var switchInfo = new HorizonSwitchProtocolInfo(
                                Marshal.PtrToStructure<HzSwitchProtocolInfo>(args));
                            Dispatcher.UI.InvokeAsync(() => LaunchSwitchProtocol?.Invoke(switchInfo));
                            break;
                        case HorizonEvent.ResumingFromWakeUpPrepareLaunch:
                            // Only the launch item id, decoded as a UTF-8 string, is carried to
                            // ResumingFromWakeUpPrepareLaunch handlers.
                            var launchItemId = Marshal.PtrToStringUTF8(args);
                            Dispatcher.UI.InvokeAsync(() => ResumingFromWakeUpPrepareLaunch?.Invoke(launchItemId));
                            break;
                        case HorizonEvent.ResumingFromWakeUpProgress:
                            // The progress text is copied as a string, so handlers receive plain
                            // text rather than a pointer.
                            var msg = Marshal.PtrToStringUTF8(args);
                            Dispatcher.UI.InvokeAsync(() => ResumingFromWakeUpProgress?.Invoke(msg));
                            break;
                        case HorizonEvent.ResumingFromWakeUpWarning:
                            // Copies the native HzResumingFromWakeUpWarning with PtrToStructure,
                            // then wraps it before queueing.
                            var horizonResumingFromWakeUpWarning = new HorizonResumingFromWakeUpWarning(
                                Marshal.PtrToStructure<HzResumingFromWakeUpWarning>(args));
                            Dispatcher.UI.InvokeAsync(() => ResumingFromWakeUpWarning?.Invoke(
                                horizonResumingFromWakeUpWarning));
                            break;
                        // The SSO unlocked and hide info bar wake-up notices carry no payload.
                        case HorizonEvent.ResumingFromWakeUpSSOUnLocked:
                            Dispatcher.UI.InvokeAsync(() => ResumingFromWakeUpSSOUnLocked?.Invoke());
                            break;
                        case HorizonEvent.ResumingFromWakeUpHideInfoBar:
                            Dispatcher.UI.InvokeAsync(() => ResumingFromWakeUpHideInfoBar?.Invoke());
                            break;
                        // The error code monitor message is decoded with HorizonString.UTF8, like
                        // the broker errors above.
                        case HorizonEvent.Error_Code_Monitor:
                            HorizonError codeMonitorError = new HorizonError
                            {
                                Message = HorizonString.UTF8(args)
                            };
                            Dispatcher.UI.InvokeAsync(() => ErrorCodeMonitor?.Invoke(codeMonitorError));
                            break;
                        case HorizonEvent.PartnerApp_Launch:
                            // The partner app request is copied from args as an HzLaunchRequest
                            // and wrapped in HorizonLaunchRequest before queueing.
                            HorizonLaunchRequest horizonLaunchRequest =
                                new HorizonLaunchRequest(Marshal.PtrToStructure<HzLaunchRequest>(args));
                            Dispatcher.UI.InvokeAsync(() => PartnerAppLaunchRequest?.Invoke(horizonLaunchRequest));
                            break;
                        // Only the completion is read from these four; their handlers get empty maps.
                        case HorizonEvent.ShortcutsInstalled:
                            // A new HorizonShortcuts is created for each event, so separate events
                            // never share one instance.
                            Dispatcher.UI.InvokeAsync(() => ShortcutsInstalled?.Invoke(new HorizonShortcuts()));
                            break;
                        case HorizonEvent.ShortcutsUninstalled:
                            Dispatcher.UI.InvokeAsync(() => ShortcutsUninstalled?.Invoke());
                            break;
                        case HorizonEvent.AppAssociationRegistered:
                            Dispatcher.UI.InvokeAsync(() => AppAssociationRegistered?.Invoke(new HorizonAppExtensions()));
                            break;
                        case HorizonEvent.AppAssociationUnregistered:
                            Dispatcher.UI.InvokeAsync(() => AppAssociationUnregistered?.Invoke(new HorizonAppExtensions()));
                            break;

                        //
                        // Ignore other events
                        //
                        case HorizonEvent.IconReady:
                        case HorizonEvent.Unlocking:
                        case HorizonEvent.LaunchDone:
                        case HorizonEvent.SessionCreated:
                        case HorizonEvent.SessionConnecting:
                        case HorizonEvent.SessionLoading:
                        case HorizonEvent.SessionEmptied:
                        case HorizonEvent.SessionVisibilityChanged:
                        case HorizonEvent.SessionReconnecting:
                        case HorizonEvent.SessionReconnected:
                        case HorizonEvent.SessionDisconnected:
                        case HorizonEvent.FileCopyPasteProgress:
                        case HorizonEvent.FileCopyPasteError:
                        case HorizonEvent.FileDragDropProgress:
                        case HorizonEvent.FileDragDropError:
                        case HorizonEvent.FolderRedirectionReady:
                        case HorizonEvent.GeolocationRedirectionRequested:
                        case HorizonEvent.WebrtcSharingPermRequested:
                        case HorizonEvent.BrokerError_Configuration:
                        case HorizonEvent.BrokerError_NotAuthenticated:
                        case HorizonEvent.BrokerError_UnsupportedVersion:
                        case HorizonEvent.BrokerWarning_RestrictedClientVersion:
                        case HorizonEvent.Error_General:
                        case HorizonEvent.UsbConnected:
                        case HorizonEvent.UsbDisconnected:
                        case HorizonEvent.UsbError:
                        case HorizonEvent.Tunnel_Establish_Connection_Failed:
                        case HorizonEvent.ShowAppSignInWindow:
                        case HorizonEvent.PartnerApp_Shutdown_Client:
                        case HorizonEvent.GrabStateChanged:
                        case HorizonEvent.HookedHotKeyPressed:
                        case HorizonEvent.RelativeMouseStatusChanged:
                        case HorizonEvent.StorageDriveConnected:
                        case HorizonEvent.StorageDriveDisconnected:
                        case HorizonEvent.StorageDriveConnectError:
                        case HorizonEvent.StorageDriveDisconnectError:
                        case HorizonEvent.NetworkQualityUpdated:
                        case HorizonEvent.ScreenCaptureFunctionReady:
                        case HorizonEvent.LaunchFailed_WithErrorAndUpdateInfo:
                        case HorizonEvent.NetworkRecovered:
                        case HorizonEvent.NetworkLost:
                            break;
                        // Event values outside the listed ones end here and are dropped without
                        // logging, just like the ignored group above.
                        default:
                            break;
                    }
                },
                callback => HzServer.AddEventHandler(Handle, callback, IntPtr.Zero));
        }

        /// <summary>
        /// Returns a new List copied under the lock. Callers can enumerate or change it while a
        /// later Loaded event replaces the cache, and changes to the returned list never reach the
        /// cache.
        /// </summary>
        public IList<IHorizonEntitlement> Entitlements
        {
            get
            {
                lock (entitlementsLock)
                {
                    return entitlements.ToList();
                }
            }
        }

        /// <summary>
        /// Disposes the callback wrapper created in the constructor. The null-conditional skips the
        /// call if the field holds null.
        /// </summary>
        protected override void DisposeManaged()
        {
            eventCallback?.Dispose();
        }

        /// <summary>
        /// GC.SuppressFinalize removes the wrapper from finalization, so its finalizer will not run
        /// once it has been dealt with here and in DisposeManaged.
        /// </summary>
        protected override void DisposeNative()
        {
            if (eventCallback != null)
            {
                GC.SuppressFinalize(eventCallback);
            }
        }

        protected override void DisposeHandle()
        {
        }

        /// <summary>
        /// Asks the native server on every read. Nothing is cached in this class.
        /// </summary>
        public bool IsEntitlementFoldersEnabled{ get { return HzServer.IsEntitlementFoldersEnabled(Handle); } }


        public string EffectiveUrl
        {
            get
            {
                // A null from the native call becomes an empty string, so callers never get null
                // from this property.
                return HzServer.GetEffectiveUrl(Handle) ?? String.Empty;
            }
        }

        /// <summary>
        /// Both get and set go straight to the native server without a dispatcher hop.
        /// </summary>
        public string Guid
        {
            get { return HzServer.GetGuid(Handle); }
            set { HzServer.SetGuid(Handle, value); }
        }

        /// <summary>
        /// Write-only: the client type is pushed to the native server and cannot be read back
        /// through this class.
        /// </summary>
        public uint currentClientType { set { HzServer.SetClientType(Handle, value); } }

        public bool IsDeleteServer
        {
            get { return HzServer.GetIsDeleteServer(Handle); }
            set { HzServer.SetIsDeleteServer(Handle, value); }
        }

        public ushort Port
        {
            get;
        }

        public string Name
        {
            get;
        }

        /// <summary>
        /// Read from the native server each time and returned as is. Unlike EffectiveUrl, a null
        /// from the native call is not replaced.
        /// </summary>
        public string Url
        {
            get
            {
                return HzServer.GetUrl(Handle);
            }
        }

        /// <summary>
        /// Builds a new HorizonCertificate on every read. The native certificate list is wrapped in
        /// a HorizonCertificatesObject and converted to an X509Certificate2Collection. That
        /// collection is paired with the native certificate state, and the using block then
        /// disposes the wrapper.
        /// </summary>
        public IHorizonCertificate Certificate
        {
            get
            {
                using (var handle = new HorizonCertificatesObject(HzServer.GetCertificates(Handle)))
                {
                    return new HorizonCertificate(HzServer.GetCertificateState(Handle),
                        handle.ToX509Certificate2Collection());
                }

            }
        }

        /// <summary>
        /// Kept only in managed memory. Setting it sends nothing to the native server.
        /// </summary>
        public IList<string> CollaborationSessions
        {
            get;
            set;
        }

        public SecureString RefreshToken
        {
            get;
        }

        /// <summary>
        /// Routed through Dispatcher.Invoke, unlike most getters here, and returns the native
        /// call's result.
        /// </summary>
        public string SignedInUserName
        {
            get
            {
                return Dispatcher.Invoke(() => HzServer.GetSignedInUserName(Handle));
            }
        }

        public string SignedInUser
        {
            get
            {
                // Also read through Dispatcher.Invoke, with the native result returned unchanged.
                return Dispatcher.Invoke(() => HzServer.SignedInUser(Handle));
            }
        }

        public bool IsReauthenticationAvailable
        {
            get;
        }

        /// <summary>
        /// The getter copies the native string list into a managed list before the using block
        /// disposes the wrapper, so the returned list survives that disposal. The setter builds a
        /// temporary native list from value, passes its handle to the native server, and disposes
        /// the wrapper after the call returns.
        /// </summary>
        public IList<string> Favorites
        {
            get
            {
                using (var list = new HorizonStringList(HzServer.GetFavoriteList(Handle)))
                {
                    return list.ToList();
                }
            }
            set
            {
                using (var list = new HorizonStringList(value))
                {
                    HzServer.SetFavoriteList(Handle, list.Handle);
                }
            }
        }

        /// <summary>
        /// Write-only with no getter. The value is forwarded directly, without the dispatcher.
        /// </summary>
        public bool RecursiveUnlockEnabled
        {
            set
            {
                HzServer.SetRecursiveUnlockEnabled(Handle, value);
            }
        }
        /// <summary>
        /// Both sides of the TrueSSO unlock flag forward to the native server directly.
        /// </summary>
        public bool TrueSSOUnlockEnabled
        {
            get
            {
                return HzServer.GetTrueSSOUnlockEnabled(Handle);
            }
            set
            {
                HzServer.SetTrueSSOUnlockEnabled(Handle, value);
            }
        }

        public bool IsTitanMode
        {
            get;
        }

        public bool TitanEnabled
        {
            get;
            set;
        }

        public bool IsWs1Mode
        {
            get
            {
                return HzServer.IsWs1Mode(Handle);
            }
        }

        /// <summary>
        /// A null from the native side becomes an empty string on read. The setter passes value
        /// through unchanged.
        /// </summary>
        public string WorkspaceOneHostname
        {
            get
            {
                return HzServer.GetWorkspaceOneHostname(Handle) ?? "";
            }
            set
            {
                HzServer.SetWorkspaceOneHostname(Handle, value);
            }
        }

        public bool IsLaunchingFailed
        {
            get;
        }

        public bool HasPendingLaunch
        {
            get
            {
                // Asked of the native server on each read, so the answer reflects launches started
                // elsewhere through this handle.
                return HzServer.HasPendingLaunch(Handle);
            }
        }

        /// <summary>
        /// Stored in this object only. Changing it does not call the native server.
        /// </summary>
        public bool UsbRedirectionEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// SAMLArtifact, OAuthCode, RedirectUrl and OAuthTenantDomain are write-only setters. Each
        /// passes its string straight to the native server without the dispatcher.
        /// </summary>
        public string SAMLArtifact
        {
            set
            {
                HzServer.SetSamlArtifact(Handle, value);
            }
        }

        public string OAuthCode
        {
            set
            {
                HzServer.SetOAuthCode(Handle, value);
            }
        }

        public string RedirectUrl
        {
            set
            {
                HzServer.SetRedirectUrl(Handle, value);
            }
        }

        public string OAuthTenantDomain
        {
            set
            {
                HzServer.SetOAuthTenantDomain(Handle, value);
            }
        }

        public string ClientMachinePrincipal
        {
            get; set;
        }

        /// <summary>
        /// Both NTLM flags are write-only and forwarded directly to the native server.
        /// </summary>
        public bool AllowFallBackToNTLM
        {
            set
            {
                HzServer.SetAllowFallBackToNTLMEnabled(Handle, value);
            }
        }

        public bool AlwaysUseNTLM
        {
            set
            {
                HzServer.SetAlwaysUseNTLMEnabled(Handle, value);
            }
        }

        public bool IsLoggedIn
        {
            get
            {
                // Answered by the native server on each read, without the dispatcher.
                return HzServer.IsLoggedIn(Handle);
            }
        }

        public bool IsCurrentUserAuthenticated { get; }

        /// <summary>
        /// Reads and writes both go directly to the native server.
        /// </summary>
        public bool LogInAsCurrentUserEnabled
        {
            get
            {
                return HzServer.IsLogInAsCurrentUserEnabled(Handle);
            }
            set
            {
                HzServer.SetLogInAsCurrentUserEnabled(Handle, value);
            }
        }

        public bool LastLogInAsCurrentUser
        {
            get
            {
                return HzServer.IsLogInAsCurrentUserEnabled(Handle);
            }
        }
        public bool IsHideServerInfo
        {
            get
            {
                return HzServer.IsHideServerInfo(Handle);
            }
        }

        public bool IsSAMLAuthenticated
        {
            get;
        }

        public bool IsAnonymousAuthenticated
        {
            get
            {
                return HzServer.IsAnonymousAuthenticated(Handle);
            }
        }

        /// <summary>
        /// The getter and setter forward to the native anonymous login calls without the
        /// dispatcher.
        /// </summary>
        public bool AnonymousLoginEnabled
        {
            get
            {
                return HzServer.GetAnonymousLoginEnabled(Handle);
            }
            set
            {
                HzServer.SetAnonymousLoginEnabled(Handle, value);
            }
        }

        /// <summary>
        /// Calls GetPluginsInfo on every read, so each access queries the native server and returns
        /// a new list object.
        /// </summary>
        public IList<IHorizonPluginInfo> Plugins
        {
            get
            {
                return GetPluginsInfo();
            }
        }

        /// <summary>
        /// Kept in managed memory only, with no native call on get or set.
        /// </summary>
        public string LaunchingUri { get; set; }

        /// <summary>
        /// Each Azure Active Directory setter here logs the value at Info level and then forwards
        /// it to the native server. The log line is written before the native call is made.
        /// </summary>
        public bool AzureActiveDirectoryLoginVADCAlwaysPrompt
        {
            set
            {
                HorizonLog.Info("AzureActiveDirectoryLoginVADCAlwaysPrompt flag is {0}.", value);
                HzServer.SetAzureActiveDirectoryVADCAlwaysPromptEnabled(Handle, value);
            }
        }

        public bool AzureActiveDirectoryLogin
        {
            set
            {
                HorizonLog.Info("AzureActiveDirectoryLogin flag is {0}.", value);
                HzServer.SetAzureActiveDirectoryLoginEnabled(Handle, value);
            }
        }


        public bool AzureActiveDirectoryLoginVADCEnabled
        {
            set
            {
                HorizonLog.Info("AzureActiveDirectoryLoginVADCEnabled flag is {0}.", value);
                HzServer.SetAzureActiveDirectoryLoginVADCEnabled(Handle, value);
            }
        }

        public string AzureActiveDirectoryClientId
        {
            set
            {
                HorizonLog.Info("AzureActiveDirectoryClientId is {0}.", value);
                HzServer.SetAzureActiveDirectoryClientId(Handle, value);
            }
        }

        public string AzureActiveDirectoryDeviceResourceUriPrefix
        {
            set
            {
                HorizonLog.Info("AzureActiveDirectoryDeviceResourceUriPrefix is {0}.", value);
                HzServer.SetAzureActiveDirectoryDeviceResourceUriPrefix(Handle, value);
            }
        }

        /// <summary>
        /// Raised from the closures queued by the constructor's callback, so handlers run on
        /// Dispatcher.UI after the native callback has returned. Events typed with an interface,
        /// such as SessionEnded, receive the concrete wrapper built in the matching case.
        /// </summary>
        public event HorizonEventHandler<HorizonLaunchRequest> PartnerAppLaunchRequest;
        public event HorizonEventHandler AuthStatusUpdated;
        public event HorizonEventHandler<HorizonError> TunnelGeneralError;
        public event HorizonEventHandler<HorizonError> TunnelReconnectDisallowed;
        public event HorizonEventHandler<HorizonError> TunnelSocketError;
        public event HorizonEventHandler<HorizonError> TunnelNetworkInterrupted;
        public event HorizonEventHandler<HorizonError> TunnelDisconnected;
        public event HorizonEventHandler<IHorizonCertificateError> CertificateError;
        public event HorizonEventHandler<HorizonAppExtensions> AppAssociationUnregistered;
        public event HorizonEventHandler<HorizonAppExtensions> AppAssociationRegistered;
        public event HorizonEventHandler<HorizonShortcuts> ShortcutsInstalled;
        public event HorizonEventHandler ShortcutsUninstalled;
        public event HorizonEventHandler<HorizonError> ErrorCodeMonitor;
        public event HorizonEventHandler<HorizonError> ErrorGeneral;
        public event HorizonEventHandler<HorizonError> ErrorWarning;
        public event HorizonEventHandler<HorizonError> BrokerErrorNotInCompliance;
        public event HorizonEventHandler<HorizonError> BrokerErrorNotEntitled;
        public event HorizonEventHandler<HorizonError> BrokerErrorNotAuthenticated;
        public event HorizonEventHandler<HorizonError> BrokerErrorKillSession;
        public event HorizonEventHandler<HorizonError> BrokerErrorConfiguration;
        public event HorizonEventHandler<HorizonLaunchRetryInfo> LaunchRetry;
        public event HorizonEventHandler<HorizonSwitchProtocolInfo> LaunchSwitchProtocol;
        public event HorizonEventHandler<string> ResumingFromWakeUpPrepareLaunch;
        public event HorizonEventHandler<string> ResumingFromWakeUpProgress;
        public event HorizonEventHandler<HorizonResumingFromWakeUpWarning> ResumingFromWakeUpWarning;
        public event HorizonEventHandler ResumingFromWakeUpSSOUnLocked;
        public event HorizonEventHandler ResumingFromWakeUpHideInfoBar;
        public event HorizonEventHandler SmartCardRemoved;
        public event HorizonEventHandler<HorizonError> BrokerSessionTimeout;
        public event HorizonEventHandler<HorizonTimeoutWarning> BrokerSessionTimeoutWarning;
        public event HorizonEventHandler IdleTimeout;
        public event HorizonEventHandler IdleTimeoutWarning;
        public event HorizonEventHandler<IHorizonSession> SessionEnded;
        public event HorizonEventHandler<HorizonSessionTrueSSOUnlock> SessionTrueSSOUnlock;
        public event HorizonEventHandler<HorizonTrueSSOUnlockSamlAuthn> TrueSSOUnlockSamlAuthn;
        public event HorizonEventHandler SessionConnected;
        public event HorizonEventHandler<IHorizonSession> SessionReadyToConnect;
        public event HorizonEventHandler LoggedOut;
        public event HorizonEventHandler<string> LogoutRequired;
        public event HorizonEventHandler LoggingOut;
        public event HorizonEventHandler LaunchDone;
        public event HorizonEventHandler<HorizonError> PrelaunchFailed;
        public event HorizonEventHandler<HorizonError> LaunchFailed;
        public event HorizonEventHandler<IHorizonEntitlement> Launching;
        public event HorizonEventHandler Unlocked;
        public event HorizonEventHandler Unlocking;
        public event HorizonEventHandler Locked;
        public event HorizonEventHandler FileInstallAllDone;
        public event HorizonEventHandler<IHorizonPluginInfo> FileInstallDone;
        public event HorizonEventHandler FileInstallInfoAllReady;
        public event HorizonEventHandler AllIconsReady;
        public event HorizonEventHandler<HorizonError> IconReady;
        /// <summary>
        /// The Loaded case raises this with null as its argument.
        /// </summary>
        public event HorizonEventHandler<HorizonError> Loaded;
        public event HorizonEventHandler LoggedIn;
        public event HorizonEventHandler<HorizonError> AuthenticationFailed;
        public event HorizonEventHandler Authenticating;
        public event HorizonEventHandler<IHorizonAuthentication> AuthenticationRequired;
        public event HorizonEventHandler<HorizonError> ConnectionFailed;
        public event HorizonEventHandler<HorizonError> NetworkValidationFailed;
        public event HorizonEventHandler Handoff;
        public event HorizonEventHandler Connected;
        public event HorizonEventHandler Connecting;

        /// <summary>
        /// Like most commands below, this wraps the native call in Dispatcher.Invoke and returns
        /// the native result where there is one. Arguments are captured by the lambda, so any
        /// conversion written inside it, such as ToPlainString, runs when the dispatcher executes
        /// the lambda.
        /// </summary>
        public void AuthenticationCanceled()
        {
            Dispatcher.Invoke(() => HzServer.AuthenticationCanceled(Handle));
        }

        public void CancelLaunchItemConnect()
        {
            Dispatcher.Invoke(() => HzServer.CancelLaunchItemConnect(Handle));
        }

        public void CancelUnlockSSO()
        {
        }

        /// <summary>
        /// Returns whatever the native connect call returns, passed back through Dispatcher.Invoke.
        /// </summary>
        public bool Connect()
        {
            return Dispatcher.Invoke(() => HzServer.Connect(Handle));
        }

        public bool ContinueAuthentication()
        {
            return Dispatcher.Invoke(() => HzServer.ContinueAuthentication(Handle));
        }

        /// <summary>
        /// fullyLogout is passed through unchanged to the native disconnect.
        /// </summary>
        public void Disconnect(bool fullyLogout)
        {
            Dispatcher.Invoke(() => HzServer.Disconnect(Handle, fullyLogout));
        }

        /// <summary>
        /// Queued with InvokeAsync rather than Invoke, so the method returns before the native
        /// download call has run and reports nothing back.
        /// </summary>
        public void DownloadAllIcons()
        {
            Dispatcher.InvokeAsync(() => HzServer.DownloadAllIcons(Handle));
        }

        /// <summary>
        /// Called directly rather than through the dispatcher. It can therefore run while a
        /// preference queued by SetUserPreference is still pending.
        /// </summary>
        public string GetUserPreference(string preference)
        {
            return HzServer.GetUserPreference(Handle, preference);
        }

        /// <summary>
        /// Converts the id list to an array and passes its Count as the length, so two ids give the
        /// native call a two-element array and 2. A null list throws from ToArray before the native
        /// call.
        /// </summary>
        public bool StartPluginUpdate(IList<string> pluginIds)
        {
            return HzServer.StartPluginUpdate(Handle, pluginIds.ToArray(), pluginIds.Count);
        }

        /// <summary>
        /// Each call asks the native server for a new plugin list and wraps it with
        /// HzPluginInfo.FreeList. It creates one plugin info per element handle and returns a
        /// managed list that outlives the disposed wrapper.
        /// </summary>
        public IList<IHorizonPluginInfo> GetPluginsInfo()
        {
            List<IHorizonPluginInfo> pluginsInfo = new List<IHorizonPluginInfo>();
            using (var readonlyList = new HorizonList(HzServer.GetPluginsInfo(Handle), HzPluginInfo.FreeList))
            {
                foreach (var handle in readonlyList)
                {
                    pluginsInfo.Add(HorizonFactory.CreatePluginInfo(handle));
                }
            }

            return pluginsInfo;
        }

        public bool IsAutoConnectTo(string entitlement)
        {
            return Dispatcher.Invoke(() => HzServer.IsAutoConnectTo(Handle, entitlement));
        }

        public bool IsShortcutsConfigured()
        {
            return Dispatcher.Invoke(() => HzServer.IsShortcutsConfigured(Handle));
        }

        public void InstallShortcuts(bool allowSubfolders)
        {
            Dispatcher.Invoke(() => HzServer.InstallShortcuts(Handle, allowSubfolders));
        }

        /// <summary>
        /// Goes through Dispatcher.Invoke just like InstallShortcuts. Only the native function
        /// called differs.
        /// </summary>
        public void InstallShortcutsAsync(bool allowSubfolders)
        {
            Dispatcher.Invoke(() => HzServer.InstallShortcutsAsync(Handle, allowSubfolders));
        }

        public void UninstallShortcuts()
        {
            Dispatcher.Invoke(() => HzServer.UninstallShortcuts(Handle));
        }

        public void UninstallShortcutsAsync()
        {
            Dispatcher.Invoke(() => HzServer.UninstallShortcutsAsync(Handle));
        }

        /// <summary>
        /// entitlement.Handle is read inside the lambda, so the handle is taken when the dispatcher
        /// runs it rather than when Launch is entered.
        /// </summary>
        public bool Launch(IHorizonEntitlement entitlement)
        {
            return Dispatcher.Invoke(() => HzServer.Launch(Handle, entitlement.Handle));
        }

        public void LockSSO()
        {
            Dispatcher.Invoke(() => HzServer.LockSSO(Handle));
        }

        public bool LogoffDesktop(string idOrName)
        {
            return Dispatcher.Invoke(() => HzServer.LogoffDesktop(Handle, idOrName));
        }

        public bool LogoffDesktopAndReconnect(string id)
        {
            return Dispatcher.Invoke(() => HzServer.LogoffDesktopAndReconnect(Handle, id));
        }

        /// <summary>
        /// Calls the native lookup directly. A zero handle means no match and becomes null;
        /// otherwise the handle is wrapped with true as the factory flag.
        /// </summary>
        public IHorizonEntitlement LookupEntitlement(string idOrName)
        {
            var handle = HzServer.LookupEntitlement(Handle, idOrName);
            return handle != IntPtr.Zero ? HorizonFactory.CreateEntitlement(handle, true) : null;
        }

        /// <summary>
        /// Same zero-to-null rule as LookupEntitlement, with the extra pattern string passed to the
        /// native lookup.
        /// </summary>
        public IHorizonEntitlement LookupEntitlementWithPattern(string idOrName, string pattern)
        {
            var handle = HzServer.LookupEntitlementWithPattern(Handle, idOrName, pattern);
            return handle != IntPtr.Zero ? HorizonFactory.CreateEntitlement(handle, true) : null;
        }

        public bool PreLaunch(IHorizonEntitlement entitlement)
        {
            // Like Launch, reads the entitlement's handle inside the dispatched lambda and returns
            // the native result.
            return Dispatcher.Invoke(() => HzServer.PreLaunch(Handle, entitlement.Handle));
        }

        public void RefreshLaunchItemList()
        {
            Dispatcher.Invoke(() => HzServer.RefreshLaunchItemList(Handle));
        }

        public void RegisterAppAssociations(HorizonAppExtensions appExtensions)
        {
            Dispatcher.Invoke(() => HzServer.RegisterAppAssociations(Handle));
        }

        public void RegisterAppAssociationsAsync(HorizonAppExtensions appExtensions)
        {
            Dispatcher.Invoke(() => HzServer.RegisterAppAssociationsAsync(Handle));
        }

        public void UnregisterAppAssociations(HorizonAppExtensions appExtensions)
        {
            Dispatcher.Invoke(() => HzServer.UnregisterAppAssociations(Handle));
        }

        public void UnregisterAppAssociationsAsync(HorizonAppExtensions appExtensions)
        {
            Dispatcher.Invoke(() => HzServer.UnregisterAppAssociations(Handle));
        }

        /// <summary>
        /// Hands the entitlement id back to the native server through the dispatcher once the
        /// wake-up launch preparation is finished.
        /// </summary>
        public void OnResumingFromWakeUpPrepareLaunchDone(string entitlementId)
        {
            Dispatcher.Invoke(() => HzServer.OnResumingFromWakeUpPrepareLaunchDone(Handle, entitlementId));
        }

        public bool IsResumingFromWakeUpUnderProgress {
            get
            {
                // Read directly from the native server on every access.
                return HzServer.IsResumingFromWakeUpUnderProgress(Handle);
            }
        }

        public void SetPrelaunchAllow(bool allow)
        {
            Dispatcher.Invoke(() => HzServer.SetPrelaunchAllow(Handle, allow));
        }

        public bool RequestAuthUrl(string redirectUrl, string tenantDomain)
        {
            return true;
        }

        public void RequestGetAuthStatus()
        {
            Dispatcher.Invoke(() => HzServer.RequestGetAuthStatus(Handle));
        }

        public IHorizonEntitlement RequireEntitlement(string id, string name, HorizonEntitlementType type)
        {
            return null;
        }

        public bool ResetAppSession(string idOrName)
        {
            return Dispatcher.Invoke(() => HzServer.ResetAppSession(Handle, idOrName));
        }

        public bool ResetDesktop(string idOrName)
        {
            return Dispatcher.Invoke(() => HzServer.ResetDesktop(Handle, idOrName));
        }

        public bool RestartDesktop(string idOrName)
        {
            return Dispatcher.Invoke(() => HzServer.RestartDesktop(Handle, idOrName));
        }

        public void RetryLaunch()
        {
            Dispatcher.Invoke(() => HzServer.RetryLaunch(Handle));
        }

        /// <summary>
        /// The one-time value is turned from a SecureString into a plain string inside the
        /// dispatched lambda, then passed to the native revoke call.
        /// </summary>
        public void RevokeOta(SecureString ota)
        {
            Dispatcher.Invoke(() => HzServer.RevokeOta(Handle, ota.ToPlainString()));
        }

        public void SetAutoConnectTo(string entitlement, bool autoConnect)
        {
            Dispatcher.Invoke(() => HzServer.SetAutoConnectTo(Handle, entitlement, autoConnect));
        }

        /// <summary>
        /// CheckAccess decides the path. When it grants access, the preference is set immediately
        /// on the calling thread. Otherwise the call is queued and the method returns before the
        /// value is stored, so an immediate GetUserPreference can still return the old value.
        /// </summary>
        public void SetUserPreference(string preference, string value)
        {
            if (Dispatcher.CheckAccess())
            {
                HzServer.SetUserPreference(Handle, preference, value);
            }
            else
            {
                Dispatcher.InvokeAsync(() => HzServer.SetUserPreference(Handle, preference, value));
            }
        }

        public bool SubmitAnonymousLogin(string user)
        {
            return Dispatcher.Invoke(() => HzServer.SubmitAnonymousLogin(Handle, user));
        }

        /// <summary>
        /// The password leaves its SecureString as a plain string inside the dispatched lambda.
        /// User and domain pass through as given.
        /// </summary>
        public bool SubmitKioskWindowsPassword(string user, SecureString password, string domain)
        {
            return Dispatcher.Invoke(() => HzServer.SubmitKioskWindowsPassword(Handle, user, password.ToPlainString(), domain));
        }

        public bool SubmitOAuthCode(string code, string tenantDomain, string redirectUrl)
        {
            return Dispatcher.Invoke(() => HzServer.SubmitOAuthCode(Handle, code, tenantDomain, redirectUrl));
        }

        /// <summary>
        /// token is the only secret in this group read through a null-conditional. A null token
        /// reaches the native call as null instead of being converted.
        /// </summary>
        public bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain)
        {
            return Dispatcher.Invoke(() => HzServer.SubmitOAuthRefreshToken(Handle, token?.ToPlainString(), tenantDomain));
        }

        public bool SubmitSecurIDNextPasscode(SecureString passcode)
        {
            // The next passcode is converted to plain text inside the lambda and sent to the
            // native next-tokencode call.
            return Dispatcher.Invoke(() => HzServer.SubmitSecurIdNextTokencode(Handle, passcode.ToPlainString()));
        }

        public bool SubmitSecurIDPasscode(string user, SecureString passcode)
        {
            return Dispatcher.Invoke(() => HzServer.SubmitSecurIdPasscode(Handle, user, passcode.ToPlainString()));
        }

        public bool SubmitSecurIDPinChange(SecureString newPin, SecureString confirmPin)
        {
            // Both PIN entries are converted and sent together. No comparison between them is made
            // here.
            return Dispatcher.Invoke(() => HzServer.SubmitSecurIdPinChange(Handle, newPin.ToPlainString(), confirmPin.ToPlainString()));
        }

        /// <summary>
        /// The certificate handle is chosen before dispatching: a null cert becomes IntPtr.Zero.
        /// The pin is converted inside the lambda, and the username hint passes through unchanged.
        /// </summary>
        public bool SubmitSmartCardAuth(IHorizonCertificateObject cert, SecureString pin, string usernameHint)
        {
            var hzCert = cert != null ? cert.Handle : IntPtr.Zero;

            return Dispatcher.Invoke(() => HzServer.SubmitSmartCardAuth(Handle, hzCert, pin.ToPlainString(), usernameHint));
        }

        public bool SubmitCertificateAuth(IHorizonCertificateObject cert)
        {
            // cert is used without a null check, and its handle is read inside the dispatched
            // lambda.
            return Dispatcher.Invoke(() => HzServer.SubmitCertificateAuth(Handle, cert.Handle));
        }

        public bool SubmitWindowsPassword(string user, SecureString password, string domain)
        {
            return Dispatcher.Invoke(() => HzServer.SubmitWindowsPassword(Handle, user, password.ToPlainString(), domain));
        }

        public bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword, SecureString confirmPassword)
        {
            // The three passwords are converted in the order old, new, confirm and passed along
            // with user. No comparison between them is made here.
            return Dispatcher.Invoke(() => HzServer.SubmitWindowsPasswordChange(Handle, user, oldPassword.ToPlainString(), newPassword.ToPlainString(), confirmPassword.ToPlainString()));
        }

        public bool UnlockDesktop(string session, string ticket, SecureString secret)
        {
            // The secret is converted inside the lambda and sent with the session and ticket
            // strings to the native unlock call.
            return Dispatcher.Invoke(() => HzServer.UnlockDesktop(Handle, session, ticket, secret.ToPlainString()));
        }

        public bool InitiateSamlUnlock(string session, string ticket)
        {
            return Dispatcher.Invoke(() => HzServer.InitiateSamlUnlock(Handle, session, ticket));
        }

        /// <summary>
        /// Differs from the string overload only in the ticket's type. The SecureString is
        /// converted to plain text inside the lambda before the same native call.
        /// </summary>
        public bool InitiateSamlUnlock(string session, SecureString ticket)
        {
            return Dispatcher.Invoke(() => HzServer.InitiateSamlUnlock(Handle, session, ticket.ToPlainString()));
        }

        public bool UnlockSSO()
        {
            return Dispatcher.Invoke(() => HzServer.UnlockSSO(Handle));
        }

        /// <summary>
        /// Called directly, not through the dispatcher, with entitlementIds.Length as the count. A
        /// null array throws before the native call is made.
        /// </summary>
        public bool UpdateEntitlementFolder(string oldFolderName, string newFolderName, string[] entitlementIds, uint colorType, bool isFavorite)
        {
            return HzServer.UpdateEntitlementFolder(Handle, oldFolderName, newFolderName, entitlementIds, entitlementIds.Length, colorType, isFavorite);
        }

        /// <summary>
        /// Each call fetches a new native folder list and wraps it with
        /// HzEntitlementFolder.FreeList. It creates one folder object per element handle and
        /// returns a managed list that outlives the disposed wrapper.
        /// </summary>
        public IList<IHorizonEntitlementFolder> GetEntitlementFolders()
        {
            IList<IHorizonEntitlementFolder> entitlementFolders = new List<IHorizonEntitlementFolder>();
            using (var readonlyList = new HorizonList(HzServer.GetEntitlementFolders(Handle), HzEntitlementFolder.FreeList))
            {
                foreach (var handle in readonlyList)
                {
                    entitlementFolders.Add(HorizonFactory.CreateEntitlementFolder(handle));
                }
            }

            return entitlementFolders;
        }

        public void RefreshEntitlementFolders()
        {
            // Triggers the native refresh directly and returns nothing. Folder data is read only
            // when GetEntitlementFolders is called.
            HzServer.RefreshEntitlementFolders(Handle);
        }
		
		/// <summary>
		/// Reads go directly to the native server, while writes go through Dispatcher.Invoke.
		/// </summary>
		public bool EnableSmartCardSSO
        {
            get { return HzServer.GetEnableSmartCardSSO(Handle); }
            set { Dispatcher.Invoke(() => HzServer.SetEnableSmartCardSSO(Handle, value)); }
		}
		
		/// <summary>
		/// Same split as EnableSmartCardSSO: a direct read and a dispatched write.
		/// </summary>
		public bool ListSmartCardCertsOnly
        {
            get { return HzServer.GetListSmartCardCertsOnly(Handle); }
            set { Dispatcher.Invoke(() => HzServer.SetListSmartCardCertsOnly(Handle, value)); }
		}
    }
}
