/*
 * Runs a bundled collector shell script to gather support logs and reports the outcome in a
 * dialog. CollectLogs finds the script in a dct folder under Library, one level above the app base
 * directory. It runs the script with bash in that folder, drains stdout and stderr, and blocks the
 * caller for up to five minutes. It then posts HandleProcessResult to the Avalonia UI thread.
 * HandleProcessResult picks its message from the exit code and, on success, from the file name the
 * script prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Avalonia.Threading;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Macos.Services;

public class SupportDataService : ISupportDataService
{
   public SupportDataService(ILogger logger, IDialogService dialogService)
   {
      this.dialogService = dialogService;
      this.logger = logger;
   }

   internal string ExtractFileName(string output)
   {
      // Only the first line with the prefix counts. For example, "Logs are collected to
      // /tmp/out/logs.zip." loses its trailing dot and yields "logs.zip". With no such line, the
      // result is an empty string.
      var logGeneratedLine = output.Split('\n').FirstOrDefault(line => line.StartsWith("Logs are collected to "));
      var fileName = logGeneratedLine?["Logs are collected to ".Length..]?.TrimEnd('.', '\r', ' ');
      fileName ??= "";
      return Path.GetFileName(fileName);
   }

   private (string, string) GetFilePaths()
   {
      // GetFullPath resolves the ".." segment. The method returns the script path together with
      // its folder, and the folder becomes the working directory.
      string dctPath = Path.Combine(AppContext.BaseDirectory, "..", "Library", "dct");
      dctPath = Path.GetFullPath(dctPath);
      string collectorScriptName = "HorizonCollector.sh";
      return (Path.Combine(dctPath, collectorScriptName), dctPath);
   }

   /// <summary>
   /// The returned task is discarded, so callers do not wait for the dialog to close.
   /// </summary>
   private void ShowDialog(string title, string content) =>
      _ = dialogService.ShowContentAsync(
         title, content, Resources.OK_Text, null, null, DialogButton.Primary, null, null,
         new[] { "Information" }, null, true, null, null);

   public void CollectLogs()
   {
      var (filePath, targetPath) = GetFilePaths();

      // Check if the script file exists
      if (!File.Exists(filePath))
      {
         logger.LogError($"The script file '{filePath}' does not exist.");
         return;
      }

      logger.LogInformation($"FullFilePath: {filePath}, TargetPath: {targetPath}");

      try
      {
         // Create a process to execute the script via Process class. Otherwise the espace character can't be process properly.
         var process = new Process
         {
            StartInfo = new ProcessStartInfo
            {
               FileName = "/bin/bash",
               ArgumentList = { "-c", "\"$0\"", filePath },
               WorkingDirectory = targetPath,
               RedirectStandardOutput = true,
               RedirectStandardError = true,
               UseShellExecute = false,
               CreateNoWindow = true
            }
         };

         // The script path arrives as $0 for bash -c and is quoted in the command string, so a
         // path with spaces stays one word. Both reads start before the wait.
         process.Start();
         var outputTask = process.StandardOutput.ReadToEndAsync();
         var errorTask = process.StandardError.ReadToEndAsync();
         // Waits up to five minutes and then kills the script. Both pipes are drained while the
         // script runs, so a full pipe buffer does not block it.
         if (!process.WaitForExit(TimeSpan.FromMinutes(5)))
         {
            logger.LogWarning("Process did not finish within the timeout. Killing the process.");
            process.Kill();
            // Waiting again after Kill lets the read tasks finish and makes ExitCode readable.
            process.WaitForExit();
         }

         string output = outputTask.GetAwaiter().GetResult();
         string error = errorTask.GetAwaiter().GetResult();

         logger.LogInformation($"Process Output: {output}");
         // stderr is logged at error level even when it is empty.
         logger.LogError($"Process Error: {error}");

         Dispatcher.UIThread.Post(
            () =>
            {
               // Dialogs are shown on the UI thread, so the result handling is posted there.
               HandleProcessResult(process.ExitCode, output);
            });
      }
      catch (Exception ex)
      {
         logger.LogError(ex, "An error occurred while executing the script.");

         Dispatcher.UIThread.Post(
            () =>
            {
               ShowDialog(Resources.ProcessFailed_Text, Resources.CollectManually_Text);
            });
      }
   }

   internal void HandleProcessResult(int exitCode, string output)
   {
      // A nonzero exit shows the retry message with the code filled in, and no file name is looked
      // for.
      if (exitCode != 0)
      {
         logger.LogError($"Script failed with exit code {exitCode}");
         ShowDialog(Resources.ProcessFailed_Text, string.Format(Resources.TryAgainOrCollectManually_Text, exitCode));
      }
      else
      {
         logger.LogInformation($"Script executed successfully with exit code {exitCode}");
         var fileName = ExtractFileName(output);
         // When no file name can be parsed, a message without a file name is shown.
         var content = string.IsNullOrEmpty(fileName) ? Resources.LogGeneratedNoFile_Text : string.Format(Resources.LogGenerated_Text, fileName);
         ShowDialog(Resources.ProcessComplete_Text, content);
      }
   }

   private readonly ILogger logger;

   private readonly IDialogService dialogService;
}
