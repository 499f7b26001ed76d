// Stand-in for the native engine, which can't be had: the exports with no behaviour here (gen_plain.py keeps them in step with the SDK).
#include <string.h>
#include "exports.h"
int32_t HzAuthInfo_GetBiometricsCredentialCacheTimeout(void* a0) { return 0; }
const char* HzAuthInfo_GetCodeChallenge(void* a0) { return (void*)0; }
const char* HzAuthInfo_GetCodeChallengeMethod(void* a0) { return (void*)0; }
int32_t HzAuthInfo_GetCredentialCacheTimeout(void* a0) { return 0; }
const char* HzAuthInfo_GetNewPin(void* a0) { return (void*)0; }
void* HzAuthInfo_GetSelectedSmartCardCert(void* a0) { return (void*)0; }
bool HzAuthInfo_HasPartnerAppCredential(void* a0) { return 0; }
bool HzAuthInfo_IsPinBlocked(void* a0) { return 0; }
bool HzAuthInfo_IsSmartCardUsernameHintEnabled(void* a0) { return 0; }
void* HzCertificate_GetX509(void* a0) { return (void*)0; }
void* HzCertificates_GetX509Chain(void* a0) { return (void*)0; }
void HzClient_DisableOnlineRevocationCheck(int32_t a0) { }
bool HzClient_GetCanAzureActiveDirectoryLogin(void) { return 0; }
bool HzClient_GetCanLogInAsCurrentUser(void) { return 0; }
bool HzClient_GetHardwareSupportsAV1(void) { return 0; }
bool HzClient_GetHardwareSupportsHEVC(void) { return 0; }
bool HzClient_GetHardwareSupportsHEVCHDR(void) { return 0; }
bool HzClient_GetHardwareSupportsHEVCYUV444(void) { return 0; }
int32_t HzClient_GetHznProtectServiceStatus(void) { return 0; }
uint32_t HzClient_GetRtavVersion(void) { return 0; }
bool HzClient_IsHznProtectMyselfProtected(void) { return 0; }
bool HzClient_IsHznProtectSupported(void) { return 0; }
void HzClient_SetAllowDataSharing(int32_t a0) { }
void HzClient_SetBENITServerConnectionMode(const char* a0) { }
void HzClient_SetBENITServerTcpConnectCount(uint32_t a0) { }
void HzClient_SetBENITServerUdpSendCount(uint32_t a0) { }
void HzClient_SetBlastAllowProxy(int32_t a0) { }
void HzClient_SetBlastCloseTimeoutMsec(uint32_t a0) { }
void HzClient_SetBlastDynamicPathAllowed(int32_t a0) { }
void HzClient_SetCanDisableAVBuffering(int32_t a0) { }
void HzClient_SetCipherString(const char* a0) { }
void HzClient_SetCipherSuites(const char* a0) { }
void HzClient_SetClientAV1Allowed(int32_t a0) { }
void HzClient_SetClientBlastCodecAllowed(int32_t a0) { }
void HzClient_SetClientH264Allowed(int32_t a0) { }
void HzClient_SetClientH264YUV444Allowed(int32_t a0) { }
void HzClient_SetClientHEVCAllowed(int32_t a0) { }
void HzClient_SetClientHEVCYUV444Allowed(int32_t a0) { }
void HzClient_SetClientInfoSkipMachineDN(int32_t a0) { }
void HzClient_SetCodeMonitor(int32_t a0) { }
void HzClient_SetCollaborationAllowed(int32_t a0) { }
void HzClient_SetDefaultIconSize(int32_t a0, int32_t a1) { }
void HzClient_SetDeniedMacAddressList(void* a0) { }
void HzClient_SetEventBasedScrollingEnabled(int32_t a0) { }
void HzClient_SetExternalDeploymentEnabled(int32_t a0) { }
void HzClient_SetForceUnityPaused(int32_t a0) { }
void HzClient_SetHomeSiteRedirectionEnabled(int32_t a0) { }
void HzClient_SetIpProtocolUsage(const char* a0) { }
void HzClient_SetLocalizedMessageDomain(const char* a0) { }
void HzClient_SetLocalizedMessagePath(const char* a0) { }
void HzClient_SetLoginScreenLongevityEnabled(int32_t a0) { }
void HzClient_SetPublicClient(int32_t a0) { }
void HzClient_SetRunCodeAsSystem(int32_t a0) { }
void HzClient_SetSecondaryCertMode(int32_t a0) { }
void HzClient_SetServersTrustedForCreds(void* a0) { }
void HzClient_SetSignatureAlgorithms(const char* a0) { }
void HzClient_SetStrictCertRevocationCheck(int32_t a0) { }
void HzClient_SetSupportedGroups(const char* a0) { }
void HzClient_SetTlsVerRange(HzTlsVerRange a0) { }
void HzClient_SetUnityModeTimeout(uint32_t a0) { }
void HzClient_SetUsbVirtualChannelEnabled(int32_t a0) { }
void HzClient_SetWindowsHelloForBusinessCredentialsDisabled(int32_t a0) { }
uint32_t HzDebug_GetLastEvent(void) { return 0; }
bool HzEntitlement_CreateShortcuts(void* a0, int32_t a1) { return 0; }
const char* HzEntitlement_GetAppPreferredIcon(void* a0) { return (void*)0; }
void* HzEntitlement_GetEntitlementFolders(void* a0) { return (void*)0; }
void* HzEntitlement_GetJumpListIconWithPath(void* a0) { return (void*)0; }
int32_t HzEntitlement_GetMonitors(void* a0, void* a1, int32_t a2) { return 0; }
void* HzEntitlement_GetShortcutIconPath(void* a0) { return (void*)0; }
int32_t HzEntitlement_GetSource(void* a0) { return 0; }
void HzEntitlement_SetAudioOutDevice(void* a0, const char* a1, const char* a2) { }
void HzEntitlement_SetAutoConnectUsbDevicesOnInsert(void* a0, void* a1, int32_t a2) { }
void HzEntitlement_SetAutoConnectUsbDevicesOnStartup(void* a0, void* a1, int32_t a2) { }
void HzEntitlement_SetFilePathList(void* a0, void* a1) { }
void HzEntitlement_SetFullResolutionForRetinaEnabled(void* a0, int32_t a1) { }
void HzEntitlement_SetMonitors(void* a0, void* a1, int32_t a2) { }
void HzEntitlement_SetSamlArtifact(void* a0, const char* a1) { }
void* HzExternalRemoteWindowProvider_AddEventHandler(void* a0, HzEventCb a1, void* a2) { return (void*)0; }
void* HzExternalRemoteWindowProvider_Create(void* a0) { return (void*)0; }
void HzExternalRemoteWindowProvider_Free(void* a0) { }
void* HzExternalRemoteWindow_AddEventHandler(void* a0, HzEventCb a1, void* a2) { return (void*)0; }
void HzExternalRemoteWindow_Close(void* a0) { }
void HzExternalRemoteWindow_Free(void* a0) { }
void* HzExternalRemoteWindow_GetView(void* a0) { return (void*)0; }
bool HzExternalRemoteWindow_HandleEvent(void* a0, void* a1) { return 0; }
void HzExternalRemoteWindow_ResizeView(void* a0, double a1, double a2) { }
void* HzExternalRemoteWindow_SetWindow(void* a0, void* a1) { return (void*)0; }
void HzKeyMapping_EnsureProfileExists(void) { }
const char* HzKeyMapping_GetCurrentKeyboardDisplayName(void) { return (void*)0; }
const char* HzKeyMapping_GetCurrentLanguageKeyboardId(void) { return (void*)0; }
int32_t HzKeyMapping_GetDefault(void* a0, void* a1) { return 0; }
int32_t HzKeyMapping_GetLanguageSpecificKeyMappings(void* a0, void* a1) { return 0; }
bool HzKeyMapping_IsValidObjcMethodName(const char* a0) { return 0; }
uint16_t HzKeyMapping_ScancodeToCharacter(int32_t a0) { return 0; }
const char* HzKeyMapping_ScancodeToString(int32_t a0, int32_t a1) { return (void*)0; }
void* HzKeyMapping_Validate(void* a0) { return (void*)0; }
void HzMainWindowDialogObserver_OnDialogClosed(void) { }
void HzMainWindowDialogObserver_OnDialogOpened(void) { }
void HzMainWindowViewObserver_OnViewChanged(void* a0, void* a1) { }
int32_t HzPluginInfo_IsInstallWithoutClient(void* a0) { return 0; }
void HzRemoteContext_AddRedirectUrl(void* a0, const char* a1) { }
bool HzRemoteContext_ApplyFolderRedirectionSetting(void* a0, void* a1) { return 0; }
void HzRemoteContext_CancelDnDFileCopying(void* a0) { }
void* HzRemoteContext_EnumerateStorageDrives(void* a0) { return (void*)0; }
HzUsbDeviceEnumResult HzRemoteContext_EnumerateUsbDevices(void* a0) { HzUsbDeviceEnumResult r; memset(&r, 0, sizeof r); return r; }
bool HzRemoteContext_GetAllowDisplayScaling(void* a0) { return 0; }
bool HzRemoteContext_GetAutoConnectUsbOnInsert(void* a0) { return 0; }
bool HzRemoteContext_GetAutoConnectUsbOnStartup(void* a0) { return 0; }
int32_t HzRemoteContext_GetMonitors(void* a0, void* a1, int32_t a2) { return 0; }
bool HzRemoteContext_GetRelativeMouseEnabled(void* a0) { return 0; }
void* HzRemoteContext_GetRemoteWindow(void* a0) { return (void*)0; }
void* HzRemoteContext_GetRunningApplications(void* a0) { return (void*)0; }
void HzRemoteContext_HideOverlayContent(void* a0) { }
bool HzRemoteContext_IsRelativeMouseSupported(void* a0) { return 0; }
bool HzRemoteContext_IsSyncToggleKeysSupported(void* a0) { return 0; }
void HzRemoteContext_NotifyDisplayChanged(void* a0) { }
void HzRemoteContext_NotifyStateChanged(void* a0) { }
void HzRemoteContext_RegisterHookedHotKey(void* a0, HzHotKey a1) { }
void HzRemoteContext_RequestGrab(void* a0, uint32_t a1) { }
void HzRemoteContext_RequestUngrab(void* a0) { }
void HzRemoteContext_SetAllowDisplayScaling(void* a0, int32_t a1) { }
void HzRemoteContext_SetAutoConnectUsbDevicesOnInsert(void* a0, void* a1, int32_t a2) { }
void HzRemoteContext_SetAutoConnectUsbDevicesOnStartup(void* a0, void* a1, int32_t a2) { }
void HzRemoteContext_SetAutoConnectUsbOnInsert(void* a0, int32_t a1) { }
void HzRemoteContext_SetAutoConnectUsbOnStartup(void* a0, int32_t a1) { }
void HzRemoteContext_SetAutoSyncToggleKeysMode(void* a0, int32_t a1) { }
void HzRemoteContext_SetClientBCREnabled(void* a0, int32_t a1) { }
void HzRemoteContext_SetClientHTML5MMREnabled(void* a0, int32_t a1) { }
void HzRemoteContext_SetClientMMREnabled(void* a0, int32_t a1) { }
void HzRemoteContext_SetClientTeamsOptimizationEnabled(void* a0, int32_t a1) { }
void HzRemoteContext_SetEnableWebRTCRedirection(void* a0, int32_t a1) { }
void HzRemoteContext_SetFitToViewer(void* a0, int32_t a1) { }
void HzRemoteContext_SetFullResolutionForRetinaEnabled(void* a0, int32_t a1) { }
bool HzRemoteContext_SetGeolocationRedirectionEnabled(void* a0, int32_t a1) { return 0; }
void HzRemoteContext_SetLocalIMEEnabled(void* a0, int32_t a1) { }
void HzRemoteContext_SetMonitors(void* a0, void* a1, int32_t a2) { }
void HzRemoteContext_SetRdpAudioRedirectionEnable(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpAudioRedirectionMode(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpBitmapCacheSize(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpBitmapVirtualCache16BppSize(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpBitmapVirtualCache24BppSize(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpBitmapVirtualCache32BppSize(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpBitmapVirtualCacheSize(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpCachePersistenceActive(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpColorDepth(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpDesktopComposition(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpDisableCursorShadow(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpDisableFullWindowDrag(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpDisableMenuAnimations(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpDisableTheming(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpDisableWallpaper(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpEnableAutoReconnect(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpEnableCompression(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpEnableCredSspSupport(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpEnableEnhancedGraphics(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpFontSmoothing(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpKeyboardHookMode(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpRedirectAudioCapture(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpRedirectClipboard(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpRedirectDrives(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpRedirectPlugAndPlayDevices(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpRedirectPorts(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpRedirectPrinters(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpRedirectSmartCards(void* a0, int32_t a1) { }
void HzRemoteContext_SetRdpShadowBitmap(void* a0, int32_t a1) { }
void HzRemoteContext_SetRelativeMouseEnabled(void* a0, int32_t a1) { }
void HzRemoteContext_SetRemoteDpiScaling(void* a0, int32_t a1) { }
void HzRemoteContext_SetRemoteResolution(void* a0, int32_t a1, int32_t a2) { }
void HzRemoteContext_SetSendHookedKeysToHostEnabled(void* a0, int32_t a1) { }
void HzRemoteContext_SetWebrtcSharingPerm(void* a0, void* a1) { }
void HzRemoteContext_ShowOverlayContent(void* a0, void* a1, int32_t a2, double a3, double a4, int32_t a5, int32_t a6) { }
void* HzRemoteHost_Create(void* a0) { return (void*)0; }
void HzRemoteHost_Free(void* a0) { }
void* HzRunningApplication_Clone(void* a0) { return (void*)0; }
void HzRunningApplication_Free(void* a0) { }
void HzRunningApplication_FreeList(void* a0) { }
const char* HzRunningApplication_GetIcon(void* a0) { return (void*)0; }
const char* HzRunningApplication_GetName(void* a0) { return (void*)0; }
bool HzServer_InitiateSamlUnlock(void* a0, const char* a1, const char* a2) { return 0; }
bool HzServer_IsLastLogInAsCurrentUser(void* a0) { return 0; }
bool HzServer_IsResumingFromWakeUpUnderProgress(void* a0) { return 0; }
bool HzServer_IsWs1Mode(void* a0) { return 0; }
void HzServer_RevokeOta(void* a0, const char* a1) { }
void HzServer_SetAllowFallBackToNTLMEnabled(void* a0, int32_t a1) { }
void HzServer_SetAlwaysUseNTLMEnabled(void* a0, int32_t a1) { }
void HzServer_SetAzureActiveDirectoryClientId(void* a0, const char* a1) { }
void HzServer_SetAzureActiveDirectoryDeviceResourceUriPrefix(void* a0, const char* a1) { }
void HzServer_SetAzureActiveDirectoryLoginEnabled(void* a0, int32_t a1) { }
void HzServer_SetAzureActiveDirectoryLoginVADCEnabled(void* a0, int32_t a1) { }
void HzServer_SetAzureActiveDirectoryVADCAlwaysPromptEnabled(void* a0, int32_t a1) { }
void HzServer_SetClientType(void* a0, uint32_t a1) { }
void HzServer_SetOAuthCode(void* a0, const char* a1) { }
void HzServer_SetOAuthTenantDomain(void* a0, const char* a1) { }
void HzServer_SetPrelaunchAllow(void* a0, int32_t a1) { }
void HzServer_SetRecursiveUnlockEnabled(void* a0, int32_t a1) { }
void HzServer_SetRedirectUrl(void* a0, const char* a1) { }
void HzServer_SetSamlArtifact(void* a0, const char* a1) { }
bool HzServer_SubmitSecurIdPinChange(void* a0, const char* a1, const char* a2) { return 0; }
bool HzServer_UnlockDesktop(void* a0, const char* a1, const char* a2, const char* a3) { return 0; }
void* HzStorageDrive_AddEventHandler(void* a0, HzEventCb a1, void* a2) { return (void*)0; }
void* HzStorageDrive_Clone(void* a0) { return (void*)0; }
bool HzStorageDrive_Connect(void* a0) { return 0; }
bool HzStorageDrive_Disconnect(void* a0) { return 0; }
void HzStorageDrive_Free(void* a0) { }
void HzStorageDrive_FreeList(void* a0) { }
const char* HzStorageDrive_GetDescription(void* a0) { return (void*)0; }
const char* HzStorageDrive_GetName(void* a0) { return (void*)0; }
int32_t HzStorageDrive_GetState(void* a0) { return 0; }
void* HzUsbDevice_AddEventHandler(void* a0, HzEventCb a1, void* a2) { return (void*)0; }
void* HzUsbDevice_Clone(void* a0) { return (void*)0; }
int32_t HzUsbDevice_Connect(void* a0) { return 0; }
int32_t HzUsbDevice_ConnectTo(void* a0, void* a1) { return 0; }
int32_t HzUsbDevice_Disconnect(void* a0) { return 0; }
void HzUsbDevice_Free(void* a0) { }
void HzUsbDevice_FreeList(void* a0) { }
uint64_t HzUsbDevice_GetId(void* a0) { return 0; }
const char* HzUsbDevice_GetName(void* a0) { return (void*)0; }
int32_t HzUsbDevice_GetPid(void* a0) { return 0; }
int32_t HzUsbDevice_GetState(void* a0) { return 0; }
int32_t HzUsbDevice_GetVid(void* a0) { return 0; }
void HzWebrtcShareRequestToken_Free(void* a0) { }
bool HzWebrtcShareRequest_GetRequireReconnect(void* a0) { return 0; }
bool HzWebrtcShareRequest_GetSilent(void* a0) { return 0; }
void* HzWebrtcShareRequest_GetToken(void* a0) { return (void*)0; }
void* HzWebrtcShareResult_Create(void) { return (void*)0; }
void HzWebrtcShareResult_Free(void* a0) { }
void HzWebrtcShareResult_SetPermission(void* a0, int32_t a1) { }
void HzWebrtcShareResult_SetToken(void* a0, void* a1) { }
