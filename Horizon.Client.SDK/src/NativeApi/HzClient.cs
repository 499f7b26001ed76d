/*
 * Declares the managed bindings to the native client library named by LibraryName, one static
 * method per exported symbol, so that callers elsewhere can start and stop the client, change its
 * settings and read back its state. The class keeps no managed state apart from the library name:
 * every call goes straight to the matching native export. The DllImport methods pass booleans,
 * enums, integers, strings and raw nint pointers. The LibraryImport methods at the end return
 * strings through ReturnConstStringMarshaller. Any device, printer or address list crosses the
 * boundary as an nint, so building and reading those lists is left to the callers.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Horizon.Client.SDK.NativeApi.Marshalling;

#nullable enable

namespace Horizon.Client.SDK.NativeApi
{
    internal static unsafe partial class HzClient
    {
        /// <summary>
        /// The runtime resolves this base name through its native library probing, adding
        /// platform-specific prefixes and suffixes. The library is loaded on the first call into
        /// any method below, so a missing library shows up as a DllNotFoundException at that call,
        /// not when the class is first touched. A wrong EntryPoint likewise surfaces as an
        /// EntryPointNotFoundException only when that particular method is called.
        /// </summary>
        private const string LibraryName = "clientSdkCPrimitive";

        /// <summary>
        /// The return value is read as a single byte: zero becomes false and any nonzero value
        /// becomes true. A null locale reaches native code as a null pointer. Any other string is
        /// marshalled to a native buffer that is valid only while the call runs.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_Init")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool Init(string? locale);

        [DllImport(LibraryName, EntryPoint = "HzClient_Exit")]
        internal static extern void Exit();

        [DllImport(LibraryName, EntryPoint = "HzClient_RunLoop")]
        internal static extern void RunLoop();

        [DllImport(LibraryName, EntryPoint = "HzClient_StopLoop")]
        internal static extern void StopLoop();

        /// <summary>
        /// logHandler is turned into a native function pointer, and that pointer does not keep the
        /// delegate alive. The caller must hold a reference to the delegate for as long as native
        /// code may log through it, or the garbage collector can reclaim it. minLevel crosses as
        /// the enum's underlying integer value.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetupLog")]
        internal static extern void SetupLog(HorizonLogLevel minLevel, int maxDebugLogs, HorizonLogHandler logHandler);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetAllowDataSharing")]
        internal static extern void SetAllowDataSharing(bool allowed);

        /// <summary>
        /// A uint cannot carry a negative value, so the timeout can be anything from 0 to
        /// 4294967295, and no range check is made on the managed side.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetUnityModeTimeout")]
        internal static extern void SetUnityModeTimeout(uint timeout);

        [DllImport(LibraryName, EntryPoint = "HzClient_IsFIPSModeEnabled")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsFIPSModeEnabled();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetFIPSModeEnabled")]
        internal static extern void SetFIPSModeEnabled(bool enabled);

        /// <summary>
        /// Native code receives a pointer to a marshalled copy of the string that is valid only for
        /// this call, so anything kept beyond the call must be copied on the native side. The same
        /// holds for SetLocalizedMessagePath and for every other string-taking setter here.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetLocalizedMessageDomain")]
        internal static extern void SetLocalizedMessageDomain(string domain);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetLocalizedMessagePath")]
        internal static extern void SetLocalizedMessagePath(string path);

        [DllImport(LibraryName, EntryPoint = "HzClient_IsSplitMKSWindowAllowed")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsSplitMKSWindowAllowed();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetSplitMKSWindowAllowed")]
        internal static extern void SetSplitMKSWindowAllowed(bool allowed);

        /// <summary>
        /// Each of these bool-taking setters returns nothing, so a managed caller gets no
        /// indication here of whether the native side accepted the value.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetBlastAllowProxy")]
        internal static extern void SetBlastAllowProxy(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientBlastCodecAllowed")]
        internal static extern void SetClientBlastCodecAllowed(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientH264Allowed")]
        internal static extern void SetClientH264Allowed(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientH264YUV444Allowed")]
        internal static extern void SetClientH264YUV444Allowed(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientHEVCAllowed")]
        internal static extern void SetClientHEVCAllowed(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientHEVCYUV444Allowed")]
        internal static extern void SetClientHEVCYUV444Allowed(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientAV1Allowed")]
        internal static extern void SetClientAV1Allowed(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetBlastCloseTimeoutMsec")]
        internal static extern void SetBlastCloseTimeoutMsec(uint timeout);

        /// <summary>
        /// The enum is passed by its numeric value, so the numbers assigned to
        /// HorizonCertificateMode's members are what native code actually receives. Renumbering
        /// those members changes the meaning on the native side.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetCertificateMode")]
        internal static extern void SetCertificateMode(HorizonCertificateMode mode);

        [DllImport(LibraryName, EntryPoint = "HzClient_DisableOnlineRevocationCheck")]
        internal static extern void DisableOnlineRevocationCheck(bool disabled);

        /// <summary>
        /// The cipher, suite, signature and group strings are forwarded exactly as given. Nothing
        /// on the managed side checks their syntax before the call.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetCipherString")]
        internal static extern void SetCipherString(string ciphers);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetCipherSuites")]
        internal static extern void SetCipherSuites(string cipherSuites);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetSignatureAlgorithms")]
        internal static extern void SetSignatureAlgorithms(string signatureAlgorithms);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetSupportedGroups")]
        internal static extern void SetSupportedGroups(string supportedGroups);

        /// <summary>
        /// This setter takes HorizonProtocolCertificateMode, a different enum from the one
        /// SetCertificateMode takes, so values of the two types are not interchangeable.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetSecondaryCertMode")]
        internal static extern void SetSecondaryCertMode(HorizonProtocolCertificateMode mode);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetStrictCertRevocationCheck")]
        internal static extern void SetStrictCertRevocationCheck(bool enabled);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetIpProtocolUsage")]
        internal static extern void SetIpProtocolUsage(string value);

        /// <summary>
        /// Width and height cross as two separate 32-bit integers. Zero or negative values are not
        /// rejected here.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetDefaultIconSize")]
        internal static extern void SetDefaultIconSize(int width, int height);

        /// <summary>
        /// The result is returned as a raw native pointer with no marshalling applied. Interpreting
        /// the list it points to, and any release of that memory, is up to the caller, and the same
        /// holds for every nint-returning getter below.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_GetRtavWebcamList")]
        internal static extern nint GetRtavWebcamList();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetRtavPreferredWebcam")]
        internal static extern nint GetRtavPreferredWebcam();

        /// <summary>
        /// The nint device pointer is passed through unchanged, so the caller must supply a value
        /// in the form native code expects; no managed type checks it.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetRtavPreferredWebcam")]
        internal static extern void SetRtavPreferredWebcam(nint device);

        [DllImport(LibraryName, EntryPoint = "HzClient_GetRtavMicrophoneList")]
        internal static extern nint GetRtavMicrophoneList();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetRtavPreferredMicrophone")]
        internal static extern nint GetRtavPreferredMicrophone();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetRtavPreferredMicrophone")]
        internal static extern void SetRtavPreferredMicrophone(nint device);

        /// <summary>
        /// The option comes back as the enum's underlying integer value. A number with no matching
        /// HorizonRtavDeviceOption member still converts without error.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_GetMicrophoneDeviceOption")]
        internal static extern HorizonRtavDeviceOption GetMicrophoneDeviceOption();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetMicrophoneDeviceOption")]
        internal static extern void SetMicrophoneDeviceOption(HorizonRtavDeviceOption option);

        [DllImport(LibraryName, EntryPoint = "HzClient_GetAudioOutDeviceList")]
        internal static extern nint GetAudioOutDeviceList();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetAudioOutPreferredDeviceList")]
        internal static extern nint GetAudioOutPreferredDeviceList();

        /// <summary>
        /// devList is a native pointer the caller has prepared. This binding neither copies nor
        /// frees it.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetAudioOutPreferredDeviceList")]
        internal static extern void SetAudioOutPreferredDeviceList(nint devList);

        [DllImport(LibraryName, EntryPoint = "HzClient_GetAudioOutDeviceSelectOption")]
        internal static extern HorizonAudioOutDeviceOption GetAudioOutDeviceSelectOption();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetAudioOutDeviceSelectOption")]
        internal static extern void SetAudioOutDeviceSelectOption(HorizonAudioOutDeviceOption option);

        /// <summary>
        /// Unlike most setters in this class, this one and SetPrinterRedirectOption and
        /// SetPrintersForRedirect return a one-byte result, which the caller can check to see
        /// whether the change took effect.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetPrinterRedirect")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool SetPrinterRedirect(bool enabled);

        [DllImport(LibraryName, EntryPoint = "HzClient_GetPrinterRedirectOption")]
        internal static extern HorizonPrinterRedirOption GetPrinterRedirectOption();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetPrinterRedirectOption")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool SetPrinterRedirectOption(HorizonPrinterRedirOption option);

        [DllImport(LibraryName, EntryPoint = "HzClient_GetPrintersForRedirect")]
        internal static extern nint GetPrintersForRedirect();

        /// <summary>
        /// printers is forwarded as a raw pointer; the boolean result is read as a single byte, as
        /// with the other one-byte returns.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetPrintersForRedirect")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool SetPrintersForRedirect(nint printers);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetPublicClient")]
        internal static extern void SetPublicClient(bool isPublicClient);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientSupportFolders")]
        internal static extern void SetClientSupportFolders(bool value);

        /// <summary>
        /// The status is returned as HorizonServiceStatus's underlying value. It is separate from
        /// the boolean returned by IsHznProtectServiceEnabled, so the two can be read
        /// independently.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_GetHznProtectServiceStatus")]
        internal static extern HorizonServiceStatus GetHznProtectServiceStatus();

        [DllImport(LibraryName, EntryPoint = "HzClient_IsHznProtectServiceEnabled")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsHznProtectServiceEnabled();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetHznProtectServiceEnabled")]
        internal static extern void SetHznProtectServiceEnabled(bool value);

        [DllImport(LibraryName, EntryPoint = "HzClient_IsHznProtectMyselfProtected")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsHznProtectMyselfProtected();

        [DllImport(LibraryName, EntryPoint = "HzClient_IsHznProtectSupported")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsHznProtectSupported();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetCanLogInAsCurrentUser")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetCanLogInAsCurrentUser();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetLoginScreenLongevityEnabled")]
        internal static extern void SetLoginScreenLongevityEnabled(bool enable);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetCodeMonitor")]
        internal static extern void SetCodeMonitor(bool enable);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetBlastDynamicPathAllowed")]
        internal static extern void SetBlastDynamicPathAllowed(bool value);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetClientInfoSkipMachineDN")]
        internal static extern void SetClientInfoSkipMachineDN(bool skipMachineDN);

        /// <summary>
        /// The callback delegate is marshalled to a function pointer that does not keep it alive.
        /// It must stay referenced until native code has invoked it. userData is an opaque
        /// pointer-sized value that is forwarded exactly as given, and the bool result is read as a
        /// single byte.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_InvokeAsync")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool InvokeAsync(HorizonInvokable callback, nint userData);

        /// <summary>
        /// These hardware queries are independent native calls; each returns one byte converted to
        /// bool, and none of their results is cached on the managed side.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_GetHardwareSupportsHEVC")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetHardwareSupportsHEVC();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetHardwareSupportsHEVCYUV444")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetHardwareSupportsHEVCYUV444();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetHardwareSupportsHEVCHDR")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetHardwareSupportsHEVCHDR();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetHardwareSupportsAV1")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetHardwareSupportsAV1();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetCollaborationAllowed")]
        internal static extern void SetCollaborationAllowed(bool allowed);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetUsbVirtualChannelEnabled")]
        internal static extern void SetUsbVirtualChannelEnabled(bool enabled);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetEventBasedScrollingEnabled")]
        internal static extern void SetEventBasedScrollingEnabled(bool enabled);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetHomeSiteRedirectionEnabled")]
        internal static extern void SetHomeSiteRedirectionEnabled(bool enabled);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetExternalDeploymentEnabled")]
        internal static extern void SetExternalDeploymentEnabled(bool enabled);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetForceUnityPaused")]
        internal static extern void SetForceUnityPaused(bool enabled);

        /// <summary>
        /// The managed name IsForceUnityOff differs from the exported HzClient_GetForceUnityOff.
        /// Lookup uses only the EntryPoint string, so the C# method can be renamed freely, but
        /// editing EntryPoint changes which symbol is bound.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_GetForceUnityOff")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsForceUnityOff();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetForceUnityOff")]
        internal static extern void SetForceUnityOff(bool value);

        /// <summary>
        /// The same rule applies here: the Is prefix exists only on the managed side, and the bound
        /// symbol is the Get export named in EntryPoint.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_GetGHIMessagesOverMKSControl")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsGHIMessagesOverMKSControl();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetGHIMessagesOverMKSControl")]
        internal static extern void SetGHIMessagesOverMKSControl(bool value);

        /// <summary>
        /// The version comes back as a raw 32-bit unsigned number. Nothing here splits it into
        /// parts.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_GetRtavVersion")]
        internal static extern uint GetRtavVersion();

        [DllImport(LibraryName, EntryPoint = "HzClient_GetRtavEnabled")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsRtavEnabled();

        [DllImport(LibraryName, EntryPoint = "HzClient_SetBENITServerConnectionMode")]
        internal static extern void SetBENITServerConnectionMode(string mode);

        /// <summary>
        /// The counts are unsigned, so zero is the smallest value that can be passed.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetBENITServerTcpConnectCount")]
        internal static extern void SetBENITServerTcpConnectCount(uint count);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetBENITServerUdpSendCount")]
        internal static extern void SetBENITServerUdpSendCount(uint count);

        /// <summary>
        /// The range is passed as HorizonTlsVerRange's numeric value, so that enum's member numbers
        /// must agree with what the native export expects.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetTlsVerRange")]
        internal static extern void SetTlsVerRange(HorizonTlsVerRange tlsVerRange);

        /// <summary>
        /// value is a native pointer the caller has built. Its layout and lifetime are not handled
        /// by this binding, and the same holds for SetDeniedMacAddressList.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HzClient_SetServersTrustedForCreds")]
        internal static extern void SetServersTrustedForCreds(nint value);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetWindowsHelloForBusinessCredentialsDisabled")]
        internal static extern void SetWindowsHelloForBusinessCredentialsDisabled(bool value);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetRunCodeAsSystem")]
        internal static extern void SetRunCodeAsSystem(bool value);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetCanDisableAVBuffering")]
        internal static extern void SetCanDisableAVBuffering(bool value);

        [DllImport(LibraryName, EntryPoint = "HzClient_SetDeniedMacAddressList")]
        internal static extern void SetDeniedMacAddressList(nint deniedMacAddressList);

        [DllImport(LibraryName, EntryPoint = "HzClient_GetCanAzureActiveDirectoryLogin")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetCanAzureActiveDirectoryLogin();

        /// <summary>
        /// LibraryImport methods must be declared partial; their marshalling stub is produced at
        /// build time, which is why the class is partial. StringMarshalling.Utf8 governs string
        /// conversion for the method, while the returned native string is converted by
        /// ReturnConstStringMarshaller, so how a null result is handled depends on that marshaller.
        /// </summary>
        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetMarketVersion", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetMarketVersion();

        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetProductVersion", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetProductVersion();

        /// <summary>
        /// This and the following getters follow the same pattern as GetMarketVersion. Each takes
        /// no arguments and makes one native call per invocation, with no caching in this class.
        /// </summary>
        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetClientType", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetClientType();

        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetBuildNumber", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetBuildNumber();

        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetCopyrightYears", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetCopyrightYears();

        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetDomain", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetDomain();

        /// <summary>
        /// Host name, IP address and MAC address are read from native code each time these are
        /// called. Callers that need a stable value across calls must store it themselves.
        /// </summary>
        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetHostName", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetHostName();

        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetIpAddress", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetIpAddress();

        /// <summary>
        /// Unlike the nint lists earlier in the class, these getters return managed strings
        /// directly, so callers never handle the native pointer themselves.
        /// </summary>
        [LibraryImport(LibraryName, EntryPoint = "HzClient_GetMacAddress", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
        internal static partial string GetMacAddress();
    }
}
