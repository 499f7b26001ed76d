using System.Collections.Generic;

namespace Horizon.Client.Models
{
    /// <summary>
    /// Conversion table from Avalonia.Input.PhysicalKey
    /// to virtual scan-codes (appropriate for injecting keystrokes into Windows guest)
    /// Supports all common keyboard types (https://en.wikipedia.org/wiki/Keyboard_layout)
    /// and international keyboards (https://en.wikipedia.org/wiki/Keyboard_layout#International_variations)
    /// Obtained DOS scan-codes from here https://computer.howstuffworks.com/keyboard4.htm
    /// and then adjusted according to https://learn.microsoft.com/en-us/windows/win32/inputdev/about-keyboard-input#keystroke-message-flags
    /// Covered every possible key on 104/105/106-key keyboard, but left it flexible
    /// for adding any other keys if needed => replace Avalonia.Input.PhysicalKey with something else
    /// or create your own virtual keyboard implementation.
    /// </summary>
    public class KeyCodes
    {

        /*
         * Left Control key
         * West,hexVKCode(144),hexVKScan(29)
         * US,hexVKCode(162),hexVKScan(29)
         */
        public const int VSCAN_LCONTROL = 0x1d;
        /*
         * Right Control key
         * West,hexVKCode(163),hexVKScan(285)
         * US,hexVKCode(163),hexVKScan(285)
         */
        public const int VSCAN_RCONTROL = VSCAN_LCONTROL | VKSCAN_PREFIX_BIT;
        /*
         * Left Shift key
         * West,hexVKCode(160),hexVKScan(42)
         * US,hexVKCode(160),hexVKScan(42)
         */
        public const int VSCAN_LSHIFT = 0x2a;
        /*
         * Right Shift key
         * West,hexVKCode(161),hexVKScan(54)
         * US,hexVKCode(161),hexVKScan(54)
         */
        public const int VSCAN_RSHIFT = 0x36;
        /*
         * Left Alt(Menu) key
         * West,hexVKCode(164),hexVKScan(56)
         * US,hexVKCode(164),hexVKScan(56)
         */
        public const int VSCAN_LALT = 0x38;
        /*
         * Right Alt(Menu) key (AltGr)
         * West,hexVKCode(165),hexVKScan(312)
         * US,hexVKCode(165),hexVKScan(312)
         */
        public const int VSCAN_RALT = VSCAN_LALT | VKSCAN_PREFIX_BIT;
        /*
         * Left Windows key
         */
        public const int VSCAN_LGUI = 0x15b;
        /*
         * Right Windows key
         */
        public const int VSCAN_RGUI = 0x15c;
        /*
         * Fake Left Shift key DOS hack
         * West,hexVKCode(160),hexVKScan(298)
         * US,hexVKCode(160),hexVKScan(298)
         */
        public const int VSCAN_XLSHIFT = VSCAN_LSHIFT | 0x100;
        /*
         * Fake Right Shift key DOS hack
         * West,hexVKCode(161),hexVKScan(310)
         * US,hexVKCode(161),hexVKScan(310)
         */
        public const int VSCAN_XRSHIFT = VSCAN_RSHIFT | 0x100;
        /*
         * Home key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(36),hexVKScan(327)
         */
        public const int VSCAN_HOME = VSCAN_NUMPAD_HOME | 0x100;
        /*
         * Up-Arrow key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(38),hexVKScan(328)
         */
        public const int VSCAN_UP = VSCAN_NUMPAD_UP | 0x100;
        /*
         * PgUp key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(33),hexVKScan(329)
         */
        public const int VSCAN_PAGEUP = VSCAN_NUMPAD_PAGEUP | 0x100;
        /*
         * Left-Arrow key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(37),hexVKScan(331)
         */
        public const int VSCAN_LEFT = VSCAN_NUMPAD_LEFT | 0x100;
        /*
         * Right-Arrow key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(39),hexVKScan(333)
         */
        public const int VSCAN_RIGHT = VSCAN_NUMPAD_RIGHT | 0x100;
        /*
         * End key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(35),hexVKScan(335)
         */
        public const int VSCAN_END = VSCAN_NUMPAD_END | 0x100;
        /*
         * Down-Arrow key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(40),hexVKScan(336)
         */
        public const int VSCAN_DOWN = VSCAN_NUMPAD_DOWN | 0x100;
        /*
         * PgDn key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(34),hexVKScan(337)
         */
        public const int VSCAN_PAGEDOWN = VSCAN_NUMPAD_PAGEDOWN | 0x100;
        /*
         * Ins key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(45),hexVKScan(338)
         */
        public const int VSCAN_INSERT = VSCAN_NUMPAD_INSERT | 0x100;
        /*
         * Del key (numeric keypad when NumLock off), non-contiguous key DOS hack
         * West,hexVKCode(46),hexVKScan(339)
         */
        public const int VSCAN_DELETE = VSCAN_NUMPAD_DELETE | 0x100;

