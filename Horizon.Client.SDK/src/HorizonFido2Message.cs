/*
 * Wraps a clone of a native FIDO2 message handle and frees that clone on disposal. Relying-party
 * id, user name, the wrong-PIN flag and credentials are read from native code on each access.
 */
using System;
using Horizon.Client.SDK.Extensions;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

public class HorizonFido2Message : HorizonObject, IHorizonFido2Message
{
    public HorizonFido2Message(nint handle) : base(HzFido2Message.Clone(handle)) { }
    public HorizonFido2Message(nint handle, string requestType) : base(HzFido2Message.Clone(handle))
    {
        RequestType = requestType;
    }

    protected override void DisposeHandle()
    {
        HzFido2Message.Free(Handle);
    }

    /// <summary>
    /// Set only by the two-argument constructor.
    /// </summary>
    public string RequestType { get; }
    public string RpIdentifier => HzFido2Message.GetRpIdentifier(Handle)!;
    public string UserName => HzFido2Message.GetUserName(Handle)!;
    public bool LastPinWrong => HzFido2Message.GetLastPinWrong(Handle);
    public System.Collections.Generic.IEnumerable<string> Credentials => HzFido2Message.GetCredentials(Handle)!;
}
