/*
 * Checks BuildHttpsUri, which turns a typed server name into an https URI or returns null.
 */
using Horizon.Client.Extensions;
using Xunit;

namespace Horizon.Client.Tests;

public class ServerAddressTests
{
    /// <summary>
    /// A bare host gets https and a trailing slash. An http scheme and a path become https at the
    /// root, and an explicit port is kept.
    /// </summary>
    [Theory]
    [InlineData("broker.example.test", "https://broker.example.test/")]
    [InlineData("http://broker.example.test/path", "https://broker.example.test/")]
    [InlineData("https://broker.example.test:8443", "https://broker.example.test:8443/")]
    public void AddServerNameBecomesHttpsUri(string typed, string expected)
    {
        Assert.Equal(expected, typed.BuildHttpsUri()?.ToString());
    }

    /// <summary>
    /// Empty text, an ftp scheme and a host with non-ASCII letters all give null.
    /// </summary>
    [Theory]
    [InlineData("")]
    [InlineData("ftp://broker.example.test")]
    [InlineData("brökér.example.test")]
    public void AddServerRejectsBadNames(string typed)
    {
        Assert.Null(typed.BuildHttpsUri());
    }
}