        /* 
         * Num / key
         */
        public const int VSCAN_NUMPAD_DIVIDE = VSCAN_SLASH; /* 53 + 256 (0x100) = key DOS hack */
        /*
         * Forward slash (/) key
         * West,hexVKCode(191),hexVKScan(309)
         * US,hexVKCode(191),hexVKScan(309)
         */
        public const int VSCAN_SLASH = (VSCAN_FWDSLASH | 0x100);
        /*
         * Num * key
         * West,hexVKCode(106),hexVKScan(55)
         * US,hexVKCode(106),hexVKScan(55)
         */
        public const int VSCAN_NUMPAD_MULTIPLY = 0x37;   /* 55 */
        /*
         * Num 7 Home key
         * West,hexVKCode(36),hexVKScan(71)
         * US,hexVKCode(36),hexVKScan(71)
         */
        public const int VSCAN_NUMPAD_HOME = 0x47;
        /// <summary>
        /// On the keypad the digit and the navigation meaning share one code. NumLock state on the
        /// guest decides which one applies. The stand-alone navigation keys (VSCAN_HOME etc.) are
        /// these codes with bit 0x100 added: 0x47 | 0x100 = 0x147.
        /// </summary>
        public const int VSCAN_NUMPAD_7 = VSCAN_NUMPAD_HOME;
        /*
         * Num 8 Up-Arrow key
         * West,hexVKCode(38),hexVKScan(72)
         * US,hexVKCode(38),hexVKScan(72)
         */
        public const int VSCAN_NUMPAD_UP = 0x48;
        /// <summary>
        /// Alias of the keypad Up code, 0x48. The guest's NumLock state chooses between 8 and Up.
        /// </summary>
        public const int VSCAN_NUMPAD_8 = VSCAN_NUMPAD_UP;
        /*
         * Num 9 PgUp key
         * West,hexVKCode(33),hexVKScan(73)
         * US,hexVKCode(33),hexVKScan(73)
         */
        public const int VSCAN_NUMPAD_PAGEUP = 0x49;
        /// <summary>
        /// Alias of the keypad PgUp code, 0x49.
        /// </summary>
        public const int VSCAN_NUMPAD_9 = VSCAN_NUMPAD_PAGEUP;
        /*
         * Num - key
         * West,hexVKCode(109),hexVKScan(74)
         * US,hexVKCode(109),hexVKScan(74)
         */
        public const int VSCAN_NUMPAD_MINUS = 0x4a;
        /*
         * Num 4 Left-Arrow key
         * West,hexVKCode(37),hexVKScan(75)
         * US,hexVKCode(37),hexVKScan(75)
         */
        public const int VSCAN_NUMPAD_LEFT = 0x4b;
        /// <summary>
        /// Alias of the keypad Left code, 0x4b.
        /// </summary>
        public const int VSCAN_NUMPAD_4 = VSCAN_NUMPAD_LEFT;
        /*
         * Num 5 key
         * West,hexVKCode(12),hexVKScan(76)
         * US,hexVKCode(12),hexVKScan(76)
         */
        public const int VSCAN_NUMPAD_5 = 0x4c;
        /*
         * Num 6 Right-Arrow key
         * West,hexVKCode(39),hexVKScan(77)
         * US,hexVKCode(39),hexVKScan(77)
         */
        public const int VSCAN_NUMPAD_RIGHT = 0x4d;
        /// <summary>
        /// Alias of the keypad Right code, 0x4d.
        /// </summary>
        public const int VSCAN_NUMPAD_6 = VSCAN_NUMPAD_RIGHT;
        /*
         * Num + key
         * West,hexVKCode(107),hexVKScan(78)
         * US,hexVKCode(107),hexVKScan(78)
         */
        public const int VSCAN_NUMPAD_PLUS = 0x4e;
        /*
         * Num 1 End key
         * West,hexVKCode(35),hexVKScan(79)
         * US,hexVKCode(35),hexVKScan(79)
         */
        public const int VSCAN_NUMPAD_END = 0x4f;
        /// <summary>
        /// Alias of the keypad End code, 0x4f.
        /// </summary>
        public const int VSCAN_NUMPAD_1 = VSCAN_NUMPAD_END;
        /*
         * Num 2 Down-Arrow key
         * West,hexVKCode(40),hexVKScan(80)
         * US,hexVKCode(40),hexVKScan(80)
         */
        public const int VSCAN_NUMPAD_DOWN = 0x50;
        /// <summary>
        /// Alias of the keypad Down code, 0x50.
        /// </summary>
        public const int VSCAN_NUMPAD_2 = VSCAN_NUMPAD_DOWN;
        /*
         * Num 3 PgDn key
         * West,hexVKCode(34),hexVKScan(81)
         * US,hexVKCode(34),hexVKScan(81)
         */
        public const int VSCAN_NUMPAD_PAGEDOWN = 0x51;
        /// <summary>
        /// Alias of the keypad PgDn code, 0x51.
        /// </summary>
        public const int VSCAN_NUMPAD_3 = VSCAN_NUMPAD_PAGEDOWN;
        /*
         * Num 0 Ins key
         * West,hexVKCode(45),hexVKScan(82)
         * US,hexVKCode(45),hexVKScan(82)
         */
        public const int VSCAN_NUMPAD_INSERT = 0x52;
        /// <summary>
        /// Alias of the keypad Ins code, 0x52.
        /// </summary>
        public const int VSCAN_NUMPAD_0 = VSCAN_NUMPAD_INSERT;
        /*
         * Num . Del key
         * West,hexVKCode(46),hexVKScan(83)
         * US,hexVKCode(46),hexVKScan(83)
         */
        public const int VSCAN_NUMPAD_DELETE = 0x53;
        /// <summary>
        /// Alias of the keypad Del code, 0x53. The table maps NumPadDecimal here.
        /// </summary>
        public const int VSCAN_NUMPAD_DOT = VSCAN_NUMPAD_DELETE;
        /// <summary>
        /// Keypad comma, found on some international keyboards. It is a one-byte code with no
        /// prefix bit.
        /// </summary>
        public const int VSCAN_NUMPAD_COMMA = 0x7e;
        /*
         * Num Enter key
         * West,hexVKCode(13),hexVKScan(284)
         * US,hexVKCode(13),hexVKScan(284)
         */
        public const int VSCAN_NUMPAD_ENTER = VSCAN_ENTER | VKSCAN_PREFIX_BIT;
        /*
         * Num = key
         * West,hexVKCode LIMITED,hexVKScan(89)
         * US,hexVKCode LIMITED,hexVKScan(89)
         */
        public const int VSCAN_NUMPAD_EQUALS = 0x59;


        /*
         * Scroll
         */
        public const int VSCAN_SCROLL = 0x46;
        /*
         * PrintScreen key
         * West,hexVKCode(42),hexVKScan(311)
         * but Raw Input gets additional prefix LCTRL
         *
         * US,hexVKCode(44),hexVKScan(311)
         * but Raw Input gets scan code 0x54 for SysRq key
         */
        public const int VSCAN_PRINT = 0x137;
        /*
         * Pause and Break key
         * West,hexVKCode(19),hexVKScan(326)
         * but Raw Input gets additional prefix LCTRL
         *
         * US,hexVKCode(19),hexVKScan(326)
         * but Raw Input gets additional prefix LCTRL
         */
        public const int VSCAN_BREAK = 0x146;
        /*
         * Backspace key
         * West,hexVKCode(8),hexVKScan(14)
         * US,hexVKCode(8),hexVKScan(14)
         */
        public const int VSCAN_BACKSPACE = 0x0e;

        /*
         * Num Lock
         */
        public const int VSCAN_NUMLOCK = SCAN_NUMLOCK; /* 69 key */
        /*
         * SysRq scan-code
         * West,hexVKCode(44),hexVKScan(84)
         * US,hexVKCode(44),hexVKScan(84)
         */
        public const int VSCAN_SYSREQ = 0x54;

