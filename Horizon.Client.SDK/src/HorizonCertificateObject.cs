/*
 * Wraps a cloned native certificate handle, frees the clone on disposal, and converts the
 * certificate into an X509Certificate2 on request.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

public class HorizonCertificateObject : HorizonObject, IHorizonCertificateObject
{
    public HorizonCertificateObject(nint handle) 
        : base(HzCertificate.Clone(handle), ownsHandle: true)
    {
    }

    public X509Certificate2? ToX509Certificate2()
    {
        int size = HzCertificate.GetDERSize(Handle);
        // A size of zero or less means there is no DER data, so null is returned; otherwise the
        // bytes are copied into a managed array before parsing.
        if (size > 0)
        {
            IntPtr ptr = HzCertificate.GetDERData(Handle);
            byte[] actual = new byte[size];
            Marshal.Copy(ptr, actual, 0, size);

            return new X509Certificate2(actual);
        }

        return null;
    }

    public bool IsPinRequired => HzCertificate.IsPinRequired(Handle);

    protected override void DisposeHandle()
    {
        HzCertificate.Free(Handle);
    }
}
