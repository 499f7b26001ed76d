namespace Horizon.Client.SDK
{
    /// <summary>
    /// Defines the option to select video or audio I/O devices.
    /// </summary>
    public enum HorizonRtavDeviceOption
    {
        ///<summary>All.</summary>
        All = 0,
        ///<summary>Default from host OS.</summary>
        Default = 1,
        ///<summary>Preferred, specified by client.</summary>
        Preferred = 2,
    }
}