        /*
         * Tab key
         * West,hexVKCode(9),hexVKScan(15)
         * US,hexVKCode(9),hexVKScan(15)
         */
        public const int VSCAN_TAB = 0x0f;
        /*
         * Escape scan-code
         * West,hexVKCode(27),hexVKScan(1)
         * US,hexVKCode(27),hexVKScan(1)
         */
        public const int VSCAN_ESCAPE = SCAN_ESCAPE;
        /*
         * Enter scan-code(when upper then named Return)
         * West,hexVKCode(13),hexVKScan(28)
         * US,hexVKCode(13),hexVKScan(28)
         */
        public const int VSCAN_ENTER = 0x1c;
        /*
         * Space key scan-code
         * West,hexVKCode(32),hexVKScan(57)
         * US,hexVKCode(32),hexVKScan(57)
         */
        public const int VSCAN_SPACE = 0x39;
        /*
         * Caps Lock key
         * West,hexVKCode(20),hexVKScan(58)
         * US,hexVKCode(20),hexVKScan(58)
         */
        public const int VSCAN_CAPSLOCK = SCAN_CAPS;
        /*
         * F1 key
         * West,hexVKCode(112),hexVKScan(59)
         * US,hexVKCode(112),hexVKScan(59)
         */
        public const int VSCAN_F1 = SCAN_F1;
        /*
         * F2 key
         * West,hexVKCode(113),hexVKScan(60)
         * US,hexVKCode(113),hexVKScan(60)
         */
        public const int VSCAN_F2 = SCAN_F1 + 1;
        /*
         * F3 key
         * West,hexVKCode(114),hexVKScan(61)
         * US,hexVKCode(114),hexVKScan(61)
         */
        public const int VSCAN_F3 = SCAN_F1 + 2;
        /*
         * F4 key
         * West,hexVKCode(115),hexVKScan(62)
         * US,hexVKCode(115),hexVKScan(62)
         */
        public const int VSCAN_F4 = SCAN_F1 + 3;
        /*
         * F5 key
         * West,hexVKCode(116),hexVKScan(63)
         * US,hexVKCode(116),hexVKScan(63)
         */
        public const int VSCAN_F5 = SCAN_F1 + 4;
        /*
         * F6 key
         * West,hexVKCode(117),hexVKScan(64)
         * US,hexVKCode(117),hexVKScan(64)
         */
        public const int VSCAN_F6 = SCAN_F1 + 5;
        /*
         * F7 key
         * West,hexVKCode(118),hexVKScan(65)
         * US,hexVKCode(118),hexVKScan(65)
         */
        public const int VSCAN_F7 = SCAN_F1 + 6;
        /*
         * F8 key
         * West,hexVKCode(119),hexVKScan(66)
         * US,hexVKCode(119),hexVKScan(66)
         */
        public const int VSCAN_F8 = SCAN_F1 + 7;
        /*
         * F9 key
         * West,hexVKCode(120),hexVKScan(67)
         * US,hexVKCode(120),hexVKScan(67)
         */
        public const int VSCAN_F9 = SCAN_F1 + 8;
        /*
         * F10 key
         * West,hexVKCode(121),hexVKScan(68)
         * US,hexVKCode(121),hexVKScan(68)
         */
        public const int VSCAN_F10 = SCAN_F1 + 9;
        /*
         * F11 key
         * West,hexVKCode(122),hexVKScan(87)
         * US,hexVKCode(122),hexVKScan(87)
         */
        public const int VSCAN_F11 = 0x57;
        /// <summary>
        /// Extra key on 105-key layouts. The table maps IntlBackslash to it. Its value, 0x56, falls
        /// in the gap between F10 (0x44) and F11 (0x57).
        /// </summary>
        public const int VSCAN_EUROPE2 = 0x56;
        /*
         * F12 key
         * West,hexVKCode(123),hexVKScan(88)
         * US,hexVKCode(123),hexVKScan(88)
         */
        public const int VSCAN_F12 = VSCAN_F11 + 1;
        /*
         * F13 key
         * West,hexVKCode(124),hexVKScan(100)
         * US,hexVKCode(124),hexVKScan(100)
         */
        public const int VSCAN_F13 = VSCAN_F12 + 12;
        /*
         * F14 key
         * West,hexVKCode(125),hexVKScan(101)
         * US,hexVKCode(125),hexVKScan(101)
         */
        public const int VSCAN_F14 = VSCAN_F13 + 1;
        /*
         * F15 key
         * West,hexVKCode(126),hexVKScan(102)
         * US,hexVKCode(126),hexVKScan(102)
         */
        public const int VSCAN_F15 = VSCAN_F13 + 2;
        /*
         * F16 key
         * West,hexVKCode(127),hexVKScan(103)
         * US,hexVKCode(127),hexVKScan(103)
         */
        public const int VSCAN_F16 = VSCAN_F13 + 3;
        /*
         * F17 key
         * West,hexVKCode(128),hexVKScan(104)
         * US,hexVKCode(128),hexVKScan(104)
         */
        public const int VSCAN_F17 = VSCAN_F13 + 4;
        /*
         * F18 key
         * West,hexVKCode(129),hexVKScan(105)
         * US,hexVKCode(129),hexVKScan(105)
         */
        public const int VSCAN_F18 = VSCAN_F13 + 5;
        /*
         * F19 key
         * West,hexVKCode(130),hexVKScan(106)
         * US,hexVKCode(130),hexVKScan(106)
         */
        public const int VSCAN_F19 = VSCAN_F13 + 6;
        /*
         * F20 key
         * West,hexVKCode(131),hexVKScan(107)
         * US,hexVKCode(131),hexVKScan(107)
         */
        public const int VSCAN_F20 = VSCAN_F13 + 7;
        /*
         * F21 key
         * West,hexVKCode(132),hexVKScan(108)
         * US,hexVKCode(132),hexVKScan(108)
         */
        public const int VSCAN_F21 = VSCAN_F13 + 8;
        /*
         * F22 key
         * West,hexVKCode(133),hexVKScan(109)
         * US,hexVKCode(133),hexVKScan(109)
         */
        public const int VSCAN_F22 = VSCAN_F13 + 9;
        /*
         * F23 key
         * West,hexVKCode(134),hexVKScan(110)
         * US,hexVKCode(134),hexVKScan(110)
         */
        public const int VSCAN_F23 = VSCAN_F13 + 10;
        /*
         * F24 key
         * West,hexVKCode(135),hexVKScan(118)
         * US,hexVKCode(135),hexVKScan(118)
         */
        public const int VSCAN_F24 = VSCAN_F13 + 18;

