using System.CommandLine.Parsing;
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric;

/// <summary>
/// It's the base class for parametric handler. Build one handler chain for all supported options.
/// </summary>
/// <typeparam name="T"></typeparam>
internal abstract class ParametricHandler<T>
{
    /// <summary>
    /// This is the next handler in a singly linked chain. Each handler holds at most one successor,
    /// so linking a new one replaces any earlier link.
    /// </summary>
    private ParametricHandler<T>? then;

    /// <summary>
    /// The logic to deal with concrete parametric state.
    /// </summary>
    /// <param name="options"></param>
    /// <returns></returns>
    private protected abstract ExitCode? Handle(T options);

    /// <summary>
    /// This sets the successor and returns it, not this instance, so calls chain as
    /// a.Then(b).Then(c) and build a -&gt; b -&gt; c.
    /// </summary>
    public ParametricHandler<T> Then(ParametricHandler<T> then)
    {
        this.then = then;
        return then;
    }

    /// <summary>
    /// Easy for symmetrical writing.
    /// </summary>
    /// <param name="leader"></param>
    /// <returns></returns>
    public ParametricHandler<T> Follow(ParametricHandler<T> leader)
    {
        // This is the mirror of Then. The leader gets this handler as its successor, and the
        // leader is returned so the chain can continue from it.
        leader.then = this;
        return leader;
    }

    /// <summary>
    /// Invoke logic of specific handlers by hierarchical.
    /// </summary>
    /// <param name="options">The options get from parametric module.</param>
    /// <returns>An exit code, exit or not</returns>
    public ExitCode? Invoke(T options)
    {
        // The first handler that returns an exit code stops the chain. A null result passes the
        // same options on to the next handler. When the last handler also returns null, the whole
        // chain returns null.
        var exitCode = Handle(options);
        return exitCode == null ? then?.Invoke(options) : exitCode;
    }

    /// <summary>
    /// Safe output console message
    /// </summary>
    protected void OutputError(ILogger logger, string error)
    {
        // The message goes to the console as well as to the log, so it can be seen at startup
        // without a log file. The text is also passed as the log message template, so any braces
        // in it are read as placeholders.
        Console.WriteLine(error);
        logger.LogError(error);
    }

    /// <summary>
    /// Safe output console message
    /// </summary>
    protected void OutputWarning(ILogger logger, string warning)
    {
        Console.WriteLine(warning);
        logger.LogWarning(warning);
    }
}
