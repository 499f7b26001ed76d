/*
 * Reads, writes and removes internet-password items in the macOS keychain, keyed by a server URI's
 * host and port with the HTTPS protocol. QueryRecord builds that key, and every public method uses
 * it as the match. GetSavedCredential turns a found item into a SavePasswordInfo and splits the
 * account into a user name and a domain. UpdateCredential stores the account, password and
 * optional tag, and adds the item when none exists. RemoveCredential deletes the item.
 */
using System;
using System.Security;
using CoreServices;
using Foundation;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Microsoft.Extensions.Logging;
using Security;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Horizon.Client.Platforms.Macos.Services;

public class KeyChainHelper : IKeyChainHelper
{
    private ILogger logger;

    public KeyChainHelper(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.GetLogger<KeyChainHelper>();
    }

    /// <summary>
    /// Only host, port and protocol are set, so the URI's scheme and path never affect which item
    /// matches.
    /// </summary>
    private SecRecord QueryRecord(Uri server)
    {
        var record = new SecRecord(SecKind.InternetPassword)
        {
            Server = server.Host,
            Protocol = SecProtocol.Https,
            Port = server.Port
        };
        return record;
    }

    public ISavePasswordInfo GetSavedCredential(Uri server)
    {
        ISavePasswordInfo cred = new SavePasswordInfo();
        logger.For().Info("Looking credential for server: " + server.OriginalString);

        SecStatusCode queryStatusCode;
        var queryData = SecKeyChain.QueryAsRecord(QueryRecord(server), out queryStatusCode);
        if (queryStatusCode == SecStatusCode.Success)
        {
            logger.For().Info("Looking credential successfully for server: " + server.OriginalString);
            logger.For().Debug("username:" + queryData?.Account);
            var account = queryData?.Account;
            cred.UserName = account;
            cred.Domain = null;
            cred.Tag = queryData?.Description;
            if (account != null && account.ParseSAMAccountName(out var userName, out var domain))
            {
                cred.UserName = userName;
                cred.Domain = domain.ToUpper();
            }
            else if (account != null && account.IsUserPrincipalName())
            {
                cred.Domain = account.Substring(account.IndexOf("@") + 1).ToUpper();
            }

            if (queryData?.ValueData != null)
            {
                cred.Password = new SecureString();

                // The stored bytes are converted to text with ToString and copied one character at
                // a time into a new SecureString.
                var str = queryData.ValueData.ToString();
                for (int i = 0; i < str.Length; i++)
                {
                    var c = str[i];
                    cred.Password.AppendChar(c);
                }
            }

            // The item's modification time is stored as seconds since the Unix epoch.
            cred.ModifiedDateInSecs = queryData.ModificationDate.SecondsSince1970;
        }
        else
        {
            logger.For()
                .Info($"Error looking credential for server: {server.OriginalString}, error: {queryStatusCode}");
            // Any status other than Success, not-found included, yields null rather than an empty
            // credential.
            return null;
        }

        return cred;
    }

    public void UpdateCredential(Uri server, ISavePasswordInfo authInfo)
    {
        // A name already in user-principal or SAM form is stored as given. Otherwise it is rebuilt
        // as Domain\UserName, e.g. Domain CORP and UserName alice give CORP\alice.
        var newRecord = new SecRecord(SecKind.InternetPassword)
        {
            Account = authInfo.UserName?.IsUserPrincipalName() == true || authInfo.UserName?.IsSAMAccountName() == true ? authInfo.UserName : $"{authInfo.Domain}\\{authInfo.UserName}",
            ValueData = NSData.FromString(authInfo.Password?.ToPlainString())
        };
        
        if (!String.IsNullOrEmpty(authInfo.Tag))
        {
            newRecord.Description = authInfo.Tag;
        }

        var oldRecord = QueryRecord(server);
        logger.For().Info("Update credential for server: " + server.OriginalString);
        
        // Update is tried first, and only ItemNotFound leads to an add. Other codes end the method
        // with no further action.
        var code = SecKeyChain.Update(oldRecord, newRecord);
        if (code == SecStatusCode.ItemNotFound)
        {
            logger.For().Info("Add credential for server: " + server.OriginalString);
            // The query record is reused as the new item, so the item carries the same host, port
            // and protocol that later lookups match on.
            oldRecord.Account = newRecord.Account;
            oldRecord.ValueData = newRecord.ValueData;
            if (!String.IsNullOrEmpty(newRecord.Description))
            {
                oldRecord.Description = newRecord.Description;
            }
            
            SecKeyChain.Add(oldRecord);
        }
    }

    public void RemoveCredential(Uri server)
    {
        var record = QueryRecord(server);
        var code = SecKeyChain.Remove(record);
        // A missing item counts as removed, so removing the same server twice logs success both
        // times.
        if (code == SecStatusCode.Success || code == SecStatusCode.ItemNotFound)
        {
            logger.For().Info("Removed credential for server: " + server.OriginalString);
        }
        else
        {
            logger.For().Error($"Error removed credential for server: {server.OriginalString}, error: {code}");
        }
    }
}
