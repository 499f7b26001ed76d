using System;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Defines flag to signify state of key mapping operation.
    /// </summary>
    public enum HorizonKeyMappingError
    {
        ///<summary> success.</summary>
        Success = 0,
        ///<summary> invalid input, original and mapped characters.</summary>
        InvalidParameter,
        ///<summary> some mappings succeeded and some failed.</summary>
        PartialSuccess,
        ///<summary>set of indicated key combinations are too big to be converted.</summary>
        BufferOverflow,

        /// <summary>Internal conversion error.</summary>
        Internal = 1001,
        /// <summary>The mapping is empty.</summary>
        EmptyMapping,
        /// <summary>The host and guest member of the mapping shares the same key.</summary>
        DuplicatedMembers,
        /// <summary>The host includes appcommand which is not accepted</summary>
        AppCommandInHost,
        /// <summary>Multiple appcommands are not accepted</summary>
        MultiAppCommands,
        /// <summary>Multiple mouse buttons are not accepted</summary>
        MultiMouseButtons,
        /// <summary>Multiple key characters are not accepted</summary>
        MultiCharacters,
        /// <summary>String is not supported for mapping</summary>
        UnsupportedString,
        /// <summary>Key combinations are not supported</summary>
        InvalidCombos,
        /// <summary>The mapping we specified is duplicated with a preceding mapping</summary>
        DuplicatedHostGuestMapping,
        /// <summary>Host modifier only mapping not allows combination with other key in that combination</summary>
        HostModOnlyMultiKeys,
        /// <summary>Guest modifier only not allow to map to host if host is not a modifier only</summary>
        GuestModOnlyHostNotModOnly,
        /// <summary>Guest AltGr only not allowed to map to host if host is not a single key</summary>
        GuestAltGrHostNotSingleKey,
        /// <summary>Guest app command not allowed to map to host if host is not a modifier</summary>
        GuestAppCommandHostNotMod,
    }
}
