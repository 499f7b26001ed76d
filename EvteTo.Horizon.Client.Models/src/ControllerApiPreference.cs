/*
 * A parametric preference of type ControllerApi that always reports success, with no error or exit
 * code, and is not a startup preference. Nearly all connection and login values are fixed at null,
 * so consumers see them as unset. Only the protocols, layout, hide-after-launch flag, SAML
 * artifact and USB auto-connect flags can be set from outside, and ClearSensitiveInfo wipes the
 * secret strings it holds.
 */
using System;
using System.Collections.Generic;
using System.Security;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models
{
    using ParametricType = EvteTo.Horizon.Client.Contracts.ParametricType;

    class ControllerApiPreference : IParametricPreference
    {
        public ParametricType ParametricType => ParametricType.ControllerApi;

        public bool IsStartup => false;

        public string Error => null;

        public ExitCode? ExitCode => null;

        public bool Succeed => true;

        public string ServerURL => null;

        public Uri EffectiveServerURL => null;

        public bool? Unattended => null;

        public bool? UnauthenticatedAccess => null;

        public bool? LoginAsCurrentUser => null;
        public bool? EntraAuthLogin => null;

        public bool? LaunchMinimized => null;

        public bool? NonInteractive => null;

        public bool? InstallShortcutsThenQuit => null;

        public bool? HideClientAfterLaunchSession { get; set; }

        /// <summary>
        /// Has no setter and nothing in the class assigns it, so it reads as null.
        /// </summary>
        public string Entitlement { get; }

        public RemoteProtocol? AppProtocol { get; set; }

        public RemoteProtocol? DesktopProtocol { get; set; }

        public DesktopLayout? DesktopLayout { get; set; }

        /// <summary>
        /// The private setters on DesktopSize, LaunchContext, Password and SmartCardPIN mean only
        /// this class can change them; within it, Password and SmartCardPIN are only ever set to
        /// null.
        /// </summary>
        public DesktopSize? DesktopSize { get; private set; }

        public IList<int> Monitors => null;

        public ApplicationReconnectBehavior? AppReconnectBehavior => null;

        public string IDPUrl => null;

        public string SPID => null;

        public string TitanVersion => null;

        public string TitanBroker => null;

        public string DisplayName => null;

        public SecureString Ota => null;

        /// <summary>
        /// The only secret with a public setter; ClearSensitiveInfo wipes it along with Password
        /// and SmartCardPIN.
        /// </summary>
        public SecureString SAMLart { get; set; }

        public SecureString OAuthCode => null;

        public string RedirectUrl => null;

        public SecureString LaunchContext { get; private set; }

        public string UnauthenticatedAccessAccount => null;

        public string UserName => null;

        public bool? LockUserName => null;

        public SecureString Password { get; private set; }

        public string DomainName => null;

        public string HorizonId => null;

        public string Mid => null;

        public string UsernameHint => null;

        public SecureString SmartCardPIN { get; private set; }

        public bool? SingleAutoConnect => null;

        public bool? AutoConnectUsbOnStartup { get; set; }

        public bool? AutoConnectUsbOnInsert { get; set; }

        public string Url => null;

        public string TokenUserName => null;

        public IList<string> FilePaths => null;

        public string AppCmdLine => null;

        public string MachineName => null;

        public string SessionGUID => null;

        public string Ticket => null;

        public bool IsShadowSession => false;

        public SecureString RefreshToken => null;

        public bool? NoHorizonAddins => null;

        /// <summary>
        /// Clears each SecureString's contents before dropping the reference. The null-conditional
        /// calls make a second call harmless.
        /// </summary>
        public void ClearSensitiveInfo()
        {
            SAMLart?.Clear();
            SAMLart = null;

            Password?.Clear();
            Password = null;

            SmartCardPIN?.Clear();
            SmartCardPIN = null;
        }
    }
}
