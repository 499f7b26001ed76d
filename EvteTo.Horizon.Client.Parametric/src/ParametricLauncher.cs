/*
 * Turns process arguments into an IParametricPreference by picking URI or command-line parsing.
 * The constructor registers named resolvers and pipelines in the Unity container. Invoke creates
 * the preference, selects a resolver through IsURILaunch and lets it fill the preference. Each
 * resolver is handed its matching pipeline as a parameter override, so URI parsing always runs
 * through the URI pipeline and command-line parsing through the command-line one.
 */
using System.CommandLine;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Extensions;
using Unity;
using Unity.Resolution;

namespace EvteTo.Horizon.Client.Parametric;

/// <summary>
/// It's the only one entry for resolving the parametric arguments.
/// </summary>
public class ParametricLauncher : IParametricLauncher
{
    private readonly IUnityContainer container;
    private readonly ILogger logger;

    public ParametricLauncher(IUnityContainer container, ILogger logger)
    {
        this.container = container;
        this.logger = logger;
        // The registration names are the class names, which are the same strings CreateResolver
        // resolves by.
        container.RegisterTypeIfMissing<IParametricResolver, UriResolver>(nameof(UriResolver));
        container.RegisterTypeIfMissing<IParametricResolver, CommandLineResolver>(nameof(CommandLineResolver));
        container.RegisterTypeIfMissing<IParametricPipeline, UriParametricPipeline>(nameof(UriParametricPipeline));
        container.RegisterTypeIfMissing<IParametricPipeline, CommandLineParametricPipeline>(nameof(CommandLineParametricPipeline));
    }

    public IParametricPreference Invoke(string[] args, bool isStartup)
    {
        var parametricPreference = new ParametricPreference(args, isStartup);
        CreateResolver(args).Resolve(args, parametricPreference);
        // StartArgs is cleared once resolving is done, so the returned preference no longer holds
        // the raw arguments.
        parametricPreference.StartArgs = null;
        return parametricPreference;
    }

    private IParametricResolver CreateResolver(string[] args)
    {
        if (IsURILaunch(args))
        {
            // The pipeline is resolved first and overrides the resolver's IParametricPipeline
            // constructor parameter.
            return container.Resolve<IParametricResolver>("UriResolver",
                new ParameterOverride(typeof(IParametricPipeline),
                    container.Resolve<IParametricPipeline>("UriParametricPipeline")));
        }
        return container.Resolve<IParametricResolver>("CommandLineResolver",
            new ParameterOverride(typeof(IParametricPipeline),
                container.Resolve<IParametricPipeline>("CommandLineParametricPipeline")));
    }

    private bool IsURILaunch(string[] args)
    {
        string? commandLine = null;
        if (args.Length == 2 &&
            (args[0].CompareNoCase("evteto-view") == 0 || args[0].CompareNoCase("evteto-view.exe") == 0 ||
             args[0].CompareNoCase("horizon-client") == 0 || args[0].CompareNoCase("horizon-client.exe") == 0))
        {
            commandLine = args[1];
        }
        else if (args.Length == 1)
        {
            commandLine = args[0];
        }
        return commandLine?.StartsWith("evteto-view://", StringComparison.OrdinalIgnoreCase) == true ||
            commandLine?.StartsWith("horizon-client://", StringComparison.OrdinalIgnoreCase) == true;
    }
}
