/*
 * Sets up the client's Serilog-backed logging and acts as the app's ILoggerFactory by forwarding
 * each logger request to one Serilog factory. The constructor reads the log level and retention
 * policies from user defaults, opens a new log file for this launch, writes a start-up line, and
 * then prunes older logs and crash copies. The level switch and file path must exist before the
 * factory is built, and the logger must exist before pruning, because pruning logs its settings.
 */
using System.Diagnostics.CodeAnalysis;
using Horizon.Client.Critical;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Contracts;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using DryIoc;
using ILogger = Microsoft.Extensions.Logging.ILogger;



namespace Horizon.Client.Platforms.Macos.Services;

public class LoggerService : Horizon.Client.Contracts.ILoggerService, ILoggerFactory, IDisposable
{
    /// <summary>
    /// This prefix is used in both the per-launch file name and the pruning patterns, so files
    /// written under an old prefix are never pruned.
    /// </summary>
    private const string LogFileBaseName = "horizon-client-next-";
    private const string LogLevelKeyInPreferences = "LogLevel";
    public const string MaxDebugLogsPolicyName = "MaxDebugLogs";
    public const string MaxDaysToKeepLogsPolicyName = "MaxDaysToKeepLogs";

    /// <summary>
    /// This scale has one more step than Microsoft's LogLevel, so Verbose and Trace both map to
    /// LogLevel.Trace, and VerbeAll keeps the difference.
    /// </summary>
    private enum DctLogLevel
    {
        Verbose = 0,
        Trace = 1,
        Debug = 2,
        Info = 3,
        Warn = 4,
        Error = 5,
        Fatal = 6
    }

    public ILoggerFactory LoggerFactory { get; }

    public string LogFile { get; }

    public string LogDir { get; }

    public ILogger Logger { get; }

    public LogLevel LogLevel { get; }

    public bool VerbeAll { get; }

    /// <summary>
    /// The cast is numeric: Microsoft and Serilog levels line up from Trace/Verbose (0) through
    /// Critical/Fatal (5), and LogLevel.None (6) has no Serilog counterpart.
    /// </summary>
    public LogLevel MinimumLevel
    {
        get => (Microsoft.Extensions.Logging.LogLevel)loggingLevelSwitch.MinimumLevel;
        set => loggingLevelSwitch.MinimumLevel = (LogEventLevel)value;
    }

    private readonly IContainerExtension container;

    private readonly LoggingLevelSwitch loggingLevelSwitch;
    private readonly string logFileName;
    private bool disposed;

    public LoggerService(IContainerExtension container, IUserDefaults userDefaults)
    {
        var logLevel = ReadLogLevel(userDefaults);
        LogLevel = TranslateToStandardLogLevel(logLevel);
        VerbeAll = logLevel == DctLogLevel.Verbose;

        this.container = container;

        // The timestamp plus process id gives each launch its own file, and the sortable
        // yyyy-MM-dd-HHmmss format lets pruning treat name order as age order.
        logFileName = $"{LogFileBaseName}{DateTime.Now:yyyy-MM-dd-HHmmss}-{Environment.ProcessId}.log";
        LogDir = Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Logs",
            "Renvivan Horizon Client");
        LogFile = Path.Join(LogDir, logFileName);
        // This switch must be created before CreateLoggerFactory, which binds Serilog's minimum
        // level to it, so MinimumLevel can change the level without rebuilding the logger.
        loggingLevelSwitch = new LoggingLevelSwitch((LogEventLevel)LogLevel);
        LoggerFactory = CreateLoggerFactory(LogLevel);

        Logger = LoggerFactory.CreateLogger("client");
        var platform = Platform.Current;
        Logger.For().Info(
            "Log for {Process} pid = {PID} version = {Version} runtime = {RuntimeVersion}, start at {StartTime}.",
            platform.ProcessName, platform.ProcessId, platform.ProductVersion, platform.RuntimeVersion,
            platform.ProcessStartTime.ToString("HH:mm:ss.fff"));
        // Read the log policies from the user defaults and apply them to the log directory.
        var policyMaxDebugLogs = userDefaults.GetInteger(MaxDebugLogsPolicyName);
        // A missing, zero or negative value falls back to the default. The property keeps the
        // value before ApplyLoggingPolicies raises it, so a policy of 1 reports 1 while two files
        // are kept.
        var emPolicyMaxDebugLogs = (policyMaxDebugLogs.HasValue && policyMaxDebugLogs.Value > 0)
            ? (int)policyMaxDebugLogs.Value
            : DefaultMaxDebugLogs;
        MaxDebugLogs = emPolicyMaxDebugLogs;

        var policyMaxDaysKept = userDefaults.GetInteger(MaxDaysToKeepLogsPolicyName);
        var emPolicyMaxDaysKept = (policyMaxDaysKept.HasValue && policyMaxDaysKept.Value > 0)
            ? (int)policyMaxDaysKept.Value
            : DefaultMaxDaysKept;
        MaxDaysKept = emPolicyMaxDaysKept;

