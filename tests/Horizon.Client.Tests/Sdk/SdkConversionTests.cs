/*
 * Tests the SDK's text conversions: layout text parsed into a layout and an optional size,
 * protocol names parsed and matched against a supported list with a fallback, and a client version
 * compared with product build text.
 */
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Xunit;

namespace Horizon.Client.Tests.Sdk;

public class SdkConversionTests
{
    /// <summary>
    /// A width-by-height size gives Windowed with both numbers, while the named layouts give no
    /// size.
    /// </summary>
    [Theory]
    [InlineData("1280x720", HorizonDesktopLayout.Windowed, 1280, 720)]
    [InlineData("large", HorizonDesktopLayout.Maximized, null, null)]
    [InlineData("ALL", HorizonDesktopLayout.MultiMonitor, null, null)]
    public void DesktopLayoutIsReadFromItsNameOrSize(string text, HorizonDesktopLayout layout, int? width, int? height)
    {
        Assert.True(text.TryParseDesktopLayout(out var parsed, out var parsedWidth, out var parsedHeight));
        Assert.Equal(layout, parsed);
        Assert.Equal(width, parsedWidth);
        Assert.Equal(height, parsedHeight);
    }

    /// <summary>
    /// Three size parts, a zero width and an unknown name are all rejected.
    /// </summary>
    [Theory]
    [InlineData("1x2x3")]
    [InlineData("0x720")]
    [InlineData("tiny")]
    public void DesktopLayoutRejectsOtherText(string text)
    {
        Assert.False(text.TryParseDesktopLayout(out _, out _, out _));
    }

    [Fact]
    public void ProtocolFallsBackWhenTheEntitlementLacksIt()
    {
        // "rdp" parses to RDP, which is in the list and is returned. PCoIP is not in the list, so
        // the given fallback, Blast, is returned.
        var supported = new[] { HorizonProtocol.Blast, HorizonProtocol.RDP };
        Assert.Equal(HorizonProtocol.RDP, supported.GetSupportedProtocol("rdp".ParseProtocol()));
        Assert.Equal(HorizonProtocol.Blast, supported.GetSupportedProtocol("PCoIP".ParseProtocol(), HorizonProtocol.Blast));
    }

    /// <summary>
    /// 8.16.0 beats 8.15.2 whatever the build. The same version and build give 0, and a higher
    /// build on the same version gives -1. 8.16.0 beats 8.9.0, so parts compare as numbers, and
    /// null product text counts as lower.
    /// </summary>
    [Theory]
    [InlineData("8.16.0", "24587211", "8.15.2-99999999", 1)]
    [InlineData("8.16.0", "24587211", "8.16.0-24587211", 0)]
    [InlineData("8.16.0", "24587211", "8.16.0-30000000", -1)]
    [InlineData("8.16.0", "24587211", "8.9.0-1", 1)]
    [InlineData("8.16.0", "24587211", null, 1)]
    public void OfferedVersionIsComparedWithTheProductBuild(string version, string build, string? productBuild, int sign)
    {
        var offered = new HorizonClientVersion { Version = version, BuildNumber = build };
        Assert.Equal(sign, Math.Sign(offered.CompareTo(productBuild)));
    }
}
