using Serilog;

namespace Horizon.Client.Extensions;

public static class LoggerConfigurationExtensions
{
    /// <summary>
    /// Logging output to the console when debugging.
    /// </summary>
    public static LoggerConfiguration WriteToConsoleForDebug(this LoggerConfiguration @this)
    {
#if DEBUG
        return @this.WriteTo.Console();
#else
            return @this;
#endif
    }
}
