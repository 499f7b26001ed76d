/*
 * Keyboard mapping operations. Mapping tables and counts are passed as raw pointers, and scancodes
 * are converted to display strings or 16-bit character values.
 */
using System;

namespace Horizon.Client.SDK;

public interface IHorizonKeyMapping
{
    IntPtr Validate(IntPtr mapping);

    int GetDefault(IntPtr mapping, IntPtr count);

    string ScancodeToString(int scancode, int isHost);

    ushort ScancodeToCharacter(int scancode);

    bool IsValidObjcMethodName(string selector);

    string GetCurrentKeyboardDisplayName();

    string GetCurrentLanguageKeyboardId();

    int GetLanguageSpecificKeyMappings(IntPtr mapping, IntPtr count);

    void EnsureProfileExists();
}
