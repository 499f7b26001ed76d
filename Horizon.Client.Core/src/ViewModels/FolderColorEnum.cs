namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// The packed ARGB value drawn for each folder colour.
    /// </summary>
    public enum FolderColorEnum : uint
    {
        LightGreen = 0xFF7CC576,
        Purple = 0xFF9C6ADE,
        DarkPurple = 0xFF5E35B1,
        Orange = 0xFFF5A623,
        Gray = 0xFF8A959E,
        Green = 0xFF2E9E5B,
        Blue = 0xFF1F7BD8
    }
}
