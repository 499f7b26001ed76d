/*
 * Decides whether an existing server connection can be reused for a new request, and whether a
 * connection matches launch preferences. CanReusedBy rejects unattended connections, then applies
 * either URI rules or command-line rules. IsSameUser compares only the preference fields that are
 * filled in.
 */
#region

using Horizon.Client.Contracts;

#endregion

namespace Horizon.Client.Extensions;

public static class ServerConnectionExtensions
{
    #region Private Methods

    private static bool IsSameAuthority(Uri uri1, Uri uri2)
    {
        return Uri.Compare(uri1, uri2, UriComponents.HostAndPort, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// Two blank values match, a blank against a filled value does not, and two filled values must
    /// match ignoring case. For example, ("", " ") is true and ("bob", "") is false.
    /// </summary>
    private static bool CheckUserForCLI(string @this, string that)
    {
        if (string.IsNullOrWhiteSpace(@this) && string.IsNullOrWhiteSpace(that))
        {
            return true;
        }

        return !string.IsNullOrWhiteSpace(@this) && !string.IsNullOrWhiteSpace(that) && (@this.CompareNoCase(that) == 0);
    }

    private static bool CheckDomainForCLI(string @this, string that)
    {
        // Only a filled second value can reject. Because the caller passes the new request's
        // domain second, a request without a domain accepts any candidate domain.
        if (!string.IsNullOrWhiteSpace(that) && @that.CompareNoCase(@this) != 0)
        {
            return false;
        }

        return true;
    }

    private static bool CheckCLIReusable(ServerConnection candidateConn, ServerConnection myConn)
    {
        // Command-line rule: host and port must match the candidate's own address; the primary
        // server is not checked here.
        if (!myConn.ServerAddress.IsSameHostAndPort(candidateConn.ServerAddress))
        {
            return false;
        }

        // Both sides go through NormalizeUser first, and only the normalized user and domain are
        // compared.
        candidateConn.UserName.NormalizeUser(candidateConn.DomainName, out var candidateUser, out var candidateDomain);
        myConn.UserName.NormalizeUser(myConn.DomainName, out var user, out var domain);

        if (!CheckUserForCLI(candidateUser, user))
        {
            return false;
        }

        // The unauthenticated-access account follows the same blank-matches-blank rule as the user
        // name.
        if (!CheckUserForCLI(candidateConn.UnauthenticatedAccessAccount, myConn.UnauthenticatedAccessAccount))
        {
            return false;
        }

        if (!CheckDomainForCLI(candidateDomain, domain))
        {
            return false;
        }

        return true;
    }

    private static bool CheckURIReusable(ServerConnection candidateConn, ServerConnection myConn)
    {
        var address = myConn.ServerAddress;

        // URI rule: the candidate qualifies if either its address or its primary server shares the
        // request's host and port.
        if (!address.IsSameHostAndPort(candidateConn.ServerAddress)
            && !address.IsSameHostAndPort(candidateConn.PrimaryServer))
        {
            return false;
        }

        // When the request carries a Mid, it must equal the candidate's ignoring case. Without
        // one, host and port decide alone.
        if (!string.IsNullOrWhiteSpace(myConn.Mid))
        {
            return myConn.Mid.CompareNoCase(candidateConn.Mid) == 0;
        }

        return true;
    }

    #endregion Private Methods

    #region Public Methods

    public static bool CanReusedBy(this ServerConnection candidateConn, ServerConnection myConn)
    {
        // Unattended on either side always blocks reuse, before any address check.
        if (candidateConn.Unattended || myConn.Unattended)
        {
            return false;
        }

        // IsFromURI on the new request, not the candidate, selects which rule set applies.
        return myConn.IsFromURI
            ? CheckURIReusable(candidateConn, myConn)
            : CheckCLIReusable(candidateConn, myConn);
    }

    public static bool IsSameUser(this ServerConnection @this, IParametricPreference? parametricPreference)
    {
        // With no preferences there is nothing to contradict, so any connection counts as the same
        // user.
        if (parametricPreference == null)
        {
            return true;
        }

        // A HorizonId decides alone when given, compared case-sensitively, and the remaining
        // fields are ignored.
        if (!string.IsNullOrEmpty(parametricPreference.HorizonId))
        {
            return @this.HorizonId.Compare(parametricPreference.HorizonId) == 0;
        }

        parametricPreference.UserName.NormalizeUser(parametricPreference.DomainName, out var preferenceUser, out var preferenceDomain);
        @this.UserName.NormalizeUser(@this.DomainName, out var user, out var normalizeServerDomain);

        // Each check from here runs only for a non-empty preference field. For example, a
        // preference that names only a domain accepts any user in that domain.
        if (!string.IsNullOrEmpty(preferenceUser)
            && user.CompareNoCase(preferenceUser) != 0)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(preferenceDomain)
            && normalizeServerDomain.CompareNoCase(preferenceDomain) != 0)
        {
            return false;
        }

        // The preference's TokenUserName is compared against the connection's RsaUserName.
        if (!string.IsNullOrEmpty(parametricPreference.TokenUserName)
            && @this.RsaUserName.CompareNoCase(parametricPreference.TokenUserName) != 0)
        {
            return false;
        }

        if (!string.IsNullOrEmpty(parametricPreference.UnauthenticatedAccessAccount)
            && @this.UnauthenticatedAccessAccount.CompareNoCase(parametricPreference.UnauthenticatedAccessAccount) != 0)
        {
            return false;
        }

        return true;
    }

    #endregion Public Methods
}
