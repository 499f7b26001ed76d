namespace Horizon.Client.SDK
{
    /// <summary>
    /// Handler for events without arguments.
    /// </summary>
    public delegate void HorizonEventHandler();

    /// <summary>
    /// Handler for events with an argument.
    /// </summary>
    /// <typeparam name="TEventArgs">The argument type.</typeparam>
    /// <param name="args">The event argument.</param>
    public delegate void HorizonEventHandler<TEventArgs>(TEventArgs args);
}
