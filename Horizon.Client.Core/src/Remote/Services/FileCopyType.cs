namespace Horizon.Client.Remote.Services;

/// <summary>
/// How files are being copied: picked as files, or dragged and dropped.
/// </summary>
public enum FileCopyType
{
    File,
    DragAndDrop
}
