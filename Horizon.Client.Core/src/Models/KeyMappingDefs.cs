/*
 * Holds the shared tables and static helpers that turn key-mapping data into text and back.
 * Modifier masks are single bits (Alt 1, Control 2, Shift 4, GUI 8). ModifierKeys gives the
 * uppercase tokens that KeyMappingInfo writes into and reads from mapping strings. ModifierList
 * and DisplayStringForModifier give the names shown to the user, which differ for host and guest.
 * TryGetKeyFromDisplayString turns a display label into an Avalonia Key, and ConvertKey turns a
 * display label into a token that KeyMappingInfo's string constructor accepts. Command
 * identifiers, mouse-button labels and mapping kinds are also resolved here, with localized text
 * taken from Resources.
 */
using System;
using System.Collections.Generic;
using Avalonia.Input;
using Horizon.Client.Assets;

namespace Horizon.Client.Models
{
    /// <summary>
    /// Mostly static members; only RegisteredAppCommands needs an instance, and each instance gets
    /// its own list from the constructor.
    /// </summary>
    public class KeyMappingDefs
    {
        // The separator for the key string is ` - `.
        public const string KeySeparator = " - ";

        // Protocol modifier mask bits
        private const int ModAlt = 1;
        /// <summary>
        /// Each modifier is a distinct bit, so several can be OR-ed into one ModifierMask; Control
        /// plus Shift gives 6.
        /// </summary>
        private const int ModControl = 2;
        private const int ModShift = 4;
        /// <summary>
        /// GUI is the highest bit; together all four bits give a full mask of 15.
        /// </summary>
        private const int ModGui = 8;

        // List of modifier keys with their UI information
        public static readonly List<ModifierKey> ModifierKeys = new List<ModifierKey>
        {
            new ModifierKey(ModAlt, "ALT", null, false),
            new ModifierKey(ModControl, "CONTROL", null, false),
            new ModifierKey(ModShift, "SHIFT", null, false),
            new ModifierKey(ModGui, "GUI", null, false),
        };


        /// <summary>
        /// Fixes the order in which modifier names appear in display strings: GUI, Shift, Control,
        /// Alt. This is the reverse of the ModifierKeys order used for mapping strings.
        /// </summary>
        public static readonly List<int> ModifierList = new List<int>
        {
            ModGui,
            ModShift,
            ModControl,
            ModAlt,
        };

        /// <summary>
        /// Values match the integers stored in KeyMappingInfo.MouseButton, where 0 means no button.
        /// </summary>
        public enum MouseButton
        {
            /// <summary>
            /// Primary and Secondary have their own labels in DisplayStringForMouseButton; every
            /// other value, Middle included, gets the generic label.
            /// </summary>
            Primary = 1,
            Secondary = 2,
            Middle = 3
        }

        /// <summary>
        /// Pairs a modifier bit with the uppercase token used in mapping strings; the icon fields
        /// are optional UI data.
        /// </summary>
        public class ModifierKey
        {
            /// <summary>
            /// Mask and Name are fixed after construction; Icon and IsIcon can be changed later.
            /// </summary>
            public int Mask { get; }
            public string Name { get; }
            public Avalonia.Media.Imaging.Bitmap Icon { get; set; }  // Using Avalonia Bitmap for image
            public bool IsIcon { get; set; }

            /// <summary>
            /// The entries in ModifierKeys pass a null icon and false, so none of them is shown as
            /// an icon.
            /// </summary>
            public ModifierKey(int mask, string name, Avalonia.Media.Imaging.Bitmap icon = null, bool isIcon = false)
            {
                Mask = mask;
                Name = name;
                Icon = icon;
                IsIcon = isIcon;
            }
        }

        // Assign mapping types using MappingType enum
        public enum MappingType
        {
            /// <summary>
            /// Keyboard, Mouse, Application and Hidden are the only kinds; the static accessors
            /// near the end of the class return these members.
            /// </summary>
            Keyboard,
            Mouse,
            Application,
            Hidden
        }


        // Define command names for menu
        public const string AppCommandQuit = "terminate:";
        /// <summary>
        /// Command identifiers end in a colon, except the no-op identifier; KeyMappingInfo stores
        /// them unchanged in ApplicationCommandId and writes them as a single token in its mapping
        /// string.
        /// </summary>
        public const string AppCommandHide = "hide:";
        public const string AppCommandCycleWindow = "_cycleWindows:";
        public const string AppCommandCycleWindowReverse = "_cycleWindowsBackwards:";
        public const string AppCommandFullscreen = "onSwitchScreenMode:";
        public const string AppCommandExclusiveMode = "onExclusiveFullScreen:";
        /// <summary>
        /// The no-op identifier is in neither RegisteredAppCommands nor DisplayStringForCommandId,
        /// so it is shown as an unknown command.
        /// </summary>
        public const string AppCommandNoOperation = "_NoOp";

        // Store registered app commands
        public readonly List<string> RegisteredAppCommands;

