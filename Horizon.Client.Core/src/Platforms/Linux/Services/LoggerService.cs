/*
 * Sets up Serilog logging for the Linux client and hands out Microsoft.Extensions.Logging loggers
 * that write into one shared factory. The constructor chooses the folder, a per-run file name and
 * the level, builds the Serilog pipeline, then writes a first line about the process. LogException
 * records an error and copies the current file beside itself, and Dispose ends the factory.
 */
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Events;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// Writes the log with Serilog to one file per run under the user's state folder
/// (XDG_STATE_HOME, or ~/.local/state, then horizon-client/logs).
/// </summary>
public class LoggerService : Contracts.ILoggerService
{
    private const string LogFileBaseName = "horizon-client-";
    private readonly ILoggerFactory loggerFactory;

    public LoggerService()
    {
        // An unset or empty XDG_STATE_HOME falls back to the home folder, e.g. home /home/u gives
        // /home/u/.local/state/horizon-client/logs.
        var state = Environment.GetEnvironmentVariable("XDG_STATE_HOME");
        if (string.IsNullOrEmpty(state))
        {
            state = Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "state");
        }

        LogDir = Path.Join(state, "horizon-client", "logs");
        // The time to the second plus the process id keep two runs started in the same second in
        // separate files.
        LogFile = Path.Join(LogDir, $"{LogFileBaseName}{DateTime.Now:yyyy-MM-dd-HHmmss}-{Environment.ProcessId}.log");
        // Parsing ignores case, so debug gives Debug; an unset or unparsable value gives
        // Information.
        LogLevel = Enum.TryParse<LogLevel>(Environment.GetEnvironmentVariable("HORIZON_LOG_LEVEL"), true, out var level) ? level : LogLevel.Information;
        VerbeAll = LogLevel == LogLevel.Trace;
        // The cast matches levels by number: Trace becomes Verbose and Critical becomes Fatal.
        var logger = new LoggerConfiguration()
            .MinimumLevel.Is((LogEventLevel)LogLevel)
            .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
            .WriteTo.File(LogFile,
                outputTemplate: "{Timestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u4} ({ThreadId:D2}) [{SourceContext}] {Message}{NewLine}{Exception}")
            .Enrich.WithThreadId()
            .Enrich.FromLogContext()
            .CreateLogger();
        // Passing true lets the factory dispose the Serilog logger, so Dispose below also closes
        // the log file.
        loggerFactory = new Serilog.Extensions.Logging.SerilogLoggerFactory(logger, true);
        Logger = loggerFactory.CreateLogger("client");
        // The process details come from whichever platform was set current before this constructor
        // ran.
        var platform = Platform.Current;
        Logger.For().Info("Log for {Process} pid = {PID} runtime = {RuntimeVersion}.", platform.ProcessName, platform.ProcessId, platform.RuntimeVersion);
    }

    public string LogFile { get; }

    public string LogDir { get; }

    public ILogger Logger { get; }

    public LogLevel LogLevel { get; }

    public bool VerbeAll { get; }

    public int MaxDebugLogs => 5;

    public ILogger CreateLogger(string categoryName) => loggerFactory.CreateLogger(categoryName);

    public void AddProvider(ILoggerProvider provider) => loggerFactory.AddProvider(provider);

    public void LogException(Exception e, string source)
    {
        Logger.For().Exception(e, source);
        try
        {
            // With overwrite set, a later crash replaces the earlier .crash copy; only an
            // IOException is caught, and it is logged to the same file.
            File.Copy(LogFile, LogFile + ".crash", true);
        }
        catch (IOException re)
        {
            Logger.For().Error("Failed to backup log file: {error}", re.Message);
        }
    }

    public void Dispose() => loggerFactory.Dispose();
}
