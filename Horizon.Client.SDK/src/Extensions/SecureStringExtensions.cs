/*
 * Helpers for moving secrets between SecureString, plain strings and UTF-16 byte arrays, and for
 * comparing two SecureString values. Conversions that leave managed memory go through unmanaged
 * buffers that are zeroed and freed in finally blocks, so those copies are cleared even when
 * reading throws. GetBytes and GetSecureString both use UTF-16 little-endian, so their outputs
 * round-trip.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Horizon.Client.SDK.Extensions
{
    public static class SecureStringExtensions
    {
        public static string? ToPlainString(this SecureString? secureString)
        {
            if (secureString == null)
                return null;
            else
            {
                // NetworkCredential exposes the SecureString content as plain text through
                // Password; the empty user name plays no part in the result.
                var ncTemp = new NetworkCredential(string.Empty, secureString);
                return ncTemp.Password;
            }
        }

        /// <summary>
        /// Null maps to null, while an empty string gives an empty SecureString that is not made
        /// read-only.
        /// </summary>
        public static SecureString? ToSecureString(this string? plainString)
        {
            if (plainString == null)
                return null;
            SecureString secure = new SecureString();
            foreach (char c in plainString.ToCharArray())
            {
                secure.AppendChar(c);
            }
            return secure;
        }

        /// <summary>
        /// Overwrites the given instance in place and returns it for chaining; a null or empty
        /// value leaves it empty.
        /// </summary>
        public static SecureString SetString(this SecureString secureString, string? plainString)
        {
            secureString.Clear();
            if (!string.IsNullOrEmpty(plainString))
            {
                foreach (char c in plainString.ToCharArray())
                {
                    secureString.AppendChar(c);
                }
            }
            return secureString;
        }

        public static byte[]? GetBytes(this SecureString? secureString)
        {
            // Null and empty inputs both give null rather than an empty array.
            if (secureString == null || secureString.Length == 0)
                return null;

            IntPtr pt = Marshal.SecureStringToGlobalAllocUnicode(secureString);
            try
            {
                // Each UTF-16 character takes two bytes, so "ab" gives four bytes, all read from
                // the unmanaged copy.
                byte[] bytes = new byte[secureString.Length * 2];
                for (int x = 0; x < bytes.Length; x++)
                {
                    bytes[x] = Marshal.ReadByte(pt, x);
                }
                return bytes;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pt);
            }
        }

        public static SecureString? GetSecureString(this byte[] bytes)
        {
            try
            {
                // An empty array gives null, and any decoding failure is swallowed and also gives
                // null.
                if (bytes.Length == 0)
                    return null;
                return Encoding.Unicode.GetString(bytes).ToSecureString();
            }
            catch
            {
                return null;
            }
        }

        public static bool EqualsTo(this SecureString? ss1, SecureString? ss2)
        {
            // The same reference, including two nulls, counts as equal; exactly one null counts as
            // unequal.
            if (ReferenceEquals(ss1, ss2))
                return true;
            else if (ss1 == null || ss2 == null)
                return false;

            var ip1 = IntPtr.Zero;
            var ip2 = IntPtr.Zero;

            try
            {
                ip1 = Marshal.SecureStringToBSTR(ss1);
                ip2 = Marshal.SecureStringToBSTR(ss2);

                // A BSTR stores its length in bytes in the four bytes before the pointer, so this
                // compares byte counts first and then the bytes one by one; "ab" has a length of
                // 4.
                var len1 = Marshal.ReadInt32(ip1, -4);
                var len2 = Marshal.ReadInt32(ip2, -4);

                if (len1 == len2)
                {
                    for (int x = 0; x < len1; ++x)
                    {
                        byte b1 = Marshal.ReadByte(ip1, x);
                        byte b2 = Marshal.ReadByte(ip2, x);

                        if (b1 != b2)
                            return false;
                    }
                }
                else
                    return false;

                return true;
            }
            finally
            {
                // Only BSTRs that were actually allocated are zeroed and freed, which covers a
                // throw from the second conversion.
                if (ip1 != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(ip1);
                if (ip2 != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(ip2);
            }
        }
    }
}
