namespace Horizon.Client.SDK
{
    ///<summary>
    /// Local validation of certificate status.
    ///</summary>
    public enum HorizonCertificateState
    {
        ///<summary>Certificate check failed - untrusted chain depth.</summary>
        Untrusted = 1,
        ///<summary>Certificate check was valid but the chain depth is intermediate</summary>
        Intermediate,
        ///<summary>Certificate was trusted</summary>
        Trusted,
    }
}
