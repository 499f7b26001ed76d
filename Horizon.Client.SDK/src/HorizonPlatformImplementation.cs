/*
 * Default source of platform information, backed by native client calls. Most values are read
 * once, when the instance is constructed. IpAddress and MacAddress call the native side on every
 * access.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK
{
    internal class HorizonPlatformImplementation : IHorizonPlatform
    {
        public string MarketVersion { get; } = HzClient.GetMarketVersion();

        public string CopyrightYears { get; } = HzClient.GetCopyrightYears();

        public string ProductVersion { get; } = HzClient.GetProductVersion();

        public string BuildNumber { get; } = HzClient.GetBuildNumber();

        /// <summary>
        /// For example, version "x" and build "y" give "x-y".
        /// </summary>
        public string ProductBuild => $"{ProductVersion}-{BuildNumber}";

        public string Domain { get; } = HzClient.GetDomain();

        public string HostName { get; } = HzClient.GetHostName();

        public string IpAddress => HzClient.GetIpAddress();

        public string MacAddress => HzClient.GetMacAddress();
    }
}
