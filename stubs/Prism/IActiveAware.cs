// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
namespace Prism;

/// <summary>
/// Regions set IsActive on a view and on its DataContext as the view is activated and deactivated.
/// </summary>
public interface IActiveAware
{
    bool IsActive { get; set; }

    event EventHandler IsActiveChanged;
}
