/*
 * Declares saved-credential contracts. ISavePasswordInfo holds a user name, domain, SecureString
 * password, modification time in seconds, and tag. ISavePasswordService checks support, caches,
 * updates, removes and retrieves credentials per IServer, and prompts for biometric authentication
 * through a callback.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Security;
using Horizon.Client.SDK;

/// <summary>
/// Declared outside any namespace, so it lives in the global namespace, unlike
/// ISavePasswordService, which returns it.
/// </summary>
public interface ISavePasswordInfo
{
   string UserName { get; set; }

   string Domain { get; set; }

   SecureString Password { get; set; }

   Double ModifiedDateInSecs { get; set; }

   string Tag { get; set; }

   void ClearSensitiveInfo();
}

namespace Horizon.Client.Contracts
{
   public interface ISavePasswordService
   {
      bool IsSupported
      {
         get;
      }

      Boolean SavePasswordSupported(
         int credentialCacheTimeout,
         HorizonCertificateState certificateState);

      Boolean BioMetricsAuthSupported(
         int biometricsCacheTimeout,
         HorizonCertificateState certificateState);

      void CacheCredential(
         String userName,
         SecureString password,
         String domain,
         String tag);

      void ClearCachedCredential();

      void UpdateSavedCredential(IServer server);

      void RemoveSavedCredential(IServer server);

      ISavePasswordInfo RetrieveCredential(IServer server, int cacheCredentialTimeOut);

      /// <summary>
      /// The result reaches the caller only through the callback, as a
      /// BiometricsAuthenticationResult.
      /// </summary>
      void PromptBiometricsAuth(Action<BiometricsAuthenticationResult> callback);
   }
}
