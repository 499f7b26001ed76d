/*
 * Turns command-line arguments, plus arguments read from an optional parameter file, into a
 * populated ParametricOption. CreateBuilder reflects over ParametricOption and pairs each property
 * that has CLIAttribute and a CommandLineMapping entry with a System.CommandLine option, then adds
 * those options to a root command. When a file option exists, a middleware reads the named file,
 * rewrites each argument's alias to its registered spelling, parses it with the same parser and
 * stores the result as a service. At binding time GetBoundValue copies values from the main parse
 * and then from the file parse, logging each value with credentials masked.
 */
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;
using System.CommandLine;
using System.CommandLine.Binding;
using System.CommandLine.Builder;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Horizon.Client.Parametrics.Resolvers
{
    /// <summary>
    /// Acts as the binder passed to SetHandler, so System.CommandLine calls GetBoundValue to build
    /// the handler's argument. CreateBuilder must run first, because it fills optionBinders and
    /// knownAlias.
    /// </summary>
    internal class CommandLineBinder : BinderBase<ParametricOption>
    {
        private readonly bool hideCredentials;
        private readonly ILogger logger;
        /// <summary>
        /// Each tuple holds the target property, the option created for it, its credential flag and
        /// its sensitive-data flag. It stays null until the first CreateBuilder call, and
        /// UpdateParseResult reads it without a null check.
        /// </summary>
        private IList<(PropertyInfo, Option, bool, bool)> optionBinders;
        /// <summary>
        /// Holds every alias spelling of every bound option, compared without regard to case. It is
        /// filled only by BuildOptionBinders, so CanonicalizeOptions returns its input unchanged
        /// (apart from quote stripping) until CreateBuilder has run.
        /// </summary>
        private readonly HashSet<string> knownAlias = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

        public CommandLineBinder(bool hideCredentials, ILogger logger)
        {
            this.hideCredentials = hideCredentials;
            this.logger = logger;
        }

        /// <summary>
        /// Applies the command-line parse first and the file parse second. A property set in both
        /// therefore keeps the file's value: "-userName a" on the command line with "-userName b"
        /// in the file ends as "b".
        /// </summary>
        protected override ParametricOption GetBoundValue(BindingContext bindingContext)
        {
            var result = new ParametricOption();

            UpdateParseResult(result, bindingContext.ParseResult);

            // The FileOptionResult service is registered only by FileOptionsMiddleware, and only
            // when the file produced arguments that parsed without errors.
            var fileResult = (FileOptionResult?)bindingContext.GetService(typeof(FileOptionResult));
            if (fileResult != null)
            {
                UpdateParseResult(result, fileResult.ParseResult);
            }

            return result;
        }

        /// <summary>
        /// Walks only the direct children of the parsed command and skips any child that is not an
        /// option result. Each value is logged and then written by reflection onto the matching
        /// property of paraOption.
        /// </summary>
        private void UpdateParseResult(ParametricOption paraOption, ParseResult parseResult)
        {
            var commandResult = parseResult.CommandResult;
            var symbolResults = commandResult.Children;

            foreach (var optionResult in symbolResults)
            {
                if (optionResult is not OptionResult)
                {
                    continue;
                }

                var option = (optionResult as OptionResult).Option;
                // Finds the binder entry by reference to the Option object. This works for the
                // file parse because it reuses the same parser, and so the same Option instances.
                var optionMap = optionBinders.FirstOrDefault((o) => o.Item2 == option);
                var value = parseResult.GetValueForOption(option);

                PrintOptionResult(option.Name, value, optionMap.Item3, optionMap.Item4);
                optionMap.Item1.SetValue(paraOption, value);
            }
        }

        /// <summary>
        /// Builds one entry per public ParametricOption property that has CLIAttribute and a
        /// mapping whose long name is non-empty. Other properties get no option at all.
        /// </summary>
        private IList<(PropertyInfo, Option, bool, bool)> BuildOptionBinders()
        {
            List<(PropertyInfo, Option, bool, bool)> list = new List<(PropertyInfo, Option, bool, bool)>();

            var properties = typeof(ParametricOption).GetProperties();

            foreach (var property in properties)
            {
                var cliAttribute = property.GetCustomAttribute<CLIAttribute>();
                if (cliAttribute == null)
                {
                    continue;
                }

                var option = CommandLineMapping.GetOption(property.Name);
                if (option == null || string.IsNullOrEmpty(option.Value.Item1))
                {
                    continue;
                }

                var isCredential = false;
                var isSensitiveData = false;
                var optionAttribute = property.GetCustomAttribute<OptionAttribute>();
                if (optionAttribute != null)
                {
                    isCredential = optionAttribute.IsCredential;
                    isSensitiveData = optionAttribute.IsSensitiveData;
                }

                // Adds every spelling to knownAlias before the option is created, so
                // canonicalization can recognise the names later.
                var alias = BuildOptionAlias(option.Value.Item1, option.Value.Item3);
                knownAlias.UnionWith(alias);
                var optionData = CreateOption(property.PropertyType, alias, option.Value.Item2, cliAttribute.Required, cliAttribute.IsHidden, isCredential);

                list.Add((property, optionData, isCredential, isSensitiveData));
            }

            return list;
        }

        /// <summary>
        /// Builds the option list once and reuses it on later calls. Options are then added to the
        /// new command, in property order.
        /// </summary>
        public CommandLineBuilder CreateBuilder(string description, Action<ParametricOption> handler, Action<Exception>? exceptionHandler)
        {
            if (optionBinders == null)
            {
                optionBinders = BuildOptionBinders();
            }

            // Looks up the option bound to the File property. The file middleware is only
            // installed when that option exists.
            var fileOption = optionBinders.Where((o) => o.Item1.Name == nameof(ParametricOption.File)).Select((o) => o.Item2).FirstOrDefault();
            var commandLineBuilder = new CommandLineBuilder(new Command(Platform.Current.ProcessName, description))
                .UseTokenReplacer((string tokenToReplace, out IReadOnlyList<string>? replacementTokens, out string? errorMessage) =>
                {
                    // Declines every token replacement without setting an error message, so this
                    // hook expands nothing.
                    replacementTokens = null;
                    errorMessage = null;
                    return false;
                })
                .UseDefaults()
                .UseExceptionHandler((ex, context) => { exceptionHandler?.Invoke(ex); });

            if (fileOption is not null)
            {
                // Runs before the command handler. When the middleware returns false, next is
                // never awaited, so the handler does not run and the exit code set by the
                // middleware stands.
                commandLineBuilder.AddMiddleware(async (InvocationContext context, Func<InvocationContext, Task> next) =>
                {
                    if (FileOptionsMiddleware(context, fileOption))
                    {
                        await next(context);
                    }
                });
            }

            foreach (var option in optionBinders.Select((o) => o.Item2))
            {
                commandLineBuilder.Command.AddOption(option);
            }

            // Passing this as the binder makes System.CommandLine call GetBoundValue to produce
            // the ParametricOption given to handler.
            commandLineBuilder.Command.SetHandler(handler, this);
            return commandLineBuilder;
        }

        /// <summary>
        /// Reads any filename specified by the option and appends the contents to the ParseResult
        /// </summary>
        /// <param name="context">The context with the original prse result</param>
        /// <returns>True if the invocation process should continue</returns>
        private bool FileOptionsMiddleware(InvocationContext context, Option fileOption)
        {
            // A missing or whitespace-only file name means there is nothing extra to parse, so
            // invocation continues.
            var filename = context.ParseResult.GetValueForOption(fileOption) as string;
            if (filename == null || string.IsNullOrWhiteSpace(filename))
            {
                return true;
            }

            try
            {
                var content = FileSystem.Current.ReadAllText(filename);

                // Aliases are canonicalized first, so a file line such as "-USERNAME=bob" matches
                // the registered "-userName" spelling when it is parsed.
                var options = CanonicalizeOptions(content.ToArguments());

                if (options.Any())
                {
                    // Parses with the context's own parser, so the results refer to the same
                    // Option instances that UpdateParseResult looks up.
                    var parseResult = context.Parser.Parse(options);

                    if (parseResult.Errors.Any())
                    {
                        var errors = string.Join("\r\n", parseResult.Errors.Select(e => e.Message));
                        logger.For().Error(errors);

                        // A read failure and a parse error both stop invocation with exit code 9.
                        // Parse errors are first logged joined by CRLF.
                        context.ExitCode = 9;
                        return false;
                    }

                    context.BindingContext.AddService<FileOptionResult>(sp => new FileOptionResult(parseResult));
                }
            }
            catch (Exception e)
            {
                logger.For().Exception(e, "Failed to parse arguments from " + filename);

                context.ExitCode = 9;
                return false;
            }

            return true;
        }

        public string[] CanonicalizeOptions(IEnumerable<string> options)
        {
            return options.Select(o => CanonicalizeOption(o, knownAlias)).ToArray();
        }

        /// <summary>
        /// Replaces the alias of the option with the matching known alias, ignoring case
        /// </summary>
        /// <param name="option">The option to be canonicalized</param>
        /// <returns>The canonicalized option</returns>
        public static string CanonicalizeOption(string option, IEnumerable<string> knownOptions)
        {
            // The alias group takes the leading run of characters that are not '=', '"' or
            // whitespace. The value group keeps everything after it, separator included.
            var regex = new Regex("^(?<alias>[^=\"\\s]+)((?<value>[/s=]*.*))?$");

            // Remove enclosing quotes before applying regex
            if (option.StartsWith("\"") && option.EndsWith("\""))
            {
                // Quotes are stripped even when no known alias matches, so the returned string can
                // differ from the input anyway.
                option = option.Substring(1, option.Length - 2);
            }

            var match = regex.Match(option);
            if (match.Success)
            {
                var aliasPart = match.Groups["alias"].Value;
                var valuePart = match.Groups["value"].Value;

                // Example: for "-USERNAME=bob", aliasPart is "-USERNAME" and valuePart is "=bob".
                // If the known list contains "-userName", the result is "-userName=bob".
                var alias = knownOptions.FirstOrDefault(alias => alias.CompareNoCase(aliasPart) == 0);
                if (alias != null)
                {
                    return alias + valuePart;
                }
            }

            return option;
        }

        /// <summary>
        /// Order matters, because CreateOption uses alias[0], the "--" form, as the option name in
        /// integer parse errors. Example: "serverURL" yields "--serverURL", "-serverURL" and
        /// "/serverURL".
        /// </summary>
        private String[] BuildOptionAlias(string name, string shortName)
        {
            var alias = new List<string>(1)
            {
                "--" + name, // GNU double dash
                "-" + name,
                "/" + name,
            };

            if (shortName != null)
            {
                alias.Add("-" + shortName);
            }

            return alias.ToArray();
        }

        private Option CreateOption(Type paramType, string[] alias, string description, bool required, bool hidden, bool isCredential)
        {
            // A bool? property is bound through Option<bool>, and SetValue then stores the boxed
            // bool into the nullable property.
            if (paramType == typeof(bool?))
            {
                paramType = typeof(bool);
            }

            Option paramOption;
            if (paramType == typeof(int?) || paramType == typeof(int))
            {
                string v = alias[0];
                // Both int and int? properties use Option<int> with the custom parser, so
                // hexadecimal input such as 0x409 is accepted.
                paramOption = new Option<int>(alias, (r) => ParseInteger(r, v), isDefault: false, description);
            }
            else
            {
                // Other types use the Option<T>(string[] aliases, string description) constructor,
                // chosen by reflection.
                paramOption = Activator.CreateInstance(typeof(Option<>).MakeGenericType(paramType), alias, description) as Option;
            }

            paramOption.IsRequired = required;
            // A credential option is hidden from help when hideCredentials is set, even if the
            // attribute does not mark it hidden.
            paramOption.IsHidden = hidden || (hideCredentials && isCredential);

            return paramOption;
        }

        /// <summary>
        /// On failure it records an error message on the argument result and returns 0. The parse
        /// then reports the error rather than using 0.
        /// </summary>
        private static int ParseInteger(System.CommandLine.Parsing.ArgumentResult result, string name)
        {
            var rawValue = result.Tokens.FirstOrDefault()?.Value;
            if (!TryParseInteger(rawValue, out var parsed))
            {
                result.ErrorMessage =
                    $"Cannot parse argument '{rawValue}' for option '{name}' as a non-negative " +
                    "decimal (e.g. 1033) or hexadecimal (e.g. 0x409) integer.";
            }
            return parsed;
        }

        /// <summary>
        /// Decimal input allows digits only: NumberStyles.None rejects signs and separators, so
        /// "-5" and "1,000" fail. A "0x" prefix switches to hex, so "0x409" gives 1033. A bare "0x"
        /// leaves nothing to parse and fails. Decimal values above int.MaxValue fail to parse. On
        /// failure result is reset to 0.
        /// </summary>
        public static bool TryParseInteger(string value, out int result)
        {
            result = 0;

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var text = value.Trim();
            var isHex = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase);
            var numberStyle = isHex ? NumberStyles.HexNumber : NumberStyles.None;
            var numberText = isHex ? text.AsSpan(2) : text.AsSpan();

            if (numberText.IsEmpty || !int.TryParse(numberText, numberStyle, CultureInfo.InvariantCulture, out result))
            {
                result = 0;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Credentials are always logged as "****". Sensitive values are partly masked through
        /// MaskMiddle. A null value is logged as an empty string.
        /// </summary>
        private void PrintOptionResult(string name, object value, bool isCredential, bool isSensitiveData)
        {
            object maskValue = value;
            if (isCredential)
            {
                maskValue = "****";
            }
            else if (isSensitiveData)
            {
                maskValue = value?.ToString().MaskMiddle(4, "****") ?? string.Empty;

            }

            logger.For().Info("{name} = {value}", name, maskValue ?? string.Empty);
        }

        /// <summary>
        /// Wraps the file's ParseResult in its own type, so it can be registered in, and fetched
        /// from, the BindingContext service provider by type.
        /// </summary>
        private class FileOptionResult
        {
            private ParseResult parseResult;
            public FileOptionResult(ParseResult parseResult)
            {
                this.parseResult = parseResult;
            }

            public ParseResult ParseResult { get => parseResult; }
        }
    }
}
