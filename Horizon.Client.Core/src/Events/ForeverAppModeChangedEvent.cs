/*
 * Prism event whose payload is a single boolean value delivered to subscribers.
 */
using Prism.Events;

namespace Horizon.Client.Events;

public class ForeverAppModeChangedEvent : PubSubEvent<bool> { }
