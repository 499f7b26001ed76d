using System;
using System.Collections.Generic;
using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

using Windows.Win32;

using Microsoft.Extensions.Localization;

using Microsoft.Extensions.Logging;

using Prism.Events;

namespace EvteTo.Horizon.Client.Parametric
{
    /// <summary>
    /// Command Line Resolver.
    /// </summary>
    internal class CommandLineResolver(
        IApplication app,
        IEventAggregator eventAggregator,
        IClientService clientService,
        IServerService serverService,
        IMonitorService monitorService,
        IProcessIdentity processIdentity,
        IStringLocalizer localizer,
        ISupportInformation supportInformation,
        IParametricPipeline parametricPipeline,
        IFileService fileService) : IParametricResolver
    {
        /// <summary>
        /// The policies are read once when the resolver is built, so the same snapshot drives both
        /// hiding credential options and clearing their values.
        /// </summary>
        private readonly IGroupPolicies groupPolicies = app.Policies;
        private readonly IPreference preference = app.Preference;
        private readonly ILogger logger = app.GetLogger<CommandLineResolver>();
        /// <summary>
        /// Built once and reused, so hiding credential options on the attribute happens only the
        /// first time.
        /// </summary>
        private CommandLineBuilder builder;

        // List of argument supported by the client's commands.
        private List<string> formalArgList;

        /// <summary>
        /// Resolve arguments to parametric preference.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="result">The parametric preference result.</param>
        public void Resolve(string[] args, ParametricPreference result)
        {
            using ConsoleHelper consoleHelper = result.IsStartup
                ? new ConsoleHelper(logger) : null;
            // Set before any parsing, so the type is marked even if parsing fails later.
            result.ParametricType = ParametricType.Cli;

            // Normalize the arguments - Canonicalize any single slash options to follow double dash
            // If we didn't do this we would need to workaround all CLI parsing where '/' and '--' would be interpreted as unnamed parameters.
            if (formalArgList == null)
            {
                formalArgList = BuildFormalArgList();
            }

            for (int i = 0; i < args.Length; i++)
            {
                // The array is rewritten in place, so the caller's args also hold the canonical
                // forms afterwards.
                args[i] = EvteTo.Horizon.Client.Extensions.CliExtensions.CanonicalizeOption(args[i], formalArgList);
            }

            // The top-level run is not nested, so a --file option given here may still pull in
            // more arguments.
            ResolveInternal(args, result, (IConsole console, Options options) => Handle(console, options, result, false));
        }

        /// <summary>
        /// Build the list of option names declared on the options model.
        /// </summary>
        /// <returns>The option names.</returns>
        private static List<string> BuildFormalArgList()
        {
            var argList = new List<string>();
            foreach (var prop in typeof(Options).GetProperties())
            {
                if (prop.GetCustomAttribute<CliOptionAttribute>() is CliOptionAttribute atr)
                {
                    argList.Add(atr.Name);
                }
            }

            return argList;
        }

        /// <summary>
        /// Create a command line option builder.
        /// </summary>
        /// <typeparam name="T">The Type of options.</typeparam>
        /// <param name="description">The application description.</param>
        /// <returns>A command line option builder.</returns>
        private CommandLineBuilder CreateBuilder<T>(string description = null)
        {
            // Response files are turned off, so an @-prefixed argument is not expanded by the
            // parser; extra arguments come only through the file option.
            var builder = new CommandLineBuilder(new Command(Process.GetCurrentProcess()?.ProcessName, description))
                .ParseResponseFileAs(ResponseFileHandling.Disabled)
                .UseDefaults();

            // Load options from Options data model
            var isRedactedCredentials = groupPolicies.AllowCmdLineCredentials != null && !groupPolicies.AllowCmdLineCredentials.Value;
            foreach (var prop in typeof(T).GetProperties())
            {
                if (prop.GetCustomAttribute<CliOptionAttribute>() is not CliOptionAttribute atr)
                    continue;

                // A null policy means no restriction; only an explicit false hides credential
                // options from help.
                if (isRedactedCredentials && atr.IsCredential)
                    atr.IsHidden = true;

                builder.Command.Add(atr.GetOption(prop.PropertyType));
            }

            return builder;
        }

        /// <summary>
        /// Process the options.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="result">The parametric preference result.</param>
        /// <param name="handler">The option handler.</param>
        private void ResolveInternal(string[] args, ParametricPreference result, Action<IConsole, Options> handler)
        {
            builder ??= this.CreateBuilder<Options>("Renvivan Horizon Client");

            // Use handler to determine whether the parsed commands are handled.
            var handled = false;
            // The handler is replaced on every call because the nested file run needs a different
            // callback on the same cached builder.
            builder.Command.Handler = CommandHandler.Create<IConsole, Options>((console, options) =>
            {
                handled = true;
                handler(console, options);
            });
            var commandLineParser = builder.Build();
            var parseResult = commandLineParser.Parse(args);
            // Parse errors set InvalidInput, and since Handle returns early once an exit code
            // exists, no handler runs after a parse failure.
            if (parseResult?.Errors.Count > 0)
            {
                result.ExitCode = ExitCode.InvalidInput;
                parseResult.Errors.ToList()
                    .Select(e => e.Message)
                    .ToList()
                    .ForEach(s => logger.For().Error("Option parsing failed: {ErrorMsg}", s));
            }

            // The parse is still invoked after errors, so the parser's default error output
            // reaches the console.
            parseResult.InvokeAsync().Wait();
            // When the command handler never ran, as after help or a version request, the client
            // exits with Success unless an exit code was already set.
            if (!handled)
            {
                if (result.ExitCode == null)
                {
                    logger.For().Info("The client will exit as no further action can be performed.");
                    result.ExitCode = ExitCode.Success;
                }
            }
        }

        /// <summary>
        /// Resolve the options and ask registered handlers to perform.
        /// </summary>
        /// <param name="console">The stdConsole.</param>
        /// <param name="options">The options resolved from args.</param>
        /// <param name="result">The parametric preference result.</param>
        /// <param name="nested">A nested run of file command.</param>
        private void Handle(IConsole console, Options options, ParametricPreference result, bool nested)
        {
            // An exit code set by an earlier parse or file run stops all further work.
            if (result.ExitCode != null)
                return;

            // Parse the provided file(s) and pass it's output to commandLine.
            if (!nested && !string.IsNullOrWhiteSpace(options.File))
            {
                // A missing, empty or unreadable file gives null here, and that leads to
                // InvalidInput below.
                var fileArgs = ParseArgsFromFile(options.File);
                logger.For().Debug("Read and formalize additional {count} command line parameters from {file}", fileArgs?.Count(), options.File);
                if (fileArgs?.Any() == true)
                {
                    // Normalize the arguments - Canonicalize any single slash options to follow double dash
                    // If we didn't do this we would need to workaround all CLI parsing where '/' and '--' would be interpreted as unnamed parameters.
                    if (formalArgList == null)
                    {
                        formalArgList = BuildFormalArgList();
                    }

                    for (int i = 0; i < fileArgs.Length; i++)
                    {
                        fileArgs[i] = EvteTo.Horizon.Client.Extensions.CliExtensions.CanonicalizeOption(fileArgs[i], formalArgList);
                    }

                    // File arguments come before the original start arguments, and the nested flag
                    // stops a --file inside the file from being followed again.
                    ResolveInternal([.. fileArgs, .. result.StartArgs], result, (IConsole c, Options o) => Handle(c, o, result, true));
                }
                else
                {
                    result.ExitCode = ExitCode.InvalidInput;
                }

                return;
            }

            options.PrintOptions(logger, ParametricType.Cli);

            // A PCoIP value only causes a warning here, and the option is still passed on in the
            // options object.
            if (options.DesktopProtocol != null && options.DesktopProtocol.ValueToRemoteProtocol() == RemoteProtocol.Pcoip)
            {
                logger.For().Warn("PCoIP protocol specified via CLI DesktopProtocol is not supported and will be discarded.");
            }

            if (options.AppProtocol != null && options.AppProtocol.ValueToRemoteProtocol() == RemoteProtocol.Pcoip)
            {
                logger.For().Warn("PCoIP protocol specified via CLI AppProtocol is not supported and will be discarded.");
            }

            // Password or PIN should not be provided when credentials or CLI arguments are not allowed.
            if (groupPolicies.AllowCmdLineCredentials != null && !groupPolicies.AllowCmdLineCredentials.Value)
            {
                options.Password = null;
                options.SmartCardPIN = null;
            }

            result.SetOptions(options);
            result.ExitCode = parametricPipeline.Invoke(result);
        }

        /// <summary>
        /// Returns null when the file is missing, blank, yields no arguments or fails to parse, so
        /// the caller treats all of these as invalid input.
        /// </summary>
        private unsafe string[] ParseArgsFromFile(string fileName)
        {
            if (!fileService.FileExists(fileName))
            {
                return null;
            }

            nint argsPtr = nint.Zero;
            try
            {
                var args = fileService.ReadAllText(fileName);
                // Make the file similar to the terminal input, replace \r\n \n with a space.
                args = args.Replace("\r\n", " ");
                args = args.Replace("\n", " ");

                if (string.IsNullOrWhiteSpace(args))
                    return null;

                // CommandLineToArgv splits the text with Windows quoting rules and returns one
                // block that must be freed with LocalFree.
                argsPtr = (nint)PInvoke.CommandLineToArgv(args, out int n);

                // Clean the string for Garbage Collector
                args = null;
                if (n > 0)
                {
                    string[] values = new string[n];
                    for (int i = 0; i < n; i++)
                    {
                        // Get the pointer to the i-th pointer.
                        var argsPtrI = Marshal.ReadIntPtr(argsPtr, i * nint.Size);
                        values[i] = Marshal.PtrToStringUni(argsPtrI);
                    }

                    return values;
                }
            }
            catch (Exception ex)
            {
                logger.For().Exception(ex, "Failed to parse file command:");
            }
            finally
            {
                // Runs on every path, including when the pointer is still zero because splitting
                // never happened.
                PInvoke.LocalFree(argsPtr);
            }

            return null;
        }
    }
}
