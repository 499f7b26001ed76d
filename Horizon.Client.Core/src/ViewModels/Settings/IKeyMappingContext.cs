/*
 * Contract for adding a host-to-guest keyboard key mapping, or for replacing one found by its
 * original host and guest strings.
 */
namespace Horizon.Client.ViewModels.Settings;

public interface IKeyMappingContext {
    void AddKeyboardKeyMapping(string hostDisplayString, string guestDisplayString);
    void UpdateKeyboardKeyMapping(string originalHostDisplayString, string originalGuestDisplayString,
                                  string newHostDisplayString, string newGuestDisplayString);
}
