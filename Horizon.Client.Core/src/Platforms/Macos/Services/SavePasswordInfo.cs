/*
 * Holds a saved macOS credential: user name, optional domain and tag, a SecureString password and
 * a modification time in seconds.
 */
using System.Security;

namespace Horizon.Client.Platforms.Macos.Services
{
    public class SavePasswordInfo : ISavePasswordInfo
    {
        public string UserName { get; set; }
        public string? Domain { get; set; }
        public SecureString Password { get; set; }
        public double ModifiedDateInSecs { get; set; }
        public string? Tag { get; set; }

        public void ClearSensitiveInfo()
        {
            // Wipes the characters before the reference is dropped, and the null-conditional call
            // makes a repeat call do nothing.
            Password?.Clear();
            Password = null;
        }
    }
}
