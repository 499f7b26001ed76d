/*
 * Exposes one native authentication record as managed properties: its kind, user, domain lists,
 * two-factor labels and smart card certificates. The constructor clones the handle it is given, so
 * this object owns its own copy and frees it in DisposeHandle. Nearly every property reads the
 * native record again on each access rather than caching the value.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Horizon.Client.SDK.Extensions;
using Horizon.Client.SDK.NativeApi;


namespace Horizon.Client.SDK
{
    internal class HorizonAuthentication
        : HorizonObject, IHorizonAuthentication
    {
        public HorizonAuthentication(nint handle)
            : base(HzAuthInfo.Clone(handle), ownsHandle: true)
        {
        }

        protected override void DisposeHandle()
        {
            HzAuthInfo.Free(Handle);
        }

        public HorizonAuthType AuthType => HzAuthInfo.GetAuthType(Handle);
        public string? AuthenticationUrl => HzAuthInfo.GetAuthUrl(Handle);
        public string? User => HzAuthInfo.GetUsername(Handle);
        /// <summary>
        /// Converts the native PIN string into a SecureString; a null native value gives null.
        /// </summary>
        public SecureString? NewPin =>
            HzAuthInfo.GetNewPin(Handle) is { } pin ? pin.ToSecureString() : null;

        public string? Domain => HzAuthInfo.GetDomain(Handle);

        public IList<string?> Domains
        {
            get
            {
                List<string?> retVal = new List<string?>();
                // The native list wrapper is disposed once its entries are copied, so callers get
                // a managed list that is rebuilt on each read.
                using (HorizonStringList hAuthDomainsList = new HorizonStringList(HzAuthInfo.GetDomains(Handle)))
                {
                    foreach (string? domain in hAuthDomainsList)
                    {
                        retVal.Add(domain);
                    }
                }
                return retVal;
            }
        }

        public string? Error => HzAuthInfo.GetErrorMessage(Handle);

        public string? Disclaimer => HzAuthInfo.GetDisclaimer(Handle);

        public string? UsernameLabel => HzAuthInfo.Get2FAUsernameLabel(Handle);

        public string? PasscodeLabel => HzAuthInfo.Get2FAPasscodeLabel(Handle);

        public string? AnonymousDefaultAccount => HzAuthInfo.GetAnonymousDefaultAccount(Handle);

        public IList<string?> AnonymousAccounts
        {
            get
            {
                List<string?> retVal = new List<string?>();
                // Uses the same copy-then-dispose pattern as Domains.
                using (HorizonStringList hzAnonAccList = new HorizonStringList(HzAuthInfo.GetAnonymousAccounts(Handle)))
                {
                    foreach (string? account in hzAnonAccList)
                    {
                        retVal.Add(account);
                    }
                }
                return retVal;
            }
        }

        public string? CodeChallenge => HzAuthInfo.GetCodeChallenge(Handle);

        public string? CodeChallengeMethod => HzAuthInfo.GetCodeChallengeMethod(Handle);

        public bool IsUsernameHintEnabled => HzAuthInfo.IsSmartCardUsernameHintEnabled(Handle);

        public bool IsPinBlocked => HzAuthInfo.IsPinBlocked(Handle);

        public bool IsReAuthentication => HzAuthInfo.IsReauth(Handle);

        public bool HideDomainList => HzAuthInfo.IsHideDomainList(Handle);

        public bool HasPartnerAppCredential => HzAuthInfo.HasPartnerAppCredential(Handle);

        public bool UserReadonly => HzAuthInfo.IsUserReadOnly(Handle);

        /// <summary>
        /// True only when the native new PIN is a non-empty string; a null PIN compares as false.
        /// </summary>
        public bool NewPinReadOnly => HzAuthInfo.GetNewPin(Handle)?.Length > 0;

        public string? AuthHeader => HzAuthInfo.Get2FALabel(Handle);

        public HorizonPasscodeAuthType SecurIdPasscodeAuthType => HzAuthInfo.Get2FAAuthType(Handle);

        public HorizonCertificateErrorCode CertificatesErrorCode { get; }

        public int CredentialCacheTimeout => HzAuthInfo.GetCredentialCacheTimeout(Handle);

        public int BiometricsCacheTimeout => HzAuthInfo.GetBiometricsCredentialCacheTimeout(Handle);

        /// <summary>
        /// Each read makes a new wrapper that takes the returned handle as it is and frees it on
        /// disposal, so the caller owns and should dispose every instance.
        /// </summary>
        public IHorizonCertificatesObject? SmartCardCertificates => new HorizonCertificatesObject(HzAuthInfo.GetSmartCardCerts(Handle));

        public IHorizonCertificateObject? CertificateUsed
        {
            get
            {
                nint certHandle = HzAuthInfo.GetSelectedSmartCardCert(Handle);
                // A zero handle means no certificate is selected; otherwise the wrapper clones the
                // handle and leaves the native original with this record.
                if (certHandle == IntPtr.Zero)
                {
                    return null;
                }

                return new HorizonCertificateObject(certHandle);
            }
        }
    }
}
