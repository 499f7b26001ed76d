/*
 * Wraps a native certificate list, takes ownership of the handle passed in and frees it on
 * disposal. The constructor builds one cloned certificate wrapper per entry, while the X509
 * conversion and Count read the native list directly each time.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

public class HorizonCertificatesObject : HorizonObject, IHorizonCertificatesObject
{
    private readonly List<IHorizonCertificateObject> certificateObjects = new();

    public HorizonCertificatesObject(nint handle)
        : base(handle, ownsHandle: true)
    {
        int length = HzCertificates.Count(Handle);
        for (int i = 0; i < length; i++)
        {
            certificateObjects.Add(new HorizonCertificateObject(HzCertificates.GetCertificate(Handle, i)));
        }
    }

    public X509Certificate2Collection ToX509Certificate2Collection()
    {
        X509Certificate2Collection ccol = new();
        int length = HzCertificates.Count(Handle);
        for (int i = 0; i < length; i++)
        {
            // Elements with no DER data are skipped, so the result can hold fewer certificates
            // than Count; for example, three entries with one empty yield two.
            var certHandle = HzCertificates.GetCertificate(Handle, i);

            int size = HzCertificate.GetDERSize(certHandle);
            if (size > 0)
            {
                IntPtr ptr = HzCertificate.GetDERData(certHandle);
                byte[] actual = new byte[size];
                System.Runtime.InteropServices.Marshal.Copy(ptr, actual, 0, size);

                ccol.Add(new X509Certificate2(actual));
            }
        }
        return ccol;
    }

    /// <summary>
    /// Returns the internal list itself, not a copy.
    /// </summary>
    public IList<IHorizonCertificateObject> CertificatesList => certificateObjects;

    public int Count => HzCertificates.Count(Handle);

    protected override void DisposeHandle()
    {
        HzCertificates.Free(Handle);
    }
}