        /* 
         * Alphabetical keys
         */
        public const int VSCAN_A = 0x1e;
        /// <summary>
        /// Letter codes follow the physical row position (QWERTY rows starting at 0x10, 0x1e and
        /// 0x2c), not alphabetical order. Because of this the sent code does not change with the
        /// host's keyboard layout.
        /// </summary>
        public const int VSCAN_B = 0x30;
        public const int VSCAN_C = 0x2e;
        public const int VSCAN_D = 0x20;
        public const int VSCAN_E = 0x12;
        public const int VSCAN_F = 0x21;
        /// <summary>
        /// G is defined through SCAN_G, which has the same value 0x22.
        /// </summary>
        public const int VSCAN_G = SCAN_G;
        public const int VSCAN_H = 0x23;
        public const int VSCAN_I = 0x17;
        public const int VSCAN_J = 0x24;
        public const int VSCAN_K = 0x25;
        public const int VSCAN_L = 0x26;
        public const int VSCAN_M = 0x32;
        public const int VSCAN_N = 0x31;
        public const int VSCAN_O = 0x18;
        public const int VSCAN_P = 0x19;
        public const int VSCAN_Q = 0x10;
        public const int VSCAN_R = 0x13;
        public const int VSCAN_S = 0x1f;
        public const int VSCAN_T = 0x14;
        public const int VSCAN_U = 0x16;
        public const int VSCAN_V = 0x2f;
        public const int VSCAN_W = 0x11;
        public const int VSCAN_X = 0x2d;
        public const int VSCAN_Y = 0x15;
        public const int VSCAN_Z = 0x2c;

        /*
         * ` ~ key
         */
        public const int VSCAN_TILDE = 0x29; /* Also Left Single Quotation Mark: ‘ */
        /*
         * 0 ) key
         * West,hexVKCode(48),hexVKScan(11)
         * US,hexVKCode(48),hexVKScan(11)
         */
        public const int VSCAN_0 = 0x0b;
        /*
         * 9 ( key
         * West,hexVKCode(57),hexVKScan(10)
         * US,hexVKCode(57),hexVKScan(10)
         */
        public const int VSCAN_9 = 0x0a;
        /*
         * 8 * key
         * West,hexVKCode(56),hexVKScan(9)
         * US,hexVKCode(56),hexVKScan(9)
         */
        public const int VSCAN_8 = 0x09;
        /*
         * 7 & key
         * West,hexVKCode(55),hexVKScan(8)
         * US,hexVKCode(55),hexVKScan(8)
         */
        public const int VSCAN_7 = 0x08;
        /*
         * 6 ^ key
         * West,hexVKCode(54),hexVKScan(7)
         * US,hexVKCode(54),hexVKScan(7)
         */
        public const int VSCAN_6 = 0x07;
        /*
         * 5 % key
         * West,hexVKCode(53),hexVKScan(6)
         * US,hexVKCode(53),hexVKScan(6)
         */
        public const int VSCAN_5 = 0x06;
        /*
         * 4 $ key
         * West,hexVKCode(52),hexVKScan(5)
         * US,hexVKCode(52),hexVKScan(5)
         */
        public const int VSCAN_4 = 0x05;
        /*
         * 3 # key
         * West,hexVKCode(51),hexVKScan(4)
         * US,hexVKCode(51),hexVKScan(4)
         */
        public const int VSCAN_3 = 0x04;
        /*
         * 2 @ key
         * West,hexVKCode(50),hexVKScan(3)
         * US,hexVKCode(50),hexVKScan(3)
         */
        public const int VSCAN_2 = 0x03;
        /*
         * 1 ! key
         * West,hexVKCode(49),hexVKScan(2)
         * US,hexVKCode(49),hexVKScan(2)
         */
        public const int VSCAN_1 = 0x02;
        /*
         * = + key
         * West,hexVKCode(222),hexVKScan(13)
         * US,hexVKCode(221),hexVKScan(13)
         */
        public const int VSCAN_PLUS = 0x0d;
        /// <summary>
        /// Equals and Plus are the same physical key. The table uses VSCAN_PLUS for
        /// PhysicalKey.Equal.
        /// </summary>
        public const int VSCAN_EQUALS = VSCAN_PLUS;
        /*
         * - _ key
         * West,hexVKCode(219),hexVKScan(12)
         * US,hexVKCode(189),hexVKScan(12)
         */
        public const int VSCAN_MINUS = 0x0c;
        /*
         * / ? key
         * West,hexVKCode(191),hexVKScan(309)
         * but Raw Input gets additional prefix LSHIFT
         *
         * US,hexVKCode(191),hexVKScan(309)
         * but Raw Input gets additional prefix LSHIFT
         */
        public const int VSCAN_FWDSLASH = 0x35;
        /*
         * [ { key
         * West,hexVKCode(186),hexVKScan(26)
         * US,hexVKCode(219),hexVKScan(26)
         */
        public const int VSCAN_LBRACKET = 0x1a;
        /*
         * ] } key
         * West,hexVKCode(221),hexVKScan(27)
         * US,hexVKCode(221),hexVKScan(27)
         */
        public const int VSCAN_RBRACKET = 0x1b;
        /*
         * \ | key
         * West,hexVKCode(192),hexVKScan(43)
         * US,hexVKCode(220),hexVKScan(43)
         */
        public const int VSCAN_BACKSLASH = 0x2b;
        /// <summary>
        /// EUROPE1 is only an alias. It sends the same 0x2b as Backslash, so a receiver cannot tell
        /// the two apart.
        /// </summary>
        public const int VSCAN_EUROPE1 = VSCAN_BACKSLASH;
        /* 
         * , < key
         * West,hexVKCode(226),hexVKScan(86)
         * US,hexVKCode(188),hexVKScan(51)
         */
        public const int VSCAN_COMMA = 0x33;
        /*
         * ' " key
         * West,hexVKCode(187),hexVKScan(40)
         * US,hexVKCode(186),hexVKScan(40)
         */
        public const int VSCAN_QUOTE = 0x28;
        /*
         * : ; key
         * West,hexVKCode(188),hexVKScan(39)
         * US,hexVKCode(187),hexVKScan(39)
         */
        public const int VSCAN_COLON = 0x27;
        /*
         * . >
         * West,hexVKCode(190),hexVKScan(52)
         * US,hexVKCode(190),hexVKScan(52)
         */
        public const int VSCAN_PERIOD = 0x34;


        /*
         * Context Menu scan-code
         * West,hexVKCode(93),hexVKScan(349)
         * US,hexVKCode(93),hexVKScan(349)
         */
        public const int VSCAN_MENU = 0x15d;


