/*
 * Gives the remote context's event codes their own names while each value is taken from
 * HorizonEvent. An int or a HorizonEvent therefore casts to HzEvent without a lookup table, and
 * the two numberings cannot drift apart.
 */
namespace Horizon.Client.SDK.NativeApi;

/// <summary>
/// The engine events a remote context receives. They share the server's numbering; the server's
/// handler leaves these codes alone.
/// </summary>
internal enum HzEvent
{
    /// <summary>
    /// Order here need not follow HorizonEvent; only the assigned values matter.
    /// </summary>
    OnReconnecting = HorizonEvent.SessionReconnecting,
    OnReconnected = HorizonEvent.SessionReconnected,
    OnFileCopyPasteProgressUpdated = HorizonEvent.FileCopyPasteProgress,
    OnFileCopyPasteError = HorizonEvent.FileCopyPasteError,
    OnFileDragDropProgressUpdated = HorizonEvent.FileDragDropProgress,
    OnFileDragDropError = HorizonEvent.FileDragDropError,
    OnGeolocationRedirectionRequested = HorizonEvent.GeolocationRedirectionRequested,
    /// <summary>
    /// Names here differ from the HorizonEvent members they alias, such as OnFido2GetPIN for
    /// Fido2GetPinCode, so searching by one name misses the other.
    /// </summary>
    OnFido2GetPIN = HorizonEvent.Fido2GetPinCode,
    OnFido2MakeCredential = HorizonEvent.Fido2MakeCredential,
    OnFido2GetAssertion = HorizonEvent.Fido2GetAssertion,
    OnFido2OperateSecurityKey = HorizonEvent.Fido2DeviceNeedInsert,
    OnFido2SetPIN = HorizonEvent.Fido2SetPinCode,
    OnFido2SetPinSuccessfully = HorizonEvent.Fido2SetPinSuccess,
    OnFido2SelectCredential = HorizonEvent.Fido2SelectCredential,
    OnFido2PrepareCompleted = HorizonEvent.Fido2Close,
    OnNetworkRecovered = HorizonEvent.NetworkRecovered,
    OnNetworkLost = HorizonEvent.NetworkLost,
    OnVisibilityChanged = HorizonEvent.SessionVisibilityChanged,
    OnScreenCaptureReady = HorizonEvent.ScreenCaptureFunctionReady,
    OnGrabStateChanged = HorizonEvent.GrabStateChanged,
    OnFolderRedirectionReady = HorizonEvent.FolderRedirectionReady,
    OnNetworkQualityUpdated = HorizonEvent.NetworkQualityUpdated,
    OnShowAppSignInWindow = HorizonEvent.ShowAppSignInWindow,
}
