namespace Horizon.Client.SDK
{
    ///<summary>
    /// Define the enum types of the behavior for the view server when the passcode is checked.
    ///</summary>
    public enum HorizonPasscodeAuthType
    {
        ///<summary>Undefined.</summary>
        Undefined = -1,
        ///<summary>RSA SecurID.</summary>
        RSA = 0,
        ///<summary>RADIUS deals with both the server verifying the client use correct secret and the RADIUS Service verifying the client user correctly.</summary>
        RADIUS = 1
    }
}
