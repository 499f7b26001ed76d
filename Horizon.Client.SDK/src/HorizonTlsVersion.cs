namespace Horizon.Client.SDK
{
    /// <summary>
    /// SSL/TLS versions.
    /// </summary>
    public enum HorizonTlsVersion
    {
        /// <summary>
        /// Each value is the TLS wire version number, major and minor bytes combined: 771 is
        /// 0x0303.
        /// </summary>
        TlsV11 = 770,
        TlsV12 = 771,
        TlsV13 = 772
    }
}
