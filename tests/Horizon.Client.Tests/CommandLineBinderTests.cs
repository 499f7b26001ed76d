/*
 * Checks one pass through CommandLineBinder: arguments that mix a capitalised single-dash option,
 * a slash option and a double-dash option are canonicalised, parse with no errors, and on
 * invocation give the action a ParametricOption holding each value.
 */
using System.CommandLine.Parsing;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.Parametrics.Resolvers;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Horizon.Client.Tests;

public class CommandLineBinderTests
{
    [Fact]
    public async Task CommandLineArgumentsBecomeParametricOption()
    {
        var binder = new CommandLineBinder(false, NullLogger.Instance);
        ParametricOption? options = null;
        // The error callback rethrows, so a failure while binding fails the test.
        var parser = binder.CreateBuilder("client", o => options = o, e => throw e).Build();

        var result = parser.Parse(binder.CanonicalizeOptions(["-SERVERURL", "broker.example.test", "/desktopName", "Finance", "--desktopLayout", "1280x720"]));
        Assert.Empty(result.Errors);
        await result.InvokeAsync();

        Assert.Equal("broker.example.test", options?.ServerURL);
        Assert.Equal("Finance", options?.DesktopName);
        Assert.Equal("1280x720", options?.DesktopLayout);
    }
}
