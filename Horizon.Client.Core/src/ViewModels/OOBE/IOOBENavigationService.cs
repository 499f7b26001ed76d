namespace Horizon.Client.ViewModels.OOBE;

/// <summary>
/// The first-run wizard as its pages see it.
/// </summary>
public interface IOOBENavigationService
{
    void SetPageImage(string image);

    void SetEULAAccepted(bool isAccepted);
}
