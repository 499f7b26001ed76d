namespace Horizon.Client.SDK
{
    ///<summary>
    /// Local validation of certificate status.
    ///</summary>
    public enum HorizonCertificateState
    {
        ///<summary>No server certificate checked yet.</summary>
        Unknown = 0,
        ///<summary>Certificate check failed - untrusted chain depth.</summary>
        Untrusted = 1,
        ///<summary>Certificate check was valid but the chain depth is intermediate</summary>
        Intermediate,
        ///<summary>Certificate was trusted</summary>
        Trusted,
    }
}
