/*
 * Exposes key-mapping operations through the IHorizonKeyMapping interface. Each method passes its
 * arguments unchanged to the same-named static method on NativeApi.HzKeyMapping and returns that
 * result, adding no checks, conversion or state of its own.
 */
using Horizon.Client.SDK.Extensions;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK
{
public class HorizonKeyMapping: IHorizonKeyMapping {

/// <summary>
/// The mapping and count arguments are raw native-sized values, and nothing here verifies them
/// before they are handed on.
/// </summary>
public nint Validate(nint mapping) {
  return(NativeApi.HzKeyMapping.Validate(mapping));
}

public int GetDefault(nint mapping, nint count) {
  return(NativeApi.HzKeyMapping.GetDefault(mapping, count));
}

public string ScancodeToString(int scancode, int isHost) {
  return(NativeApi.HzKeyMapping.ScancodeToString(scancode, isHost));
}

public ushort ScancodeToCharacter(int scancode) {
  return(NativeApi.HzKeyMapping.ScancodeToCharacter(scancode));
}

public bool IsValidObjcMethodName(string selector) {
  return(NativeApi.HzKeyMapping.IsValidObjcMethodName(selector));
}

public string GetCurrentKeyboardDisplayName() {
  return(NativeApi.HzKeyMapping.GetCurrentKeyboardDisplayName());
}

public string GetCurrentLanguageKeyboardId() {
  return(NativeApi.HzKeyMapping.GetCurrentLanguageKeyboardId());
}

public int GetLanguageSpecificKeyMappings(nint mapping, nint count) {
  return(NativeApi.HzKeyMapping.GetLanguageSpecificKeyMappings(mapping, count));
}

public void EnsureProfileExists() {
  NativeApi.HzKeyMapping.EnsureProfileExists();
}
}
}