        /*
         * Japanese keyboard specifics
         */
        public const int VSCAN_HIRAGANA = 0x70;
        /// <summary>
        /// Further Japanese-layout keys. The table maps IntlRo and IntlYen to these codes, and
        /// Convert and NonConvert to the two below.
        /// </summary>
        public const int VSCAN_RO = 0x73;
        public const int VSCAN_YEN = 0x7D;
        public const int VSCAN_HENKAN = 0x79;
        public const int VSCAN_MUHENKAN = 0x7b;


        /*
         * Power scan-code
         * West,hexVKCode(0),hexVKScan(350)
         * US,hexVKCode(0),hexVKScan(350)
         */
        public const int VSCAN_POWER = 0x15e;
        public const int VSCAN_HANGUL_EN = 0x72;
        public const int VSCAN_HANJA_EN = 0x71;
        /// <summary>
        /// Korean variants add the prefix bit: 0x72 | 0x100 = 0x172, and 0x71 | 0x100 = 0x171. The
        /// physical-key table uses the unprefixed _EN forms.
        /// </summary>
        public const int VSCAN_HANGUL_KO = VSCAN_HANGUL_EN | VKSCAN_PREFIX_BIT;
        public const int VSCAN_HANJA_KO = VSCAN_HANJA_EN | VKSCAN_PREFIX_BIT;
        /// <summary>
        /// These two values are beyond the 0x00–0x7f range of make codes. OR-ing SCAN_RELEASE_BIT
        /// (0x80) into them changes nothing, because bit 7 is already set in 0xf2 and 0xf1.
        /// </summary>
        public const int VSCAN_HANGUL = 0xf2;
        public const int VSCAN_HANJA = 0xf1;
        /// <summary>
        /// Zero means "no key". GetScancode also returns this for unmapped keys.
        /// </summary>
        public const int VSCAN_NONE = 0x00;
        /*
         * VSCAN_INVALID must be invalid and not clash with any prefix bits
         */
        public const int VSCAN_INVALID = VKSCAN_CODE_BITS | VKSCAN_PREFIX_BIT;

        /// <summary>
        /// Prefix bit with code 0 (0x100). No key in this file is given that code, so Pause stays
        /// distinct from the other VSCAN_ values. VSCAN_INVALID (0x1ff) sets every low bit as well
        /// as the prefix bit, so the two cannot collide.
        /// </summary>
        public const int VSCAN_PAUSE = VKSCAN_PREFIX_BIT;

        /* 
         * Raw Input keyboards
         */
        public const int VKSCAN_CODE_BITS = 0xff;
        /// <summary>
        /// Bit 8 marks a code that needs the 0xE0 extended prefix. Setting it leaves the low byte
        /// (VKSCAN_CODE_BITS) untouched, so the base code can be masked back out. For example,
        /// 0x11c &amp; 0xff = 0x1c is Enter, and the set bit makes it Num Enter. Constants earlier
        /// in this file use this value before the point where it is declared, which C# allows for
        /// const fields.
        /// </summary>
        public const int VKSCAN_PREFIX_BIT = 0x100;
        /// <summary>
        /// Zero, like VSCAN_NONE and the "not found" result of GetScancode.
        /// </summary>
        public const int VKSCAN_NONE = 0x00;
        /// <summary>
        /// Same value as VSCAN_PAUSE. Pause is represented by the prefix bit alone, with a zero low
        /// byte.
        /// </summary>
        public const int VKSCAN_PAUSE = VKSCAN_PREFIX_BIT;

        /*
         * Multimedia Scan Codes (available in keyboard default Set 1 / Set 2)
         * https://usb.org/sites/default/files/hut1_22.pdf
         *
         * * Previous Track
         * West,hexVKCode(177),hexVKScan(272)
         * US,hexVKCode(177),hexVKScan(272)
         */
        public const int VSCAN_SCAN_PREVIOUS_TRACK = 272;
        /*
         * * Next Track
         * West,hexVKCode(176),hexVKScan(281)
         * US,hexVKCode(176),hexVKScan(281)
         */
        public const int VSCAN_SCAN_NEXT_TRACK = 281;
        /*
         * * Mute
         * West,hexVKCode(173),hexVKScan(288)
         * US,hexVKCode(173),hexVKScan(288)
         */
        public const int VSCAN_MUTE = 288;
        /*
         * * Calculator
         * West,hexVKCode(107),hexVKScan(289)
         * US,hexVKCode(107),hexVKScan(289)
         */
        public const int VSCAN_CALCULATOR = 289;
        /*
         * * Play/Pause
         * West,hexVKCode(178),hexVKScan(290)
         * US,hexVKCode(178),hexVKScan(290)
         */
        public const int VSCAN_PLAY_PAUSE = 290;
        /*
         * * Stop Media
         * West,hexVKCode(179),hexVKScan(292)
         * US,hexVKCode(179),hexVKScan(292)
         */
        public const int VSCAN_STOP = 292;
        /*
         * * Volume -
         * West,hexVKCode(174),hexVKScan(302)
         * US,hexVKCode(174),hexVKScan(302)
         */
        public const int VSCAN_VOLUME_DOWN = 302;
        /*
         * * Volume +
         * West,hexVKCode(175),hexVKScan(304)
         * US,hexVKCode(175),hexVKScan(304)
         */
        public const int VSCAN_VOLUME_UP = 304;
        /*
         * * Open home page in default browser
         * West,hexVKCode(172),hexVKScan(306)
         * US,hexVKCode(172),hexVKScan(306)
         */
        public const int VSCAN_BROWSER_HOME = 306;
        /*
         * * Search web
         * West,hexVKCode(170),hexVKScan(357)
         * US,hexVKCode(170),hexVKScan(357)
         */
        public const int VSCAN_BROWSER_SEARCH = 357;
        /*
         * * Favourites in default browser
         * West,hexVKCode(171),hexVKScan(358)
         * US,hexVKCode(171),hexVKScan(358)
         */
        public const int VSCAN_BROWSER_FAVORITES = 358;
        /*
         * * Refresh page in default browser
         * West,hexVKCode(168),hexVKScan(359)
         * US,hexVKCode(168),hexVKScan(359)
         */
        public const int VSCAN_BROWSER_REFRESH = 359;
        /*
         * * Stop current page loading in default browser
         * West,hexVKCode(169),hexVKScan(360)
         * US,hexVKCode(169),hexVKScan(360)
         */
        public const int VSCAN_BROWSER_STOP = 360;
        /*
         * * Forward in default browser
         * West,hexVKCode(167),hexVKScan(361)
         * US,hexVKCode(167),hexVKScan(361)
         */
        public const int VSCAN_BROWSER_FORWARD = 361;
        /*
         * * Back in default browser
         * West,hexVKCode(166),hexVKScan(362)
         * US,hexVKCode(166),hexVKScan(362)
         */
        public const int VSCAN_BROWSER_BACK = 362;
        /*
         * * My Computer
         * West,hexVKCode(182),hexVKScan(363)
         * US,hexVKCode(182),hexVKScan(363)
         */
        public const int VSCAN_MY_COMPUTER = 363;
        /*
         * * Start default email/news software
         * West,hexVKCode(180),hexVKScan(364)
         * US,hexVKCode(180),hexVKScan(364)
         */
        public const int VSCAN_MAIL = 364;
        /*
         * * Start default media/music player
         * West,hexVKCode(181),hexVKScan(365)
         * US,hexVKCode(181),hexVKScan(365)
         */
        public const int VSCAN_MEDIA_SELECT = 365;

