namespace Horizon.Client.Platforms.Windows.Services.Jumplist;

/// <summary>
/// A jump-list entry that starts this application with the given arguments.
/// </summary>
public class JumpTask : JumpItem
{
    public string? Title { get; set; }

    public string? Arguments { get; set; }

    public string? Description { get; set; }

    public string? IconResourcePath { get; set; }
}
