/*
 * Defines shared contract types for the client: enums for disconnect, reconnect, delay, error,
 * exit, feature, fullscreen and service-status choices, string constants naming authentication
 * screens, and two small interfaces, one exposing footer text and one answering whether a Features
 * value is supported. Several enums attach a DataAnnotations Display name string to each member,
 * and enum members that carry no explicit value take the previous value plus one, so their order
 * fixes their numbers.
 */
using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.Contracts
{
   public enum AllSessionsDisconnectedBehavior
   {
      [Display(Name = "AllSessionsDisconnectedBehavior.Quit")]
      Quit,

      [Display(Name = "AllSessionsDisconnectedBehavior.Logoff")]
      Logoff,

      [Display(Name = "AllSessionsDisconnectedBehavior.Keep")]
      Keep
   }

   public enum ApplicationReconnectBehavior
   {
      [Display(Name = "ApplicationReconnectBehavior.Ask")]
      Ask,

      [Display(Name = "ApplicationReconnectBehavior.Always")]
      Always,

      [Display(Name = "ApplicationReconnectBehavior.Never")]
      Never
   }

   /// <summary>
   /// The string values do not always match the constant names: WindowPassword holds
   /// "WindowsPassword" and WindowPasswordChange holds "WinPwdChange", so code that compares screen
   /// names must use these constants rather than the identifiers.
   /// </summary>
   public static class AuthenticationScreenNames
   {
      public const string AnonymousAuth = "AnonymousAuth";

      public const string Disclaimer = "Disclaimer";

      public const string OAuthCode = "OAuthCode";

      public const string OAuthRefreshToken = "OAuthRefreshToken";

      public const string PeerCertificate = "PeerCertificate";

      public const string SecurIdNextTokencode = "SecurIdNextTokencode";

      public const string SecurIdPasscode = "SecurIdPasscode";

      public const string SecurIdPinChange = "SecurIdPinChange";

      public const string SecurIdWait = "SecurIdWait";

      public const string SmartCardAuth = "SmartCardAuth";

      public const string X509CertificateAuth = "X509CertificateAuth";

      public const string WindowPassword = "WindowsPassword";

      public const string WindowPasswordChange = "WinPwdChange";
   }

   /// <summary>
   /// NotSpecified is -1 and Success is 0, so default(BiometricsAuthenticationResult), for example
   /// an unset field, reads as Success rather than NotSpecified.
   /// </summary>
   public enum BiometricsAuthenticationResult
   {
      NotSpecified = -1,

      Success = 0,

      AuthenticationFailed = 1,

      UserCancel = 2,

      UserFallback = 3,

      SystemCancel = 4,

      PasscodeNotSet = 5,

      BiometryNotAvailable = 6,

      BiometryNotEnrolled = 7,

      BiometryLockout = 8,
   }

   /// <summary>
   /// default(DelayToMethod) is NextLogin (0), so NoDelay (-1) must be assigned explicitly.
   /// </summary>
   public enum DelayToMethod
   {
      [Display(Name = "DelayToMethod.NoDelay")]
      NoDelay = -1,

      [Display(Name = "DelayToMethod.NextLogin")]
      NextLogin = 0,

      [Display(Name = "DelayToMethod.NextWeek")]
      NextWeek = 1,
   }

   public enum ErrorTypes
   {
      NotSpecified,

      NotEntitled,

      Configuration,

      NotAuthenticated,

      KillSession,

      Tunnel
   }

   /// <summary>
   /// Only NotSpecified and Others have explicit values; the rest count up from OK = 0, so
   /// InvalidServerURL is 1, AuthFailure is 2 and IllegalOperation is 23, and Others jumps to 99.
   /// Inserting a member anywhere before Others shifts the number of every member after it.
   /// </summary>
   public enum ExitCode
   {
      NotSpecified = -1,

      OK,

      InvalidServerURL,

      AuthFailure,

      TunnelFailure,

      TaskFailure,

      Timeout,

      SmartCardRemoved,

      LaunchItemNotFound,

      UsbError,

      InvalidArguments,

      NotAuth,

      LaunchFailure,

      Uninstalling,

      FipsSetError,

      URIGPOConflict,

      MonitorListOnly,

      AddressUnresolved,

      LaunchWS1Failure,

      InvalidURIFormat,

      CLIGPOConflict,

      ServerConnetionFailed,

      CertificateError,

      UnhandledException,

      IllegalOperation,

      Others = 99,
   }

   /// <summary>
   /// Numbering starts at 1, so SelectiveMonitorsForRDSHApps is 2 and Teams is 16, and
   /// default(Features), 0, names no member.
   /// </summary>
   public enum Features
   {
      LoginScreenLongevity = 1,

      SelectiveMonitorsForRDSHApps,

      TrueSSOUnlock,

      InstallShortcutsThenQuit,

      CmdLineHandlingMultiVMS,

      DisableBufferWithoutAudio,

      CodeDownload,

      CodeMonitor,

      ComplianceCheck,

      Folders,

      HideSecondaryServer,

      UsbAutoConnectCustomList,

      OOBE,

      Geolocation,

      DriveSharing,

      Teams
   }

   public enum FullscreenDisplayMode
   {
      [Display(Name = "Display Use All Displays.Text")]
      All,

      [Display(Name = "Display Use Single Display.Text")]
      Single,

      [Display(Name = "Display Use Selected Displays.Text")]
      Selected
   }

   /// <summary>
   /// Error is -1 and the others count up from Stopped = 1, so Running is 4 and Paused is 7; 0 is
   /// not a member.
   /// </summary>
   public enum HznProtectServiceStatus
   {
      Error = -1,
      Stopped = 1,
      StartPending,
      StopPending,
      Running,
      ContinuePending,
      PausePending,
      Paused
   }

   public interface IErrorFooterViewModel
   {
      string ErrorFooterText { get; }
   }

   public interface IFeatureSupport
   {
      bool IsFeatureSupported(Features feature);
   }
}
