/*
 * Prism event whose payload is a Prism NavigationParameters collection handed to subscribers.
 */
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.Events;

public class ClientSettingsNavigationEvent : PubSubEvent<NavigationParameters> { }
