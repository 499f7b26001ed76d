namespace Horizon.Client.SDK
{
    /// <summary>
    /// Handler receiving log messages from the SDK.
    /// </summary>
    /// <param name="domain">The log domain.</param>
    /// <param name="logLevel">The log level.</param>
    /// <param name="message">The log message.</param>
    public delegate void HorizonLogHandler(string domain, HorizonLogLevel logLevel, string message);
}