        /// <summary>
        /// Tests the bits in a fixed order (GUI, Control, Shift, Alt) and returns the name for the
        /// first bit that is set. A mask with several bits therefore gives one name: 6 gives
        /// "Control". Callers pass single bits from ModifierList.
        /// </summary>
        public static string DisplayStringForModifier(int modifier, bool isHostKey)
        {
            // Host names use the macOS symbols, while guest names use the PC labels; Control and
            // Shift read the same on both sides.
            if ((modifier & ModGui) != 0)
            {
                return isHostKey ? "⌘" : "Windows";
            }
            if ((modifier & ModControl) != 0)
            {
                return "Control";
            }
            if ((modifier & ModShift) != 0)
            {
                return "Shift";
            }
            if ((modifier & ModAlt) != 0)
            {
                return isHostKey ? "Option" : "Alt";
            }
            // A mask of 0, or one with none of the four bits, gives an empty string.
            return "";
        }

        /// <summary>
        /// Returns true with a Key when the label matches, and false with Key.None when it doesn't.
        /// A null label throws when its Length is read.
        /// </summary>
        public static bool TryGetKeyFromDisplayString(string display, out Key key)
        {
            // Single characters get special handling because letters, digits and punctuation don't
            // match Key member names directly.
            if (display.Length == 1)
            {
                char c = display[0];

                // Only uppercase A to Z map straight to a Key member name; lowercase letters go
                // through the switch without a match and end at the final parse.
                if (c >= 'A' && c <= 'Z')
                {
                    if (Enum.TryParse(c.ToString(), out key))
                    {
                        return true;
                    }
                }
                else if (c >= '0' && c <= '9')
                {
                    // Digit keys are named D0 to D9, so "7" becomes "D7" before parsing.
                    if (Enum.TryParse($"D{c}", out key))
                    {
                        return true;
                    }
                }
                else
                {
                    // Punctuation maps to the Oem keys; a character that isn't listed falls
                    // through to the final parse below.
                    switch (c)
                    {
                        case ',':
                            key = Key.OemComma;
                            return true;
                        case '.':
                            key = Key.OemPeriod;
                            return true;
                        case '-':
                            key = Key.OemMinus;
                            return true;
                        case '=':
                            key = Key.OemPlus;
                            return true;
                        case ';':
                            key = Key.OemSemicolon;
                            return true;
                        case '/':
                            key = Key.OemQuestion;
                            return true;
                        case '`':
                            key = Key.OemTilde;
                            return true;
                        case '[':
                            key = Key.OemOpenBrackets;
                            return true;
                        case '\\':
                            key = Key.OemPipe;
                            return true;
                        case ']':
                            key = Key.OemCloseBrackets;
                            return true;
                        case '\'':
                            key = Key.OemQuotes;
                            return true;
                        // Tilde is given Oem8 here and not OemTilde, which the backtick uses.
                        case '~':
                            key = Key.Oem8;
                            return true;
                    }
                }
            }

            // Handles labels of more than one character that are Key member names, such as "Home"
            // or "F5". The parse is case-sensitive. Enum.TryParse also accepts a numeric string,
            // so "12" succeeds with the key whose value is 12.
            if (Enum.TryParse(display, out key))
            {
                return true;
            }

            // Enum.TryParse already leaves key at its default when it fails; this line states the
            // result plainly.
            key = Key.None;  // Set default value for `key` if no match is found.
            return false;
        }

        /// <summary>
        /// Any label not listed is returned unchanged, so "A" stays "A" and "F1" stays "F1", since
        /// only F8 to F16 are listed.
        /// </summary>
        public static string ConvertKey(string key)
        {
            switch (key)
            {
                // Modifier labels become the names KeyMappingInfo matches against ModifierKeys;
                // the match ignores case, so "Shift" matches "SHIFT". Host and guest forms meet
                // here: "⌘" and "Windows" both become "GUI", and "Option" becomes "Alt".
                case "Shift":
                    return "Shift";
                case "Control":
                    return "Control";
                case "Option":
                    return "Alt";
                case "⌘":
                    return "GUI";
                case "Windows":
                    return "GUI";
                // Other labels become hex strings in the "0x" form that KeyMappingInfo's string
                // constructor parses into Scancodes.
                case "Insert":
                    return "0x152";
                case "Help (Insert)":
                    return "0x49";
                case "Caps Lock":
                    return "0x03A";
                case "Clear (Num Lock)":
                    return "0x045";
                case "Menu":
                    return "0x15D";
                case "Break":
                    return "0x146";
                case "Home":
                    return "0x147";
                case "End":
                    return "0x14f";
                case "Scroll Lock":
                    return "0x046";
                case "Print Scrn":
                    return "0x137";
                case "Pause Key":
                    return "0x100";
                case "Right Alt(AltGr)":
                    return "0x138";
                case " (Forward Delete)":
                    return "0x153";
                case "変換（Henkan）":
                    return "0x79";
                case "無変換（Muhenkan）":
                    return "0x7B";
                case "F8":
                    return "0x42";
                case "F9":
                    return "0x43";
                case "F10":
                    return "0x44";
                case "F11":
                    return "0x57";
                case "F12":
                    return "0x58";
                case "F13":
                    return "0x64";
                case "F14":
                    return "0x65";
                case "F15":
                    return "0x66";
                case "F16":
                    return "0x67";
                case "ひらがな （Hiragana)":
                    return "0x70";
                // The placeholder label maps to an empty string, so nothing is added for it.
                case "Type here or select":
                    return "";
                case "1":
                    return "0x02";
                case "2":
                    return "0x03";
                case "3":
                    return "0x04";
                case "4":
                    return "0x05";
                case "5":
                    return "0x06";
                case "6":
                    return "0x07";
                case "7":
                    return "0x08";
                case "8":
                    return "0x09";
                case "9":
                    return "0x0A";
                case "0":
                    return "0x0B";
                case ",":
                    return "0x33";
                case ".":
                    return "0x34";
                case "-":
                    return "0x0C";
                case "=":
                    return "0x0D";
                case ";":
                    return "0x27";
                case "/":
                    return "0x35";
                case "`":
                    return "0x29";
                case "[":
                    return "0x1A";
                case "\\":
                    return "0x2B";
                case "]":
                    return "0x1B";
                case "'":
                    return "0x28";
                case "~":
                    // Tilde and backtick map to the same value; the comment marks tilde as the
                    // shifted form of that key.
                    return "0x29"; // Shifted
                default:
                    return key;
            }
        }

