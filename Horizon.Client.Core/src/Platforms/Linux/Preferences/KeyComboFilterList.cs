/*
 * Reads a preference file of key combos into HotKey entries, each pairing a scan code with a
 * modifier mask. Load runs once per instance and hands the lines from the base class to
 * ParseLines. ParseLines takes each line's scan code from the text after the last '>', either as a
 * number or, failing that, through an accelerator parse. It gathers modifiers from that parse and
 * from <name> prefixes, and expands <any> into every modifier subset. It then removes duplicates
 * and converts the GDK modifier bits to the MKS layout. When sending Ctrl+Alt+Del to the VM is
 * disabled, two Ctrl+Alt entries are added first.
 */
using System.Globalization;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Linux.Interop;
using Horizon.Client.Preferences;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Platforms.Linux.Preferences;

/// <summary>
/// Manage a list of key combos to filter by main window
/// </summary>
public class KeyComboFilterList : PreferenceListFile
{
    /// <summary>
    /// Enumeration that represents key modifiers
    /// </summary>
    public enum Modifier : uint
    {
        None    = 0,          // GDK_NO_MODS
        Shift   = 1 << 0,     // GDK_SHIFT_MASK (GdkModifierType)
        Control = 1 << 2,     // GDK_CONTROL_MASK (GdkModifierType)
        Alt     = 1 << 3,     // GDK_ALT_MASK (GdkModifierType)
        Super   = 1 << 26,    // GDK_SUPER_MASK (1 << 26)
    }

    /// <summary>
    /// Key combo list read from the preference file
    /// </summary>
    public List<HotKey> KeyComboFilters
    {
        // Every read calls Load, which returns at once after the first load, so the list is filled
        // on first access.
        get
        {
            Load();
            return keyComboList;
        }
    }

    /// <summary>
    /// Whether the file has been loaded or not
    /// </summary>
    public bool Loaded
    {
        get
        {
            return loaded;
        }
    }

    private const string ANY_MOD_NAME = "<any>";
    private const string CTRL_MOD_NAME = "<ctrl>";
    private const string CONTROL_MOD_NAME = "<control>";
    private const string ALT_MOD_NAME = "<alt>";
    private const string SHIFT_MOD_NAME = "<shift>";
    private const string SUPER_MOD_NAME = "<super>";
    /// <summary>
    /// Number of modifiers the &lt;any&gt; expansion combines; 1 &lt;&lt; 4 gives its 16 subsets.
    /// </summary>
    private const int ALL_MOD_NUM = 4;

    private readonly ILogger logger;
    private readonly IPreference preference;
    private bool loaded;
    private List<HotKey> keyComboList = [];

    public KeyComboFilterList(string filePath, ILoggerFactory loggerFactory, IPreference preference) : base(filePath, loggerFactory)
    {
        // The hash code in the category name tells log entries from separate instances apart.
        logger = loggerFactory.CreateLogger($"{nameof(KeyComboFilterList)}:{GetHashCode()}");
        this.preference = preference;
        loaded = false;
    }

    /// <summary>
    /// Load from preference file
    /// </summary>
    public override void Load()
    {
        if (loaded)
        {
            return;
        }

        // The flag is set before loading, so the list is built at most once per instance.
        loaded = true;
        base.Load();
        keyComboList = ParseLines(Preferences);
    }

    /// <summary>
    /// Parse an accelerator string.
    /// The accelerator has the scan code and modifier at the top of the line.
    /// </summary>
    /// <param name="line">Accelerator string.  Modifier must be <code><modifier-name></code> format.</param>
    /// <param name="key">GDK key is set.</param>
    /// <param name="modifier">Modifiers are set.</param>
    /// <returns>If successful, returns true.</returns>
    public bool TryParseAccelerator(string line, out uint key, out Modifier modifier)
    {
        key = 0;
        modifier = Modifier.None;

        if (string.IsNullOrWhiteSpace(line))
        {
            logger.For(nameof(TryParseAccelerator)).Debug("Ignore empty line.");
            return false;
        }

        try
        {
            using HorizonNativeString accelText = new(line);

            Gtk.GtkAcceleratorParse(accelText, out var parsedKey, out var parsedModifier);

            key = parsedKey;
            modifier = (Modifier)parsedModifier;

            // Success means a nonzero key or at least one modifier bit; the mask is cast
            // unchanged, so bits outside the named Modifier values are kept.
            return key != 0 || parsedModifier != 0;
        }
        catch (DllNotFoundException)
        {
            logger.For(nameof(TryParseAccelerator)).Error("Missing the library.");
            return false;
        }
        catch (EntryPointNotFoundException)
        {
            logger.For(nameof(TryParseAccelerator)).Error("Missing the symbol.");
            return false;
        }
    }

