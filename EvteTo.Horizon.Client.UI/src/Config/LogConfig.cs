/*
 * Sets up the client's Serilog-backed logging. The constructor reads group policy for the
 * verbosity and the log directory, picks a folder, names a per-process log file, and builds a
 * logger factory whose minimum level is held in a LoggingLevelSwitch. RegisterTypes then puts the
 * logger and the factory into the Prism container. ApplyLoggingPolicies and BackupLogFile act on
 * the log folder afterwards. The legacy level read from policy is kept in a static field and
 * turned into a Microsoft.Extensions.Logging level by subtracting two.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace EvteTo.Horizon.Client.UI.Config
{
   public class LogConfig : ILogConfig
   {
      /// <summary>
      /// Legacy values map by offset: Trace (2) becomes LogLevel.Trace (0), Info (4) becomes
      /// Information (2), and Fatal (7) becomes Critical (5). Default and All come out below zero.
      /// </summary>
      public LogLevel LogLevel => (LogLevel)legacyLogLevel - 2;

      /// <summary>
      /// True only for the legacy Default and All levels, the two that sit below Trace.
      /// </summary>
      public bool VerbeAll => legacyLogLevel < LegacyLogLevel.Trace;

      public string LogFileDirectory =>
         groupPolicyFactory
            .Create(LogRegistry, nameof(LogFileDirectory))
            .GetValue();

      /// <summary>
      /// Unlike the neighbouring properties, the policy object is created once and cached in
      /// maxDebugLogs, but the value itself is still read on each access.
      /// </summary>
      public int? MaxDebugLogs => (maxDebugLogs ??=
         groupPolicyFactory.Create(LogRegistry, nameof(MaxDebugLogs)))
         .GetValue<int>();

      public int? MaxDaysKept =>
         groupPolicyFactory.Create(LogRegistry, nameof(MaxDaysKept))
            .GetValue<int>();

      public string LogFile { get; private set; }

      public ILogger Logger { get; private set; }

      /// <summary>
      /// Reads and writes the switch, so a new value takes effect for every logger made by
      /// loggerFactory. The casts rely on both enums numbering Trace/Verbose through Critical/Fatal
      /// as 0 to 5.
      /// </summary>
      public LogLevel MinimumLevel
      {
         get => (LogLevel)loggingLevelSwitch.MinimumLevel;
         set => loggingLevelSwitch.MinimumLevel = (LogEventLevel)value;
      }

      public LogConfig(
         IGroupPolicyFactory groupPolicyFactory,
         IFileService fileService,
         ISystemEnvironment systemEnvironment)
      {
         this.groupPolicyFactory = groupPolicyFactory;
         // groupPolicyFactory must be assigned first because GetLegacyLogLevel reads policy
         // through it. The result lands in a static field, so each new instance overwrites it for
         // all instances.
         legacyLogLevel = GetLegacyLogLevel();

         this.fileService = fileService;
         this.systemEnvironment = systemEnvironment;
         // The name holds the start time to the second plus the process id, so two clients started
         // in the same second still get distinct files. The timestamp also makes name order match
         // start order, which the sort in ApplyLoggingPolicies relies on.
         logFileName = $"renvivan-horizon-client-{DateTime.Now:yyyy-MM-dd-HHmmss}-{systemEnvironment.ProcessId}.txt";
         // If the policy directory cannot be created, the per-user
         // LocalApplicationData\Renvivan\Horizon\logs is used. If that also throws, logFileDir
         // stays null and pruning is skipped.
         if (fileService.CreateDirectory(LogFileDirectory))
         {
            logFileDir = LogFileDirectory;
         }
         else
         {
            string logFileDirPath = systemEnvironment.GetFolderPath(
               Environment.SpecialFolder.LocalApplicationData,
               "Renvivan",
               "Horizon",
               "logs");
            try
            {
               fileService.CreateDirectory(logFileDirPath);
               logFileDir = logFileDirPath;
            }
            catch (Exception)
            {
            }
         }

         // Path.Join skips a null segment, so when no directory could be created LogFile is the
         // bare file name, relative to the current directory.
         LogFile = Path.Join(logFileDir, logFileName);

         // The switch and LogFile must both exist before CreateLoggerFactory, which binds the file
         // sink to LogFile and the minimum level to this switch.
         loggingLevelSwitch = new LoggingLevelSwitch((LogEventLevel)LogLevel);
         loggerFactory = CreateLoggerFactory(LogLevel);
         Logger = loggerFactory.CreateLogger("client");
         var process = Process.GetCurrentProcess();
         Logger.LogInformation(
            "Log for {process} pid = {pid} version = {version} runtime = {runtime}, start at {starttime}.",
            process.ProcessName,
            process.Id,
            process.MainModule.FileVersionInfo.ProductVersion,
            systemEnvironment.Version,
            process.StartTime.ToString("HH:mm:ss.fff"));
      }

      public void RegisterTypes()
      {
         // Open generic registration, so any ILogger<T> resolves to Logger<T>, which takes the
         // ILoggerFactory registered below.
         Container.Register(typeof(ILogger<>), typeof(Logger<>));
         Container.RegisterInstance(Logger);
         Container.RegisterInstance(loggerFactory);
      }

      public ILogger CreateLogger(string name)
      {
         return loggerFactory.CreateLogger(name);
      }

      /**
       * Create logger factory
       */
      private ILoggerFactory CreateLoggerFactory(LogLevel minLevel)
      {
         // Events from sources under Microsoft are dropped below Fatal, and the file is capped at
         // 1073741824 bytes (1 GiB). ThreadId comes from the enricher and the other template
         // properties come from LogContext.
         return new Serilog.Extensions.Logging.SerilogLoggerFactory(new LoggerConfiguration()
            .MinimumLevel.ControlledBy(loggingLevelSwitch)
            .MinimumLevel.Override("Microsoft", LogEventLevel.Fatal)
            .WriteTo.File(
               LogFile,
               outputTemplate: "{Timestamp:yyyy-MM-ddTHH:mm:ss.fffzzz} {Level:u4} ({ThreadId:D2}) [{SourceContext}] {MemberName}:{LineNumber} {Message}{NewLine}{Exception}",
               fileSizeLimitBytes: 1073741824)
            .Enrich.WithThreadId()
            .Enrich.FromLogContext()
            .CreateLogger());
      }

      public void ApplyLoggingPolicies()
      {
         if (logFileDir == null) return;

         // Defaults of 10 files and 7 days apply when policy gives no value. The logged numbers
         // are these values before the clamping below.
         int maxArchives = MaxDebugLogs.GetValueOrDefault(10);
         int maxDaysKept = MaxDaysKept.GetValueOrDefault(7);

         Logger.For(nameof(ApplyLoggingPolicies)).Info(
            "Applying loging policies: maxArchives = {MaxArchives}, maxDaysKept = {MaxDaysKept}.",
            maxArchives,
            maxDaysKept);

         var dir = new DirectoryInfo(logFileDir);
         // At least two files and one day are kept whatever policy says; for example, a policy of
         // 0 archives becomes 2.
         maxArchives = maxArchives < 2 ? 2 : maxArchives;
         maxDaysKept = maxDaysKept < 1 ? 1 : maxDaysKept;

         // Sorting by name puts the oldest first because of the timestamp in the name. Live logs
         // and .bak copies are counted and pruned separately.
         CleanUp(maxArchives, maxDaysKept,
            dir.EnumerateFileSystemInfos("renvivan-horizon-client-*.txt").OrderBy(fi => fi.Name).ToList());

         CleanUp(maxArchives, maxDaysKept,
            dir.EnumerateFileSystemInfos("renvivan-horizon-client-*.txt.bak").OrderBy(fi => fi.Name).ToList());
      }

      public void BackupLogFile()
      {
         try
         {
            var bakFile = $"{LogFile}.bak";
            Logger.For(nameof(BackupLogFile)).Info(
               "Backup log file to {fileName}",
               bakFile);
            // Overwrites any earlier backup of this session's log, and a failure is logged rather
            // than thrown.
            fileService.Copy(LogFile, bakFile, true);
         }
         catch (Exception e)
         {
            Logger.For(nameof(BackupLogFile)).Error(
               "Failed to backup log file: {error}",
               e.Message);
         }
      }

      private void CleanUp(int maxArchives, int maxDaysKept, List<FileSystemInfo> files)
      {
         var now = DateTime.Now;
         // Deletes from the front (oldest) while there are too many files or the oldest was last
         // written more than maxDaysKept days ago. With 12 files and maxArchives 10, two go by
         // count, then more only if the new oldest is stale. On an empty list the null-conditional
         // yields null, the comparison is false, and the loop stops.
         while (
            files.Count() > maxArchives ||
            files.FirstOrDefault()?.LastWriteTime.AddDays(maxDaysKept) < now)
         {
            try
            {
               fileService.Delete(files.FirstOrDefault()?.FullName);
            }
            catch (Exception e)
            {
               Logger.For(nameof(ApplyLoggingPolicies)).Warn("{Exception}", e.Message);
            }
            finally
            {
               // Removing in finally moves the loop on even when a delete throws, so a file that
               // cannot be deleted does not stall it.
               files.RemoveAt(0);
            }
         }
      }

      private enum LegacyLogLevel
      {
         Default, All, Trace, Debug, Info, Warn, Error, Fatal
      };

      private const string VdmRegistry = @"Renvivan\Horizon";
      private const string LogRegistry = @"Renvivan\Horizon\Log";

      private static LegacyLogLevel legacyLogLevel;

      private readonly ILoggerFactory loggerFactory;
      private readonly IFileService fileService;
      private readonly ISystemEnvironment systemEnvironment;
      private readonly IGroupPolicyFactory groupPolicyFactory;
      private readonly LoggingLevelSwitch loggingLevelSwitch;
      private readonly string logFileName;
      private readonly string logFileDir;

      private IContainerExtension container;
      /// <summary>
      /// Resolved lazily from the Prism locator, so RegisterTypes works only once a current
      /// container has been set.
      /// </summary>
      IContainerExtension Container => container ??= ContainerLocator.Current;
      private IGroupPolicy maxDebugLogs;

      private LegacyLogLevel GetLegacyLogLevel()
      {
         // Falls back to Info when the policy holds no value; machine and user scopes are both
         // queried.
         var logLevel = (int)groupPolicyFactory.Create(VdmRegistry, "LogLevel",
            RegScope.Machine | RegScope.User | RegScope.Hklm)
            .GetValue<LegacyLogLevel>(LegacyLogLevel.Info);

         bool? tracing = groupPolicyFactory.Create(VdmRegistry, "TraceEnabled",
            RegScope.Machine | RegScope.User | RegScope.Hklm)
            .GetValue<bool>(false);

         // These switches can only make logging more verbose, because Math.Min keeps the lower
         // value. For example, Warn (5) with TraceEnabled gives Trace (2), while All (1) stays
         // All. TraceEnabled takes precedence, and DebugEnabled is then not read.
         if (tracing == true)
         {
            logLevel = Math.Min((int)LegacyLogLevel.Trace, logLevel);
         }
         else
         {
            bool? debugging = groupPolicyFactory.Create(VdmRegistry, "DebugEnabled",
               RegScope.Machine | RegScope.User | RegScope.Hklm)
               .GetValue<bool>(false);

            if (debugging == true)
            {
               logLevel = Math.Min((int)LegacyLogLevel.Debug, logLevel);
            }
         }

         return (LegacyLogLevel)logLevel;
      }
   }
}
