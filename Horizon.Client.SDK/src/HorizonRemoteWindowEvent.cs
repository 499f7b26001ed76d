namespace Horizon.Client.SDK
{
    /// <summary>
    /// Remote window event.
    /// </summary>
    public enum HorizonRemoteWindowEvent
    {
        ///<summary>Remote window is required.</summary>
        RemoteWindowRequired = (int)HorizonEvent.Last,

        ///<summary>Makes the HziaRemoteWindow the key window and visible.</summary>
        MakeKeyAndOrderFront,

        ///<summary>Moves the window up one in the window level.</summary>
        OrderFront,

        ///<summary>orders the window out of its list (send the window away).</summary>
        OrderOut,

        ///<summary>Toggles a window into or out of full screen mode.</summary>
        ToggleFullScreen,
    }
}
