/*
 * Turns command-line arguments into a ParametricOption through a parser built by
 * CommandLineBinder, then offers that option to a fixed, ordered chain of handlers. The parser
 * reports back through two callbacks: the command callback runs the handler chain, and the
 * exception callback captures any ParametricException. ResolveAsync rethrows the captured
 * exception after the parser has finished. For startup requests, a console is attached around the
 * whole run so help text and errors are visible, and it is detached afterwards.
 */
using System.CommandLine;
using System.CommandLine.Parsing;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Handlers;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;
using Prism.Ioc;

namespace Horizon.Client.Parametrics.Resolvers;

internal class CommandLineResolver : IParametricResolver
{
    private readonly IContainerExtension container;
    private readonly IGroupPolicies groupPolicies;
    private readonly ILogger logger;
    private readonly CommandLineBinder binder;
    private IEnumerable<IParametricHandler>? handlers;

    public CommandLineResolver(IContainerExtension container, IGroupPolicies groupPolicies, ILoggerFactory loggerFactory)
    {
        this.container = container;
        this.groupPolicies = groupPolicies;
        logger = loggerFactory.GetLogger<CommandLineResolver>();
        // The binder gets true when group policy does not allow credentials on the command line.
        binder = new(groupPolicies.AllowCmdLineCredentials is false, logger);
    }

    public async Task<bool> ResolveAsync(ParametricRequest request)
    {
        if(request.IsStartup)
            ConsoleHelper.AttachConsole();

        try
        {
            // Starts as true, so the request counts as handled if neither callback runs.
            bool handled = true;
            ParametricException? exception = null;
            // Both callbacks fire during InvokeAsync. Only a ParametricException is kept; any
            // other exception type still marks the request handled but is dropped here.
            int result = await ResolveInternalAsync(request.Args, o => { handled = Handle(request, o); }, ex =>
            {
                handled = true;
                exception = ex as ParametricException;
            });

            // The captured exception is thrown only after invocation has finished, so for startup
            // requests the catch below prints it.
            if (exception is not null)
                throw exception;

            // A nonzero parser result also counts as handled, e.g. handled false with result 1
            // returns true.
            return handled || result != 0;
        }
        catch (ParametricException ex) when (request.IsStartup)
        {
            // Ensure (-?/-h) arguments and error messages are printed in console, for debugging purposes.
            string error = !string.IsNullOrEmpty(ex.UserMessage) ? ex.UserMessage : ex.Message;
            // UserMessage is preferred; the exception's Message is used only when UserMessage is
            // null or empty.
            Console.Error.WriteLine(error);
            Console.Error.Flush();

            // The exception is rethrown after printing, and the finally block still detaches the
            // console.
            throw;
        }
        finally
        {
            // Pairs with the attach at the start and runs on success and on failure.
            if (request.IsStartup)
                ConsoleHelper.DetachConsole();
        }
    }

    private async Task<int> ResolveInternalAsync(string[] args, Action<ParametricOption> commandHandler, Action<Exception> exceptionHandler)
    {
        var parser = binder.CreateBuilder("Renvivan Horizon Client", commandHandler, exceptionHandler).Build();
        // Arguments are canonicalized by the binder before parsing.
        var result = parser.Parse(binder.CanonicalizeOptions(args));

        // Check parser errors.
        if (result?.Errors.Count > 0)
        {
            // All parse errors are joined with CRLF into one message and thrown before invocation,
            // so no handler runs.
            string errorMessage = string.Join("\r\n", result.Errors.Select(e => e.Message));
            throw new ParametricException(ExitCode.InvalidArguments, errorMessage);
        }

        return await result.InvokeAsync();
    }

    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        // Create handlers (if needed).
        handlers ??= CreateHandlers();

        // Any stops at the first handler that returns true, so the order in CreateHandlers decides
        // precedence.
        return handlers.Any(h => h.Handle(request, options));
    }

    /// <summary>
    /// This is an iterator, so the cached field holds the sequence, not a list; every Handle call
    /// re-enumerates it and calls Resolve again, stopping after the first accepting handler.
    /// </summary>
    private IEnumerable<IParametricHandler> CreateHandlers()
    {
        yield return container.Resolve<StartupModeHandler>();
        yield return container.Resolve<ShutdownHandler>();
        yield return container.Resolve<UninstallHandler>();
        yield return container.Resolve<LanguageHandler>();
        yield return container.Resolve<PrintEnvironmentInfoHandler>();
        yield return container.Resolve<AboutHandler>();
        yield return container.Resolve<ListMonitorsHandler>();
        yield return container.Resolve<MonitorsValidationHandler>();
        yield return container.Resolve<UrlRedirectionHandler>();
        yield return container.Resolve<ServerUrlHandler>();
        yield return container.Resolve<AppManagementHandler>();
        yield return container.Resolve<KioskHandler>();
        yield return container.Resolve<NonInteractiveHandler>();
        yield return container.Resolve<UseExistingHandler>();
        yield return container.Resolve<SupportTextHandler>();
        yield return container.Resolve<NoMenubarHandler>();
        yield return container.Resolve<EntitlementHandler>();
    }
}