        /// <summary>
        /// Raw one-byte codes, without the 0x100 marker. Several VSCAN_ constants above are defined
        /// through these, so changing a value here changes those as well.
        /// </summary>
        public const int SCAN_ESCAPE = 0x01;
        public const int SCAN_LCONTROL = 0x1d;
        public const int SCAN_LSHIFT = 0x2a;
        public const int SCAN_RSHIFT = 0x36;
        public const int SCAN_LALT = 0x38;
        public const int SCAN_CAPS = 0x3a;
        /// <summary>
        /// F2 through F10 are computed as SCAN_F1 + n, so they depend on this value staying
        /// contiguous up to SCAN_F10 (0x3b + 9 = 0x44).
        /// </summary>
        public const int SCAN_F1 = 0x3b;
        public const int SCAN_F10 = 0x44;
        /*
         * Num Lock scan-code
         * West,hexVKCode(144),hexVKScan(69)
         * US,hexVKCode(144),hexVKScan(69)
         */
        public const int SCAN_NUMLOCK = 0x45;
        public const int SCAN_SCROLL = 0x46;
        public const int SCAN_SYSREQ = 0x54;
        public const int SCAN_TESTOK = 0x55;
        /// <summary>
        /// Prefix bytes sent ahead of extended codes. 0xE0 is the byte that the table's 0xE0xx
        /// values carry in their second byte.
        /// </summary>
        public const int SCAN_PREFIX = 0xE0;
        public const int SCAN_PREFIX1 = 0xE1;
        public const int SCAN_NOPWD = 0xF1;
        /// <summary>
        /// Reply bytes used by the keyboard protocol. They are not key codes and must not appear in
        /// the physical-key table.
        /// </summary>
        public const int SCAN_ACK = 0xFA;
        public const int SCAN_COMPLETE = 0xAA;
        public const int SCAN_ERROR = 0xFC;
        public const int SCAN_NACK = 0xFE;
        public const int SCAN_RESEND = 0xFE;
        /// <summary>
        /// OR-ing this bit into a one-byte make code turns it into the break (release) code. For
        /// example, Escape 0x01 | 0x80 = 0x81.
        /// </summary>
        public const int SCAN_RELEASE_BIT = 0x80;
        /*
         * For testing CAD I need the G key too.
         */
        public const int SCAN_G = 0x22;
        /// <summary>
        /// KSCAN_ values are a separate code set from the SCAN_ ones. Here release is a separate
        /// 0xF0 byte sent before the code, instead of a bit OR-ed into it.
        /// </summary>
        public const int KSCAN_LCONTROL = 0x14;
        public const int KSCAN_NUMLOCK = 0x77;
        public const int KSCAN_PREFIX = 0xE0;
        public const int KSCAN_PREFIX1 = 0xE1;
        public const int KSCAN_RELEASE = 0xF0;

        /*
         * Modifiers.
         */
        public const int MKS_MOD_NONE = 0;
        /// <summary>
        /// Modifier flags are single bits so that they can be OR-ed together. For example, Ctrl+Alt
        /// = 2 | 1 = 3. A new flag must use the next free power of two, 16.
        /// </summary>
        public const int MKS_MOD_ALT = 1;
        public const int MKS_MOD_CONTROL = 2;
        public const int MKS_MOD_SHIFT = 4;
        public const int MKS_MOD_GUI = 8;

