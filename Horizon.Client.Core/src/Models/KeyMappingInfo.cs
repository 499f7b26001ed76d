/*
 * Models one key mapping: an optional application command, a mouse button, a modifier mask,
 * scancodes and one letter character. It converts this to and from a space-separated mapping
 * string and builds a separated display string. MappingString writes the tokens that the string
 * constructor reads back, with modifier names and masks taken from KeyMappingDefs. Turning
 * scancodes into names or characters is left to an IHorizonKeyMapping: a static override when one
 * is set, or else a new HorizonKeyMapping. Equality and hashing compare every field, with
 * scancodes compared in order.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Horizon.Client.SDK;
using Avalonia.Input;


namespace Horizon.Client.Models
{
    /// <summary>
    /// A value of 0 in MouseButton, ModifierMask or Character, or a null ApplicationCommandId,
    /// means that part is absent.
    /// </summary>
    public class KeyMappingInfo
    {
        /// <summary>
        /// Order matters: Equals compares the list element by element, and MappingString writes the
        /// items in list order.
        /// </summary>
        public List<int> Scancodes { get; set; } = new List<int>();
        public int MouseButton { get; set; }
        public int ModifierMask { get; set; }
        /// <summary>
        /// Holds a UTF-16 code unit; the code casts it to char when building strings and stores
        /// only letters in it.
        /// </summary>
        public ushort Character { get; set; }
        public string ApplicationCommandId { get; set; }

        /// <summary>
        /// Static and so shared by every instance; when set, it replaces the default mapper for all
        /// of them.
        /// </summary>
        internal static IHorizonKeyMapping KeyMappingOverride { get; set; }

        /// <summary>
        /// Each read without an override creates a new HorizonKeyMapping, so no mapper state is
        /// kept between calls.
        /// </summary>
        private IHorizonKeyMapping horizonKeyMapping => KeyMappingOverride ?? new HorizonKeyMapping();

        /// <summary>
        /// Writes tokens in the order command, "Mouse&lt;n&gt;", modifier names in ModifierKeys
        /// order, lowercase hex scancodes, character. ModifierMask 6 with scancode 30 gives
        /// "CONTROL SHIFT 0x1e". The string constructor reads this form back.
        /// </summary>
        public string MappingString
        {
            get
            {
                var mappingStrings = new List<string>();

                // Add Application command if available
                if (ApplicationCommandId != null)
                {
                    mappingStrings.Add(ApplicationCommandId);
                }

                // Add mouse button if set
                if (MouseButton != 0)
                {
                    mappingStrings.Add($"Mouse{MouseButton}");
                }

                // Add modifier keys
                foreach (var modifierKey in KeyMappingDefs.ModifierKeys)
                {
                    if ((ModifierMask & modifierKey.Mask) != 0)
                    {
                        mappingStrings.Add(modifierKey.Name);
                    }
                }

                // Add scancodes
                foreach (var scancode in Scancodes)
                {
                    // Lowercase hex with a "0x" prefix; the parser reads it as hex, so 30 becomes
                    // "0x1e" and then 30 again.
                    mappingStrings.Add($"0x{scancode:x}");
                }

                // Add character if valid
                if (Character != 0)
                {
                    mappingStrings.Add(((char)Character).ToString());
                }

                // Join the string components using " " as the separator
                return string.Join(" ", mappingStrings);
            }
        }

        /// <summary>
        /// Builds the parts shown to the user in this order: command label, modifier names (GUI,
        /// Shift, Control, Alt), mouse-button label, scancode names, character. isHost picks the
        /// host or guest modifier names and is passed to the scancode mapper as 1 or 0.
        /// </summary>
        private List<string> DisplayStringList(bool isHost)
        {
            var stringList = new List<string>();

            // Add Application command
            if (ApplicationCommandId != null)
            {
                stringList.Add(KeyMappingDefs.DisplayStringForCommandId(ApplicationCommandId));
            }

            // Add modifier keys
            if (ModifierMask != 0)
            {
                for (int i = 0; i < KeyMappingDefs.ModifierList.Count; i++)
                {
                    if ((ModifierMask & KeyMappingDefs.ModifierList[i]) != 0)
                    {
                        // Each set bit adds its own name, so mask 6 adds "Shift" and then
                        // "Control".
                        stringList.Add(KeyMappingDefs.DisplayStringForModifier(KeyMappingDefs.ModifierList[i], isHost));
                    }
                }
            }

            // Add mouse button
            if (MouseButton != 0)
            {
                stringList.Add(KeyMappingDefs.DisplayStringForMouseButton(MouseButton));
            }

            // Add scancodes
            if (Scancodes.Count > 0)
            {
                stringList.AddRange(Scancodes.Select(scancode => horizonKeyMapping.ScancodeToString(scancode, isHost ? 1 : 0)));
            }

            // Add character
            if (Character != 0)
            {
                string characterString = ((char)Character).ToString();
                stringList.Add(characterString);
            }

            return stringList;
        }

        /// <summary>
        /// Replaces the key part of the mapping with one key, leaving mouse, modifiers and command
        /// as they are.
        /// </summary>
        public void ApplyScancode(int scancode)
        {
            // Both are cleared first, so after the call exactly one of Character or Scancodes
            // holds the new key.
            Character = 0;
            Scancodes.Clear();
            var character = horizonKeyMapping.ScancodeToCharacter(scancode);
            // Keys that produce a letter are stored as the character and all others as the
            // scancode.
            if (char.IsLetter((char)character))
            {
                Character = character;
            }
            else
            {
                Scancodes.Add(scancode);
            }
        }

        /// <summary>
        /// Joins the display parts with " - "; ModifierMask 6 on the host gives "Shift - Control"
        /// followed by " - " and any key name.
        /// </summary>
        public string LocalizedStringWithModifiers(bool isHost)
        {
            return string.Join(KeyMappingDefs.KeySeparator, DisplayStringList(isHost));
        }

        // Constructor
        public KeyMappingInfo()
        {
            // Starts with every part absent.
            Scancodes = new List<int>();
            MouseButton = 0;
            ModifierMask = 0;
            Character = 0;
            ApplicationCommandId = null;
        }

        public KeyMappingInfo(KeyMappingInfo other)
        {
            // A new list, so changes to one object's scancodes do not reach the other.
            Scancodes = new List<int>(other.Scancodes); // Deep copy list
            MouseButton = other.MouseButton;
            ModifierMask = other.ModifierMask;
            Character = other.Character;
            ApplicationCommandId = other.ApplicationCommandId;
        }

        /// <summary>
        /// Reads tokens separated by single spaces, each checked in turn: a MOUSE token, a modifier
        /// name, a hex scancode, a single letter, then a command name. An empty string gives an
        /// empty mapping. A token that matches none of these throws ArgumentException.
        /// </summary>
        public KeyMappingInfo(string mappingString)
        {
            foreach (var keyMapping in (mappingString.Length == 0 ? Array.Empty<string>() : mappingString.Split(" ", StringSplitOptions.None)))
            {
                // Check for MOUSE keyword
                if (keyMapping.IndexOf("MOUSE", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // Takes the text after the first five characters as the button number, so
                    // "Mouse3" sets 3.
                    if (int.TryParse(keyMapping.Substring(5), out int parsedKeymapping))
                    {
                        MouseButton = parsedKeymapping;
                    }
                    // A MOUSE token whose number doesn't parse is skipped without error.
                    continue;
                }

                // Check for modifier keys
                bool matchedModifierKey = false;
                // The match ignores case, and several modifier tokens add their bits into one
                // mask.
                foreach (var modifierKey in KeyMappingDefs.ModifierKeys)
                {
                    if (string.Equals(keyMapping, modifierKey.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        ModifierMask |= modifierKey.Mask;
                        matchedModifierKey = true;
                        break;
                    }
                }
                if (matchedModifierKey) continue;

                // Skips the first two characters and parses the rest as invariant hex, so "0x1e"
                // adds 30.
                if (keyMapping.IndexOf("0x", StringComparison.OrdinalIgnoreCase) >= 0 && int.TryParse(keyMapping.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out int scancode))
                {
                    Scancodes.Add(scancode);
                }
                else if (keyMapping.Length == 1 && char.IsLetter(keyMapping[0]))
                {
                    // A later letter token replaces an earlier one, since only one character is
                    // kept.
                    Character = keyMapping[0];
                }
                else if (horizonKeyMapping.IsValidObjcMethodName(keyMapping))
                {
                    // The mapper decides which tokens count as command names.
                    ApplicationCommandId = keyMapping;
                }
                else
                {
                    throw new ArgumentException($"Unrecognized {keyMapping} in {mappingString}!");
                }
            }
        }

        // Copies the data from the current instance to another instance
        public void CopyTo(KeyMappingInfo target)
        {
            // The target gets its own copy of the list and is not given this object's list.
            target.Scancodes = new List<int>(Scancodes); // Copy the list
            target.MouseButton = MouseButton;
            target.ModifierMask = ModifierMask;
            target.Character = Character;
            target.ApplicationCommandId = ApplicationCommandId;
        }

        // Overrides Equals to check for equality between two KeyMappingInfo objects
        public override bool Equals(object obj)
        {
            if (obj is KeyMappingInfo other)
            {
                // Scancode order counts, so [1,2] and [2,1] are not equal. The command identifier
                // is compared by string value.
                return Scancodes.SequenceEqual(other.Scancodes) &&
                       MouseButton == other.MouseButton &&
                       ModifierMask == other.ModifierMask &&
                       Character == other.Character &&
                       ApplicationCommandId == other.ApplicationCommandId;
            }
            return false;
        }

        // Overrides GetHashCode to ensure consistency with Equals
        public override int GetHashCode()
        {
            // Hashes scancodes in order, to match the ordered comparison in Equals.
            var scancodeHash = new HashCode();
            if (Scancodes != null)
            {
                foreach (var scancode in Scancodes)
                {
                    scancodeHash.Add(scancode);
                }
            }
            // Uses every field that Equals compares, so equal objects hash alike; changing any
            // field changes the hash.
            return HashCode.Combine(scancodeHash.ToHashCode(), MouseButton, ModifierMask, Character, ApplicationCommandId);
        }

        // Returns a description of the current object's state
        public string Description()
        {
            Func<bool, string> localizedStringWithModifiers = LocalizedStringWithModifiers;

            string description = $"####ModifierMask: {ModifierMask}, ";
            description += $"MouseButton: {MouseButton}, ";
            description += $"Character: {Character}, ";
            description += $"ApplicationCommandId: {ApplicationCommandId}, ";

            description += $"Scancodes: ";
            foreach (var scancode in Scancodes)
            {
                // Lists only positive scancodes.
                if (scancode > 0)
                {
                    description += $"{scancode} ";
                }
            }

            description += $"MappingString: {MappingString}, ";
            description += $"DisplayString: {localizedStringWithModifiers}";
            description += "####";

            return description;
        }
    }
}
