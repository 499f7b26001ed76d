/*
 * Supplies default TLS settings: OpenSSL-style cipher strings, cipher suite lists and a protocol
 * version range. Each static getter returns a narrower FIPS variant when its flag is true and the
 * wider default otherwise.
 */
namespace Horizon.Client.Contracts;

using Horizon.Client.SDK;

/// <summary>
/// Reference: https://docs.openssl.org/1.0.2/man1/ciphers/
/// </summary>
public class TlsDefaultSettings
{
  // Don't use Triple DES ciphers
  private const string CipherString = "!aNULL:kECDH+AESGCM:ECDH+AESGCM:RSA+AESGCM:kECDH+AES:ECDH+AES:RSA+AES";
  private const string CipherStringFips = "!aNULL:ECDHE+AES";

  private const string CipherSuites = "TLS_AES_256_GCM_SHA384:TLS_CHACHA20_POLY1305_SHA256:TLS_AES_128_GCM_SHA256";
  private const string CipherSuitesFips = "TLS_AES_256_GCM_SHA384:TLS_AES_128_GCM_SHA256";

  /// <summary>
  /// Allows TLS 1.2 through 1.3, while the FIPS range below pins both ends to TLS 1.2.
  /// </summary>
  private static readonly HorizonTlsVerRange TlsVersionRange = new
    (HorizonTlsVersion.TlsV12, HorizonTlsVersion.TlsV13);

  private static readonly HorizonTlsVerRange TlsVersionRangeFips = new
    (HorizonTlsVersion.TlsV12, HorizonTlsVersion.TlsV12);

  /// <summary>
  /// For example, passing true returns "!aNULL:ECDHE+AES".
  /// </summary>
  public static string GetCipherString(bool fips)
  {
    return fips ? CipherStringFips : CipherString;
  }

  public static string GetCipherSuites(bool fips)
  {
    return fips ? CipherSuitesFips: CipherSuites;
  }

  public static HorizonTlsVerRange GetTlsVersionRange(bool fips)
  {
    return fips ? TlsVersionRangeFips : TlsVersionRange;
  }
}
