/*
 * Configures Serilog-backed logging from group policy and also serves as the app's logger factory.
 * The constructor reads policy lazily, picks a writable folder, names one timestamped file per
 * process, creates the root "client" logger, then prunes old logs. Callers get loggers through
 * CreateLogger, change the live level through MinimumLevel, and call LogException to keep a .crash
 * copy of the current file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Horizon.Client.Platforms.Windows.Contracts;
using Horizon.Client.Platforms.Windows.Preferences;
using Horizon.Client.Essentials;
using Horizon.Client.Contracts;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Serilog;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Serilog.Extensions.Logging;
using Serilog.Sinks.File;
using Microsoft.Extensions.Primitives;
using Horizon.Client.Extensions;

namespace Horizon.Client.Platforms.Windows.Services;


public class LoggerService : ILoggerService, ILoggerFactory, IDisposable
{
    /// <summary>
    /// ApplyLoggingPolicies finds old logs and crash copies by this prefix, so changing it leaves
    /// earlier files unpruned.
    /// </summary>
    private const string LogFileBaseName = "horizon-client-next-";
    private readonly IContainerExtension container;
    private readonly Serilog.Core.LoggingLevelSwitch loggingLevelSwitch;
    private readonly string logFileName;
    private readonly Lazy<LegacyLogLevel> legacyLogLevel;
    private readonly Lazy<string> logFileDirectory;
    private readonly Lazy<int> maxDebugLogs;
    private readonly Lazy<int> maxDaysKept;
    private bool disposed;
    private static readonly int DefaultMaxDebugLogs = 10;
    public const string MaxDebugLogsPolicyName = "MaxDebugLogs";
    private static readonly int DefaultMaxDaysKept = 7;
    public const string MaxDaysToKeepLogsPolicyName = "MaxDaysKept";

    /// <summary>
    /// Shifts the legacy scale down by two, so Trace through Fatal map to Trace through Critical;
    /// Info (4) becomes Information (2).
    /// </summary>
    public LogLevel LogLevel => (LogLevel)((int)legacyLogLevel.Value - 2);

    public bool VerbeAll => (int)legacyLogLevel.Value < (int)LegacyLogLevel.Trace;

    public int MaxDebugLogs => maxDebugLogs.Value;

    public int MaxDaysKept => maxDaysKept.Value;

    private IGroupPolicy GetVdmPolicy(string name) => new GroupPolicy(@"Renvivan\Horizon", name, RegScope.ALL);

    private IGroupPolicy GetLogPolicy(string name) => new GroupPolicy(@"Renvivan\Horizon\Log", name, RegScope.HKLM);

    private enum LegacyLogLevel
    {
        Default,
        All,
        Trace,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
    }

    /// <summary>
    /// TraceEnabled, or else DebugEnabled, can only lower the LogLevel policy (default Info): Warn
    /// (5) with TraceEnabled gives min(2, 5) = Trace, while All (1) stays All.
    /// </summary>
    private LegacyLogLevel GetLegacyLogLevel()
    {
        LegacyLogLevel logLevel = GetVdmPolicy("LogLevel").GetValue<LegacyLogLevel>(LegacyLogLevel.Info).Value;
        if (GetVdmPolicy("TraceEnabled").GetValue<bool>() == true)
        {
            logLevel = (LegacyLogLevel)Math.Min((int)LegacyLogLevel.Trace, (int)logLevel);
        }
        else if (GetVdmPolicy("DebugEnabled").GetValue<bool>() == true)
        {
            logLevel = (LegacyLogLevel)Math.Min((int)LegacyLogLevel.Debug, (int)logLevel);
        }
        return logLevel;
    }

    public string LogFile { get; init; }
    public string LogDir { get; init; }

    public ILoggerFactory LoggerFactory { get; init; }
    public ILogger Logger { get; init; }

    public LogLevel MinimumLevel
    {
        get => (LogLevel)loggingLevelSwitch.MinimumLevel;
        set => loggingLevelSwitch.MinimumLevel = (Serilog.Events.LogEventLevel)value;
    }
    public LoggerService(IContainerExtension container)
    {
        legacyLogLevel = new Lazy<LegacyLogLevel>(GetLegacyLogLevel);
        logFileDirectory = new Lazy<string>(() =>
        {
            return GetLogPolicy("LogFileDirectory").GetValue()!;
        });
        maxDebugLogs = new Lazy<int>(() => GetLogPolicy("MaxDebugLogs").GetValue<int>() ?? DefaultMaxDebugLogs);
        maxDaysKept = new Lazy<int>(() => GetLogPolicy("MaxDaysKept").GetValue<int>() ?? DefaultMaxDaysKept);

        this.container = container;
        // Prefix, local start time to the second, then process id: names sort by start time, and
        // processes started in the same second still get distinct files.
        logFileName = $"{LogFileBaseName}{DateTime.Now:yyyy-MM-dd-HHmmss}-{Platform.Current.ProcessId}.log";
        LogDir = CreateLoggerDirectory();
        LogFile = Path.Join(LogDir, logFileName);

        // Must exist before CreateLoggerFactory binds the pipeline to it, which is what lets the
        // MinimumLevel setter act on a running logger. The cast relies on Serilog levels sharing
        // LogLevel's numbering.
        loggingLevelSwitch = new Serilog.Core.LoggingLevelSwitch((Serilog.Events.LogEventLevel)LogLevel);
        LoggerFactory = CreateLoggerFactory(LogLevel);
        Logger = LoggerFactory.CreateLogger("client");

        var platform = Platform.Current;
        Logger.For().Info("Log for {process} pid = {pid} version = {version} runtime = {runtime}, start at {starttime}.",
            platform.ProcessName, platform.ProcessId, platform.ProductVersion, platform.RuntimeVersion, platform.ProcessStartTime.ToString("HH:mm:ss.fff"));
        ApplyLoggingPolicies(MaxDebugLogs, MaxDaysKept);
    }

    // implemented by Microsoft.Extensions.Logging.ILoggerFactory.CreateLogger
    public ILogger CreateLogger(string name) => LoggerFactory.CreateLogger(name);
    // implemented by Microsoft.Extensions.Logging.ILoggerFactory.AddProvider
    public void AddProvider(ILoggerProvider provider) => LoggerFactory.AddProvider(provider);

    private ILoggerFactory CreateLoggerFactory(Microsoft.Extensions.Logging.LogLevel minLevel)
    {
        // Events below the switch are dropped everywhere, and Microsoft sources are further held
        // to Warning; the file sink passes every remaining level and stops writing at 2^30 bytes
        // (1 GiB). Passing true makes the factory dispose the Serilog logger with it.
        return new SerilogLoggerFactory(new LoggerConfiguration()
                    .MinimumLevel.ControlledBy(loggingLevelSwitch)
                    .MinimumLevel.Override("Microsoft", Serilog.Events.LogEventLevel.Warning)
                    .WriteTo.File(LogFile, Serilog.Events.LogEventLevel.Verbose, "{Timestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u4} ({ThreadId:D2}) [{SourceContext}] {MemberName}:{LineNumber} {Message}{NewLine}{Exception}", fileSizeLimitBytes: (long)Math.Pow(2, 30))
                    .Enrich.WithThreadId()
                    .Enrich.FromLogContext()
                    .WriteToConsoleForDebug()
                    .CreateLogger(), true);
    }

    /// <summary>
    /// Tries the policy folder first, then LocalApplicationData\Renvivan\Horizon\logs, then falls
    /// back to the user profile if creating the second folder throws.
    /// </summary>
    private string CreateLoggerDirectory()
    {
        if (FileSystem.Current.CreateWritableDirectory(logFileDirectory.Value))
        {
            return logFileDirectory.Value;
        }

        var logFileDir = Platform.Current.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, "Renvivan", "Horizon", "logs");
        try
        {
            FileSystem.Current.CreateWritableDirectory(logFileDir);
            return logFileDir;
        }
        catch (Exception)
        { }

        return Platform.Current.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }

    public void ApplyLoggingPolicies(int maxArchives, int maxDaysKept)
    {
        // Clamps to at least two files and one day; a policy of 0 keeps two files.
        maxArchives = maxArchives < 2 ? 2 : maxArchives;
        maxDaysKept = maxDaysKept < 1 ? 1 : maxDaysKept;
        Logger.For().Info("Applying loging policies: maxArchives = {MaxArchives}, maxDaysKept = {MaxDaysKept}.", maxArchives, maxDaysKept);

        DirectoryInfo info = new DirectoryInfo(LogDir);
        // The timestamp in each name sorts chronologically, so ordering by name puts the oldest
        // first; logs and crash copies are pruned as separate groups.
        DeletePolices(maxArchives, maxDaysKept, info.EnumerateFileSystemInfos($"{LogFileBaseName}*.log").OrderBy(fi => fi.Name).ToList());
        DeletePolices(maxArchives, maxDaysKept, info.EnumerateFileSystemInfos($"{LogFileBaseName}*.log.crash").OrderBy(fi => fi.Name).ToList());
    }

    private void DeletePolices(int maxArchives, int maxDaysKept, List<FileSystemInfo> files)
    {
        var now = DateTime.Now;
        // Drops the oldest file while the group is over the count or that file was last written
        // over maxDaysKept days ago: 12 files with a limit of 10 lose two, then more only while
        // the new oldest is stale. An empty list stops the loop, as comparing a null date yields
        // false.
        while (files.Count() > maxArchives || files.FirstOrDefault()?.LastWriteTime.AddDays(maxDaysKept) < now)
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
                // Removing in finally advances the list even when a delete fails, so the loop
                // cannot spin on one file.
                files.RemoveAt(0);
            }
        }
    }

    public void LogException(Exception e, string source)
    {
        try
        {
            Logger.For().Exception(e, source);
            // Overwrites this process's earlier crash copy, if any.
            var backupFileName = LogFile + ".crash";
            Logger.For().Info("Backup log file to {fileName}", backupFileName);
            FileSystem.Current.CopyFile(LogFile, backupFileName, true);
        }
        catch (Exception ex)
        {
            Logger.For().Error("Failed to backup log file: {error}", ex.Message);
        }
    }

    #region IDisposable
    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                // Also disposes the Serilog logger, flushing and closing the log file.
                LoggerFactory?.Dispose();
            }
            disposed = true;
        }
    }

    public void Dispose()
    {
        // Do not change this code. Put clean-up code in 'Dispose(bool disposing)' method
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
