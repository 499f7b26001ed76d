/*
 * Payload-free Prism pub-sub event; subscribers receive the signal with no arguments.
 */
using Prism.Events;

namespace Horizon.Client.Events;

public class OOBECompleteEvent : PubSubEvent { }
