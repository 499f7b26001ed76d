/*
 * Implements the About view contract with the Prism event aggregator supplied to the constructor,
 * turning a navigation request into a published event.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Prism.Events;

namespace Horizon.Client.Services;

public class AboutViewService : IAboutViewService
{

    private readonly IEventAggregator eventAggregator;

    public IDialog ShowDialog()
    {
        return null;
    }

    public void NavigateToPage()
    {
        // The event carries no payload; its subscribers carry out the navigation.
        eventAggregator.GetEvent<AboutViewNavigationEvent>().Publish();
    }

    public AboutViewService(IEventAggregator aggregator)
    {
        eventAggregator = aggregator;
    }

}
