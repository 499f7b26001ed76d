namespace Horizon.Client.SDK
{
    ///<summary>
    /// Defines flags indicating when to synchronize the toggle keys NumLock, CapsLock, or 
    /// ScrollLock between the client system and the desktop.
    ///</summary>
    public enum HorizonToggleKeysSyncMode
    {
        ///<summary>
        /// Toggle keys are never synchronized, neither from the client system to the desktop, nor from the desktop to the client system.
        ///</summary>
        None = 0,

        ///<summary>
        /// Synchronize the ScrollLock toggle key.
        /// 
        /// If ScrollLock is turned on and the desktop window gains focus, the agent sends both press and release 
        /// events for the ScrollLock key to the desktop. This causes the desktop ScrollLock state to toggle to 
        /// match the ScrollLock state on the client system.
        /// 
        /// If ScrollLock is turned on or off and the desktop window loses focus, the agent sends the current ScrollLock state to the client.
        /// </summary>
        ScrollLock = 0x1,

        ///<summary>
        /// Synchronize the NumLock toggle key.
        /// 
        /// If NumLock is turned on and the desktop window gains focus, the agent sends both press and release 
        /// events for the NumLock key to the desktop. This causes the desktop NumLock state to toggle to match the 
        /// NumLock state on the client system.
        /// 
        /// If NumLock is turned on or off and the desktop window loses focus, the agent sends the current NumLock state to the client.
        /// </summary>
        NumLock = 0x2,

        ///<summary>
        /// Synchronize the CapsLock toggle key.
        /// 
        /// If CapsLock is turned on and the desktop window gains focus, the agent sends both press and release 
        /// events for the CapsLock key to the desktop. This causes the desktop CapsLock state to toggle to match 
        /// the CapsLock state on the client system.
        /// 
        /// If CapsLock is turned on or off and the desktop window loses focus, the agent sends the current CapcLock state to the client.
        /// </summary>
        CapsLock = 0x4,

        ///<summary>Synchronize all the toggle keys.</summary>
        All = ScrollLock | NumLock | CapsLock
    }
}
