namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// The colour of an entitlement folder as the server stores it. The values index the colour
    /// lists, which are filled in this order.
    /// </summary>
    public enum FolderColorType
    {
        LightGreen = 0,
        Purple = 1,
        DarkPurple = 2,
        Orange = 3,
        Gray = 4,
        Green = 5,
        Blue = 6
    }
}
