using System;
using System.Security;
using System.Security.Cryptography;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;

#pragma warning disable CA1416

namespace Horizon.Client.Services;

/// <summary>
/// Password saving and biometrics are reported as unsupported, and every caching and retrieval call
/// does nothing.
/// </summary>
public class SavePasswordService : ISavePasswordService
{
    public bool IsSupported => false;

    public bool SavePasswordSupported(int credentialCacheTimeout, HorizonCertificateState certificateState)
    {
        return false;
    }

    public bool BioMetricsAuthSupported(int biometricsCacheTimeout, HorizonCertificateState certificateState)
    {
        return false;
    }

    public void CacheCredential(string userName, SecureString password, string domain, string tag)
    {
    }

    public void ClearCachedCredential()
    {
    }

    public void UpdateSavedCredential(IServer server)
    {
    }

    public void RemoveSavedCredential(IServer server)
    {
    }

    /// <summary>
    /// Always null, so callers must handle the case where no saved credential exists.
    /// </summary>
    public ISavePasswordInfo? RetrieveCredential(IServer server, int cacheCredentialTimeOut)
    {
        return null;
    }

    public void PromptBiometricsAuth(Action<BiometricsAuthenticationResult>? callback)
    {
    }
}
