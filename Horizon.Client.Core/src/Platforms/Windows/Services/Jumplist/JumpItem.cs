namespace Horizon.Client.Platforms.Windows.Services.Jumplist;

/**
 * Base class for a jump list item.
 */
public abstract class JumpItem
{
    /// <summary>
    /// Internal constructor, so only this assembly can derive item types.
    /// </summary>
    internal JumpItem()
    {
    }

    /**
     * Sets or gets the custom category which contains this item.
     */
    public string? CustomCategory { get; set; } = null;
}
