/*
 * Decides whether a password may be saved or unlocked with biometrics, holds one credential in
 * memory between login and save, and syncs it to the keychain through IKeyChainHelper. The
 * expected order is CacheCredential during login and then UpdateSavedCredential. The second call
 * writes only when a field differs and always clears the memory copy. RetrieveCredential treats
 * the server's cache timeout in minutes this way: 0 deletes the entry, -1 never expires it, and
 * any other value expires entries older than that timeout.
 */
using System;
using System.Security;
using Foundation;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using LocalAuthentication;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Macos.Services
{
   public class SavePasswordService : ISavePasswordService
   {
      public SavePasswordService(
         IKeyChainHelper keyChainHelper,
         ILoggerFactory loggerFactory,
         IGroupPolicies groupPolicies,
         IPreference preference)
      {
         this.keyChainHelper = keyChainHelper;
         this.logger = loggerFactory.GetLogger<SavePasswordService>();
         this.groupPolicies = groupPolicies;
         this.preference = preference;
      }

      public bool IsSupported => true;

      public bool BioMetricsAuthSupported(
         int biometricsCacheTimeout,
         HorizonCertificateState certificateState)
      {
         // Biometrics are offered only when saving is allowed under the same timeout and
         // certificate rules and the OS can evaluate the biometric policy.
         var savePasswordSupported = SavePasswordSupported(biometricsCacheTimeout, certificateState);
         var enabledByOS = BiometricsAuthEnabledByOS;

         logger.For().Info(
            "Support biometrics authentication check. enabledByOS: {enabledBySystem}, savePasswordSupported: {supported}",
            enabledByOS, savePasswordSupported);

         return IsSupported && enabledByOS && savePasswordSupported;
      }

      /// <summary>
      /// A timeout of 0 means the server disallows caching. Certificate checking must not be
      /// switched off, and the state must be Trusted, or saving is refused.
      /// </summary>
      public bool SavePasswordSupported(int credentialCacheTimeout, HorizonCertificateState certificateState)
      {
         // Any nonzero timeout, including -1, counts as enabled.
         bool enabledByserver = credentialCacheTimeout != 0;
         // A non-null group policy value takes precedence over the user preference.
         bool securityLevelSatisfied =
            (groupPolicies.CertificateVerification ?? preference.CertificateVerification) != HorizonCertificateMode.Disable; // here we don't consider the security exemptions, if the exemptions applied, the picked certificateMode will be level 3, according to the protocol-client SDK
         bool trusted = certificateState == HorizonCertificateState.Trusted;

         logger.For().Info(
            "Support Save Password check. enabledByserver: {enabledByserver}, trustedCertificate: {trusted}, securityLevelSatisfied: {securityLevel}",
            enabledByserver, trusted, securityLevelSatisfied);

         return IsSupported && enabledByserver && securityLevelSatisfied && trusted;
      }

      public void CacheCredential(string userName, SecureString password, string domain, string tag)
      {
         cachedInfo.UserName = userName;
         cachedInfo.Domain = domain;
         // The password is copied so that the caller disposing its SecureString does not empty the
         // cache. A null password stays null, and UpdateSavedCredential then does nothing.
         cachedInfo.Password = password?.Copy();
         cachedInfo.Tag = tag;
      }

      public void ClearCachedCredential() => cachedInfo.ClearSensitiveInfo();

      public void UpdateSavedCredential(IServer server)
      {
         // With no cached password, the keychain is left untouched and the cached fields are not
         // cleared.
         if (cachedInfo.Password == null)
            return;

         var checkCredential = keyChainHelper.GetSavedCredential(server.Uri);

         // The null-conditional reads mean a missing keychain entry compares null against the
         // cached values. Any difference, such as no entry at all, triggers a write.
         if (!string.Equals(checkCredential?.Password?.ToPlainString(), cachedInfo.Password.ToPlainString()) ||
             !string.Equals(checkCredential?.UserName, cachedInfo.UserName) ||
             !string.Equals(checkCredential?.Domain, cachedInfo.Domain) ||
             !string.Equals(checkCredential?.Tag, cachedInfo.Tag))
         {
            keyChainHelper.UpdateCredential(server.Uri, cachedInfo);
         }
         // Clean up sensitive info stored in legacy variables, we should now be using the keystore for these values
         cachedInfo.ClearSensitiveInfo();
         // The copy fetched only for the comparison is wiped as well.
         checkCredential?.ClearSensitiveInfo();
      }

      public void RemoveSavedCredential(IServer server) => keyChainHelper.RemoveCredential(server.Uri);

      public ISavePasswordInfo RetrieveCredential(IServer server, int cacheCredentialTimeOut)
      {
         // if user does not want cache password, delete from key store
         if (cacheCredentialTimeOut == 0)
         {
            RemoveSavedCredential(server);
            return null;
         }

         var savePasswordInfo = keyChainHelper.GetSavedCredential(server.Uri);

         if (savePasswordInfo == null)
            return null;

         if (cacheCredentialTimeOut == -1) // -1 means cache forever
         {
            return savePasswordInfo;
         }

         // This is the cutoff time, in seconds since the Unix epoch. With a timeout of 60, the
         // cutoff is one hour ago, and an entry last modified 90 minutes ago falls before it, so
         // it is wiped, removed and null is returned. Other negative values move the cutoff into
         // the future, and any entry modified before that time is removed.
         var current = DateTime.UtcNow.AddMinutes(-cacheCredentialTimeOut) - DateTime.UnixEpoch;
         if (current.TotalSeconds > savePasswordInfo.ModifiedDateInSecs)
         {
            savePasswordInfo.ClearSensitiveInfo();
            keyChainHelper.RemoveCredential(server.Uri);
            return null;
         }

         return savePasswordInfo;
      }

      public void PromptBiometricsAuth(Action<BiometricsAuthenticationResult> callback)
      {
         // A new LAContext is created for each prompt, and the result arrives only through the
         // reply callback.
         var authContext = new LAContext();
         authContext.EvaluatePolicy(
            LAPolicy.DeviceOwnerAuthenticationWithBiometrics,
            localizedReason: "authenticate",
            (success, error) =>
            {
               logger.For().Info(
                  "Authenticated with Touch ID {authenticated}, error code is {code}, error message is {error}",
                  success ? "Successfully" : "Failed",
                  error?.Code, error?.LocalizedDescription);

               // Failure codes other than the three handled below leave the result as
               // NotSpecified.
               var result = BiometricsAuthenticationResult.NotSpecified;

               if (success)
               {
                  logger.For().Debug("Biometrics Auth succeed.");
                  result = BiometricsAuthenticationResult.Success;
               }
               else
               {
                  var status = (LAStatus)error.Code.ToInt32();
                  switch (status)
                  {
                     case LAStatus.AuthenticationFailed:
                        logger.For().Debug("Biometrics Auth failed due to invalid credentials.");
                        result = BiometricsAuthenticationResult.AuthenticationFailed;
                        break;
                     case LAStatus.UserCancel:
                        logger.For().Debug("Biometrics Auth canceled by user.");
                        result = BiometricsAuthenticationResult.UserCancel;
                        break;
                     case LAStatus.UserFallback:
                        logger.For().Debug("Biometrics Auth fall back by user.");
                        result = BiometricsAuthenticationResult.UserFallback;
                        break;
                  }
               }

               // A null callback is allowed; the outcome is then only logged.
               callback?.Invoke(result);
            });
      }

      /// <summary>
      /// The finalizer wipes any credential still cached when the service is collected.
      /// </summary>
      ~SavePasswordService() => cachedInfo.ClearSensitiveInfo();

      private bool BiometricsAuthEnabledByOS
      {
         get
         {
            // The error is only logged; the returned flag alone decides support.
            var context = new LAContext();
            var supported = context.CanEvaluatePolicy(LAPolicy.DeviceOwnerAuthenticationWithBiometrics, out NSError error);
            if (error is not null)
            {
               logger.For().Debug("TouchId isn't supported because of {error}", error.LocalizedDescription);
            }

            return supported;
         }
      }

      private readonly IKeyChainHelper keyChainHelper;
      private readonly ILogger logger;
      private readonly IGroupPolicies groupPolicies;
      private readonly IPreference preference;
      /// <summary>
      /// There is a single slot, so each CacheCredential call overwrites the previous credential.
      /// </summary>
      private ISavePasswordInfo cachedInfo = new SavePasswordInfo();
   }
}
