/*
 * Exposes the bootstrapper engine's variables as typed properties, so the UI and commands read and
 * write installer settings through one object instead of the engine's variable tables. Most
 * getters first check Contains and fall back to null, -1, an empty string or a fixed default when
 * a variable is missing, while setters write straight to the engine. The constructor stores the
 * bootstrapper and publishes the CLIENT_HZNPROTECT_SUPPORTED flag. SetWindowHandle stores the
 * handle that ApplyAction later passes to Engine.Apply, and PlanAction records the action last
 * sent to Engine.Plan. Version and YYMMVersion are read once and cached in fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.IO;
using System.Windows.Controls;
using Microsoft.Win32;
using Microsoft.Tools.WindowsInstallerXml;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Microsoft.Deployment.WindowsInstaller;

namespace EvteTo.ViewClient.Models
{
    public class Model
    {
        /// <summary>
        /// Parent window handle for Engine.Apply. It stays IntPtr.Zero until SetWindowHandle runs.
        /// </summary>
        IntPtr hwnd;

        // Burn Variables
        private const string BurnWixBundleProviderKey = "WixBundleProviderKey";
        private const string BurnBundleVersionVariable = "WixBundleVersion";
        private const string BurnProgramFiles = "ProgramFilesFolder";
        private const string BurnProgramFiles64 = "ProgramFiles64Folder";
        /// <summary>
        /// Combined with a Program Files folder in DefaultLocation and LegacyDefaultLocation.
        /// </summary>
        private const string BurnDefaultFolder = "DefaultFolder";
        private const string BurnProgramName = "ProgramName";
        private const string BurnYYMMVersion = "YYMMVersion";
        private const string BurnBuildNum = "BUILDNUM";

        // Client variables
        public const string CLIENT_INSTALLDIR                   = "INSTALLDIR";
        public const string CLIENT_VDM_IP_PROTOCOL_USAGE        = "VDM_IP_PROTOCOL_USAGE";
        public const string CLIENT_VDM_SERVER                   = "VDM_SERVER";
        public const string CLIENT_LOGINASCURRENTUSER_DISPLAY   = "LOGINASCURRENTUSER_DISPLAY";
        public const string CLIENT_LOGINASCURRENTUSER_DEFAULT   = "LOGINASCURRENTUSER_DEFAULT";
        public const string CLIENT_VDM_FIPS_ENABLED             = "VDM_FIPS_ENABLED";
        public const string CLIENT_ADDLOCAL                     = "ADDLOCAL";
        public const string CLIENT_VDM_INSTALLER_CHECKS         = "VDM_INSTALLER_CHECKS";
        public const string TRANSFORMS                          = "TRANSFORMS";
        public const string CLIENT_REMOVE                       = "REMOVE";
        /// <summary>
        /// Not listed in Properties, unlike CLIENT_HZNPROTECT_SUPPORTED, which the constructor
        /// sets.
        /// </summary>
        public const string CLIENT_HZNPROTECT_ENABLED           = "KEYLOGGER_BLOCKING_ENABLED";
        public const string CLIENT_URL_FILTERING_ENABLED        = "URL_FILTERING_ENABLED";
        public const string CLIENT_ENABLE_UNC_REDIRECTION       = "ENABLE_UNC_REDIRECTION";
        public const string CLIENT_HTML5MMR_SUPPORT             = "INSTALL_HTML5MMR";
        public const string CLIENT_TEAMS_REDIRECTION_SUPPORT    = "INSTALL_TEAMS_REDIRECTION";
        public const string CLIENT_INSTALL_ZOOM_VDI             = "INSTALL_ZOOM_VDI";
        public const string CLIENT_HZNPROTECT_SUPPORTED         = "KEYLOGGER_BLOCKING_SUPPORTED";
        public const string CLIENT_DESKTOP_SHORTCUT             = "DESKTOP_SHORTCUT";
        /// <summary>
        /// Read only by DefaultClientType and not listed in Properties.
        /// </summary>
        public const string DEFAULT_CLIENT_TYPE                 = "DEFAULT_CLIENT_TYPE";
        public const string CLIENT_TYPE                         = "CLIENT_TYPE";
        public const string CLIENT_STARTMENU_SHORTCUT           = "STARTMENU_SHORTCUT";
        public const string CLIENT_AUTO_UPDATE_ENABLED          = "AUTO_UPDATE_ENABLED";
        public const string DOTNET_RUNTIME_PATCH                = "DOTNET_RUNTIME_PATCH";
        public const string SKIP_DOTNET_RUNTIME_INSTALL         = "SKIP_DOTNET_RUNTIME_INSTALL";
        public const string INSTALL_DEEM_AGENT                  = "INSTALL_DEEM_AGENT";

        // set to version bundle was authored against
        Version version;

        // set to burn variable
        string yymmversion;

        // internal state
        private string uiLanguage;

        // include bootstrapper properties that are used in the installer
        public static string[] Properties = 
        {
            CLIENT_INSTALLDIR,
            CLIENT_VDM_IP_PROTOCOL_USAGE,
            CLIENT_VDM_SERVER,
            CLIENT_LOGINASCURRENTUSER_DISPLAY,
            CLIENT_LOGINASCURRENTUSER_DEFAULT,
            CLIENT_VDM_FIPS_ENABLED,
            CLIENT_ADDLOCAL,
            CLIENT_REMOVE,
            CLIENT_VDM_INSTALLER_CHECKS,
            TRANSFORMS,
            CLIENT_URL_FILTERING_ENABLED,
            CLIENT_ENABLE_UNC_REDIRECTION,
            CLIENT_HTML5MMR_SUPPORT,
            CLIENT_TEAMS_REDIRECTION_SUPPORT,
            CLIENT_DESKTOP_SHORTCUT,
            CLIENT_TYPE,
            CLIENT_STARTMENU_SHORTCUT,
            CLIENT_INSTALL_ZOOM_VDI,
            CLIENT_HZNPROTECT_SUPPORTED,
            CLIENT_AUTO_UPDATE_ENABLED,
            DOTNET_RUNTIME_PATCH,
            SKIP_DOTNET_RUNTIME_INSTALL,
            INSTALL_DEEM_AGENT
        };

        // supported languages
        public static string[] SupportedLanguages =
        {
            // Localization languages specified as LCID values,
            // alphabetical order
            "1033",         // en-US language ID (English - United States)
            "1031",         // de-DE language ID (German - Germany)
            "1034",         // es-ES language ID (Spanish - Spain, Traditional Sort)
            "1036",         // fr-FR language ID (French - France)
            "1041",         // ja-JP language ID (Japanese - Japan)
            "1042",         // ko-KR language ID (Korean - Korea)
            "2052",         // zh-CN language ID (Chinese - Simplified)
            "1028"          // zh-TW language ID (Chinese - Traditional)
        };

        // constants
        public const int ERROR_SUCCESS = 0;
        public const int ERROR_INSTALL_FAILURE = 1603;
        public const int ERROR_PRODUCT_VERSION = 1638;
        public const int ERROR_USER_CANCELED = 2322;

        /// <summary>
        /// Every engine-backed property dereferences Bootstrapper.Engine, so this must be non-null
        /// before any of them is read. The constructor sets it.
        /// </summary>
        public BootstrapperApplication Bootstrapper { get; set; }
        public LaunchAction RequestedAction { get; set; }
        /// <summary>
        /// The command classes set this: true for a client-type-only modify, and false before
        /// install, repair and uninstall plans.
        /// </summary>
        public bool ClientTypeOnlyRepair { get; set; } = false;
        public string WixBundleProviderKey
        {
            // Returns null instead of indexing a missing variable. The setter creates the variable
            // or overwrites it.
            get { return Bootstrapper.Engine.StringVariables.Contains(BurnWixBundleProviderKey) ? Bootstrapper.Engine.StringVariables[BurnWixBundleProviderKey] : null; }
            set { Bootstrapper.Engine.StringVariables[BurnWixBundleProviderKey] = value; }
        }

        /// <summary>
        /// Only the presence of ProgramFiles64Folder is tested, not its value, so a defined but
        /// empty variable still counts as 64-bit.
        /// </summary>
        public bool IsWin64
        {
            get
            {
                return Bootstrapper.Engine.StringVariables.Contains(BurnProgramFiles64);
            }
        }

        /// <summary>
        /// Picks the 64-bit folder when IsWin64 holds, else the 32-bit one. Neither branch checks
        /// Contains, so the chosen variable must exist.
        /// </summary>
        public string ProgramFiles
        {
            get
            {
                if (!IsWin64)
                    return Bootstrapper.Engine.StringVariables[BurnProgramFiles];
                else
                    return Bootstrapper.Engine.StringVariables[BurnProgramFiles64];
            }
        }

        /// <summary>
        /// Null when INSTALLDIR is undefined. ExecuteLaunchCommand joins this value with
        /// ProgramName to build the launch path.
        /// </summary>
        public string InstallDirectory
        {
            get { return (Bootstrapper.Engine.StringVariables.Contains(CLIENT_INSTALLDIR) ? Bootstrapper.Engine.StringVariables[CLIENT_INSTALLDIR] : null); }
            set { Bootstrapper.Engine.StringVariables[CLIENT_INSTALLDIR] = value; }
        }

        public string IP
        {
            get { return (Bootstrapper.Engine.StringVariables.Contains(CLIENT_VDM_IP_PROTOCOL_USAGE) ? Bootstrapper.Engine.StringVariables[CLIENT_VDM_IP_PROTOCOL_USAGE] : null); }
            set { Bootstrapper.Engine.StringVariables[CLIENT_VDM_IP_PROTOCOL_USAGE] = value; }
        }

        public string Server
        {
            get { return (Bootstrapper.Engine.StringVariables.Contains(CLIENT_VDM_SERVER) ? Bootstrapper.Engine.StringVariables[CLIENT_VDM_SERVER] : null); }
            set { Bootstrapper.Engine.StringVariables[CLIENT_VDM_SERVER] = value; }
        }

        /// <summary>
        /// This and the other long-typed properties return -1 when their variable is undefined.
        /// That value cannot be told apart from one explicitly set to -1.
        /// </summary>
        public long LoginMenu
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(CLIENT_LOGINASCURRENTUSER_DISPLAY) ? Bootstrapper.Engine.NumericVariables[CLIENT_LOGINASCURRENTUSER_DISPLAY] : -1); }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_LOGINASCURRENTUSER_DISPLAY] = value; }
        }

        public long LoginDefault
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(CLIENT_LOGINASCURRENTUSER_DEFAULT) ? Bootstrapper.Engine.NumericVariables[CLIENT_LOGINASCURRENTUSER_DEFAULT] : -1); }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_LOGINASCURRENTUSER_DEFAULT] = value; }
        }

        public long FIPS
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(CLIENT_VDM_FIPS_ENABLED) ? Bootstrapper.Engine.NumericVariables[CLIENT_VDM_FIPS_ENABLED] : -1); }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_VDM_FIPS_ENABLED] = value; }
        }

        public long VdmInstallerChecks
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(CLIENT_VDM_INSTALLER_CHECKS) ? Bootstrapper.Engine.NumericVariables[CLIENT_VDM_INSTALLER_CHECKS] : -1); }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_VDM_INSTALLER_CHECKS] = value; }
        }

        /// <summary>
        /// Reads and writes the URL_FILTERING_ENABLED variable.
        /// </summary>
        public long URLRedirection
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(CLIENT_URL_FILTERING_ENABLED) ? Bootstrapper.Engine.NumericVariables[CLIENT_URL_FILTERING_ENABLED] : -1); }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_URL_FILTERING_ENABLED] = value; }
        }

        public long UNCRedirection
        {
            get { return Bootstrapper.Engine.NumericVariables.Contains(CLIENT_ENABLE_UNC_REDIRECTION) ? Bootstrapper.Engine.NumericVariables[CLIENT_ENABLE_UNC_REDIRECTION] : -1; }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_ENABLE_UNC_REDIRECTION] = value; }
        }

        /// <summary>
        /// Read from WixBundleVersion on first access and cached in the field. Later changes to
        /// that engine variable are not seen through this property.
        /// </summary>
        public Version Version
        {
            get
            {
                if (null == version)
                {
                    version = Bootstrapper.Engine.VersionVariables[BurnBundleVersionVariable];
                }
                return version;
            }
        }

        /// <summary>
        /// Cached the same way as Version. The read does not check Contains, so the YYMMVersion
        /// variable must be defined before first access.
        /// </summary>
        public string YYMMVersion
        {
            get
            {
                if (yymmversion == null)
                {
                    yymmversion = Bootstrapper.Engine.StringVariables[BurnYYMMVersion];
                }
                return yymmversion;
            }
        }

        /// <summary>
        /// Returns an empty string, not null, when BUILDNUM is undefined, so callers can
        /// concatenate it directly.
        /// </summary>
        public string BuildNumber
        {
            get
            {
                return Bootstrapper.Engine.StringVariables.Contains(BurnBuildNum) ? Bootstrapper.Engine.StringVariables[BurnBuildNum] : string.Empty;
            }
        }
        
        /// <summary>
        /// Until a value is set, each read goes back to the engine's UserLanguageID. Assigning null
        /// restores that fallback.
        /// </summary>
        public string UILanguage
        {
            get
            {
                return uiLanguage == null ? Bootstrapper.Engine.StringVariables["UserLanguageID"] : uiLanguage;
            }
            set
            {
                uiLanguage = value;
            }
        }

        public string GeneralTermsURL
        {
            get { return "https://static.example/uploads/general-terms.pdf"; }
        }

        public string LicenseText
        {
            get { return EvteTo.ViewClient.Properties.Resources.License; }
        }

        /// <summary>
        /// Example: ProgramFiles "C:\Program Files" and DefaultFolder "App" give "C:\Program
        /// Files\App". On 64-bit this uses the 64-bit folder.
        /// </summary>
        public string DefaultLocation
        {
            get { return System.IO.Path.Combine(this.ProgramFiles, Bootstrapper.Engine.StringVariables[BurnDefaultFolder]); }
        }

        /// <summary>
        /// Uses ProgramFilesFolder in every case. On 64-bit it points at the 32-bit location, e.g.
        /// "C:\Program Files (x86)\App", while on 32-bit it equals DefaultLocation.
        /// </summary>
        public string LegacyDefaultLocation
        {
            get { return System.IO.Path.Combine(Bootstrapper.Engine.StringVariables[BurnProgramFiles],Bootstrapper.Engine.StringVariables[BurnDefaultFolder]); }
        }

        /// <summary>
        /// No Contains check, so ProgramName must be defined. ExecuteLaunchCommand uses it to build
        /// the launch path.
        /// </summary>
        public string ProgramName
        {
            get { return Bootstrapper.Engine.StringVariables[BurnProgramName]; }
        }

        public long DesktopShortcut
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(CLIENT_DESKTOP_SHORTCUT) ? Bootstrapper.Engine.NumericVariables[CLIENT_DESKTOP_SHORTCUT] : -1); }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_DESKTOP_SHORTCUT] = value; }
        }

        /// <summary>
        /// An undefined or blank CLIENT_TYPE falls back to DefaultClientType. Any other value is
        /// returned verbatim, so "next" stays lowercase, and callers such as the modify command
        /// compare it ignoring case.
        /// </summary>
        public string ClientType
        {
            get
            {
                if (!Bootstrapper.Engine.StringVariables.Contains(CLIENT_TYPE))
                    return DefaultClientType;

                string ct = Bootstrapper.Engine.StringVariables[CLIENT_TYPE];
                return !string.IsNullOrWhiteSpace(ct) ? ct : DefaultClientType;
            }
            set { Bootstrapper.Engine.StringVariables[CLIENT_TYPE] = value; }
        }

        /// <summary>
        /// Normalizes to exactly "Next" or "Classic". "NEXT" gives "Next", while "Beta", an empty
        /// value or an undefined variable all give "Classic".
        /// </summary>
        public string DefaultClientType
        {
            get
            {
                if (!Bootstrapper.Engine.StringVariables.Contains(DEFAULT_CLIENT_TYPE))
                    return "Classic";
                string dct = Bootstrapper.Engine.StringVariables[DEFAULT_CLIENT_TYPE];
                return string.Equals("Next", dct, StringComparison.OrdinalIgnoreCase) ? "Next" : "Classic";
            }
        }

        public long StartMenuShortcut
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(CLIENT_STARTMENU_SHORTCUT) ? Bootstrapper.Engine.NumericVariables[CLIENT_STARTMENU_SHORTCUT] : -1); }
            set { Bootstrapper.Engine.NumericVariables[CLIENT_STARTMENU_SHORTCUT] = value; }
        }

        /// <summary>
        /// A string, not a number: "true" when undefined, else whatever text the variable holds.
        /// </summary>
        public string AutoUpdateEnabled
        {
            get { return (Bootstrapper.Engine.StringVariables.Contains(CLIENT_AUTO_UPDATE_ENABLED) ? Bootstrapper.Engine.StringVariables[CLIENT_AUTO_UPDATE_ENABLED] : "true"); }
            set { Bootstrapper.Engine.StringVariables[CLIENT_AUTO_UPDATE_ENABLED] = value; }
        }

        /// <summary>
        /// Fixed at 10 in code, unlike DotnetRuntimePatch, which comes from the engine.
        /// </summary>
        public int DotnetRuntimeMajorVer
        {
            get { return 10; }
        }

        public long DotnetRuntimePatch
        {
            get { return (Bootstrapper.Engine.NumericVariables.Contains(DOTNET_RUNTIME_PATCH) ? Bootstrapper.Engine.NumericVariables[DOTNET_RUNTIME_PATCH] : -1); }
            set { Bootstrapper.Engine.NumericVariables[DOTNET_RUNTIME_PATCH] = value; }
        }

        /// <summary>
        /// String-valued, with "0" as the fallback when the variable is undefined.
        /// </summary>
        public string SkipDotnetRuntimeInstall
        {
            get { return (Bootstrapper.Engine.StringVariables.Contains(SKIP_DOTNET_RUNTIME_INSTALL) ? Bootstrapper.Engine.StringVariables[SKIP_DOTNET_RUNTIME_INSTALL] : "0"); }
            set { Bootstrapper.Engine.StringVariables[SKIP_DOTNET_RUNTIME_INSTALL] = value; }
        }

        /// <summary>
        /// Created in the constructor. The setter lets callers replace it.
        /// </summary>
        public BootstrapperApplicationData baData { get; set; }
        /// <summary>
        /// Read through from Bootstrapper.Command on each access rather than stored here.
        /// </summary>
        public Command Command { get { return this.Bootstrapper.Command; } }
        public int FinalResult { get; set; }

        // constructor
        public Model(BootstrapperApplication bootstrapper)
        {
            // ApplyAction passes this zero handle until SetWindowHandle replaces it.
            this.hwnd = IntPtr.Zero;

            this.Bootstrapper = bootstrapper;

            this.baData = new BootstrapperApplicationData();

            // if this OS is supported then set the property to be passed on to the MSI
            if (Utilities.Compatibility.IsHznProtectSupported())
            {
                // Both branches write the flag, so the variable exists on the engine as 1 or 0
                // before any plan runs.
                this.Bootstrapper.Engine.NumericVariables[Model.CLIENT_HZNPROTECT_SUPPORTED] = 1;
            }
            else
            {
                this.Bootstrapper.Engine.NumericVariables[Model.CLIENT_HZNPROTECT_SUPPORTED] = 0;
            }
        }

        /// <summary>
        /// WindowInteropHelper.Handle is IntPtr.Zero until the window's native handle exists, so
        /// call this after the window has been created.
        /// </summary>
        public void SetWindowHandle(Window view)
        {
            this.hwnd = new WindowInteropHelper(view).Handle;
        }

        /// <summary>
        /// Hands the action to Engine.Plan and then records it, so RequestedAction names the last
        /// action requested. Commands set REINSTALL and REINSTALLMODE before calling this.
        /// </summary>
        public void PlanAction(LaunchAction action)
        {
            this.Bootstrapper.Engine.Plan(action);
            this.RequestedAction = action;
        }

        public void ApplyAction()
        {
            // Applies the planned action, with hwnd as the parent window.
            this.Bootstrapper.Engine.Apply(this.hwnd);
        }
    }
}
