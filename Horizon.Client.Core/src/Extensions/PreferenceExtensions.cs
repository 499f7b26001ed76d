/*
 * Resolves effective certificate and login-memory settings. Any group-policy value that is set
 * takes precedence over the user's stored preferences.
 */
#region

using Horizon.Client.Contracts;
using Horizon.Client.SDK;

#endregion

namespace Horizon.Client.Extensions;

public static class PreferenceExtensions
{
    #region Public Methods

    /// <summary>
    /// Precedence runs: policy ProtocolCertCheckMode, then policy AllowSSLProxy (true gives
    /// Thumbprint_or_PKI, false gives Thumbprint), then the preference's own mode, then its
    /// SSLProxyAllowed flag. For example, with no policy mode, AllowSSLProxy=false yields
    /// Thumbprint whatever the preferences hold.
    /// </summary>
    public static HorizonProtocolCertificateMode GetProtocolCertificateMode(this IPreference preference, IGroupPolicies groupPolicies)
        => groupPolicies.ProtocolCertCheckMode.HasValue
            ? (HorizonProtocolCertificateMode)groupPolicies.ProtocolCertCheckMode
            : groupPolicies.AllowSSLProxy.HasValue
                ? groupPolicies.AllowSSLProxy.Value ? HorizonProtocolCertificateMode.Thumbprint_or_PKI : HorizonProtocolCertificateMode.Thumbprint
                : preference.ProtocolCertCheckMode.HasValue
                    ? preference.ProtocolCertCheckMode.Value
                    : preference.SSLProxyAllowed
                        ? HorizonProtocolCertificateMode.Thumbprint_or_PKI
                        : HorizonProtocolCertificateMode.Thumbprint;

    /// <summary>
    /// A set DontDisplayLastUserName policy decides alone, inverted. Otherwise the inverted
    /// NeverRememberUsernameDomain preference decides.
    /// </summary>
    public static bool IsRememberUsername(this IPreference preference, IGroupPolicies groupPolicies)
        => groupPolicies.DontDisplayLastUserName.HasValue
            ? !groupPolicies.DontDisplayLastUserName.Value
            : !preference.NeverRememberUsernameDomain;

    /// <summary>
    /// When DontDisplayLastUserName is set, whether true or false, the domain is always remembered.
    /// Only without that policy does the preference flag count.
    /// </summary>
    public static bool IsRememberDomain(this IPreference preference, IGroupPolicies groupPolicies)
        => groupPolicies.DontDisplayLastUserName.HasValue
            ? true
            : !preference.NeverRememberUsernameDomain;

    #endregion Public Methods
}
