/*
 * Sentinel timeout values for credential caching: -1 keeps credentials forever, 0 never caches
 * them.
 */
namespace Horizon.Client.SDK
{
    public static class CacheCredentialTimeoutConsts
    {
        public const int CacheCredentialTimeout_ForeverCache = -1;

        public const int CacheCredentialTimeout_NeverCache = 0;
    }
}
