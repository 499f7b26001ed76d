/*
 * Declares the managed entry points into one native client library for a server connection object.
 * Create returns an opaque handle, every other function takes that handle as its first argument,
 * and Free releases it, so each handle's life runs from Create to Free. Most calls use runtime
 * DllImport stubs. The string-returning getters and two boolean queries use source-generated
 * LibraryImport stubs, which is why the class is partial. Results come back as one-byte booleans,
 * an enum, or raw pointers for lists, entitlements, certificates and shortcut results, and events
 * come back through the delegate registered with AddEventHandler.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Horizon.Client.SDK.NativeApi.Marshalling;

namespace Horizon.Client.SDK.NativeApi
{
    internal static partial class HzServer
    {
        /// <summary>
        /// Single library name shared by every import in the class. The runtime may try platform
        /// prefixes and extensions around it when probing, so renaming the native binary means
        /// changing only this constant.
        /// </summary>
        private const string __DllName = "clientSdkCPrimitive";

        /// <summary>
        /// ExactSpelling stops the runtime from also trying A- or W-suffixed export names, so each
        /// EntryPoint must match the native export text exactly. With no CharSet given, url is
        /// marshalled as an ANSI string: UTF-8 on Unix-like systems and the active code page on
        /// Windows. The LibraryImport entries further down state UTF-8 explicitly instead. The
        /// returned value is the handle that every other function here expects.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_Create", ExactSpelling=true)]
        public static extern nint Create(
            string url
        );

        /// <summary>
        /// Nothing on the managed side records that the handle was released, so the caller has to
        /// stop passing this value to any other function after this call.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_Free", ExactSpelling=true)]
        public static extern void Free(nint server);

        /// <summary>
        /// Argument bools here and in the other DllImport setters have no MarshalAs, so they use
        /// the default bool marshalling of four bytes. Return bools throughout the class are fixed
        /// to one byte by MarshalAs U1.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SetAnonymousLoginEnabled", ExactSpelling=true)]
        public static extern void SetAnonymousLoginEnabled(nint server, bool enabled);

        /// <summary>
        /// U1 makes the runtime read a single byte for the result instead of the four-byte default.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetAnonymousLoginEnabled", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetAnonymousLoginEnabled(nint server);

        /// <summary>
        /// Only a true or false result crosses the boundary; no error code or message comes back
        /// with it.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_Connect", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool Connect(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_Disconnect", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool Disconnect(nint server, bool fullyLogout);

        /// <summary>
        /// One string argument carries the identifier or name. Like every DllImport string here, it
        /// is copied into a temporary native buffer that lives only for the duration of the call.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_LogoffDesktop", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool LogoffDesktop(
            nint server,
            string idOrName
        );

        [DllImport(__DllName, EntryPoint="HzServer_LogoffDesktopAndReconnect", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool LogoffDesktopAndReconnect(
            nint server,
            string id
        );

        [DllImport(__DllName, EntryPoint="HzServer_LockSSO", ExactSpelling=true)]
        public static extern void LockSSO(nint server);

        /// <summary>
        /// RestartDesktop, ResetDesktop and ResetAppSession share one shape: the handle, an id
        /// string marshalled as ANSI, and a one-byte boolean result.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_RestartDesktop", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool RestartDesktop(
            nint server,
            string id
        );

        [DllImport(__DllName, EntryPoint="HzServer_ResetDesktop", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ResetDesktop(
            nint server,
            string id
        );

        [DllImport(__DllName, EntryPoint="HzServer_ResetAppSession", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ResetAppSession(
            nint server,
            string id
        );

        [DllImport(__DllName, EntryPoint="HzServer_RefreshLaunchItemList", ExactSpelling=true)]
        public static extern void RefreshLaunchItemList(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_DownloadAllIcons", ExactSpelling=true)]
        public static extern void DownloadAllIcons(nint server);

        /// <summary>
        /// The delegate is converted into a native function pointer. The runtime does not keep the
        /// delegate alive on behalf of native code, so the caller must hold a reference to that
        /// instance for as long as the library may invoke it, or the garbage collector can reclaim
        /// it. userData crosses unchanged as a pointer-sized value, and the returned nint is opaque
        /// to managed code.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_AddEventHandler", ExactSpelling=true)]
        public static extern nint AddEventHandler(
            nint server,
            HorizonEventDelegate eventCallbackFunc,
            nint userData
        );

        /// <summary>
        /// The code, tenant domain and redirect URI each go as separate null-terminated ANSI copies
        /// that are freed when the call returns. A null string argument reaches the native side as
        /// a null pointer.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SubmitOAuthCode", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitOAuthCode(
            nint server,
            string code,
            string tenantDomain,
            string redirectUri
        );

        [DllImport(__DllName, EntryPoint="HzServer_SubmitOAuthRefreshToken", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitOAuthRefreshToken(
            nint server,
            string token,
            string tenantDomain
        );

        /// <summary>
        /// The password is an ordinary managed string, and the runtime copies it into a temporary
        /// native buffer only for the duration of the call.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SubmitWindowsPassword", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitWindowsPassword(
            nint server,
            string user,
            string password,
            string domain
        );

        [DllImport(__DllName, EntryPoint="HzServer_SubmitWindowsPasswordChange", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitWindowsPasswordChange(
            nint server,
            string user,
            string oldPassword,
            string newPassword,
            string confirmPassword
        );

        [DllImport(__DllName, EntryPoint="HzServer_SubmitAnonymousLogin", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitAnonymousLogin(
            nint server,
            string user
        );

        [DllImport(__DllName, EntryPoint="HzServer_SubmitSecurIdPasscode", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitSecurIdPasscode(
            nint server,
            string user,
            string passcode
        );

        [DllImport(__DllName, EntryPoint="HzServer_SubmitSecurIdNextTokencode", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitSecurIdNextTokencode(
            nint server,
            string nextTokencode
        );

        [DllImport(__DllName, EntryPoint="HzServer_SubmitSecurIdPinChange", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitSecurIdPinChange(
            nint server,
            string newPin,
            string confirmPin
        );

        /// <summary>
        /// cert crosses as a bare pointer with no managed tracking, so whatever it addresses must
        /// stay valid at least until this call returns. The pin and usernameHint strings are
        /// marshalled as ANSI.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SubmitSmartCardAuth", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitSmartCardAuth(
            nint server,
            nint cert,
            string pin,
            string usernameHint
        );

        /// <summary>
        /// Takes only the handle and the certificate pointer, and returns the same one-byte boolean
        /// as the smart card variant.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SubmitCertificateAuth", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitCertificateAuth(
            nint server,
            nint cert
        );

        /// <summary>
        /// Returns a raw address with no managed wrapper, and nothing in this class frees it.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_CreateEntitlements", ExactSpelling=true)]
        public static extern nint CreateEntitlements(nint server);

        /// <summary>
        /// The enum is marshalled as its underlying integer type. HorizonCertificateState's
        /// underlying type and member values therefore have to match the native enum exactly, or
        /// results are misread.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetCertificateState", ExactSpelling=true)]
        public static extern HorizonCertificateState GetCertificateState(nint server);

        /// <summary>
        /// Like CreateEntitlements, this yields a bare pointer whose lifetime no managed object
        /// tracks.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetCertificates", ExactSpelling=true)]
        public static extern nint GetCertificates(nint server);

        /// <summary>
        /// Launch and PreLaunch differ only in their entry point. Both take the handle plus an
        /// entitlement pointer and return a one-byte result.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_Launch", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool Launch(nint server, nint entitlement);

        [DllImport(__DllName, EntryPoint="HzServer_PreLaunch", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool PreLaunch(nint server, nint entitlement);

        /// <summary>
        /// The lookup result is a raw pointer. Callers should compare it with zero before passing
        /// it on, since the type gives no other way to signal that nothing matched.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_LookupEntitlement", ExactSpelling=true)]
        public static extern nint LookupEntitlement(nint server, string idOrName);

        /// <summary>
        /// The C# name capitalises With, but EntryPoint keeps the lowercase spelling
        /// HzServer_LookupEntitlementwithPattern. Because of ExactSpelling, that exact text is what
        /// the loader looks up.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_LookupEntitlementwithPattern", ExactSpelling=true)]
        public static extern nint LookupEntitlementWithPattern(
            nint server,
            string idOrName,
            string pattern
        );

        [DllImport(__DllName, EntryPoint="HzServer_IsHideServerInfo", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsHideServerInfo(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_ContinueAuthentication", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool ContinueAuthentication(nint server);

        /// <summary>
        /// This setter and the three after it each hand one string to the native object and report
        /// nothing back. A null argument is sent as a null pointer.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SetSamlArtifact", ExactSpelling=true)]
        public static extern void SetSamlArtifact(
            nint server,
            string samlArtifact
        );

        [DllImport(__DllName, EntryPoint="HzServer_SetOAuthCode", ExactSpelling=true)]
        public static extern void SetOAuthCode(
            nint server,
            string oauthCode
        );

        [DllImport(__DllName, EntryPoint="HzServer_SetRedirectUrl", ExactSpelling=true)]
        public static extern void SetRedirectUrl(
            nint server,
            string redirectUrl
        );

        [DllImport(__DllName, EntryPoint="HzServer_SetOAuthTenantDomain", ExactSpelling=true)]
        public static extern void SetOAuthTenantDomain(
            nint server,
            string domain
        );

        /// <summary>
        /// Returns a one-byte flag read directly from the native object, with no string or pointer
        /// marshalling involved.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_HasPendingLaunch", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool HasPendingLaunch(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_RevokeOta", ExactSpelling=true)]
        public static extern void RevokeOta(
            nint server,
            string ota
        );

        /// <summary>
        /// Returns nothing, so any status it produces cannot arrive through this call's return
        /// value.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_RequestGetAuthStatus", ExactSpelling=true)]
        public static extern void RequestGetAuthStatus(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_IsResumingFromWakeUpUnderProgress", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsResumingFromWakeUpUnderProgress(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_SetPrelaunchAllow", ExactSpelling=true)]
        public static extern void SetPrelaunchAllow(nint server, bool allow);

        /// <summary>
        /// The list comes back as a native pointer, not as managed strings.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetFavoriteList", ExactSpelling=true)]
        public static extern nint GetFavoriteList(
            nint server
        );

        /// <summary>
        /// Takes a pointer to a native string list and also returns a pointer, so both sides of
        /// this exchange stay in native memory.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SetFavoriteList", ExactSpelling=true)]
        public static extern nint SetFavoriteList(
            nint server,
            nint stringList
        );

        /// <summary>
        /// Both the preference name and the value go as ANSI copies. The matching getter
        /// GetUserPreference further down encodes its name argument as UTF-8 instead.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SetUserPreference", ExactSpelling=true)]
        public static extern void SetUserPreference(
            nint server,
            string preference,
            string value
        );

        /// <summary>
        /// IsAutoConnectTo and SetAutoConnectTo key on the same idOrName string. The setter's
        /// autoConnect uses the default four-byte bool marshalling.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_IsAutoConnectTo", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsAutoConnectTo(
            nint server,
            string idOrName
        );

        [DllImport(__DllName, EntryPoint="HzServer_SetAutoConnectTo", ExactSpelling=true)]
        public static extern void SetAutoConnectTo(
            nint server,
            string idOrName,
            bool autoConnect
        );

        [DllImport(__DllName, EntryPoint="HzServer_UnlockSSO", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool UnlockSSO(nint server);

        /// <summary>
        /// Folders come back as a raw pointer, while the enabled check and refresh calls after it
        /// return a flag or nothing.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetEntitlementFolders", ExactSpelling=true)]
        public static extern nint GetEntitlementFolders(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_IsEntitlementFoldersEnabled", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsEntitlementFoldersEnabled(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_RefreshEntitlementFolders", ExactSpelling=true)]
        public static extern void RefreshEntitlementFolders(nint server);

        /// <summary>
        /// The string array is marshalled as a native array of pointers to ANSI strings. The native
        /// side receives it only as a pointer, so size carries the element count separately, and it
        /// should equal the array length. colorType goes as a plain 32-bit unsigned value.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_UpdateEntitlementFolder", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool UpdateEntitlementFolder(
            nint server,
            string oldFolderName,
            string newFolderName,
            string[] entitlementIds,
            int size,
            uint colorType,
            bool isFavorite
        );

        /// <summary>
        /// AuthenticationCanceled and CancelLaunchItemConnect take only the handle and return
        /// nothing.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_AuthenticationCanceled", ExactSpelling=true)]
        public static extern void AuthenticationCanceled(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_CancelLaunchItemConnect", ExactSpelling=true)]
        public static extern void CancelLaunchItemConnect(nint server);

        /// <summary>
        /// This getter and the next read one-byte flags. The setters that follow send four-byte
        /// bools.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_IsLogInAsCurrentUserEnabled", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsLogInAsCurrentUserEnabled(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_IsLastLogInAsCurrentUser", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsLastLogInAsCurrentUser(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_SetLogInAsCurrentUserEnabled", ExactSpelling=true)]
        public static extern void SetLogInAsCurrentUserEnabled(nint server, bool value);

        [DllImport(__DllName, EntryPoint="HzServer_SetAlwaysUseNTLMEnabled", ExactSpelling=true)]
        public static extern void SetAlwaysUseNTLMEnabled(nint server, bool value);

        [DllImport(__DllName, EntryPoint="HzServer_SetAllowFallBackToNTLMEnabled", ExactSpelling=true)]
        public static extern void SetAllowFallBackToNTLMEnabled(nint server, bool value);

        [DllImport(__DllName, EntryPoint="HzServer_SetRecursiveUnlockEnabled", ExactSpelling=true)]
        public static extern void SetRecursiveUnlockEnabled(nint server, bool value);

        /// <summary>
        /// GetEnableSmartCardSSO and SetEnableSmartCardSSO read and write the same setting through
        /// separate entry points, and the ListSmartCardCertsOnly pair follows the same pattern.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetEnableSmartCardSSO", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetEnableSmartCardSSO(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_SetEnableSmartCardSSO", ExactSpelling=true)]
        public static extern void SetEnableSmartCardSSO(nint server, bool value);

        [DllImport(__DllName, EntryPoint="HzServer_GetListSmartCardCertsOnly", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetListSmartCardCertsOnly(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_SetListSmartCardCertsOnly", ExactSpelling=true)]
        public static extern void SetListSmartCardCertsOnly(nint server, bool value);

        /// <summary>
        /// pluginCount plays the same role as size in UpdateEntitlementFolder: it tells the native
        /// side how many entries the marshalled plugins array holds.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_StartPluginUpdate", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool StartPluginUpdate(nint server, string[] plugins, int pluginCount);

        /// <summary>
        /// Plugin information is returned as an untracked native pointer.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetPluginsInfo", ExactSpelling=true)]
        public static extern nint GetPluginsInfo(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_GetTrueSSOUnlockEnabled", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetTrueSSOUnlockEnabled(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_SetTrueSSOUnlockEnabled", ExactSpelling=true)]
        public static extern void SetTrueSSOUnlockEnabled(nint server, bool enabled);

        /// <summary>
        /// The session and ticket strings are passed as ANSI copies. UnlockDesktop below takes the
        /// same two strings plus a third.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_InitiateSamlUnlock", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool InitiateSamlUnlock(
            nint server,
            string session,
            string ticket
        );

        /// <summary>
        /// secret is an ordinary managed string and is copied into a temporary native buffer only
        /// for the duration of the call.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_UnlockDesktop", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool UnlockDesktop(
            nint server,
            string session,
            string ticket,
            string secret
        );

        [DllImport(__DllName, EntryPoint="HzServer_IsWs1Mode", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsWs1Mode(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_IsShortcutsConfigured", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool IsShortcutsConfigured(nint server);

        /// <summary>
        /// The first parameter has a different name, but it is the same handle from Create.
        /// InstallShortcuts and InstallShortcutsAsync share their arguments and both return a raw
        /// pointer; only the entry point differs.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_InstallShortcuts", ExactSpelling=true)]
        public static extern nint InstallShortcuts(nint serverTestInstallShortcuts, bool allowSubfolders);

        [DllImport(__DllName, EntryPoint="HzServer_InstallShortcutsAsync", ExactSpelling=true)]
        public static extern nint InstallShortcutsAsync(nint server, bool allowSubfolders);

        /// <summary>
        /// The uninstall pair mirrors the install pair without the subfolder flag. Both return a
        /// raw pointer.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_UninstallShortcuts", ExactSpelling=true)]
        public static extern nint UninstallShortcuts(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_UninstallShortcutsAsync", ExactSpelling=true)]
        public static extern nint UninstallShortcutsAsync(nint server);

        /// <summary>
        /// This Azure Active Directory setter and the four after it each take the handle and one
        /// bool or string. None of them returns a result.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SetAzureActiveDirectoryVADCAlwaysPromptEnabled", ExactSpelling=true)]
        public static extern void SetAzureActiveDirectoryVADCAlwaysPromptEnabled(nint server, bool enabled);

        [DllImport(__DllName, EntryPoint="HzServer_SetAzureActiveDirectoryLoginEnabled", ExactSpelling=true)]
        public static extern void SetAzureActiveDirectoryLoginEnabled(nint server, bool enabled);

        [DllImport(__DllName, EntryPoint="HzServer_SetAzureActiveDirectoryLoginVADCEnabled", ExactSpelling=true)]
        public static extern void SetAzureActiveDirectoryLoginVADCEnabled(nint server, bool enabled);

        [DllImport(__DllName, EntryPoint="HzServer_SetAzureActiveDirectoryClientId", ExactSpelling=true)]
        public static extern void SetAzureActiveDirectoryClientId(
            nint server,
            string clientId
        );

        [DllImport(__DllName, EntryPoint="HzServer_SetAzureActiveDirectoryDeviceResourceUriPrefix", ExactSpelling=true)]
        public static extern void SetAzureActiveDirectoryDeviceResourceUriPrefix(
            nint server,
            string prefix
        );

        /// <summary>
        /// Takes only the handle, so it relies on whatever launch state the native object already
        /// holds.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_RetryLaunch", ExactSpelling=true)]
        public static extern void RetryLaunch(nint server);

        /// <summary>
        /// currentClientType is a raw uint. No enum here constrains it, so the native library alone
        /// defines its valid values.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SetClientType", ExactSpelling=true)]
        public static extern void SetClientType(nint server, uint currentClientType);

        /// <summary>
        /// Getter and setter for the same flag. The getter returns one byte, and the setter sends
        /// the default four-byte bool.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_GetIsDeleteServer", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool GetIsDeleteServer(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_SetIsDeleteServer", ExactSpelling=true)]
        public static extern void SetIsDeleteServer(nint server, bool isDelete);

        /// <summary>
        /// Both the synchronous and Async register and unregister calls take only the handle and
        /// return nothing, so none of them reports an outcome through its return value.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_RegisterAppAssociations", ExactSpelling=true)]
        public static extern void RegisterAppAssociations(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_RegisterAppAssociationsAsync", ExactSpelling=true)]
        public static extern void RegisterAppAssociationsAsync(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_UnregisterAppAssociations", ExactSpelling=true)]
        public static extern void UnregisterAppAssociations(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_UnregisterAppAssociationsAsync", ExactSpelling=true)]
        public static extern void UnregisterAppAssociationsAsync(nint server);

        [DllImport(__DllName, EntryPoint="HzServer_SetWorkspaceOneHostname", ExactSpelling=true)]
        public static extern void SetWorkspaceOneHostname(nint server, string workSpaceOneHostname);

        /// <summary>
        /// Same argument shape as SubmitWindowsPassword: three ANSI strings and a one-byte boolean
        /// result.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SubmitKioskWindowsPassword", ExactSpelling=true)]
        [return: MarshalAs(UnmanagedType.U1)]
        public static extern bool SubmitKioskWindowsPassword(
            nint server,
            string account,
            string password,
            string domain
        );

        /// <summary>
        /// LibraryImport generates the marshalling code at compile time, which requires the
        /// containing class to be partial. StringMarshalling.Utf8 governs string parameters. The
        /// returned string goes through ReturnConstStringMarshaller instead of the default, so that
        /// marshaller decides how the native buffer is read and whether it is released.
        /// </summary>
        [LibraryImport(__DllName, EntryPoint="HzServer_GetUrl", StringMarshalling=StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        public static partial string GetUrl(nint server);

        [LibraryImport(__DllName, EntryPoint="HzServer_GetEffectiveUrl", StringMarshalling=StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        public static partial string GetEffectiveUrl(nint server);

        /// <summary>
        /// The getter reads the value through the UTF-8 LibraryImport path. The matching SetGuid
        /// writes it through DllImport's ANSI default.
        /// </summary>
        [LibraryImport(__DllName, EntryPoint="HzServer_GetGuid", StringMarshalling=StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        public static partial string GetGuid(nint server);

        /// <summary>
        /// The managed name drops the Get prefix that its entry point HzServer_GetSignedInUser
        /// carries, so callers use SignedInUser.
        /// </summary>
        [LibraryImport(__DllName, EntryPoint="HzServer_GetSignedInUser", StringMarshalling=StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        public static partial string SignedInUser(nint server);

        /// <summary>
        /// No strings cross this call, so no StringMarshalling is given. The bool return is still
        /// fixed to one byte.
        /// </summary>
        [LibraryImport(__DllName, EntryPoint="HzServer_IsAnonymousAuthenticated")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static partial bool IsAnonymousAuthenticated(nint server);

        [LibraryImport(__DllName, EntryPoint="HzServer_GetSignedInUserName", StringMarshalling=StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        public static partial string GetSignedInUserName(nint server);

        [LibraryImport(__DllName, EntryPoint="HzServer_IsLoggedIn")]
        [return: MarshalAs(UnmanagedType.U1)]
        public static partial bool IsLoggedIn(nint server);

        /// <summary>
        /// Reads back the value that SetWorkspaceOneHostname sends. The read uses UTF-8 and custom
        /// return marshalling, while the write uses the ANSI default.
        /// </summary>
        [LibraryImport(__DllName, EntryPoint="HzServer_GetWorkspaceOneHostname", StringMarshalling=StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        public static partial string GetWorkspaceOneHostname(nint server);

        /// <summary>
        /// One of the DllImport entries placed among the LibraryImport getters. Its guid string is
        /// ANSI-marshalled rather than UTF-8.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_SetGuid", ExactSpelling=true)]
        public static extern void SetGuid(nint server, string guid);

        /// <summary>
        /// The preference argument is UTF-8 encoded because of the StringMarshalling setting.
        /// SetUserPreference sends the same name through the DllImport ANSI default.
        /// </summary>
        [LibraryImport(__DllName, EntryPoint="HzServer_GetUserPreference", StringMarshalling=StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        public static partial string GetUserPreference(nint server, string preference);

        /// <summary>
        /// Takes an entitlement id string and returns nothing. Like the other DllImport entries,
        /// its string is copied only for the duration of the call.
        /// </summary>
        [DllImport(__DllName, EntryPoint="HzServer_OnResumingFromWakeUpPrepareLaunchDone", ExactSpelling=true)]
        public static extern void OnResumingFromWakeUpPrepareLaunchDone(nint server, string entitlementId);
    }
}
