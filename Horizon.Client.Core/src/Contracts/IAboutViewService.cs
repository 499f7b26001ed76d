/*
 * Contract for showing the About view, either as a dialog or by page navigation.
 */
using Horizon.Client.UI;

namespace Horizon.Client.Contracts;

public interface IAboutViewService
{
    IDialog ShowDialog();
    void NavigateToPage();
}