    /// <summary>
    /// Parse key combo list with multiple lines.
    /// </summary>
    /// <param name="lines">Key combo format lines</param>
    /// <returns>Key combos</returns>
    public List<HotKey> ParseLines(IEnumerable<string> lines)
    {
        List<HotKey> keyCombos = [];

        // These entries go in before the null check, so they are returned even when lines is null.
        if (preference.SendCADToVMEnabled == false)
        {
            // Ctrl+Alt+Del
            keyCombos.Add(new HotKey(0x153, (uint)(Modifier.Control| Modifier.Alt))); // Del
            keyCombos.Add(new HotKey(0x53, (uint)(Modifier.Control| Modifier.Alt))); // Num .
        }

        if (lines is null)
        {
            logger.For(nameof(ParseLines)).Debug("Ignore null lines.");
            return keyCombos;
        }

        foreach (string line in lines)
        {
            if (line is null)
            {
                logger.For(nameof(ParseLines)).Debug("Ignore null line.");
                continue;
            }

            // Modifier names match in any case, since the prefix search ignores case; key names
            // keep their case.
            string trimmedLine = line.TrimStart();

            if (trimmedLine.Length == 0)
            {
                logger.For(nameof(ParseLines)).Debug("Ignore zero length line.");
                continue;
            }

            // Whole-line comments are dropped, and a later '#' cuts off the rest of the line just
            // below.
            if (trimmedLine[0] == '#')
            {
                continue;
            }

            int commentIndex = trimmedLine.IndexOf('#');
            if (commentIndex >= 0)
            {
                trimmedLine = trimmedLine[..commentIndex];
            }

            // The key part is whatever follows the last '>'; for example "<ctrl><alt>0x153" gives
            // "0x153". With no '>', the whole line is the key part and scanCodeIndex is -1.
            int scanCodeIndex = trimmedLine.LastIndexOf('>');
            string scanCodeText = scanCodeIndex < 0 ? trimmedLine : trimmedLine[(scanCodeIndex + 1)..];

            // A numeric scan code short-circuits this check, so the accelerator is tried only as a
            // fallback; the line passes if either parse succeeds.
            if (TryParseScanCode(scanCodeText, out var scanCode) == false && TryParseAccelerator(trimmedLine, out _, out _) == false)
            {
                logger.For(nameof(ParseLines)).Info("Ignore line that has incorrect format \"{line}\"", line);
                continue;
            }

            // Runs again to get key and modifier even when the scan code parsed, so that this
            // modifier is combined with the prefix scan below.
            TryParseAccelerator(trimmedLine, out var key, out var modifier);

            // A zero scan code means the key part was not a number, or was "0". The accelerator
            // key value is then used as the scan code, and only its modifiers apply.
            if (scanCode == 0)
            {
                scanCode = key;
            }
            else
            {
                // Prefix names before the key part are ORed in; "<ctrl><alt>0x153" adds
                // Control|Alt, GDK mask 4|8 = 12.
                modifier |= ParseModifierFromPrefixes(trimmedLine, scanCodeIndex + 1);
            }

            // The accepted range is 1 through 0x1FE; accelerator key values at or above 0x1FF are
            // rejected here.
            if (scanCode <= 0 || scanCode >= 0x1FF)
            {
                logger.For(nameof(ParseLines)).Info("Key combo line has incorrect format \"{line}\"", line);
                continue;
            }

            // <any> is found anywhere in the line and in any case, not only among the prefixes.
            if (trimmedLine.Contains(ANY_MOD_NAME, StringComparison.OrdinalIgnoreCase))
            {
                // Counts from 16 down to 1. Because 16 has none of the low four bits set, it
                // yields the parsed modifier alone. The other passes add every nonempty
                // combination of Shift, Control, Alt and Super; for example, anyIndex 5 (0101)
                // adds Shift|Alt.
                for (int anyIndex = 1 << ALL_MOD_NUM; anyIndex > 0; anyIndex--)
                {
                    var anyModifier = modifier;
                    if ((anyIndex & 0x1) != 0)
                    {
                        anyModifier |= Modifier.Shift;
                    }
                    if ((anyIndex & 0x2) != 0)
                    {
                        anyModifier |= Modifier.Control;
                    }
                    if ((anyIndex & 0x4) != 0)
                    {
                        anyModifier |= Modifier.Alt;
                    }
                    if ((anyIndex & 0x8) != 0)
                    {
                        anyModifier |= Modifier.Super;
                    }

                    keyCombos.Add(new HotKey(scanCode, (uint)anyModifier));
                }

                continue;
            }

            keyCombos.Add(new HotKey(scanCode, (uint)modifier));
        }

        // Distinct runs before translation, so <any> expansions that repeat a modifier already
        // parsed from the line produce equal entries that collapse here.
        var distinctedKeyCombos = keyCombos.Distinct().ToList();
        for (int index = 0; index < distinctedKeyCombos.Count; index++)
        {
            HotKey comb = distinctedKeyCombos[index];
            // Each mask is converted from GDK to MKS bits, for example Control|Alt 12 becomes 2|1
            // = 3. The copy is written back through the indexer.
            comb.Modifier = TranslateGdkModifierToMks(comb.Modifier);
            distinctedKeyCombos[index] = comb;
        }

        return distinctedKeyCombos;
    }

