namespace Horizon.Client.SDK
{
    ///<summary>
    /// Defines state of Windows service.
    ///</summary>
    public enum HorizonServiceStatus
    {
        ///<summary>Error.</summary>
        Error = -1,
        ///<summary>Service stopped.</summary>
        Stopped = 1,
        ///<summary>Service starting...</summary>
        StartPending,
        ///<summary>Service stopping...</summary>
        StopPending,
        ///<summary>Service running.</summary>
        Running,
        ///<summary>Service continuing...</summary>
        ContinuePending,
        ///<summary>Service pausing...</summary>
        PausePending,
        ///<summary>Service paused.</summary>
        Paused
    };
}