        ApplyLoggingPolicies(emPolicyMaxDebugLogs, emPolicyMaxDaysKept);
    }

    public ILogger CreateLogger(string name)
    {
        return LoggerFactory.CreateLogger(name);
    }

    public void AddProvider(ILoggerProvider provider)
    {
        LoggerFactory.AddProvider(provider);
    }

    public ILogger CreateLogger<T>()
    {
        return LoggerFactory.CreateLogger<T>();
    }

    private ILoggerFactory CreateLoggerFactory(Microsoft.Extensions.Logging.LogLevel minLevel)
    {
        var loggerConfiguration = new LoggerConfiguration();
        // Microsoft.* sources log only at Warning or above whatever the switch says, and the
        // single non-rolling file is capped at 1 GiB.
        _ = loggerConfiguration
            .MinimumLevel.ControlledBy(loggingLevelSwitch)
            .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
            .WriteTo.File(LogFile, rollingInterval: RollingInterval.Infinite,
                outputTemplate:
                "{Timestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u4} ({ThreadId:D2}) [{SourceContext}] {MemberName}:{LineNumber} {Message}{NewLine}{Exception}",
                fileSizeLimitBytes: 1024 * 1024 * 1024)
            .Enrich.WithThreadId()
            .Enrich.FromLogContext()
            .WriteToConsoleForDebug();
        var logger = loggerConfiguration.CreateLogger();
        // Passing true makes the factory dispose the Serilog logger and its file sink when Dispose
        // releases the factory.
        var loggerFactory = new Serilog.Extensions.Logging.SerilogLoggerFactory(logger, true);
        return loggerFactory;
    }


    private static readonly int DefaultMaxDebugLogs = 5;
    private static readonly int DefaultMaxDaysKept = 7;

    public int MaxDebugLogs { get; }
    public int MaxDaysKept { get; }


    public void ApplyLoggingPolicies(int maxArchives, int maxDaysKept)
    {
        Logger.For().Info("Applying loging policies: maxArchives = {MaxArchives}, maxDaysKept = {MaxDaysKept}.",
            maxArchives, maxDaysKept);
        var logDirInfo = new DirectoryInfo(LogDir);

        // The floors are two files and one day, so the count rule alone never trims below two
        // logs.
        maxArchives = maxArchives < 2 ? 2 : maxArchives;
        maxDaysKept = maxDaysKept < 1 ? 1 : maxDaysKept;

        // Apply log rotation policies to logs
        List<FileSystemInfo> files = logDirInfo.EnumerateFileSystemInfos($"{LogFileBaseName}*.log")
            .OrderBy(fi => fi.Name).ToList();
        DeleteLogFiles(maxArchives, maxDaysKept, files);

        files = logDirInfo.EnumerateFileSystemInfos($"{LogFileBaseName}*.log.crash").OrderBy(fi => fi.Name).ToList();
        DeleteLogFiles(maxArchives, maxDaysKept, files);
    }

    private void DeleteLogFiles(int maxArchives, int maxDaysKept, List<FileSystemInfo> files)
    {
        var now = DateTime.Now;
        // The loop works from the oldest name, deleting while more than maxArchives remain or the
        // head is older than maxDaysKept days. With limits 5 and 7, eight files lose the three
        // oldest, then a head last written 10 days ago also goes. The loop stops at the first
        // recent-enough file, and on an empty list the null comparison is false.
        while (files.Count > maxArchives || files.FirstOrDefault()?.LastWriteTime.AddDays(maxDaysKept) < now)
        {
            try
            {
                FileSystem.Current.DeleteFile(files.FirstOrDefault()?.FullName);
            }
            catch (Exception e)
            {
                Logger.For().Warn("{Exception}", e.Message);
            }
            finally
            {
                // Removing the head in finally moves the loop forward even when a delete fails.
                files.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// The current log is copied over LogFile + ".crash", so each call replaces the previous crash
    /// copy. Failures are logged as errors and not rethrown.
    /// </summary>
    public void LogException(Exception e, [StringSyntax(StringSyntaxAttribute.CompositeFormat)] string source)
    {
        try
        {
            Logger.For().Exception(e, source);
            var crashLogFile = LogFile + ".crash";
            Logger.For().Info("Backup log file to {fileName}", crashLogFile);
            FileSystem.Current.CopyFile(LogFile, crashLogFile, true);
        }
        catch (Exception re)
        {
            Logger.For().Error("Failed to backup log file: {error}", re.Message);
        }
    }

    private DctLogLevel ReadLogLevel(IUserDefaults userDefaults)
    {
        var liPolicyEntry = userDefaults.GetInteger(LogLevelKeyInPreferences);
        DctLogLevel logLevel = DctLogLevel.Info;
        // The stored integer is parsed through its text, so 2 becomes Debug; with no stored value
        // the level stays Info.
        if (liPolicyEntry.HasValue && Enum.TryParse(liPolicyEntry.ToString(), out DctLogLevel policyEnumValue))
        {
            logLevel = policyEnumValue;
        }

        return logLevel;
    }

    private Microsoft.Extensions.Logging.LogLevel TranslateToStandardLogLevel(DctLogLevel dctLogLevel)
    {
        // The level shifts down one step and is clamped: Verbose (0) gives -1 and becomes Trace,
        // Info (3) becomes Information (2), and Fatal (6) becomes Critical (5).
        return (Microsoft.Extensions.Logging.LogLevel)Math.Clamp((long)(dctLogLevel - DctLogLevel.Trace),
            (long)Microsoft.Extensions.Logging.LogLevel.Trace, (long)Microsoft.Extensions.Logging.LogLevel.None);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            // Only the explicit Dispose path releases the factory, and the disposed flag turns
            // repeat calls into no-ops.
            if (disposing)
            {
                (LoggerFactory as IDisposable)?.Dispose();
            }

            disposed = true;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
