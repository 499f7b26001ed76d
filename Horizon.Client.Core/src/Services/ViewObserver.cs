/*
 * View observer whose OnViewChanged receives a region name and a target and does nothing.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Services;

public class ViewObserver : IViewObserver
{
    public void OnViewChanged(string regionName, string target)
    {
    }
}
