/*
 * Holds a native updater handle made by HzClientUpdater.Create and freed by HzClientUpdater.Free
 * in DisposeHandle. One registered callback turns each engine event into one of five .NET events.
 * Payloads are read into managed values inside the callback, and only the raise is posted to the
 * UI dispatcher, so the posted delegates use managed copies alone. Commands run synchronously
 * through Dispatcher.Invoke and return the native result. A run goes Connect, then the Connected
 * event starts Search by itself, then NewVersionDetected or NewVersionNotFound, then Download with
 * its progress and DownloadResult, then Install with its progress and InstallResult.
 */
using System.Runtime.InteropServices;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Checks for, downloads and installs client updates through the engine's update service. Events
/// are raised on the UI thread.
/// </summary>
public class HorizonClientUpdater : HorizonObject, IHorizonClientUpdater
{
    /// <summary>
    /// The version found, as the engine sends it: four UTF-8 strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct HzClientVersion
    {
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string version;
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string marketVersion;
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string buildNumber;
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string whatIsNew;
    }

    /// <summary>
    /// Stays referenced for the updater's life and is disposed in DisposeManaged. Its second
    /// constructor argument is the step that registers the callback on Handle, with a zero
    /// user-data pointer.
    /// </summary>
    private readonly HorizonCdsEventCallback eventCallback;

    public HorizonClientUpdater() : base(HzClientUpdater.Create(), true)
    {
        eventCallback = new HorizonCdsEventCallback(
            (cdsEvent, args, userData) =>
            {
                switch (cdsEvent)
                {
                    // Connect does not call Search itself. Search runs here when the engine
                    // reports the connection, so a caller only needs Connect to start a check.
                    case HorizonCdsEvent.Connected:
                        // A connection is only made to look for a newer version.
                        Search();
                        break;
                    case HorizonCdsEvent.NewVersionFound:
                        // Copies the four UTF-8 strings into a managed struct now. The posted
                        // delegate captures the HorizonClientVersion built from that copy.
                        var found = Marshal.PtrToStructure<HzClientVersion>(args);
                        var version = new HorizonClientVersion
                        {
                            Version = found.version,
                            MarketVersion = found.marketVersion,
                            BuildNumber = found.buildNumber,
                            WhatIsNew = found.whatIsNew,
                        };
                        Dispatcher.UI.InvokeAsync(() => NewVersionDetected?.Invoke(version));
                        break;
                    case HorizonCdsEvent.AlreadyLatestVersion:
                        Dispatcher.UI.InvokeAsync(() => NewVersionNotFound?.Invoke());
                        break;
                    case HorizonCdsEvent.Downloading:
                    case HorizonCdsEvent.Verifying:
                    case HorizonCdsEvent.Extracting:
                    case HorizonCdsEvent.Installing:
                        // The payload points to the step's percentage (int32).
                        var task = new HorizonClientUpdateTask(
                            (HorizonAutoUpdateAction)(cdsEvent - HorizonCdsEvent.Downloading),
                            args == IntPtr.Zero ? 0 : Marshal.ReadInt32(args));
                        Dispatcher.UI.InvokeAsync(() => UpdateProgress?.Invoke(task));
                        break;
                    case HorizonCdsEvent.Downloaded:
                    case HorizonCdsEvent.DownloadFailed:
                        // One branch serves both outcomes: the flag is true only for Downloaded.
                        // It is read into a local so the posted delegate captures the value.
                        var downloaded = cdsEvent == HorizonCdsEvent.Downloaded;
                        Dispatcher.UI.InvokeAsync(() => DownloadResult?.Invoke(downloaded));
                        break;
                    case HorizonCdsEvent.Installed:
                    case HorizonCdsEvent.InstallFailed:
                        var installed = cdsEvent == HorizonCdsEvent.Installed;
                        Dispatcher.UI.InvokeAsync(() => InstallResult?.Invoke(installed));
                        break;
                }
            },
            callback => HzClientUpdater.AddEventHandler(Handle, callback, IntPtr.Zero));
    }

    public event HorizonEventHandler<HorizonClientVersion> NewVersionDetected;

    public event HorizonEventHandler NewVersionNotFound;

    public event HorizonEventHandler<IHorizonClientUpdateTask> UpdateProgress;

    public event HorizonEventHandler<bool> DownloadResult;

    public event HorizonEventHandler<bool> InstallResult;

    /// <summary>
    /// Runs the native call on the dispatcher and waits for its bool result.
    /// </summary>
    public bool Connect(string url) => Dispatcher.Invoke(() => HzClientUpdater.Connect(Handle, url));

    public bool Search() => Dispatcher.Invoke(() => HzClientUpdater.Search(Handle));

    public bool Download() => Dispatcher.Invoke(() => HzClientUpdater.Download(Handle));

    public bool Install(string installPath) => Dispatcher.Invoke(() => HzClientUpdater.Install(Handle, installPath));

    public bool Abort() => Dispatcher.Invoke(() => HzClientUpdater.Abort(Handle));

    protected override void DisposeManaged() => eventCallback.Dispose();

    protected override void DisposeHandle() => HzClientUpdater.Free(Handle);
}