        /// <summary>
        /// Host names use the macOS forms: ⌘ for GUI and Option for Alt.
        /// </summary>
        public static string HostModShiftName() => DisplayStringForModifier(ModShift, true);
        public static string HostModControlName() => DisplayStringForModifier(ModControl, true);
        public static string HostModAltName() => DisplayStringForModifier(ModAlt, true);
        public static string HostModGuiName() => DisplayStringForModifier(ModGui, true);

        /// <summary>
        /// Guest names use the PC forms: Windows for GUI and Alt for Alt.
        /// </summary>
        public static string GuestModShiftName() => DisplayStringForModifier(ModShift, false);
        public static string GuestModControlName() => DisplayStringForModifier(ModControl, false);
        public static string GuestModAltName() => DisplayStringForModifier(ModAlt, false);
        public static string GuestModGuiName() => DisplayStringForModifier(ModGui, false);

        /// <summary>
        /// Casts the stored integer to MouseButton before choosing a label.
        /// </summary>
        public static string DisplayStringForMouseButton(int mouseButton)
        {
            switch ((MouseButton)mouseButton)
            {
                case MouseButton.Primary:
                    return Resources.KeyMappings_MouseKeys_PrimaryButton;
                case MouseButton.Secondary:
                    return Resources.KeyMappings_MouseKeys_SecondaryButton;
                // Builds the generic label plus the number, so button 3 reads as the default text
                // followed by " 3".
                default:
                    return Resources.KeyMappings_MouseKeys_DefaultButton + " " + mouseButton;
            }
        }

        /// <summary>
        /// Uses case-sensitive ordinal comparison, so the identifier must match a constant exactly.
        /// A null identifier throws.
        /// </summary>
        public static string DisplayStringForCommandId(string commandId)
        {
            if (commandId.Equals(AppCommandQuit))
            {
                return Resources.KeyMappings_HorizonShortcuts_Quit;
            }
            if (commandId.Equals(AppCommandHide))
            {
                return Resources.KeyMappings_HorizonShortcuts_HideApplication;
            }
            if (commandId.Equals(AppCommandFullscreen))
            {
                return Resources.KeyMappings_HorizonShortcuts_Fullscreen;
            }
            if (commandId.Equals(AppCommandExclusiveMode))
            {
                return Resources.KeyMappings_HorizonShortcuts_ExclusiveMode;
            }
            if (commandId.Equals(AppCommandCycleWindow))
            {
                return Resources.KeyMappings_HorizonShortcuts_CycleWindow;
            }
            if (commandId.Equals(AppCommandCycleWindowReverse))
            {
                return Resources.KeyMappings_HorizonShortcuts_CycleWindowReverse;
            }
            // Any identifier not listed above, the no-op included, gets the unknown-command label.
            return Resources.KeyMappings_HorizonShortcuts_UnknownCommand;
        }

        /// <summary>
        /// Static shortcuts to the MappingType members.
        /// </summary>
        public static MappingType KeyboardMapping => MappingType.Keyboard;
        public static MappingType MouseMapping => MappingType.Mouse;
        public static MappingType ApplicationMapping => MappingType.Application;
        public static MappingType HiddenMapping => MappingType.Hidden;

        // Constructor
        public KeyMappingDefs()
        {
            // Initialize RegisteredAppCommands with predefined list of commands.
            RegisteredAppCommands = new List<string>
            {
                AppCommandQuit,
                AppCommandHide,
                AppCommandCycleWindow,
                AppCommandCycleWindowReverse,
                AppCommandFullscreen,
                AppCommandExclusiveMode
            };
        }
    }
}
