/*
 * Decides whether a new connection request may reuse an existing process's connection.
 * UseExistingStrategy is a static facade over a replaceable implementation that is created on
 * first use, in the same way as ProcessIdentityFile.Current. The implementation refuses whenever
 * either side is unattended. URI requests then need the same host and port as the existing server
 * or its primary server, plus a compatible Mid. Command-line requests need the same host and port,
 * the same normalized user and unauthenticated-access account, and a compatible domain.
 */
namespace Horizon.Client.InterProcess;

using Client.Contracts;
using Extensions;

interface IUseExistingStrategy
{
    /// <summary>
    /// Default interface method: an implementer that does not provide its own CanUseExisting
    /// reports that reuse is never possible.
    /// </summary>
    bool CanUseExisting(ServerConnection newConn, ServerConnection existingConn)
    {
        return false;
    }
}

class UseExistingStrategy
{
    private static IUseExistingStrategy? current;

    public static IUseExistingStrategy Current
    {
        get
        {
            return current ?? (current = new UseExistingStrategyImplementation());
        }
    }

    internal static void SetCurrent(IUseExistingStrategy implementation)
    {
        current = implementation;
    }

    public static bool CanUseExisting(ServerConnection newConn, ServerConnection existingConn)
    {
        return Current.CanUseExisting(newConn, existingConn);
    }
}

class UseExistingStrategyImplementation : IUseExistingStrategy
{
    public bool CanUseExisting(ServerConnection newConn, ServerConnection existingConn)
    {
        // if multiple process are not launching in unattended mode use
        // existing process to avoid breaking kiosk lock down
        if (existingConn.Unattended || newConn.Unattended)
        {
            return false;
        }

        if (newConn.IsFromURI)
        {
            return CanUseExistingUri(newConn, existingConn);
        }
        else
        {
            return CanUseExistingCli(newConn, existingConn);
        }
    }

    /// <summary>
    /// Two blank values (null, empty or whitespace) count as identical, one blank and one set value
    /// do not, and two set values are compared with CompareNoCase; for example, null and "  " give
    /// true, while "bob" and null give false.
    /// </summary>
    static bool IsIdentical(string? newValue, string? existingValue)
    {
        if (string.IsNullOrWhiteSpace(existingValue) && 
            string.IsNullOrWhiteSpace(newValue))
        {
            return true;
        }

        if (!string.IsNullOrWhiteSpace(existingValue) && 
            !string.IsNullOrWhiteSpace(newValue))
        {
            return existingValue.CompareNoCase(newValue) == 0;
        }
        return false;
    }

    /// <summary>
    /// Unlike IsIdentical, a blank new value is compatible with anything; for example, new "" with
    /// existing "corp" gives true, and new "corp" with existing "other" gives false.
    /// </summary>
    static bool IsCompatible(string? newValue, string? existingValue)
    {
        // if new args domain is empty, use existing
        // given domain from command-line list is typically of type: domainname.local 
        if (!string.IsNullOrWhiteSpace(newValue) && newValue.CompareNoCase(existingValue) != 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Applies the same rule as IsCompatible.
    /// </summary>
    static bool IsCompatibleDomain(string? newDomain, string? existingDomain)
    {
        // if new args domain is not empty and differs, don't use existing
        // given domain from config-file list is typically of type: d.c
        if (!string.IsNullOrWhiteSpace(newDomain) && newDomain.CompareNoCase(existingDomain) != 0)
        {
            return false;
        }
        return true;
    }

    static bool CanUseExistingUri(ServerConnection newConn, ServerConnection existingConn)
    {
        if (existingConn.ServerAddress is null || newConn.ServerAddress is null)
        {
            // connecting from file, just return and use existing process.
            return true;
        }

        // Reuse is refused only when the new address matches neither the existing server nor its
        // primary server.
        if
            (!newConn.ServerAddress.IsSameHostAndPort(existingConn.ServerAddress)
                && !newConn.ServerAddress.IsSameHostAndPort(existingConn.PrimaryServer))
        {
            return false;
        }

        // Mid follows the compatibility rule, so a request without a Mid accepts any existing Mid.
        if
        (
            !IsCompatible(newConn.Mid, existingConn.Mid)
        )
        {
            return false;
        }

        return true;
    }

    static bool CanUseExistingCli(ServerConnection newConn, ServerConnection existingConn)
    {
        // Unlike the URI path, only the existing ServerAddress counts here, not PrimaryServer.
        if (!newConn.ServerAddress.IsSameHostAndPort(existingConn.ServerAddress))
        {
            return false;
        }

        // Both sides pass through the same normalization before comparing, and the domain checked
        // below is the normalized one rather than DomainName as stored.
        existingConn.UserName.NormalizeUser(existingConn.DomainName, out var existingUserName, out var existingDomainName);

        newConn.UserName.NormalizeUser(newConn.DomainName, out var newUserName, out var newDomainName);

        if (!IsIdentical(newUserName, existingUserName))
        {
            return false;
        }

        // Under IsIdentical, a blank account on one side and a set account on the other refuses
        // reuse.
        if (!IsIdentical(newConn.UnauthenticatedAccessAccount, existingConn.UnauthenticatedAccessAccount))
        {
            return false;
        }

        // The domain only needs to be compatible, so a new request that leaves it blank accepts
        // whatever domain the existing connection has.
        if (!IsCompatible(newDomainName, existingDomainName))
        {
            return false;
        }

        return true;
    }
}
