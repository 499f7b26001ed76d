using Horizon.Client.SDK;

namespace Horizon.Client.Extensions;

public static class HorizonTlsVersionExtension
{
    public static string GetString(this HorizonTlsVersion version)
    {
        // Versions other than these three give an empty string.
        return version switch
        {
            HorizonTlsVersion.TlsV11 => "TLSv1.1",
            HorizonTlsVersion.TlsV12 => "TLSv1.2",
            HorizonTlsVersion.TlsV13 => "TLSv1.3",
            _ => ""
        };
    }

    public static void SetMinVersion(this ref HorizonTlsVerRange range, bool enableFipsMode, bool isTls11Enabled,
        bool isTls12Enabled, bool disableTls13)
    {
        // Under FIPS, TLS 1.1 is never chosen; the minimum is 1.2 whenever 1.2 is enabled, and 1.2
        // is also the fallback when both 1.2 and 1.3 are off.
        if (enableFipsMode)
        {
            if (isTls12Enabled)
                range.MinVer = HorizonTlsVersion.TlsV12;
            else if (!disableTls13)
                range.MinVer = HorizonTlsVersion.TlsV13;
            else
                // If we are here, the FIPS property is ON, but TLS 12 and TLS 13 are OFF.
                range.MinVer = HorizonTlsVersion.TlsV12;
        }
        else
        {
            if (isTls11Enabled)
                range.MinVer = HorizonTlsVersion.TlsV11;
            else if (isTls12Enabled)
                range.MinVer = HorizonTlsVersion.TlsV12;
            else if (!disableTls13)
                range.MinVer = HorizonTlsVersion.TlsV13;
            else
                // If we are here, the FIPS and TLS flags are OFF.
                // Note: This is an invalid scenario from an administrator setting perspective
                // (disabling TLS1.2 and TLS1.3 when not in FIPS mode), so TLS1.2 is used as a fallback.
                range.MinVer = HorizonTlsVersion.TlsV12;
        }
    }

    /// <summary>
    /// The maximum takes the highest enabled version; FIPS mode only removes 1.1 as a candidate.
    /// </summary>
    public static void SetMaxVersion(this ref HorizonTlsVerRange range, bool enableFipsMode, bool isTls11Enabled,
        bool isTls12Enabled, bool disableTls13)
    {
        if (enableFipsMode)
        {
            if (!disableTls13)
                range.MaxVer = HorizonTlsVersion.TlsV13;
            else if (isTls12Enabled)
                range.MaxVer = HorizonTlsVersion.TlsV12;
            else
                // If we are here, the FIPS property is ON, but TLS 12 and TLS 13 are OFF.
                range.MaxVer = HorizonTlsVersion.TlsV12;
        }
        else
        {
            if (!disableTls13)
                range.MaxVer = HorizonTlsVersion.TlsV13;
            else if (isTls12Enabled)
                range.MaxVer = HorizonTlsVersion.TlsV12;
            else if (isTls11Enabled)
                range.MaxVer = HorizonTlsVersion.TlsV11;
            else
                // If we are here, the FIPS and TLS flags are OFF. This is an invalid scenario
                // from an administrator setting perspective (disabling TLS1.2 and TLS1.3 when
                // not in FIPS mode); it is handled gracefully for backward compatibility.
                range.MaxVer = disableTls13
                    ? HorizonTlsVersion.TlsV12
                    : HorizonTlsVersion.TlsV13;
        }
    }
}
