/*
 * Prism event whose payload is a Prism NavigationParameters set for server settings navigation.
 */
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.Events;

public class ServerSettingsNavigationEvent : PubSubEvent<NavigationParameters>;