    /// <summary>
    /// Parse a scan code
    /// </summary>
    /// <param name="text">Text to parse</param>
    /// <param name="scanCode">Scan code that is parsed</param>
    /// <returns>Returns true if successful, otherwise returns false.</returns>
    public bool TryParseScanCode(string text, out uint scanCode)
    {
        scanCode = 0;

        if (text is null)
        {
            logger.For(nameof(TryParseScanCode)).Debug("Ignore null.");
            return false;
        }

        // After trimming, a "0x" prefix selects hex and anything else parses as decimal; "0x1D"
        // and "29" both give 29. A bare "0x" leaves an empty string and fails.
        text = text.Trim();

        if (text.Length == 0)
        {
            logger.For(nameof(TryParseScanCode)).Debug("Ignore empty text.");
            return false;
        }

        if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
        {
            string hexText = text;

            return uint.TryParse(hexText[2..], NumberStyles.HexNumber | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out scanCode);
        }

        return uint.TryParse(text, NumberStyles.Integer | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out scanCode);
    }

    private Modifier ParseModifierFromPrefixes(string line, int scanCodeIndex)
    {
        Modifier modifier = Modifier.None;
        // ParseLines passes scanCodeIndex + 1, which is never negative, so a line with no '>' gets
        // limit 0 and yields no modifiers.
        int limit = scanCodeIndex >= 0 ? scanCodeIndex : line.Length;

        for (int index = 0; index < limit;)
        {
            // Names match case-insensitively and must fit wholly before limit; any other
            // character, such as a letter of an unknown <name>, advances one position.
            if (StartsWithAt(line, CONTROL_MOD_NAME, index, limit))
            {
                modifier |= Modifier.Control;
                index += CONTROL_MOD_NAME.Length;
            }
            else if (StartsWithAt(line, CTRL_MOD_NAME, index, limit))
            {
                modifier |= Modifier.Control;
                index += CTRL_MOD_NAME.Length;
            }
            else if (StartsWithAt(line, ALT_MOD_NAME, index, limit))
            {
                modifier |= Modifier.Alt;
                index += ALT_MOD_NAME.Length;
            }
            else if (StartsWithAt(line, SHIFT_MOD_NAME, index, limit))
            {
                modifier |= Modifier.Shift;
                index += SHIFT_MOD_NAME.Length;
            }
            else if (StartsWithAt(line, SUPER_MOD_NAME, index, limit))
            {
                modifier |= Modifier.Super;
                index += SUPER_MOD_NAME.Length;
            }
            else
            {
                index++;
            }
        }

        return modifier;
    }

    private bool StartsWithAt
        (string text, string value, int index, int limit)
    {
        // The length check keeps the comparison from reaching into the key part or past limit.
        return index + value.Length <= limit
            && string.Compare(text, index, value, 0, value.Length, StringComparison.OrdinalIgnoreCase) == 0;
    }

    /// <summary>
    /// Translate GDK modifier mask to MKS modifier mask
    /// </summary>
    /// <param name="modifier">GDK modifier mask</param>
    /// <returns>MKS modifier mask</returns>
    public uint TranslateGdkModifierToMks(uint modifier)
    {
        // Only these four GDK bits carry over, and any other input bit is dropped; for example GDK
        // Control|Shift (5) becomes MKS 2|4 = 6.
        ModMask[] masks =
        {
            // MKS  // GDK
            new (2, 1 << 2), // Ctrl (0x0004) => (0x0002)
            new (1, 1 << 3), // Alt (0x0008) => (0x0001)
            new (4, 1 << 0), // Shift (0x0001) => (0x0004)
            new (8, 1 << 26), // Meta (0x04000000) => (0x0008)
        };

        uint translatedModifier = 0;

        foreach (ModMask mask in masks)
        {
            if ((modifier & mask.GdkMask) != 0)
            {
                translatedModifier |= mask.MksMask;
            }
        }

        return translatedModifier;
    }

    private struct ModMask
    {
        public uint MksMask;
        public uint GdkMask;

        public ModMask(uint mksMask, uint gdkMask)
        {
            MksMask = mksMask;
            GdkMask = gdkMask;
        }
    }
}