        /// <summary>
        /// Lookup from Avalonia physical key to the scan code sent to the guest. Two encodings sit
        /// side by side. Most entries are the plain one-byte code or a VSCAN_ constant. Extended
        /// keys are written with the 0xE0 prefix in the second byte: 0xE038 is prefix 0xE0 followed
        /// by code 0x38, so Right Alt shares 0x38 with Left Alt and differs only by the prefix. The
        /// VSCAN_ constants mark the same thing with VKSCAN_PREFIX_BIT instead (0x38 | 0x100 =
        /// 0x138), so a value from this table is not always equal to the matching VSCAN_ constant.
        /// Compare VSCAN_RALT (0x138) with the table's 0xE038. The capacity of 155 only pre-sizes
        /// the dictionary. Adding more entries still works; it just grows the storage. Each
        /// PhysicalKey may appear once, because a duplicate key in a collection initializer throws
        /// when the type is first used.
        /// </summary>
        private static readonly Dictionary<Avalonia.Input.PhysicalKey, int> physicalKeyScanCodeMapping = new(155)
        {
            {Avalonia.Input.PhysicalKey.Backquote, VSCAN_TILDE},
            {Avalonia.Input.PhysicalKey.Backslash, VSCAN_BACKSLASH},
            {Avalonia.Input.PhysicalKey.BracketLeft, VSCAN_LBRACKET},
            {Avalonia.Input.PhysicalKey.BracketRight, VSCAN_RBRACKET},
            {Avalonia.Input.PhysicalKey.Comma, VSCAN_COMMA},
            {Avalonia.Input.PhysicalKey.Digit0, VSCAN_0},
            {Avalonia.Input.PhysicalKey.Digit1, VSCAN_1},
            {Avalonia.Input.PhysicalKey.Digit2, VSCAN_2},
            {Avalonia.Input.PhysicalKey.Digit3, VSCAN_3},
            {Avalonia.Input.PhysicalKey.Digit4, VSCAN_4},
            {Avalonia.Input.PhysicalKey.Digit5, VSCAN_5},
            {Avalonia.Input.PhysicalKey.Digit6, VSCAN_6},
            {Avalonia.Input.PhysicalKey.Digit7, VSCAN_7},
            {Avalonia.Input.PhysicalKey.Digit8, VSCAN_8},
            {Avalonia.Input.PhysicalKey.Digit9, VSCAN_9},
            {Avalonia.Input.PhysicalKey.Equal, VSCAN_PLUS},
            {Avalonia.Input.PhysicalKey.IntlBackslash, VSCAN_EUROPE2},
            {Avalonia.Input.PhysicalKey.IntlRo, VSCAN_RO},
            {Avalonia.Input.PhysicalKey.IntlYen, VSCAN_YEN},
            {Avalonia.Input.PhysicalKey.A, VSCAN_A},
            {Avalonia.Input.PhysicalKey.B, VSCAN_B},
            {Avalonia.Input.PhysicalKey.C, VSCAN_C},
            {Avalonia.Input.PhysicalKey.D, VSCAN_D},
            {Avalonia.Input.PhysicalKey.E, VSCAN_E},
            {Avalonia.Input.PhysicalKey.F, VSCAN_F},
            {Avalonia.Input.PhysicalKey.G, VSCAN_G},
            {Avalonia.Input.PhysicalKey.H, VSCAN_H},
            {Avalonia.Input.PhysicalKey.I, VSCAN_I},
            {Avalonia.Input.PhysicalKey.J, VSCAN_J},
            {Avalonia.Input.PhysicalKey.K, VSCAN_K},
            {Avalonia.Input.PhysicalKey.L, VSCAN_L},
            {Avalonia.Input.PhysicalKey.M, VSCAN_M},
            {Avalonia.Input.PhysicalKey.N, VSCAN_N},
            {Avalonia.Input.PhysicalKey.O, VSCAN_O},
            {Avalonia.Input.PhysicalKey.P, VSCAN_P},
            {Avalonia.Input.PhysicalKey.Q, VSCAN_Q},
            {Avalonia.Input.PhysicalKey.R, VSCAN_R},
            {Avalonia.Input.PhysicalKey.S, VSCAN_S},
            {Avalonia.Input.PhysicalKey.T, VSCAN_T},
            {Avalonia.Input.PhysicalKey.U, VSCAN_U},
            {Avalonia.Input.PhysicalKey.V, VSCAN_V},
            {Avalonia.Input.PhysicalKey.W, VSCAN_W},
            {Avalonia.Input.PhysicalKey.X, VSCAN_X},
            {Avalonia.Input.PhysicalKey.Y, VSCAN_Y},
            {Avalonia.Input.PhysicalKey.Z, VSCAN_Z},
            {Avalonia.Input.PhysicalKey.Minus, VSCAN_MINUS},
            {Avalonia.Input.PhysicalKey.Period, VSCAN_PERIOD},
            {Avalonia.Input.PhysicalKey.Quote, VSCAN_QUOTE},
            {Avalonia.Input.PhysicalKey.Semicolon, VSCAN_COLON},
            {Avalonia.Input.PhysicalKey.Slash, VSCAN_FWDSLASH},
            {Avalonia.Input.PhysicalKey.AltLeft, VSCAN_LALT},
            {Avalonia.Input.PhysicalKey.AltRight, 0xE038},
            {Avalonia.Input.PhysicalKey.Backspace, VSCAN_BACKSPACE},
            {Avalonia.Input.PhysicalKey.CapsLock, VSCAN_CAPSLOCK},
            {Avalonia.Input.PhysicalKey.ContextMenu, 0xE05D},
            {Avalonia.Input.PhysicalKey.ControlLeft, VSCAN_LCONTROL},
            {Avalonia.Input.PhysicalKey.ControlRight, 0xE01D},
            {Avalonia.Input.PhysicalKey.Enter, VSCAN_ENTER},
            {Avalonia.Input.PhysicalKey.MetaLeft, 0xE05B},
            {Avalonia.Input.PhysicalKey.MetaRight, 0xE05C},
            {Avalonia.Input.PhysicalKey.ShiftLeft, VSCAN_LSHIFT},
            {Avalonia.Input.PhysicalKey.ShiftRight, VSCAN_RSHIFT},
            {Avalonia.Input.PhysicalKey.Space, VSCAN_SPACE},
            {Avalonia.Input.PhysicalKey.Tab, VSCAN_TAB},

            {Avalonia.Input.PhysicalKey.Convert, VSCAN_HENKAN},
            {Avalonia.Input.PhysicalKey.KanaMode, VSCAN_HIRAGANA},
            {Avalonia.Input.PhysicalKey.Lang1, VSCAN_HANGUL_EN},
            {Avalonia.Input.PhysicalKey.Lang2, VSCAN_HANJA_EN},
            {Avalonia.Input.PhysicalKey.Lang3, 0x78},
            {Avalonia.Input.PhysicalKey.Lang4, 0x77},
            {Avalonia.Input.PhysicalKey.NonConvert, VSCAN_MUHENKAN},

            {Avalonia.Input.PhysicalKey.Delete, 0xE053},
            {Avalonia.Input.PhysicalKey.End, 0xE04F},
            {Avalonia.Input.PhysicalKey.Help, 0xE03B},
            {Avalonia.Input.PhysicalKey.Home, 0xE047},
            {Avalonia.Input.PhysicalKey.Insert, 0xE052},
            {Avalonia.Input.PhysicalKey.PageDown, 0xE051},
            {Avalonia.Input.PhysicalKey.PageUp, 0xE049},
            {Avalonia.Input.PhysicalKey.ArrowDown, 0xE050},
            {Avalonia.Input.PhysicalKey.ArrowLeft, 0xE04B},
            {Avalonia.Input.PhysicalKey.ArrowRight, 0xE04D},
            {Avalonia.Input.PhysicalKey.ArrowUp, 0xE048},
            {Avalonia.Input.PhysicalKey.NumLock, 0xE045},
            {Avalonia.Input.PhysicalKey.NumPad0, VSCAN_NUMPAD_0},
            {Avalonia.Input.PhysicalKey.NumPad1, VSCAN_NUMPAD_1},
            {Avalonia.Input.PhysicalKey.NumPad2, VSCAN_NUMPAD_2},
            {Avalonia.Input.PhysicalKey.NumPad3, VSCAN_NUMPAD_3},
            {Avalonia.Input.PhysicalKey.NumPad4, VSCAN_NUMPAD_4},
            {Avalonia.Input.PhysicalKey.NumPad5, VSCAN_NUMPAD_5},
            {Avalonia.Input.PhysicalKey.NumPad6, VSCAN_NUMPAD_6},
            {Avalonia.Input.PhysicalKey.NumPad7, VSCAN_NUMPAD_7},
            {Avalonia.Input.PhysicalKey.NumPad8, VSCAN_NUMPAD_8},
            {Avalonia.Input.PhysicalKey.NumPad9, VSCAN_NUMPAD_9},
            {Avalonia.Input.PhysicalKey.NumPadAdd, VSCAN_NUMPAD_PLUS},
            {Avalonia.Input.PhysicalKey.NumPadComma, VSCAN_NUMPAD_COMMA},
            {Avalonia.Input.PhysicalKey.NumPadDecimal, VSCAN_NUMPAD_DOT},
            {Avalonia.Input.PhysicalKey.NumPadDivide, 0xE035},
            {Avalonia.Input.PhysicalKey.NumPadEnter, 0xE01C},
            {Avalonia.Input.PhysicalKey.NumPadEqual, VSCAN_NUMPAD_EQUALS},
            {Avalonia.Input.PhysicalKey.NumPadMultiply, VSCAN_NUMPAD_MULTIPLY}, /* * */
            {Avalonia.Input.PhysicalKey.NumPadSubtract, VSCAN_NUMPAD_MINUS},
            {Avalonia.Input.PhysicalKey.Escape, VSCAN_ESCAPE},
            {Avalonia.Input.PhysicalKey.F1, VSCAN_F1},
            {Avalonia.Input.PhysicalKey.F2, VSCAN_F2},
            {Avalonia.Input.PhysicalKey.F3, VSCAN_F3},
            {Avalonia.Input.PhysicalKey.F4, VSCAN_F4},
            {Avalonia.Input.PhysicalKey.F5, VSCAN_F5},
            {Avalonia.Input.PhysicalKey.F6, VSCAN_F6},
            {Avalonia.Input.PhysicalKey.F7, VSCAN_F7},
            {Avalonia.Input.PhysicalKey.F8, VSCAN_F8},
            {Avalonia.Input.PhysicalKey.F9, VSCAN_F9},
            {Avalonia.Input.PhysicalKey.F10, VSCAN_F10},
            {Avalonia.Input.PhysicalKey.F11, VSCAN_F11},
            {Avalonia.Input.PhysicalKey.F12, VSCAN_F12},
            {Avalonia.Input.PhysicalKey.F13, VSCAN_F13},
            {Avalonia.Input.PhysicalKey.F14, VSCAN_F14},
            {Avalonia.Input.PhysicalKey.F15, VSCAN_F15},
            {Avalonia.Input.PhysicalKey.F16, VSCAN_F16},
            {Avalonia.Input.PhysicalKey.F17, VSCAN_F17},
            {Avalonia.Input.PhysicalKey.F18, VSCAN_F18},
            {Avalonia.Input.PhysicalKey.F19, VSCAN_F19},
            {Avalonia.Input.PhysicalKey.F20, VSCAN_F20},
            {Avalonia.Input.PhysicalKey.F21, VSCAN_F21},
            {Avalonia.Input.PhysicalKey.F22, VSCAN_F22},
            {Avalonia.Input.PhysicalKey.F23, VSCAN_F23},
            {Avalonia.Input.PhysicalKey.F24, VSCAN_F24},
            {Avalonia.Input.PhysicalKey.PrintScreen, 0xE037},
            {Avalonia.Input.PhysicalKey.ScrollLock, VSCAN_SCROLL},
            {Avalonia.Input.PhysicalKey.Pause, 0x45},

            {Avalonia.Input.PhysicalKey.BrowserBack, 0xE06A},
            {Avalonia.Input.PhysicalKey.BrowserFavorites, 0xE066},
            {Avalonia.Input.PhysicalKey.BrowserForward, 0xE069},
            {Avalonia.Input.PhysicalKey.BrowserHome, 0xE032},
            {Avalonia.Input.PhysicalKey.BrowserRefresh, 0xE067},
            {Avalonia.Input.PhysicalKey.BrowserSearch, 0xE065},
            {Avalonia.Input.PhysicalKey.BrowserStop, 0xE068},
            {Avalonia.Input.PhysicalKey.Eject, 0xE02C},
            {Avalonia.Input.PhysicalKey.LaunchApp1, 0xE06B},
            {Avalonia.Input.PhysicalKey.LaunchApp2, 0xE021},
            {Avalonia.Input.PhysicalKey.LaunchMail, 0xE06C},
            {Avalonia.Input.PhysicalKey.MediaPlayPause, 0xE022},
            {Avalonia.Input.PhysicalKey.MediaSelect, 0xE06D},
            {Avalonia.Input.PhysicalKey.MediaStop, 0xE024},
            {Avalonia.Input.PhysicalKey.MediaTrackNext, 0xE019},
            {Avalonia.Input.PhysicalKey.MediaTrackPrevious, 0xE010},
            {Avalonia.Input.PhysicalKey.Power, 0xE05E},
            {Avalonia.Input.PhysicalKey.Sleep, 0xE05F},
            {Avalonia.Input.PhysicalKey.AudioVolumeDown, 0xE02E},
            {Avalonia.Input.PhysicalKey.AudioVolumeMute, 0xE020},
            {Avalonia.Input.PhysicalKey.AudioVolumeUp, 0xE030},
            {Avalonia.Input.PhysicalKey.WakeUp, 0xE063},

            {Avalonia.Input.PhysicalKey.Copy, 0xE018},
            {Avalonia.Input.PhysicalKey.Cut, 0xE017},
            {Avalonia.Input.PhysicalKey.Paste, 0xE00A},
            {Avalonia.Input.PhysicalKey.Undo, 0xE008},
        };

        /// <summary>
        /// Returns the scan code for one physical key, in whichever of the two encodings its table
        /// entry uses. Callers that send the code must handle both forms: a value of 0xE000 or more
        /// carries its 0xE0 prefix in the second byte, and a smaller value is a bare one-byte code.
        /// </summary>
        public static int GetScancode(Avalonia.Input.PhysicalKey physicalKeyCode)
        {
            // A key with no entry gives 0, the same value as VSCAN_NONE, and never VSCAN_INVALID.
            // Callers should treat 0 as "nothing to send" rather than as a real key.
            return physicalKeyScanCodeMapping.TryGetValue(physicalKeyCode, out var scancode) ? scancode : 0;
        }
    }
}
