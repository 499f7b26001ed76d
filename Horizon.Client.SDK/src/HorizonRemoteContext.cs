/*
 * Wraps a native remote-context handle so it can be used as a managed object. Most properties and
 * methods pass Handle straight to a NativeApi.HzRemoteContext function, many of them through
 * Dispatcher.Invoke or Dispatcher.InvokeAsync. Native notifications come back through a single
 * callback built in the constructor. That callback switches on the event code, copies any payload
 * out of the native pointer while the callback is still running, and raises the matching .NET
 * event. Some events are raised directly and others are posted through Dispatcher.UI.InvokeAsync.
 * Native lists are wrapped in a HorizonList inside a using scope, so they are freed once their
 * items have been turned into managed objects, and the context itself is released in
 * DisposeHandle.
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
    /// The native handle passed to the base constructor is the one every NativeApi call in this
    /// class receives as Handle, and DisposeHandle releases it with HzRemoteContext.Free.
    /// </summary>
    public class HorizonRemoteContext: HorizonObject, IHorizonRemoteContext
    {
        /// <summary>
        /// Stored in a field so this object keeps the callback referenced for as long as the
        /// context lives. It bundles the event switch with the lambda that registers it on the
        /// native context.
        /// </summary>
        private HorizonEventCallback eventCallback;

        /// <summary>
        /// The second lambda given to HorizonEventCallback registers the callback on remoteContext
        /// with IntPtr.Zero as user data. That is why the handler never reads userData.
        /// </summary>
        public HorizonRemoteContext(IntPtr remoteContext, IHorizonSession session)
            : base(remoteContext, true)
        {
            Session = session;
            eventCallback = new HorizonEventCallback(
                (evt, ptr, userData) =>
                {
                    // The raw code is cast to NativeApi.HzEvent, and codes with no case fall
                    // through silently. Cases that call an event directly run it on whatever
                    // thread invokes the callback; cases that use Dispatcher.UI.InvokeAsync run
                    // the handler later.
                    switch ((NativeApi.HzEvent)evt)
                    {
                        case NativeApi.HzEvent.OnReconnecting:
                            // Reconnecting and Reconnected carry no payload, so ptr is not read
                            // and the events are raised synchronously inside the callback.
                            Reconnecting?.Invoke();
                            break;
                        case NativeApi.HzEvent.OnReconnected:
                            Reconnected?.Invoke();
                            break;
                        case NativeApi.HzEvent.OnGeolocationRedirectionRequested:
                            // Raised synchronously with no payload, like the reconnect events.
                            GeolocationRedirectionRequested?.Invoke();
                            break;
                        case NativeApi.HzEvent.OnFileCopyPasteProgressUpdated:
                            // ptr is handed to HandleFileOperationProgress, which reads the
                            // progress value, and the lambda decides whether FileCopyPaste or
                            // FileDragDrop receives the resulting state.
                            HandleFileOperationProgress(ptr, state => FileCopyPaste?.Invoke(state));
                            break;
                        case NativeApi.HzEvent.OnFileDragDropProgressUpdated:
                            // Drag-and-drop progress reuses the same progress decoding as
                            // copy-paste and differs only in the event the lambda raises.
                            HandleFileOperationProgress(ptr, state => FileDragDrop?.Invoke(state));
                            break;
                        case NativeApi.HzEvent.OnFileDragDropError:
                            // Error events do not read ptr; the handler always reports a Failed
                            // state with no progress value.
                            HandleFileOperationError(state => FileDragDrop?.Invoke(state));
                            break;
                        case NativeApi.HzEvent.OnFileCopyPasteError:
                            HandleFileOperationError(state => FileCopyPaste?.Invoke(state));
                            break;
                        case NativeApi.HzEvent.OnNetworkLost:
                            // Network loss and recovery are raised synchronously, without the UI
                            // dispatcher.
                            NetworkLost?.Invoke();
                            break;
                        case NativeApi.HzEvent.OnNetworkRecovered:
                            NetworkRecovered?.Invoke();
                            break;
                        // The flag and mode events point to an int, the other two to their native struct;
                        // each payload is read here, during the callback, and only the copy reaches the UI thread.
                        case NativeApi.HzEvent.OnVisibilityChanged:
                            // Any nonzero int counts as true, so a payload of 1 or 2 both give
                            // visible = true and 0 gives false.
                            var visible = Marshal.ReadInt32(ptr) != 0;
                            Dispatcher.UI.InvokeAsync(() => VisibilityChanged?.Invoke(visible));
                            break;
                        case NativeApi.HzEvent.OnScreenCaptureReady:
                            // Decoded the same way as the visibility flag, with nonzero meaning
                            // ready.
                            var captureReady = Marshal.ReadInt32(ptr) != 0;
                            Dispatcher.UI.InvokeAsync(() => ScreenCaptureReady?.Invoke(captureReady));
                            break;
                        case NativeApi.HzEvent.OnGrabStateChanged:
                            // Decoded the same way as the visibility flag, with nonzero meaning
                            // grabbed.
                            var grabbed = Marshal.ReadInt32(ptr) != 0;
                            Dispatcher.UI.InvokeAsync(() => GrabStateChanged?.Invoke(grabbed));
                            break;
                        case NativeApi.HzEvent.OnFolderRedirectionReady:
                            // The int is cast directly to HorizonFolderRedirectionMode with no
                            // range check, so a value outside the enum's members reaches handlers
                            // unchanged.
                            var mode = (HorizonFolderRedirectionMode)Marshal.ReadInt32(ptr);
                            Dispatcher.UI.InvokeAsync(() => FolderRedirectionReady?.Invoke(mode));
                            break;
                        case NativeApi.HzEvent.OnNetworkQualityUpdated:
                            // PtrToStructure copies the native struct into managed memory before
                            // it is wrapped, so the posted lambda never touches ptr after the
                            // callback returns.
                            var quality = new HorizonNetworkQualityState(Marshal.PtrToStructure<HzNetworkQualityState>(ptr));
                            Dispatcher.UI.InvokeAsync(() => NetworkQualityUpdated?.Invoke(quality));
                            break;
                        case NativeApi.HzEvent.OnShowAppSignInWindow:
                            // The declared type makes the marshaled HzAppSignInRequest convert to
                            // HorizonAppSignInRequest at this assignment, before the UI post.
                            HorizonAppSignInRequest request = Marshal.PtrToStructure<HzAppSignInRequest>(ptr);
                            Dispatcher.UI.InvokeAsync(() => ShowAppSignInWindow?.Invoke(request));
                            break;
                        case NativeApi.HzEvent.OnFido2GetPIN:
                            unsafe
                            {
                                // For FIDO2 events, ptr points at a pointer. It is dereferenced
                                // once to get the message pointer, which is then wrapped in
                                // HorizonFido2Message. The get-PIN event is raised synchronously
                                // on the callback's thread.
                                var messagePtr = *(IntPtr*)ptr.ToPointer();
                                var message = new HorizonFido2Message(messagePtr);
                                Fido2GetPinCode?.Invoke(message);
                            }
                            break;
                        case NativeApi.HzEvent.OnFido2SetPIN:
                            unsafe
                            {
                                // Same double-pointer read as the get-PIN case, and also raised
                                // synchronously.
                                var messagePtr = *(IntPtr*)ptr.ToPointer();
                                var message = new HorizonFido2Message(messagePtr);
                                Fido2SetPinCode?.Invoke(message);
                            }
                            break;
                        // The security-key prompts: the message carries the event's name as its request type.
                        case NativeApi.HzEvent.OnFido2MakeCredential:
                        case NativeApi.HzEvent.OnFido2GetAssertion:
                        case NativeApi.HzEvent.OnFido2OperateSecurityKey:
                            unsafe
                            {
                                var messagePtr = *(IntPtr*)ptr.ToPointer();
                                // The name comes from casting the code to the public HorizonEvent
                                // enum, so it is the HorizonEvent member with that numeric value.
                                // All three codes raise the single Fido2OperateSecurityKey event,
                                // and handlers tell them apart only by this string.
                                var message = new HorizonFido2Message(messagePtr, ((HorizonEvent)evt).ToString());
                                Dispatcher.UI.InvokeAsync(() => Fido2OperateSecurityKey?.Invoke(message));
                            }
                            break;
                        case NativeApi.HzEvent.OnFido2SelectCredential:
                            unsafe
                            {
                                var messagePtr = *(IntPtr*)ptr.ToPointer();
                                var message = new HorizonFido2Message(messagePtr);
                                // Credential selection is posted to the UI dispatcher, unlike the
                                // PIN prompts.
                                Dispatcher.UI.InvokeAsync(() => Fido2SelectCredential?.Invoke(message));
                            }
                            break;
                        case NativeApi.HzEvent.OnFido2PrepareCompleted:
                            unsafe
                            {
                                var messagePtr = *(IntPtr*)ptr.ToPointer();
                                var message = new HorizonFido2Message(messagePtr);
                                // The prepare-completed notification is delivered to subscribers
                                // of Fido2CancelOperation.
                                Dispatcher.UI.InvokeAsync(() => Fido2CancelOperation?.Invoke(message));
                            }
                            break;
                        case NativeApi.HzEvent.OnFido2SetPinSuccessfully:
                            unsafe
                            {
                                var messagePtr = *(IntPtr*)ptr.ToPointer();
                                var message = new HorizonFido2Message(messagePtr);
                                // Raised synchronously, like the other PIN events.
                                Fido2SetPinSuccess?.Invoke(message);
                            }
                            break;
                    }
                },
                (eventCallback) => NativeApi.HzRemoteContext.AddEventHandler(remoteContext, eventCallback, IntPtr.Zero));
        }

        /// <summary>
        /// Reads a 32-bit int from args and records it as Progress. It then derives a state from
        /// that value and posts the result to the UI dispatcher through the supplied invoker. args
        /// must point to readable memory holding at least four bytes.
        /// </summary>
        private unsafe void HandleFileOperationProgress(IntPtr args, Action<HorizonOperationState> eventInvoker)
        {
            int progress = *(int*)args.ToPointer();
            var state = new HorizonOperationState { Progress = progress };
            // Negative progress means failure, 0 to 99 means still running, and 100 or more means
            // finished. For example, -1 gives Failed, 42 gives InProgress, and 100 or 150 gives
            // Completed.
            state.State = progress switch
            {
                < 0 => HorizonOperationState.States.Failed,
                < 100 => HorizonOperationState.States.InProgress,
                _ => HorizonOperationState.States.Completed
            };
            // state is built before posting, so the lambda captures finished values rather than
            // reading args later.
            Dispatcher.UI.InvokeAsync(() => eventInvoker(state));
        }

        /// <summary>
        /// Builds a Failed state without setting Progress and posts it through the given invoker,
        /// so copy-paste and drag-drop errors share one path.
        /// </summary>
        private void HandleFileOperationError(Action<HorizonOperationState> eventInvoker)
        {
            var failedState = new HorizonOperationState { State = HorizonOperationState.States.Failed };
            Dispatcher.UI.InvokeAsync(() => eventInvoker(failedState));
        }

        /// <summary>
        /// Init-only. Connect and Protocol read through this session, so it must be non-null before
        /// either is used.
        /// </summary>
        public IHorizonSession Session { get; init; }
        /// <summary>
        /// Each read queries the native context; nothing is cached here.
        /// </summary>
        public bool ScreenCaptureEnabled => NativeApi.HzRemoteContext.IsScreenCaptureEnabled(Handle);
        public event HorizonEventHandler<bool> ScreenCaptureReady;
        public event HorizonEventHandler<IHorizonNetworkQualityState> NetworkQualityUpdated;
        public event HorizonEventHandler<bool> GrabStateChanged;
        public int AppSignInWindowTimeout { get; }
        public event HorizonEventHandler<HorizonAppSignInRequest> ShowAppSignInWindow;
        /// <summary>
        /// The getter calls native code directly on the caller's thread, while the setter routes
        /// through Dispatcher.Invoke. The read/write properties below follow the same split.
        /// </summary>
        public bool RelativeMouseEnabled
        {
            get => NativeApi.HzRemoteContext.IsRelativeMouseEnabled(Handle);
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRelativeMouseEnabled(Handle, value));
        }

        /// <summary>
        /// Read from the native context each time with no dispatching.
        /// </summary>
        public bool IsRelativeMouseSupported => NativeApi.HzRemoteContext.IsRelativeMouseSupported(Handle);
        public bool IsSyncToggleKeysSupported => NativeApi.HzRemoteContext.IsSyncToggleKeysSupported(Handle);
        public bool AllowDisplayScaling
        {
            get => NativeApi.HzRemoteContext.IsAllowDisplayScaling(Handle);
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetAllowDisplayScaling(Handle, value));
        }

        public bool AutoConnectUsbOnInsert
        {
            get => NativeApi.HzRemoteContext.IsAutoConnectUsbOnInsert(Handle);
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetAutoConnectUsbOnInsert(Handle, value));
        }

        public bool AutoConnectUsbOnStartup
        {
            get => NativeApi.HzRemoteContext.IsAutoConnectUsbOnStartup(Handle);
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetAutoConnectUsbOnStartup(Handle, value));
        }

        public HorizonStorageDriveRedirectionState StorageDriveSessionState { get; }
        /// <summary>
        /// Each read runs a full native USB enumeration and keeps only the usbSessionState field of
        /// the result.
        /// </summary>
        public HorizonUsbRedirectionState UsbRedirectionState => NativeApi.HzRemoteContext.EnumerateUsbDevices(Handle).usbSessionState;
        public HorizonStorageDriveRedirectionState StorageDriveRedirectionState { get; }

        /// <summary>
        /// Set-only, and unlike most setters here it calls native code directly rather than through
        /// Dispatcher.Invoke.
        /// </summary>
        public bool ClientEnableMMR
        {
            set => NativeApi.HzRemoteContext.SetClientMMREnabled(Handle, value);
        }

        public bool HasRemotableContent => NativeApi.HzRemoteContext.HasRemotableContent(Handle);
        /// <summary>
        /// A plain managed flag; getting or setting it does not reach the native context.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Each read builds a new list. The native list is wrapped in HorizonList with
        /// HzRunningApplication.FreeList, so it is released when the using scope ends, after every
        /// item has been wrapped in a HorizonRunningApplication.
        /// </summary>
        public List<IHorizonRunningApplication> RunningApplications
        {
            get
            {
                var native = NativeApi.HzRemoteContext.GetRunningApplications(Handle);
                var result = new List<IHorizonRunningApplication>();
                using var list = new HorizonList(native, NativeApi.HzRunningApplication.FreeList);
                foreach (var item in list)
                {
                    result.Add(new HorizonRunningApplication(item, false));
                }
                return result;
            }
        }

        public HorizonSize RemoteResolution { get; }

        /// <summary>
        /// The getter uses a two-call pattern: the first call passes a null buffer and 0 to get the
        /// count, and the second fills an array of that size. For example, a count of 2 allocates
        /// int[2] and fills both slots. The setter sends a copy of the array with its length, and
        /// null becomes a null array with length 0.
        /// </summary>
        public int[] Monitors
        {
            get
            {
                var count = NativeApi.HzRemoteContext.GetMonitors(Handle, null, 0);
                var monitors = new int[count];
                NativeApi.HzRemoteContext.GetMonitors(Handle, monitors, count);
                return monitors;
            }
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetMonitors(Handle, value?.ToArray(), value?.Length ?? 0));
        }

        public bool IsMultimon
        {
            get => NativeApi.HzRemoteContext.IsMultimon(Handle);
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetMultimon(Handle, value));
        }

        public bool IsFullscreen
        {
            get => NativeApi.HzRemoteContext.IsFullscreen(Handle);
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetFullscreen(Handle, value));
        }

        /// <summary>
        /// Recomputed on every access from the native initial size and converted with
        /// ToHorizonSize.
        /// </summary>
        public HorizonSize InitialViewSize => NativeApi.HzRemoteContext.GetInitialViewSize(Handle).ToHorizonSize();

        public HorizonDesktopLayout DesktopLayout
        {
            // DesktopLayout follows the same direct-get, dispatched-set pattern as the other
            // native-backed properties.
            get => NativeApi.HzRemoteContext.GetDesktopLayout(Handle);
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetDesktopLayout(Handle, value));
        }

        /// <summary>
        /// The protocol is read from the session this context belongs to.
        /// </summary>
        public HorizonProtocol Protocol => Session.Protocol;

        public event HorizonEventHandler<HorizonFolderRedirectionMode> FolderRedirectionReady;
        public event HorizonEventHandler<bool> NetworkQualitySettingEnableDisplayUpdate;
        public event HorizonEventHandler<uint> NetworkQualitySettingIntervalUpdate;
        public event HorizonEventHandler<HorizonOperationState> FileDragDrop;
        public event HorizonEventHandler<HorizonOperationState> FileCopyPaste;
        public event HorizonEventHandler Reconnected;
        public event HorizonEventHandler Reconnecting;
        public event HorizonEventHandler NetworkRecovered;
        public event HorizonEventHandler NetworkLost;
        public event HorizonEventHandler<bool> VisibilityChanged;
        public event HorizonEventHandler<IHorizonFido2Message> Fido2GetPinCode;
        public event HorizonEventHandler<IHorizonFido2Message> Fido2SetPinCode;
        public event HorizonEventHandler<IHorizonFido2Message> Fido2SetPinSuccess;
        public event HorizonEventHandler<IHorizonFido2Message> Fido2OperateSecurityKey;
        public event HorizonEventHandler<IHorizonFido2Message> Fido2CancelOperation;
        public event HorizonEventHandler<IHorizonFido2Message> Fido2SelectCredential;
        public event HorizonEventHandler<HorizonHotKey> HookedHotKeyPressed;
        public event HorizonEventHandler GeolocationRedirectionRequested;

        /// <summary>
        /// Delegates to ConnectOverride, which passes the initial view size to the session's
        /// Connect.
        /// </summary>
        public bool Connect()
        {
            return ConnectOverride();
        }

        /// <summary>
        /// InitialViewSize is read twice, once per dimension, so the native size is queried twice.
        /// The int casts drop any fraction, so a width of 1280.6 becomes 1280.
        /// </summary>
        private bool ConnectOverride()
        {
            return Session.Connect(
                (int)InitialViewSize.Width,
                (int)InitialViewSize.Height);
        }

        /// <summary>
        /// The URL is logged on the caller's thread before the native call is dispatched.
        /// </summary>
        public void AddRedirectUrl(string url)
        {
            HorizonLog.Info("AddRedirectUrl called with url: {0}", url);
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.AddRedirectUrl(Handle, url);
            });
        }

        /// <summary>
        /// The folder setting is created and disposed inside the dispatched lambda, so its native
        /// handle exists only for the duration of the SetFolderRedirection call. A null
        /// sharingFolders is passed through to the setting as null.
        /// </summary>
        public bool SetFolderRedirection(bool autoAccessRemovable, IEnumerable<string>? sharingFolders)
        {
            bool result = Dispatcher.Invoke(() =>
            {
                using var setting = new HorizonFolderRedirectionSetting(autoAccessRemovable, sharingFolders);
                return NativeApi.HzRemoteContext.SetFolderRedirection(Handle, setting.Handle);
            });

            if (!result)
            {
                string foldersStr = string.Empty;
                // On failure, each folder is appended after a newline for the log. For example,
                // folders "A" and "B" produce "\nA\nB"; a null list leaves the string empty.
                sharingFolders?.ToList()?.ForEach(folder => foldersStr += "\n" + folder);
                HorizonLog.Warn("Failed to set CDR setting: accessRemovable = {0}, sharingFolders:{1}.",
                    autoAccessRemovable,
                    foldersStr);
            }

            return result;
        }

        /// <summary>
        /// Cancellation is dispatched synchronously and returns nothing, so callers learn of the
        /// outcome only through the progress or error events.
        /// </summary>
        public void CancelFileCopyPaste()
        {
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.CancelFileCopying(Handle);
            });
        }

        public void CancelFileDragDrop()
        {
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.CancelFileCopying(Handle);
            });
        }

        /// <summary>
        /// Tells the native context that the local display configuration changed; the call is
        /// dispatched synchronously.
        /// </summary>
        public void DisplayChanged()
        {
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.NotifyDisplayChanged(Handle);
            });
        }

        /// <summary>
        /// Called directly without the dispatcher. Each item becomes a drive through
        /// HorizonFactory, and the native list is freed by HzStorageDrive.FreeList when the using
        /// scope ends.
        /// </summary>
        public List<IHorizonStorageDrive> EnumerateStorageDrives()
        {
            var native = NativeApi.HzRemoteContext.EnumerateStorageDrives(Handle);
            var result = new List<IHorizonStorageDrive>();
            using var list = new HorizonList(native, NativeApi.HzStorageDrive.FreeList);
            foreach (var item in list)
            {
                result.Add(HorizonFactory.CreateStorageDrive(item));
            }

            return result;
        }

        /// <summary>
        /// The native result carries both a device list and a session state. Only usbDeviceList is
        /// wrapped and freed here; UsbRedirectionState reads the state from a separate call.
        /// </summary>
        public List<IHorizonUsbDevice> EnumerateUsbDevices()
        {
            var native = NativeApi.HzRemoteContext.EnumerateUsbDevices(Handle);
            var result = new List<IHorizonUsbDevice>();
            using var list = new HorizonList(native.usbDeviceList, NativeApi.HzUsbDevice.FreeList);
            foreach (var item in list)
            {
                result.Add(new HorizonUsbDevice(item));
            }

            return result;
        }

        /// <summary>
        /// The HzHotKey struct is filled on the caller's side and captured by value. The native
        /// registration is queued with Dispatcher.InvokeAsync and not awaited.
        /// </summary>
        public void RegisterHookedHotKey(uint key, uint modifier)
        {
            var hotKey = new HzHotKey()
            {
                key = key,
                modifier = modifier
            };
            Dispatcher.InvokeAsync(() =>
            {
                NativeApi.HzRemoteContext.RegisterHookedHotKey(Handle, hotKey);
            });
        }

        public void RequestGrab(uint delayMS)
        {
            // Handle is copied to a local before the zero check, so the dispatched lambda uses
            // exactly the value that passed the check. A zero handle only logs a warning and
            // returns.
            var ptr = Handle;
            if (ptr == IntPtr.Zero)
            {
                HorizonLog.Warn("RequestGrab: Handle is zero/invalid");
                return;
            }

            // Grab is queued asynchronously, while ungrab below uses the synchronous
            // Dispatcher.Invoke.
            Dispatcher.InvokeAsync(() =>
            {
                NativeApi.HzRemoteContext.RequestGrab(ptr, delayMS);
            });
        }

        public void RequestUngrab()
        {
            // Uses the same zero-handle guard as RequestGrab, with the checked value captured for
            // the lambda.
            var ptr = Handle;
            if (ptr == IntPtr.Zero)
            {
                HorizonLog.Warn("RequestUngrab: Handle is zero/invalid");
                return;
            }

            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.RequestUngrab(ptr);
            });
        }

        public void SendCAD()
        {
            // Uses the same copy-and-check guard on Handle; with a zero handle nothing is sent.
            var ptr = Handle;
            if (ptr == IntPtr.Zero)
            {
                HorizonLog.Warn("SendCAD: Handle is zero/invalid");
                return;
            }

            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SendCAD(ptr);
            });
        }

        public void SendScreenCapture()
        {
            // Full-screen capture, guarded against a zero handle like the other send methods.
            var ptr = Handle;
            if (ptr == IntPtr.Zero)
            {
                HorizonLog.Warn("SendScreenCapture: Handle is zero/invalid");
                return;
            }

            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SendScreenCapture(ptr);
            });
        }

        public void SendScreenCapture(int left, int top, int width, int height)
        {
            // The rectangle values are passed to native code as given, with no bounds checking
            // here.
            var ptr = Handle;
            if (ptr == IntPtr.Zero)
            {
                HorizonLog.Warn("SendScreenCapture: Handle is zero/invalid");
                return;
            }

            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SendScreenCaptureWithRect(ptr, left, top, width, height);
            });
        }

        public void SetActivated(bool activated)
        {
        }

        public void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>>? vidpidList)
        {
            // A null or empty set gives count 0 and an empty array. Otherwise each tuple maps
            // Item1 to vid and Item2 to pid, so {(1, 2)} becomes one id with vid 1 and pid 2. The
            // native call is made directly, without the dispatcher.
            var count = vidpidList?.Count ?? 0;
            HorizonUsbDeviceId[]? deviceIds = count == 0
                                         ? new HorizonUsbDeviceId[0]
                                         : vidpidList?.Select(v => new HorizonUsbDeviceId { vid = v.Item1, pid = v.Item2 }).ToArray();
            NativeApi.HzRemoteContext.SetAutoConnectUsbDevicesOnInsert(Handle, deviceIds, count);
        }

        public void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>>? vidpidList)
        {
            // Same conversion as the on-insert variant; only the native function differs.
            var count = vidpidList?.Count ?? 0;
            HorizonUsbDeviceId[]? deviceIds = count == 0
                                         ? new HorizonUsbDeviceId[0]
                                         : vidpidList?.Select(v => new HorizonUsbDeviceId { vid = v.Item1, pid = v.Item2 }).ToArray();
            NativeApi.HzRemoteContext.SetAutoConnectUsbDevicesOnStartup(Handle, deviceIds, count);
        }

        public void SetAutoSyncToggleKeysMode(HorizonToggleKeysSyncMode syncMode)
        {
            // Passes the sync mode enum straight to native code.
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SetAutoSyncToggleKeysMode(Handle, syncMode);
            });
        }

        public void SetEnableWebRTCRedirection(bool enabled)
        {
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SetEnableWebRTCRedirection(Handle, enabled);
            });
        }

        public void SetFitToViewer(bool fitToViewer)
        {
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SetFitToViewer(Handle, fitToViewer);
            });
        }

        public void SetSendHookedKeysToHostEnabled(bool enabled)
        {
            // Queued asynchronously, like hot-key registration, so the setting may not be applied
            // yet when this returns.
            Dispatcher.InvokeAsync(() =>
            {
                NativeApi.HzRemoteContext.SetSendHookedKeysToHostEnabled(Handle, enabled);
            });
        }

        public void SetSessionEnabled(bool enabled)
        {
        }

        public void ShowOverlayContent(byte[] data, int dataLength, double width, double height, int titleBarHeight, int toolbarHeight)
        {
            // Guarded against a zero handle, but the native call is made directly on the caller's
            // thread. dataLength is forwarded as given, alongside the array.
            var ptr = Handle;
            if (ptr == IntPtr.Zero)
            {
                HorizonLog.Warn("ShowOverlayContent: Handle is zero/invalid");
                return;
            }
            NativeApi.HzRemoteContext.ShowOverlayContent(ptr, data, dataLength, width, height, titleBarHeight, toolbarHeight);
        }

        public void HideOverlayContent()
        {
            // Same direct, guarded call pattern as ShowOverlayContent.
            var ptr = Handle;
            if (ptr == IntPtr.Zero)
            {
                HorizonLog.Warn("HideOverlayContent: Handle is zero/invalid");
                return;
            }
            NativeApi.HzRemoteContext.HideOverlayContent(ptr);
        }

        public void SetFullResolutionForRetinaEnabled(bool enable)
        {
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SetFullResolutionForRetinaEnabled(Handle, enable);
            });
        }

        public void StateChanged()
        {
            // A notification with no arguments, dispatched synchronously.
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.NotifyStateChanged(Handle);
            });
        }

        public void WorkAreaChanged()
        {
        }

        public void RemoteDpiScalingChanged(int newDpi)
        {
            // Queued with InvokeAsync, so the DPI change is not applied before this returns; the
            // resolution change below behaves the same way.
            Dispatcher.InvokeAsync(() =>
            {
                NativeApi.HzRemoteContext.SetRemoteDpiScaling(Handle, newDpi);
            });
        }

        public void RemoteResolutionChanged(int newWidth, int newHeight)
        {
            Dispatcher.InvokeAsync(() =>
            {
                NativeApi.HzRemoteContext.SetRemoteResolution(Handle, newWidth, newHeight);
            });
        }

        public void SetWebrtcSharingPerm(IHorizonWebrtcSharing result)
        {
            // Passes the handle of the given sharing object straight to native code without the
            // dispatcher; result must not be null.
            NativeApi.HzRemoteContext.SetWebrtcSharingPerm(Handle, result.Handle);
        }

        public event HorizonEventHandler<IHorizonWebrtcSharing> WebrtcSharingPermRequested;

        public void SetLocalIMEEnable(bool enabled)
        {
            Dispatcher.Invoke(() =>
            {
                NativeApi.HzRemoteContext.SetLocalIMEEnable(Handle, enabled);
            });
        }

        public bool SetGeolocationRedirectionEnabled(bool enabled)
        {
            // Returns the native result through Dispatcher.Invoke, which hands back the lambda's
            // value.
            return Dispatcher.Invoke(() =>
            {
                return NativeApi.HzRemoteContext.SetGeolocationRedirectionEnabled(Handle, enabled);
            });
        }

        /// <summary>
        /// The PIN is turned into a plain string inside the dispatched lambda and passed to native
        /// code with the message's handle. The method returns false if the native call returns
        /// false or throws; both cases are logged, and the exception is not rethrown.
        /// </summary>
        public bool SubmitFido2PinCode(IHorizonFido2Message message, SecureString pin)
        {
            bool result = false;
            try
            {
                result = Dispatcher.Invoke(() =>
                {
                    return NativeApi.HzRemoteContext.InputFido2PinCode(
                        Handle,
                        message.Handle,
                        pin.ToPlainString());
                });

                if (!result)
                {
                    HorizonLog.Error("HzRemoteContext_InputFido2PinCode is not correctly executed. this can be caused by null HorizonFido2Message or"
                        + "remote authentication processing exception.");
                }
            }
            catch (Exception ex)
            {
                HorizonLog.Error("Failed to invoke SDK function HzRemoteContext_InputFido2PinCode, " + "exception: {0}", ex.Message);
            }

            return result;
        }

        public bool SubmitFido2SetPinCode(IHorizonFido2Message message, SecureString pin, SecureString confirmPin)
        {
            bool result = false;
            try
            {
                // Only pin is passed to SetFido2PinCode. Failure handling matches
                // SubmitFido2PinCode: false is logged, and exceptions are caught and turn into a
                // false result.
                result = Dispatcher.Invoke(() =>
                {
                    return NativeApi.HzRemoteContext.SetFido2PinCode(
                        Handle,
                        message.Handle,
                        pin.ToPlainString());
                });

                if (!result)
                {
                    HorizonLog.Error("HzRemoteContext_SetFido2PinCode is not correctly executed. this can be caused by null HorizonFido2Message or"
                        + "remote authentication processing exception.");
                }
            }
            catch (Exception ex)
            {
                HorizonLog.Error("Failed to invoke SDK function HzRemoteContext_SetFido2PinCode, " + "exception: {0}", ex.Message);
            }

            return result;
        }

        /// <summary>
        /// The credential checks here only affect logging. For example, with three credentials and
        /// selectedIndex 3, a warning reports range [0-2], but the index is still submitted to
        /// native code. If Credentials is null, no logging happens.
        /// </summary>
        public bool SubmitFido2CredentialSelection(IHorizonFido2Message message, int selectedIndex)
        {
            // Log the selected credential for debugging
            if (message?.Credentials != null)
            {
                var credList = message.Credentials.ToList();
                if (selectedIndex >= 0 && selectedIndex < credList.Count)
                {
                    HorizonLog.Info("Selected Credential: {0}", credList[selectedIndex] ?? "(null)");
                }
                else
                {
                    HorizonLog.Warn("WARNING: Selected index {0} out of range [0-{1}]", selectedIndex, credList.Count - 1);
                }
            }

            bool result = false;
            try
            {
                // The native side receives selectedIndex unchanged and decides whether it is
                // valid; its false result is logged below.
                result = Dispatcher.Invoke(() =>
                {
                    return NativeApi.HzRemoteContext.SubmitFido2CredentialSelection(
                        Handle,
                        message.Handle,
                        selectedIndex);
                });

                if (!result)
                {
                    HorizonLog.Error("HzRemoteContext_SubmitFido2CredentialSelection FAILED! This can be caused by null HorizonFido2Message, " +
                        "selectedIndex out of range, or remote authentication processing exception.");
                }
            }
            catch (Exception ex)
            {
                HorizonLog.Error("Failed to invoke SDK function HzRemoteContext_SubmitFido2CredentialSelection, " + "exception: {0}", ex.Message);
            }

            return result;
        }

        public bool CancelFido2Operation(IHorizonFido2Message message)
        {
            // result starts as false, so an exception thrown before the assignment still leaves
            // false to return.
            bool result = false;
            try
            {
                // A false result from the native call is logged.
                if (!(result = Dispatcher.Invoke(() =>
                {
                    return NativeApi.HzRemoteContext.CancelFido2Operation(
                        Handle,
                        message.Handle);
                })))
                {
                    HorizonLog.Error("HzRemoteContext_CancelFido2Operation is not correctly executed, this can be caused by null HorizonFido2Message or"
                        + "remote authentication processing exception.");
                }
            }
            catch (Exception ex)
            {
                HorizonLog.Error("Failed to invoke SDK function HzRemoteContext_CancelFido2Operation, " + "exception: {0}", ex.Message);
            }

            // The method returns false if the native call fails or throws.
            return result;
        }

        protected override void DisposeHandle()
        {
            // Releases the native remote context; after this, Handle must not be passed to any
            // HzRemoteContext function.
            NativeApi.HzRemoteContext.Free(Handle);
        }

        public IHorizonRemoteHost? RemoteHost
        {
            get => null;
        }

        /// <summary>
        /// Set-only; the window handle is forwarded through Dispatcher.Invoke.
        /// </summary>
        public IntPtr TopWindow
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetTopWindow(Handle, value));
        }

        public IntPtr RemoteWindow
        {
            // Each read goes through Dispatcher.Invoke and returns the native window handle from
            // the lambda.
            get => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.GetRemoteWindow(Handle));
        }

        /// <summary>
        /// The Rdp properties from here on are all set-only. Each forwards one value to its own
        /// native setter through Dispatcher.Invoke, with no validation or caching on the managed
        /// side.
        /// </summary>
        public int RdpColorDepth
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpColorDepth(Handle, value));
        }

        public int RdpAudioRedirectionMode
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpAudioRedirectionMode(Handle, value));
        }

        public int RdpKeyboardHookMode
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpKeyboardHookMode(Handle, value));
        }

        public int RdpBitmapCacheSize
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpBitmapCacheSize(Handle, value));
        }

        public int RdpBitmapVirtualCacheSize
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpBitmapVirtualCacheSize(Handle, value));
        }

        public int RdpBitmapVirtualCache16BppSize
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpBitmapVirtualCache16BppSize(Handle, value));
        }

        public int RdpBitmapVirtualCache24BppSize
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpBitmapVirtualCache24BppSize(Handle, value));
        }

        public int RdpBitmapVirtualCache32BppSize
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpBitmapVirtualCache32BppSize(Handle, value));
        }

        /// <summary>
        /// The boolean Rdp toggles below follow the same set-only, dispatched pattern as the
        /// numeric Rdp settings above.
        /// </summary>
        public bool RdpDisableWallpaper
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpDisableWallpaper(Handle, value));
        }

        public bool RdpDisableFullWindowDrag
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpDisableFullWindowDrag(Handle, value));
        }

        public bool RdpDisableMenuAnimations
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpDisableMenuAnimations(Handle, value));
        }

        public bool RdpDisableTheming
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpDisableTheming(Handle, value));
        }

        public bool RdpEnableEnhancedGraphics
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpEnableEnhancedGraphics(Handle, value));
        }

        public bool RdpDisableCursorShadow
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpDisableCursorShadow(Handle, value));
        }

        public bool RdpRedirectDrives
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpRedirectDrives(Handle, value));
        }

        public bool RdpAudioRedirectionEnable
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpAudioRedirectionEnable(Handle, value));
        }

        public bool RdpRedirectPrinters
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpRedirectPrinters(Handle, value));
        }

        public bool RdpRedirectPorts
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpRedirectPorts(Handle, value));
        }

        public bool RdpRedirectSmartCards
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpRedirectSmartCards(Handle, value));
        }

        public bool RdpRedirectClipboard
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpRedirectClipboard(Handle, value));
        }

        public bool RdpEnableCompression
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpEnableCompression(Handle, value));
        }

        public bool RdpShadowBitmap
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpShadowBitmap(Handle, value));
        }

        public bool RdpCachePersistenceActive
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpCachePersistenceActive(Handle, value));
        }

        public bool RdpRedirectPlugAndPlayDevices
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpRedirectPlugAndPlayDevices(Handle, value));
        }

        public bool RdpFontSmoothing
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpFontSmoothing(Handle, value));
        }

        public bool RdpDesktopComposition
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpDesktopComposition(Handle, value));
        }

        /// <summary>
        /// Like every Rdp toggle, a value written here cannot be read back through this class.
        /// </summary>
        public bool RdpEnableAutoReconnect
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpEnableAutoReconnect(Handle, value));
        }

        public bool RdpRedirectAudioCapture
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpRedirectAudioCapture(Handle, value));
        }

        public bool RdpEnableCredSspSupport
        {
            set => Dispatcher.Invoke(() => NativeApi.HzRemoteContext.SetRdpEnableCredSspSupport(Handle, value));
        }
    }
}
