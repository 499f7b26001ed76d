/*
 * Four app multi-session modes, numbered 0 to 3 from Disabled to EnabledEnforced.
 */
namespace Horizon.Client.SDK
{
    public enum HorizonAppMultiSessionMode
    {
        Disabled,
        DefaultOff,
        DefaultOn,
        EnabledEnforced,
    }
}
